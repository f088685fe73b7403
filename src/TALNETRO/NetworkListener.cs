/*
 * Keeps a single scene-persistent object that tracks whether the game can reach the network and
 * shows or hides the no-connection strip and the ticket lock. Update counts down a check timer
 * and, only in the MAIN scene, asks NetworkCommunication to probe; the result comes back in
 * isConnectedCallback. Request code can also report outcomes through RecordSuccessfulCall and
 * RecordFailedCallToDb. All of these routes end in UpdateStatus, which changes the UI only in the
 * MAIN and GAME scenes.
 */
using UnityEngine;

namespace TALNETRO
{
	public class NetworkListener : MonoBehaviour
	{
		private static NetworkListener _instance;

		private float networkCheckInterval = 10f;

		private float _nextListen;
		private bool _connected = true;
		private int _ticketTextLength;

		/// <summary>
		/// Returns the existing component, finding one in the scene or creating a new GameObject on
		/// first use.
		/// </summary>
		public static NetworkListener Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(NetworkListener)) as NetworkListener;

					if (_instance == null)
					{
						_instance = new GameObject("NetworkListener").AddComponent<NetworkListener>();
					}
				}
				return _instance;
			}
		}

		public bool Connected
		{
			get { return _connected; }
		}

		/// <summary>
		/// Checks immediately at startup, since _nextListen is 0, and hides any connection alerts
		/// left visible.
		/// </summary>
		private void Awake()
		{
			_connected = true;
			_nextListen = 0f;

			DontDestroyOnLoad(gameObject);
			CheckConnection();

			if (ForegroundManager.Instance.stripPanel.Online != null)
			{
				ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(false);
				ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(false);
				ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(false);
			}
		}

		private void Update()
		{
			_nextListen -= Time.deltaTime;

			// While disconnected, the countdown is capped at 1 s and decremented twice per frame,
			// so rechecks come within about half a second instead of 10.
			if (!_connected)
			{
				if (_nextListen > 1f)
				{
					_nextListen = 1f;
				}

				_nextListen -= Time.deltaTime;
			}

			if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
				(!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
			{
				if (_nextListen <= 0f)
				{
					CheckConnection();
				}
			}
		}

		private void OnApplicationPause(bool pause)
		{
			NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn(isConnectedCallback, 1f);
		}

		public void CheckConnection()
		{
			// A probe is only started when the countdown has run out; the countdown is then reset
			// to the full interval so probes are not repeated every frame.
			if (_nextListen <= 0f)
			{
				NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn(isConnectedCallback, 1f);
				_nextListen = networkCheckInterval;
			}
		}

		private void isConnectedCallback(bool isConnect)
		{
			_nextListen = networkCheckInterval;
			PlatformDebugConsole.Print("isConnectedCallback Setting _connected to " + isConnect, false);

			// A failed probe is overridden when NetworkCommunication still reports itself online.
			if (isConnect == false && NetworkCommunication.Instance.isOnline)
			{
				isConnect = true;
			}

			UpdateStatus(isConnect);

			_connected = isConnect;
		}

		private void UpdateStatus(bool isConnect)
		{
			bool currentSceneIsValid = false;
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
			{
				currentSceneIsValid = PlatformPanelManager.Instance.currentScene == SCENE.MAIN || PlatformPanelManager.Instance.currentScene == SCENE.GAME;
			}
			else
			{
				currentSceneIsValid = SceneManager.Instance.currentScene == SCENE.MAIN || SceneManager.Instance.currentScene == SCENE.GAME;
			}

			if (currentSceneIsValid)
			{
				if (isConnect == false)
				{
					if (ForegroundManager.Instance.stripPanel.Online != null)
					{
						if (!ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.activeInHierarchy)
						{
							ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(true);
							ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(true);
							ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(true);
						}

						// The lock position is recomputed only when the ticket text length differs
						// from the last computed one; _ticketTextLength starts at 0.
						if (_ticketTextLength != ForegroundManager.Instance.stripPanel.Online.ticketSize.text.Length)
						{
							var ticketTransform = ForegroundManager.Instance.stripPanel.Online.ticketSize.GetComponent<RectTransform>();

							if (ticketTransform != null)
							{
								var lockTransform = ForegroundManager.Instance.stripPanel.Online.ticketLock.GetComponent<RectTransform>();

								if (lockTransform != null)
								{
									int fontSize = ForegroundManager.Instance.stripPanel.Online.ticketSize.fontSize;
									float worstCasePixelsPerChar = 0.625f;
									var modifiedText = ForegroundManager.Instance.stripPanel.Online.ticketSize.text;
									// Estimates the text width to place the lock. The base is 0.75
									// × fontSize, each "1" or "," adds 0.3125 × fontSize, and any
									// other character adds 0.625 × fontSize. For example, with
									// fontSize 40 and "1,250" the width is 30 + 12.5 + 12.5 + 25 +
									// 25 + 25 = 130, so x = -130, and the value is capped at 330.
									float currentPos = fontSize * (worstCasePixelsPerChar * 1.2f);
									_ticketTextLength = modifiedText.Length;

									for (int i = 0; i < modifiedText.Length; ++i)
									{
										if (modifiedText[i].Equals(string.Empty))
										{
											continue;
										}

										if (modifiedText[i].ToString().IndexOf("1") != -1 || modifiedText[i].ToString().IndexOf(",") != -1)
										{
											currentPos += fontSize * worstCasePixelsPerChar * 0.5f;
										}
										else
										{
											currentPos += fontSize * worstCasePixelsPerChar;
										}
									}

									if (currentPos > 330)
									{
										currentPos = 330;
									}

									lockTransform.anchoredPosition = new Vector2(-currentPos, lockTransform.anchoredPosition.y);
								}
							}
						}
					}
				}
				else if (ForegroundManager.Instance.stripPanel.Online != null && ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.activeInHierarchy)
				{
					ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(false);
					ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(false);
					ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Marks the connection as good and postpones the next probe by the full interval.
		/// </summary>
		public void RecordSuccessfulCall()
		{
			_nextListen = networkCheckInterval;
			PlatformDebugConsole.Print("RecordSuccessfulCall setting _connected to true", false);
			UpdateStatus(true);
			_connected = true;
		}

		public void RecordFailedCallToDb()
		{
			_connected = false;
			IsNetworkReachable(true);
		}

		/// <summary>
		/// Reachability only tells whether the device has a network type available, and the result
		/// overwrites the stored connection state.
		/// </summary>
		private bool IsNetworkReachable(bool updateStrip = false)
		{
			bool isReachable = Application.internetReachability != NetworkReachability.NotReachable;
			_connected = isReachable;

			if (updateStrip)
			{
				UpdateStatus(_connected);
			}

			return isReachable;
		}

		/// <summary>
		/// Trusts a connected state without checking; only a disconnected state is rechecked
		/// against device reachability.
		/// </summary>
		public bool AbleToConnectWithNetwork(bool updateStrip = false)
		{
			if (_connected)
			{
				return true;
			}
			return IsNetworkReachable(updateStrip);
		}
	}
}
