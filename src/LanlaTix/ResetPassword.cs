/*
 * Requests a password reset for an email address without sending a token. Code 0 shows a success
 * popup and calls OnCallSucceed once it closes. A 412 with code 6 gets its own message, no
 * internet shows the special no-internet popup, and every other failure shows the can't-find-email
 * message. Each failure popup calls OnCallFailed with false when closed.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class ResetPassword : NetworkRequest
	{
		private string _resetEmail;

		public ResetPassword( REST restType, string url, string resetEmail, bool needToken = true ) : base( restType, url, needToken )
		{
			_resetEmail = resetEmail;
		}

		protected override void Initialize()
		{				
			AddField( "email", _resetEmail );
		}
		#region implemented abstract members of NetworkRequest

		protected override void ResponseStatus200()
		{
			if ( _responseCode == 0 )
			{
				ForegroundManager.Instance.OpenPopupSimple( 
					POPUP.SIMPLE_DIALOG,
					Constants.GetSimpleInfo( "success_reset_pass" ),
					null,
					null,
					delegate ( string type ) {
						if ( OnCallSucceed != null )
							OnCallSucceed( _restType, _responseData );
					}
				);
			}
			else
			{
				FailedRequest();
			}
		}
		protected override void ResponseStatus412()
		{
			// Code 6 has a dedicated message key, and any other 412 code falls through to
			// FailedRequest.
			if ( _responseCode == 6 )
			{
				ForegroundManager.Instance.OpenPopupSimple( 
					POPUP.SIMPLE_DIALOG,
					Constants.GetSimpleInfo( "err_email_used_by_facebook" ),
					null,
					null,
					delegate ( string type ) {
						if ( OnCallFailed != null )
							OnCallFailed( _restType, false );
					}
				);
			}
			else
			{
				FailedRequest();
			}
		}
		protected override void ResponseStatusFailed()
		{
			FailedRequest();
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
		/// <summary>
		/// Shared by a nonzero 200 code, other 412 codes and general failures, so all of them show
		/// the same not-found message.
		/// </summary>
		private void FailedRequest()
		{
			ForegroundManager.Instance.OpenPopupSimple( 
				POPUP.SIMPLE_DIALOG,
				Constants.GetSimpleInfo( "err_cant_find_email" ),
				null,
				null,
				delegate ( string type ) {
					if ( OnCallFailed != null )
						OnCallFailed( _restType, false );
				}
			);
		}

		#endregion
	}
}
