/*
 * Asks the server about this product on the current platform, without a user token, and treats the
 * answer as a version check. Code 0 passes the data to OnCallSucceed, code 1 offers an optional
 * update in a popup, and a 412 with code 2 requires an update and sends the user to the store.
 * Other answers call RetryCall. Every 200 reply and the required-update path write an encrypted
 * value to PlayerPrefs under "ttup".
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class GetProductInfo : NetworkRequest
	{
		public GetProductInfo( REST restType, string url, bool needToken = true ) : base( restType, url, needToken )
		{

		}
		protected override void Initialize()
		{				
			AddField( "productName", "talnetro-games-47" );
		
			AddField( "platform", Constants.PLATFORM );

		}

		#region implemented abstract members of NetworkRequest

		protected override void ResponseStatus200()
		{	
			// This runs before the response code is checked, so every 200 reply overwrites the
			// stored value, whatever the code.
			string storeStr = Encryption.Encrypt("ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", "0");
			PlayerPrefs.SetString("ttup", storeStr);
			if ( _responseCode == 0 )
			{
				if ( OnCallSucceed != null )
					OnCallSucceed( _restType, _responseData );
			}
			else if ( _responseCode == 1 )
			{
				ForegroundManager.Instance.OpenPopupSpecial( 
					POPUP.VERSION_AVAILABLE,
					Constants.GetSpecialInfo( "version_available" ),
					null,
					null,
					delegate ( string data ) {
						// The first button continues as a success with the same response data.
						if ( OnCallSucceed != null )
							OnCallSucceed( _restType, _responseData );
					},
					delegate ( string data ) {
						// The second button resets all data before opening the store page. No
						// success or failure callback runs on this path.
						NetworkCommunication.Instance.ResetAllData(true);
						OpenAppStore.Open( "APP_STORE_ID_PLACEHOLDER", "BUNDLE_ID_PLACEHOLDER" );
					},
					TextAnchor.UpperCenter,
					BUTTON_NUM.NONE
				);
			}
			else
			{
				RetryCall();
			}
		}
		protected override void ResponseStatus412()
		{
			if ( _responseCode == 2 )
			{
				PlatformDebugConsole.Print("ResponseStatus412 Setting to 1.0.0", false);
				string storeStr = Encryption.Encrypt("ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", "1.0.0");
				PlayerPrefs.SetString("ttup", storeStr);
				ForegroundManager.Instance.OpenPopupSpecial( 
					POPUP.VERSION_NEED,
					Constants.GetSpecialInfo( "version_need" ),
					null,
					null,
					delegate ( string data ) {
						// ResetAllData runs only while the user is still on the load scene. The
						// store page opens in either case.
						if ( ( ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.LOAD ) || ( !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.LOAD ) )
						{
							NetworkCommunication.Instance.ResetAllData(true);
						}
						OpenAppStore.Open( "APP_STORE_ID_PLACEHOLDER", "BUNDLE_ID_PLACEHOLDER" );
					},
					null,
					TextAnchor.UpperCenter,
					BUTTON_NUM.NONE
				);
			}
			else
			{
				RetryCall();
			}
		}
		protected override void ResponseStatusFailed()
		{
			RetryCall();
		}
		protected override void ResponseStatusNoInternet()
		{
			// No-internet skips the base handling and reports failure directly, with no popup.
			if ( OnCallFailed != null )
				OnCallFailed( _restType, false );
		}

		#endregion

	}
}
