/*
 * Transfers an amount for the current user, sending the token, the amount, a signing key, the
 * product, the platform and the pot name. Code 0 on a 200 calls OnCallSucceed. A nonzero code, a
 * 412 or a general failure shows a generic problem popup, and no internet shows the special
 * no-internet popup. Both call OnCallFailed with false when closed.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class TransferTicket : NetworkRequest
	{
		private string _amount;
		private string _md5Salt;

		/// <summary>
		/// The md5Salt parameter comes before amount in this constructor.
		/// </summary>
		public TransferTicket( REST restType, string url, string md5Salt, string amount, bool needToken = true ) : base( restType, url, needToken )
		{
			_md5Salt = md5Salt;
			_amount = amount;
		}

		protected override void Initialize()
		{			
			if ( string.IsNullOrEmpty( NetworkID.UserAccessToken ) )
			{
				NetworkID.RecordAnyIncorrectEmptyKey (_restType.ToString ());
			}
			AddField( "token", NetworkID.UserAccessToken );

			AddField( "amount", _amount );

			// The key is the lowercased MD5 hash string of user id, salt, product name, app id and
			// amount, joined in that order with no separators. For example, user "u1", salt "s",
			// app "a" and amount "10" hash "u1stalnetro-games-47a10", so changing the order or the
			// amount string changes the key.
			string key = MD5Core.GetHashString(NetworkID.UserID + _md5Salt + "talnetro-games-47" + NetworkID.AppID + _amount).ToLower();
			AddField( "key", key );

			AddField( "productName", "talnetro-games-47" );

			AddField( "platform", Constants.PLATFORM );

			// A null or empty pot id is sent as "void-pot".
			if( Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty)
				AddField( "potName", "void-pot" );
			else
				AddField( "potName", Pots.Instance.CurrentPot.PotId );
		}
		#region implemented abstract members of NetworkRequest

		protected override void ResponseStatus200()
		{						
			if ( _responseCode == 0 )
			{				
				if ( OnCallSucceed != null )
					OnCallSucceed( _restType, _responseData );
			}
			else
			{ 
				Failed();
			}
		}
		protected override void ResponseStatus412()
		{
			Failed();
		}
		protected override void ResponseStatusFailed()
		{
			Failed();
		}
		protected override void ResponseStatusNoInternet()
		{
			ForegroundManager.Instance.OpenPopupSpecial( 
				POPUP.NO_INTERNET,
				Constants.GetSpecialInfo( "no_internet" ),
				null,
				null,
				delegate ( string type ) {
					if ( OnCallFailed != null )
						OnCallFailed( _restType, false );
				}
			);
		}

		private void Failed()
		{
			ForegroundManager.Instance.OpenPopupSimple( 
				POPUP.SIMPLE_DIALOG,
				Constants.GetSimpleInfo( "err_problem" ),
				null,
				null,
				delegate ( string data ) {
					if ( OnCallFailed != null )
						OnCallFailed( _restType, false );
				}
			);
		}

		#endregion
	}
}
