/*
 * Fetches a list for the current user by sending only the access token, and a 200 with code 0
 * hands the raw response data to OnCallSucceed. A nonzero code, a 412 or a general failure shows a
 * generic error popup and calls OnCallFailed with false once it is closed. No-internet handling is
 * left to the base class.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class GetEarnedLists : NetworkRequest
	{
		public GetEarnedLists( REST restType, string url, bool needToken = true ) : base( restType, url, needToken )
		{

		}
		protected override void Initialize()
		{				
			// An empty token is recorded through RecordAnyIncorrectEmptyKey, but the field is
			// still added and the request sent.
			if ( string.IsNullOrEmpty( NetworkID.UserAccessToken ) )
			{
				NetworkID.RecordAnyIncorrectEmptyKey (_restType.ToString ());
			}
			AddField( "token", NetworkID.UserAccessToken );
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
			ForegroundManager.Instance.OpenPopupSimple( 
				POPUP.SIMPLE_DIALOG,
				Constants.GetSimpleInfo( "err_request" ),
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
