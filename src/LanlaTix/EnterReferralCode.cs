/*
 * Submits a referral code with the token, event labels, device and current pot name, and maps the
 * server's answer to a referral error kind. A code ending in '!' is sent as a bonus event instead
 * of a referral event. When an fbid was given, failures go silently to OnCallFailed. Without an
 * fbid, each error kind shows its own popup and OnCallFailed fires when it closes, with true only
 * for the connection error.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class EnterReferralCode : NetworkRequest
	{
		private string _refCode;

		private string _fbid;

		public EnterReferralCode( REST restType, string url, string refCode, string fbid, bool needToken = true ) : base( restType, url, needToken )
		{
			_fbid = fbid;
			_refCode = refCode;
		}
		protected override void Initialize()
		{						
			bool isBonus = false;
			if (_refCode != null && !_refCode.Equals (string.Empty))
			{
				// For "ABC!", LastIndexOf('!') is 3 and Length-1 is 3, so isBonus is true. For
				// "A!B" they are 1 and 2, so it is false. Null or empty codes skip this check and
				// stay non-bonus.
				isBonus = _refCode.LastIndexOf ('!') == _refCode.Length - 1;
			}
			// fbid is optional and sent only when present. Its presence also selects the silent
			// failure path in RefCodeFailed.
			if ( !string.IsNullOrEmpty( _fbid ) )
			{
				AddField( "fbid", _fbid );
			}
			// refCode is added even when null or empty, which leaves any check of the code to the
			// server.
			AddField( "refCode", _refCode );
			if ( string.IsNullOrEmpty( NetworkID.UserAccessToken ) )
			{
				NetworkID.RecordAnyIncorrectEmptyKey (_restType.ToString ());
			}
			AddField( "token", NetworkID.UserAccessToken );

			AddField( "productName", "talnetro-games-47" );

			if (isBonus) {
				AddField ("eventName", "user_bonus");
				AddField ("gameName", "Bonus");
			} else {
				AddField ("eventName", "user_referral");
				AddField ("gameName", "Referral");
			}
		
			AddField( "deviceName", Constants.OS );

			// A null or empty pot id is sent as the fixed name "void-pot", so potName always
			// carries a value.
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
				// A 200 with a nonzero code is reported to the user as an invalid code.
				RefCodeFailed( REF_CODE_ERROR.WRONG );
			}
		}
		protected override void ResponseStatus412()//invalid refcode
		{
			// Codes 2 and 4 both map to ALREADY_USED and 3 maps to REFER_HIMSELF. Any other code,
			// including 0 or 1, maps to BLANK.
			switch ( _responseCode )
			{
				case 2:
					RefCodeFailed( REF_CODE_ERROR.ALREADY_USED );
					break;
				case 3:
					RefCodeFailed( REF_CODE_ERROR.REFER_HIMSELF );
					break;
				case 4:
					RefCodeFailed( REF_CODE_ERROR.ALREADY_USED );
					break;
				default:
					RefCodeFailed( REF_CODE_ERROR.BLANK );
					break;
			}
		}
		protected override void ResponseStatusFailed()
		{
			RefCodeFailed( REF_CODE_ERROR.ERROR );
		}
		protected override void ResponseStatusNoInternet()
		{
			RefCodeFailed( REF_CODE_ERROR.CONNECTION_ERROR );
		}

		private void RefCodeFailed( REF_CODE_ERROR code)
		{
			// With an fbid set, no popup appears, whatever the error kind.
			if ( !string.IsNullOrEmpty( _fbid ) )
			{//if auto check referral code                
				if ( OnCallFailed != null )
					OnCallFailed( _restType, false );
			}
			else
			{
				switch ( code )
				{
					case REF_CODE_ERROR.BLANK:
						ForegroundManager.Instance.OpenPopupSimple( 
							POPUP.SIMPLE_DIALOG,
							Constants.GetSimpleInfo( "ref_blank_code" ),
							null,
							null,
							delegate ( string type ) {
								if ( OnCallFailed != null )
									OnCallFailed( _restType, false );
							}
						);
						break;
					case REF_CODE_ERROR.ALREADY_USED:
						ForegroundManager.Instance.OpenPopupSimple(
							POPUP.SIMPLE_DIALOG,
							Constants.GetSimpleInfo( "ref_already_used" ),
							null,
							null,
							delegate ( string type ) {
								if ( OnCallFailed != null )
									OnCallFailed( _restType, false );
							}
						);
						break;
					// Only this case uses the special no-internet popup and passes true to
					// OnCallFailed.
					case REF_CODE_ERROR.CONNECTION_ERROR:
						ForegroundManager.Instance.OpenPopupSpecial( 
							POPUP.NO_INTERNET,
							Constants.GetSimpleInfo( "no_internet" ),
							null,
							null,
							delegate ( string type ) {
								if ( OnCallFailed != null )
									OnCallFailed( _restType, true );
							}
						);
						break;
					case REF_CODE_ERROR.REFER_HIMSELF:
						ForegroundManager.Instance.OpenPopupSimple( 
							POPUP.SIMPLE_DIALOG,
							Constants.GetSimpleInfo( "ref_self" ),
							null,
							null,
							delegate ( string type ) {
								if ( OnCallFailed != null )
									OnCallFailed( _restType, false );
							}
						);
						break;
					case REF_CODE_ERROR.WRONG:
						ForegroundManager.Instance.OpenPopupSimple( 
							POPUP.SIMPLE_DIALOG,
							Constants.GetSimpleInfo( "ref_invalid_code" ),
							null,
							null,
							delegate ( string type ) {
								if ( OnCallFailed != null )
									OnCallFailed( _restType, false );
							}
						);
						break;
					default:
						ForegroundManager.Instance.OpenPopupSimple( 
							POPUP.SIMPLE_DIALOG,
							Constants.GetSimpleInfo( "err_request" ),
							null,
							null,
							delegate ( string type ) {
								if ( OnCallFailed != null )
									OnCallFailed( _restType, false );
							}
						);
						break;
				}
			}
		}
		#endregion
	}
}
