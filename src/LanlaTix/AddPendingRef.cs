/*
 * Sends the user's access token and a name string to the server, then on success shows a
 * two-button popup. Both buttons report success through OnCallSucceed, and the second also brings
 * the user to the invite-status panel, switching to the main scene first if needed. A nonzero
 * code, a 412 or a general failure shows a generic error popup and reports OnCallFailed with
 * false. No-internet handling is left to the base class.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class AddPendingRef : NetworkRequest
	{
		private string _nameAndLastNames;

		public AddPendingRef( REST restType, string url, string nameAndLastNames, bool needToken = true ) : base( restType, url, needToken )
		{
			_nameAndLastNames = nameAndLastNames;
		}

		protected override void Initialize()
		{			
			// An empty token is only recorded, not rejected, so the request still goes out with an
			// empty token field.
			if ( string.IsNullOrEmpty( NetworkID.UserAccessToken ) )
			{
				NetworkID.RecordAnyIncorrectEmptyKey (_restType.ToString ());
			}
			AddField( "token", NetworkID.UserAccessToken );
			AddField( "nameLastNames", _nameAndLastNames );
		}
		#region implemented abstract members of NetworkRequest

		protected override void ResponseStatus200()
		{
			// HTTP 200 alone is not success here. The server's own response code must also be 0,
			// or the reply is treated like any failure.
			if ( _responseCode == 0 )
			{
				string messageStr = SmartLocalization.LanguageManager.Instance.GetTextValue( "TALNETRO.Text.RefThanks" );
				string okStr = SmartLocalization.LanguageManager.Instance.GetTextValue( "TALNETRO.Popup.Btn.CheckBalance" );
				ForegroundManager.Instance.OpenPopup2Btn(
					POPUP.SIMPLE_DIALOG,
					messageStr,
					"Info",
					"Ok",
					okStr,
					delegate ( string type ) {
						if ( OnCallSucceed != null )
							OnCallSucceed( _restType, _responseData );
					},
					delegate ( string type ) {
						if ( OnCallSucceed != null )
							OnCallSucceed( _restType, _responseData );
						// The current scene comes from PlatformPanelManager when
						// SINGLE_GAME_PLATFORM is set, and from SceneManager otherwise. The same
						// flag picks which manager switches scenes below.
						if ( ( ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN ) || ( !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN ) )
						{
							// On the main scene already, the panel is opened only if it is not the
							// one showing.
							if ( PanelManager.Instance.type != PANEL.INVITE_STATUS )
								PanelManager.Instance.OpenPanel( PANEL.INVITE_STATUS );
						}
						else
						{
							if ( ExclusiveConstants.SINGLE_GAME_PLATFORM )
								PlatformPanelManager.Instance.SwitchScene( SCENE.MAIN, PANEL.INVITE_STATUS );
							else
								SceneManager.Instance.SwitchScene( SCENE.MAIN, PANEL.INVITE_STATUS );
						}
					},
					TextAnchor.UpperCenter
				);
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
				delegate ( string type ) {
					if ( OnCallFailed != null )
						OnCallFailed( _restType, false );
				}
			);
		}
		#endregion
	}
}
