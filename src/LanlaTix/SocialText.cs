/*
 * Fetches social share texts for the current user id and stores the facebook and twitter texts in
 * Constants. The response is first parsed as an object holding the texts plus user messages, which
 * are then shown one after another as popups. If that parse throws, the response is read as a bare
 * array of texts. OnCallSucceed gets the raw data either way, and every failure path calls
 * OnCallFailed with false without a popup.
 */
using UnityEngine;
using TALNETRO;
using Newtonsoft.Json;

namespace LanlaTix
{
	public class SocialText : NetworkRequest
	{
		const string FACEBOOK = "facebook";
		const string TWITTER = "twitter";

		public SocialText( REST restType, string url, bool needToken = true ) : base( restType, url, needToken )
		{

		}
		protected override void Initialize()
		{
			// Without a user id the field is omitted and the empty key is recorded, but the
			// request still goes out.
			if ( !string.IsNullOrEmpty( NetworkID.UserID ) )
			{
				AddField( "userId", NetworkID.UserID );
			}
			else
			{
				NetworkID.RecordAnyIncorrectEmptyKey (_restType.ToString ());
			}
		}

		#region implemented abstract members of NetworkRequest

		protected override void ResponseStatus200()
		{
			if ( _responseCode == 0 )
			{
				try
				{
					// Any exception in this block, including one from SetSocialText or CheckPopup,
					// drops to the array format below.
					TextInfo textInfos = JsonConvert.DeserializeObject<TextInfo>(_responseData);
					
					//Set Text
					SetSocialText( textInfos.dtext );
					if ( textInfos.umessages != null && textInfos.umessages.Length > 0 )
					{
						int count = 0;
						CheckPopup( textInfos.umessages, count );
					}
				}
				catch(System.Exception)
				{
					// An exception here is not caught, so it leaves ResponseStatus200 before
					// OnCallSucceed runs.
					SocialTextInfo[] textInfos = JsonConvert.DeserializeObject<SocialTextInfo[]>(_responseData);
					SetSocialText (textInfos);
				}

				if ( OnCallSucceed != null )
					OnCallSucceed( _restType, _responseData );
			}
			else
			{
				if ( OnCallFailed != null )
					OnCallFailed( _restType, false );
			}
		}

		/// <summary>
		/// Shows messages in order from index count, and the caller ensures the array is non-empty.
		/// Each popup's close callback advances count and recurses, so the next message appears
		/// only after the current one is dismissed, while messages with popup false are skipped at
		/// once. With three messages where only the second has popup true, index 0 is skipped, 1 is
		/// shown, and closing it moves to 2, which is skipped and ends the chain.
		/// </summary>
		private void CheckPopup( MessageTextInfo[] msgInfos, int count )
		{
			if ( msgInfos[count].popup )
			{
				long tickets = msgInfos[count].reward;
				// A positive reward shows a ticket popup and credits the reward when it closes,
				// with the long cast to int for AddCredit.
				if ( tickets > 0 )
				{
					ForegroundManager.Instance.OpenPopupSpecial( 
						POPUP.TICKET_EARNED,
						Constants.GetSpecialInfo( "watched_video" ),
						new long[]{ tickets },
						new string[]{ Conversion.AddCommas( tickets ) },
						delegate ( string type ) {
							ScoreManager.Instance.AddCredit( "Rewards", "rewards", ( int )tickets );
							count ++;

							if ( count < msgInfos.Length )
							{
								CheckPopup( msgInfos, count );
							}
						},
						null,
						TextAnchor.UpperCenter,
						BUTTON_NUM.ONE
					);
				}
				else
				{
					Debug.Log( "msgInfos[count].buttonText = " + msgInfos[count].buttonText );
					ForegroundManager.Instance.OpenPopup1Btn(
						POPUP.SIMPLE_DIALOG,
						msgInfos[count].message,
						msgInfos[count].subject,
						msgInfos[count].buttonText,
						delegate ( string obj ) {

							// count still holds this message's index here, because it is
							// incremented only after the link check.
							if ( !string.IsNullOrEmpty(msgInfos[count].buttonLink )  )
							{
								Application.OpenURL( msgInfos[count].buttonLink );
							}
							count ++;

							if ( count < msgInfos.Length )
							{
								CheckPopup( msgInfos, count );
							}
						},
						TextAnchor.UpperCenter
					);
				}
			}
			else
			{
				count ++;

				if ( count < msgInfos.Length )
				{
					CheckPopup( msgInfos, count );
				}
			}
		}

		private void SetSocialText( SocialTextInfo[] sText )
		{
			foreach( SocialTextInfo info in sText )
			{
				// Names are compared case-insensitively through ToLower. Other names are ignored,
				// and a later match overwrites an earlier one.
				if ( info.name.ToLower() == FACEBOOK )
				{
					Constants.FACEBOOK_TEXT = info.text;

				}
				else if ( info.name.ToLower() == TWITTER )
				{
					Constants.TWITTER_TEXT = info.text;

				}
			}
		}

		protected override void ResponseStatus412()
		{
			if ( OnCallFailed != null ) OnCallFailed( _restType, false );
		}
		protected override void ResponseStatusFailed()
		{
			if ( OnCallFailed != null ) OnCallFailed( _restType, false );
		}
		protected override void ResponseStatusNoInternet()
		{
			if ( OnCallFailed != null ) OnCallFailed( _restType, false );
		}

		#endregion
	}
}
