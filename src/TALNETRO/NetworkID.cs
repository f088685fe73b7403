/*
 * Keeps the user ID, the access token, the app ID and the app token in PlayerPrefs. Whenever one
 * of them is set to blank or deleted, it records which methods did it. TrackEmptyKey takes those
 * method names from the stack trace and keeps them in static fields, and a non-empty assignment
 * clears the entry for that value. Before each request, NetworkRequest calls
 * RecordAnyIncorrectEmptyKey, which sends one analytics event for each recorded blanking together
 * with the request name.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Analytics;

namespace TALNETRO
{
	public class NetworkID
	{
		/// <summary>
		/// Call paths that last blanked each value; an empty string means no blanking is recorded.
		/// </summary>
		private static string _functionToSetBlankAppID = string.Empty;
		private static string _functionToSetBlankAppToken = string.Empty;
		private static string _functionToSetBlankAccessToken = string.Empty;

		public static string UserID
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeUserID", string.Empty);
			}
			set
			{
				// Blank user IDs are logged, but no field keeps their call path, so they never
				// reach analytics.
				if (string.IsNullOrEmpty(value))
				{
					TrackEmptyKey("BigTimeUserID");
				}

				PlayerPrefs.SetString("BigTimeUserID", value);
			}
		}

		public static string UserAccessToken
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					TrackEmptyKey("BigTimeUserAccessToken");
				}
				else
				{
					_functionToSetBlankAccessToken = string.Empty;
				}

				PlayerPrefs.SetString("BigTimeUserAccessToken", value);
			}
		}

		public static string AppID
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeAppID", string.Empty);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					TrackEmptyKey("BigTimeAppID");
				}
				else
				{
					_functionToSetBlankAppID = string.Empty;
				}

				PlayerPrefs.SetString("BigTimeAppID", value);
			}
		}

		public static string AppToken
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeAppToken", string.Empty);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					TrackEmptyKey("BigTimeAppToken");
				}
				else
				{
					_functionToSetBlankAppToken = string.Empty;
				}

				PlayerPrefs.SetString("BigTimeAppToken", value);
			}
		}

		/// <summary>
		/// Only the two user keys are handled; any other key is ignored.
		/// </summary>
		public static void DeleteID(string idKey)
		{
			switch (idKey)
			{
				case "BigTimeUserID":
					PlayerPrefs.DeleteKey("BigTimeUserID");
					TrackEmptyKey("BigTimeUserID");
					break;
				case "BigTimeUserAccessToken":
					PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
					TrackEmptyKey("BigTimeUserAccessToken");
					break;
			}
		}

		private static void TrackEmptyKey(string key)
		{
			string fxnNames = string.Empty;
			var trace = new StackTrace();
			if (trace != null && trace.GetFrame(1) != null)
			{
				var fxnCount = 0;
				// Frame 0 is this method and frame 1 is the setter or DeleteID, so names start at
				// frame 2. At most three are joined with "-", for example "Logout-OnClick-Invoke".
				for (int i = 2; i < trace.FrameCount; ++i)
				{
					if (fxnCount < 3)
					{
						fxnNames += trace.GetFrame(i).GetMethod().Name;
						fxnCount++;

						if (fxnCount < 3)
						{
							fxnNames += "-";
						}
					}
					else
					{
						break;
					}
				}
			}

			PlatformDebugConsole.Print(" ##### IT HAPPENED ##### " + key + " - " + fxnNames, true);

			if (key == "BigTimeUserAccessToken")
			{
				_functionToSetBlankAccessToken = fxnNames;
			}
			else if (key == "BigTimeAppToken")
			{
				_functionToSetBlankAppToken = fxnNames;
			}
			else if (key == "BigTimeAppID")
			{
				_functionToSetBlankAppID = fxnNames;
			}
		}

		/// <summary>
		/// Sent records are not cleared, so every later request sends the same events again until a
		/// non-empty value is stored.
		/// </summary>
		public static void RecordAnyIncorrectEmptyKey(string networkCall)
		{
			if (!string.IsNullOrEmpty(_functionToSetBlankAccessToken))
			{
				Analytics.CustomEvent("BigTimeUserAccessToken-EmptyNull", new Dictionary<string, object>
				{
					{ "From_Function", _functionToSetBlankAccessToken },
					{ "NetworkCall", networkCall },
					{ "CallWithPath", networkCall + " | " + _functionToSetBlankAccessToken }
				});
			}

			if (!string.IsNullOrEmpty(_functionToSetBlankAppToken))
			{
				Analytics.CustomEvent("BigTimeAppToken-EmptyNull", new Dictionary<string, object>
				{
					{ "From_Function", _functionToSetBlankAppToken },
					{ "NetworkCall", networkCall },
					{ "CallWithPath", networkCall + " | " + _functionToSetBlankAppToken }
				});
			}

			if (!string.IsNullOrEmpty(_functionToSetBlankAppID))
			{
				Analytics.CustomEvent("BigTimeAppID-EmptyNull", new Dictionary<string, object>
				{
					{ "From_Function", _functionToSetBlankAppID },
					{ "NetworkCall", networkCall },
					{ "CallWithPath", networkCall + " | " + _functionToSetBlankAppID }
				});
			}
		}
	}
}
