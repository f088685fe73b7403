/*
 * Registers the device for push notifications by sending the platform, a unique device identifier,
 * the access token and the notification token stored in PlayerProfile. Code 0 on a 200 calls
 * OnCallSucceed, and a nonzero code or a 412 calls RetryCall. A general failure or no internet
 * reports OnCallFailed with false without a popup.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class SubmitPushNotification : NetworkRequest
	{
		public SubmitPushNotification( REST restType, string url, bool needToken = true ) : base( restType, url, needToken )
		{

		}
		protected override void Initialize()
		{		

			AddField( "platform", Constants.PLATFORM );

			AddField( "deviceId", NetworkCommunication.Instance.GetUniqueIdentifier() );

			// An empty token is recorded only, and the registration is still sent.
			if ( string.IsNullOrEmpty( NetworkID.UserAccessToken ) )
			{
				NetworkID.RecordAnyIncorrectEmptyKey (_restType.ToString ());
			}
			AddField( "token", NetworkID.UserAccessToken );

			AddField( "notificationToken", PlayerProfile.notificationString );
			// The identifier is fetched again for this log line, and the value sent is the one
			// read above.
			Debug.Log("deviceId = " + NetworkCommunication.Instance.GetUniqueIdentifier() );

			Debug.Log("notificationToken" + PlayerProfile.notificationString);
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
				RetryCall();
			}
		}
		protected override void ResponseStatus412()
		{
			RetryCall();
		}
		protected override void ResponseStatusFailed()
		{
			if ( OnCallFailed != null )
				OnCallFailed( _restType, false );
		}

		protected override void ResponseStatusNoInternet()
		{
			if ( OnCallFailed != null )
				OnCallFailed( _restType, false );
		}

		#endregion
	}
}
