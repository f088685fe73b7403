/*
 * Links the account to Facebook by sending the email, the app's access token, and the Facebook
 * SDK's current user id and token string. Code 0 on a 200 calls OnCallSucceed. A 412 with code 1
 * hands off to FacebookManager's token-expiration handling. Other failures show a popup chosen by
 * the response code and then call OnCallFailed with false.
 */
using UnityEngine;
using TALNETRO;
using Facebook.Unity;

namespace LanlaTix
{
	public class SwitchToFacebook: NetworkRequest
	{
		private string _email;

		public SwitchToFacebook( REST restType, string url, string email, bool needToken = true ) : base( restType, url, needToken )
		{
			_email = email;
		}

		protected override void Initialize()
		{				
			AddField( "email", _email );

			if ( string.IsNullOrEmpty( NetworkID.UserAccessToken ) )
				NetworkID.RecordAnyIncorrectEmptyKey (_restType.ToString ());
			AddField( "token", NetworkID.UserAccessToken );

			// This reads AccessToken.CurrentAccessToken directly, so a Facebook login must have
			// completed before this request is built.
			AddField( "facebookId", AccessToken.CurrentAccessToken.UserId );
			AddField( "fbUserAccessToken", AccessToken.CurrentAccessToken.TokenString );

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
				FailedRequest();
			}
		}
		protected override void ResponseStatus412()
		{
			// Code 1 goes to FBTokenExpiration, with no popup here and no OnCallFailed call.
			if ( _responseCode == 1 )
				FacebookManager.Instance.FBTokenExpiration( true );
			else
				FailedRequest();
		}
		protected override void ResponseStatusFailed()
		{
			FailedRequest();
		}
		protected override void ResponseStatusNoInternet()
		{
			base.ResponseStatusNoInternet ();
		}

		private void FailedRequest()
		{
			// Code 7 gets the already-exists message. Any other code, including a nonzero 200
			// code, gets the generic problem message.
			switch ( _responseCode )
			{
				case 7:
					ForegroundManager.Instance.OpenPopupSimple( 
						POPUP.SIMPLE_DIALOG,
						Constants.GetSimpleInfo( "err_facebook_already_existed" ),
						null,
						null,
						delegate ( string data ) {
							if ( OnCallFailed != null )
								OnCallFailed( _restType, false );
						}
					);
					break;
				default:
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
					break;
			}
		}

		#endregion
	}
}
