/*
 * Builds, sends and interprets form-encoded POST requests for the game's backend; each concrete
 * request type supplies its own fields and response handling. A request is built in the
 * constructor, then Start adds the subclass's fields through Initialize and serializes the form,
 * and then WaitForRequest runs as a coroutine. WaitForRequest polls the WWW until it finishes or
 * times out, then either retries or hands the body and status to SetData. SetData reads the JSON
 * array reply and sends control to the subclass's 200 or 412 handler, to session-expiry handling,
 * or to the secondary backup path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Newtonsoft.Json;
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public abstract class NetworkRequest
	{
		/// <summary>
		/// Timeouts in seconds, chosen in WaitForRequest: 3 on the game-over panel, 5 there for the
		/// two score submissions, and 10 everywhere else.
		/// </summary>
		private const float TIMEOUT_GAMEOVER = 3f;
		private const float TIMEOUT_LEADER = 5f;
		private const float TIMEOUT = 10f;
		/// <summary>
		/// Starts at 2.5 but is always overwritten at the top of WaitForRequest before it is read.
		/// </summary>
		private float _timeout = 2.5f;
		/// <summary>
		/// With zero, the first RetryCall already meets the limit, so it goes straight to
		/// ResponseStatusNoInternet and never schedules another attempt.
		/// </summary>
		private const int MAX_RETRY = 0;

		protected WWW _www;
		protected WWWForm _form;

		protected REST _restType;
		protected string _url;
		protected Dictionary<string, string> _headers;
		protected byte[] _rawData;

		/// <summary>
		/// HTTP status taken from the STATUS response header; _responseCode is the "code" inside
		/// the first element of the JSON reply.
		/// </summary>
		protected int _statusCode;
		protected int _responseCode;
		protected string _responseData;
		protected long _timeStamp;

		/// <summary>
		/// Pipe-separated "key:value|" log of every field sent, ending in "F" once Start has run;
		/// it is included in issue500 diagnostics.
		/// </summary>
		protected string _params;

		public Action<REST, string> OnCallSucceed;
		public Action<REST, bool> OnCallFailed;

		private int _retryCount;
		private bool _isNeedToken;
		/// <summary>
		/// Set when any field is added with a null or empty value; CheckNullAndEmpty reports it.
		/// </summary>
		protected bool _isNull;

		protected abstract void Initialize();
		protected abstract void ResponseStatus200();
		protected abstract void ResponseStatus412();
		protected abstract void ResponseStatusFailed();

		public NetworkRequest(REST restType, string url, bool needToken)
		{
			_isNull = false;
			_retryCount = 0;

			_restType = restType;
			_url = url;
			_form = new WWWForm();
			_params = string.Empty;
			_isNeedToken = needToken;

			// Credentials are attached only when the request needs them and both are stored;
			// otherwise they are left out and CheckNullAndEmpty reports the request as incomplete.
			if (_isNeedToken && !string.IsNullOrEmpty(NetworkID.AppID) && !string.IsNullOrEmpty(NetworkID.AppToken))
			{
				AddField("appId", NetworkID.AppID);
				AddField("appToken", NetworkID.AppToken);
			}

			// Every request carries the client version, so _params always starts with
			// "fullversion:3.2.6|" or follows the credential pairs.
			AddField("fullversion", "3.2.6");
		}

		/// <summary>
		/// Diagnostic string passed to SecondaryBackup, combining URL, device IP, version, both
		/// codes, platform and the sent parameters.
		/// </summary>
		public string issue500
		{
			get
			{
				return _url + "|IPAddress=" + Network.player.ipAddress + "|version=3.2.6" + "|statusCode=" + _statusCode + "|responseCode=" + _responseCode + "|platform=" + Constants.OS + "|" + _params;
			}
		}

		protected void AddField(string key, string value)
		{
			// A null or empty value is still added to the form; it only flags the request as
			// having a missing value.
			if (value == string.Empty || value == null)
			{
				_isNull = true;
			}

			_form.AddField(key, value);
			_params += key + ":" + value + "|";
		}

		/// <summary>
		/// Must run before WaitForRequest, because it produces the headers and raw body that the
		/// WWW is built from. Initialize comes first so that subclass fields are included when the
		/// form is serialized.
		/// </summary>
		public void Start()
		{
			_retryCount = 0;

			Initialize();

			PlatformDebugConsole.Print("URL = " + _url, false);
			PlatformDebugConsole.Print("PARAMS = " + _params, false);

			// The "F" terminator is appended after logging, so the console shows the parameters
			// without it.
			_params += "F";

			_headers = _form.headers;
			_headers.Add("User-Agent", "Mobile Talnetro-App " + Constants.OS);
			_rawData = _form.data;
		}

		/// <summary>
		/// Returns true when a field was empty or the required app credentials are missing, so a
		/// caller can decide not to send.
		/// </summary>
		public bool CheckNullAndEmpty()
		{
			if (_isNull)
			{
				return true;
			}

			if (_isNeedToken)
			{
				if (string.IsNullOrEmpty(NetworkID.AppID) || string.IsNullOrEmpty(NetworkID.AppToken))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Coroutine that sends the request and drives the whole response path. It ends in exactly
		/// one of these: the countdown failure callback, a retry, or SetData.
		/// </summary>
		public IEnumerator WaitForRequest()
		{
			float time = 0f;

			if (PanelManager.Instance.type == PANEL.GAMEOVER)
			{
				if (_restType == REST.ADD_USER_SCORE_LB || _restType == REST.ADD_USER_SCORE_PA_LB)
				{
					_timeout = TIMEOUT_LEADER;
				}
				else
				{
					_timeout = TIMEOUT_GAMEOVER;
				}
			}
			else
			{
				_timeout = TIMEOUT;
			}

			// Gives NetworkID the request name so that any recorded blank-credential origins are
			// reported to analytics with this call.
			if (_params == "F" || _params.Contains("null"))
			{
				NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
			}

			using (_www = new WWW(_url, _rawData, _headers))
			{
				if (PanelManager.Instance.type == PANEL.GAMEOVER && time >= _timeout && !_www.isDone)
				{
					Handheld.StopActivityIndicator();
					Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
					Handheld.StartActivityIndicator();
				}

				// Polls once per frame until the download finishes, an error appears or the
				// accumulated frame time reaches the timeout. For example, at 60 fps a 3 s timeout
				// allows about 180 frames.
				while (_www != null && !_www.isDone && string.IsNullOrEmpty(_www.error) && time < _timeout)
				{
					time += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}

				Handheld.StopActivityIndicator();

				if (!string.IsNullOrEmpty(_www.error))
				{
					PlatformDebugConsole.Print("_www.error = " + _www.error, false);
				}

				// Evaluated as (timed out and not done) or error. The countdown request reports
				// failure with true directly; every other request goes through RetryCall.
				if (time >= _timeout && !_www.isDone || !string.IsNullOrEmpty(_www.error))
				{
					if (_restType == REST.GET_CURRENT_COUNTDOWN)
					{
						if (OnCallFailed != null)
							OnCallFailed(_restType, true);
						StopRequest();
					}
					else
					{
						RetryCall();
					}
					yield break;
				}
				else
				{
					// Yielding the WWW waits for completion; when it is already done, execution
					// resumes on the next frame.
					yield return _www;

					if (!string.IsNullOrEmpty(_www.error))
					{
						// An error with no response headers means no HTTP reply arrived, so the
						// request is retried. An error that has headers still carries a status, so
						// it is parsed normally.
						if (_www.responseHeaders.Count == 0)
						{
							RetryCall();
						}
						else
						{
							SetData(_www.text, _www.responseHeaders["STATUS"]);
						}
					}
					else
					{
						SetData(_www.text, _www.responseHeaders["STATUS"]);
					}
				}
			}
		}

		/// <summary>
		/// The STATUS header is expected to be like "HTTP/1.1 200 OK": splitting on spaces gives
		/// "200" at index 1, which becomes 200.
		/// </summary>
		private void SetData(string responseRaw, string statusValue)
		{
			string[] statusArr = statusValue.Split(' ');
			SetData(responseRaw, int.Parse(statusArr[1]));
		}

		/// <summary>
		/// Expects the body to be a JSON array: element 0 is an object with a code, element 1 is
		/// the payload, and with three or more elements the last one is a timestamp. When parsing
		/// fails, code and timestamp stay at -1 and the data stays empty.
		/// </summary>
		private void SetData(string responseRaw, int statusCode)
		{
			_statusCode = statusCode;
			_responseCode = -1;
			_timeStamp = -1;
			_responseData = string.Empty;

			if (responseRaw != null && responseRaw != string.Empty)
			{
				try
				{
					object[] objArr = JsonConvert.DeserializeObject<object[]>(responseRaw);
					if (objArr.Length > 0)
						_responseCode = JsonConvert.DeserializeObject<CodeSection>(objArr[0].ToString()).code;
					if (objArr.Length > 1)
						_responseData = Convert.ToString(objArr[1], System.Globalization.CultureInfo.InvariantCulture);
					if (objArr.Length > 2)
						_timeStamp = long.Parse(objArr[objArr.Length - 1].ToString());
				}
				catch (JsonException)
				{
				}
			}

			StopRequest();

			switch (_statusCode)
			{
				case 200:
					// A 200 reply with a negative code is treated as a 412 error using its
					// absolute value. For example, code -10 becomes 10 and triggers session
					// expiry.
					if (_responseCode < 0)
					{
						_responseCode = Mathf.Abs(_responseCode);
						CheckFailed412(_responseCode);
					}
					else
					{
						ResponseStatus200();
					}
					break;
				case 401:
					ResponseStatus401();
					break;
				case 412:
					CheckFailed412(_responseCode);
					break;
				default:
					// Any other status goes to the secondary backup with diagnostics. The BACKUP
					// request itself ends in ResponseStatusFailed instead of calling
					// SecondaryBackup again.
					if (_restType != REST.BACKUP)
					{
						NetworkCommunication.Instance.SecondaryBackup(issue500);
					}
					else
					{
						ResponseStatusFailed();
					}
					break;
			}
		}

		/// <summary>
		/// Codes 10, 11, 20, 30, 40 and 50 expire the session, and 12 takes the backup path. Every
		/// other code is left to the subclass's ResponseStatus412.
		/// </summary>
		private void CheckFailed412(int responseCode)
		{
			switch (responseCode)
			{
				case 10:
					SessionExpiration();
					break;
				case 11:
					SessionExpiration();
					break;
				case 12:
					if (_restType != REST.BACKUP)
					{
						NetworkCommunication.Instance.SecondaryBackup(issue500);
					}
					else
					{
						ResponseStatusFailed();
					}
					break;
				case 20:
					SessionExpiration();
					break;
				case 30:
					SessionExpiration();
					break;
				case 40:
					SessionExpiration();
					break;
				case 50:
					SessionExpiration();
					break;
				default:
					ResponseStatus412();
					break;
			}
		}

		/// <summary>
		/// Default offline handling shows the no-internet popup; OnCallFailed fires with true only
		/// after the popup's callback runs.
		/// </summary>
		protected virtual void ResponseStatusNoInternet()
		{
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null,
				data =>
				{
					if (OnCallFailed != null)
						OnCallFailed(_restType, true);
				}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}

		protected virtual void ResponseStatus401()
		{
			FacebookManager.Instance.FBTokenExpiration(false);
		}

		/// <summary>
		/// The shared isSessionExpired flag makes only the first expired response act; later ones
		/// do nothing until the flag is cleared elsewhere.
		/// </summary>
		private void SessionExpiration()
		{
			if (!NetworkCommunication.Instance.isSessionExpired)
			{
				NetworkCommunication.Instance.isSessionExpired = true;

				if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene != SCENE.INTRO) ||
					(!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene != SCENE.INTRO))
				{
					// When the user is already on a login or registration panel, data is reset and
					// reconnection runs silently, with no popup.
					if (PanelManager.Instance.lastPanel != null)
					{
						if (PanelManager.Instance.lastPanel.type == PANEL.LOGIN_CHOICE ||
							PanelManager.Instance.lastPanel.type == PANEL.LOGIN_EMAIL ||
							PanelManager.Instance.lastPanel.type == PANEL.REGISTER_EMAIL)
						{
							NetworkCommunication.Instance.ResetAllData(true);
							NetworkCommunication.Instance.ReConnectionCallback(true);
							return;
						}
					}

					ForegroundManager.Instance.HideLoader();
					// After the popup, data is reset and the login choice is shown: as a panel if
					// already in MAIN, otherwise by switching to MAIN.
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.SESSION_EXPIRED, Constants.GetSpecialInfo("session_expired"), null, null,
						data =>
						{
							NetworkCommunication.Instance.ResetAllData(true);

							if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
								(!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
							{
								PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
							}
							else
							{
								if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
								{
									PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
								}
								else
								{
									SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
								}
							}
						}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
				}
				else
				{
					// During the intro scene, everything is torn down and restarted instead.
					NetworkCommunication.Instance.DestroyAllObjectsAndReStart(true);
				}
			}
		}

		/// <summary>
		/// Returns the MD5 of the salted device identifier as lowercase hex, two characters per
		/// byte, so 16 bytes give 32 characters.
		/// </summary>
		protected string GetSecret()
		{
			MD5 md5Hash = MD5.Create();

			string saltkey = "SALT_PREFIX_PLACEHOLDER" + NetworkCommunication.Instance.GetUniqueIdentifier() + "SALT_SUFFIX_PLACEHOLDER";
			byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(saltkey));
			StringBuilder sBuilder = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				sBuilder.Append(data[i].ToString("x2"));
			}
			return sBuilder.ToString();
		}

		/// <summary>
		/// Clears the stored user ID and access token (which also records where they were blanked),
		/// then picks the message from the response code. Every branch reports OnCallFailed with
		/// false after the popup's callback.
		/// </summary>
		protected void LoginEmailFailed()
		{
			NetworkID.DeleteID("BigTimeUserID");
			NetworkID.DeleteID("BigTimeUserAccessToken");

			switch (_responseCode)
			{
				case 1:
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_invalid"), null, null,
						data =>
						{
							if (OnCallFailed != null)
								OnCallFailed(_restType, false);
						}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
					break;
				case 2:
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null,
						data =>
						{
							if (OnCallFailed != null)
								OnCallFailed(_restType, false);
						}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
					break;
				case 6:
					ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_email_used_by_facebook"), null, null,
						data =>
						{
							if (OnCallFailed != null)
								OnCallFailed(_restType, false);
						}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
					break;
				default:
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null,
						data =>
						{
							if (OnCallFailed != null)
								OnCallFailed(_restType, false);
						}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
					break;
			}
		}

		protected void StopRequest()
		{
			TimeManager.Instance.StopTimer(WaitForRequest());

			if (_www != null)
			{
				// The activity indicator is shown only around disposing a transfer that is still
				// in flight.
				bool isNotDone = !_www.isDone;
				if (isNotDone)
				{
					Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
					Handheld.StartActivityIndicator();
				}

				_www.Dispose();
				_www = null;

				if (isNotDone)
				{
					Handheld.StopActivityIndicator();
				}
			}
		}

		/// <summary>
		/// Releases the current transfer and counts the attempt. It then either falls through to
		/// offline handling or schedules a fresh WaitForRequest on the TimeManager.
		/// </summary>
		protected void RetryCall()
		{
			StopRequest();

			_retryCount++;
			TimeManager.Instance.StopTimer(WaitForRequest());

			if (_retryCount >= MAX_RETRY)
			{
				ResponseStatusNoInternet();
			}
			else
			{
				TimeManager.Instance.AddTimer(WaitForRequest());
			}
		}
	}
}
