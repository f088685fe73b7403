/*
 * Small platform services, mostly kept in PlayerPrefs. They cover a debug log wrapper, a number
 * formatter, profile values and the ticket balance. There are also coroutine timers, Facebook
 * sign-out and sharing, store links and ad settings. Most are static classes or hold one static
 * readonly instance; TimeManager and MiniGameProperties come from Singleton. Saved values sit
 * under fixed PlayerPrefs keys, so renaming a key loses what was stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Facebook.Unity;
using UnityEngine;

namespace TALNETRO
{
	public static class PlatformDebugConsole
	{
		public static void Print(string text, bool isError)
		{
			if (isError)
			{
				Debug.LogError(text);
			}
			else
			{
				Debug.Log(text);
			}
		}
	}

	public static class Conversion
	{
		public static string AddCommas(long number)
		{
			// Invariant grouping, whatever the device culture: 1234567 becomes "1,234,567" and 0
			// stays "0".
			return number.ToString("#,0", CultureInfo.InvariantCulture);
		}
	}

	public static class PlayerProfile
	{
		public static class Level
		{
			// The encrypted number of the next game.
			public static string Number
			{
				// Until set, a read returns the encryption of "1" under the fixed game keys, so
				// readers always get ciphertext; the default is not stored.
				get { return PlayerPrefs.GetString("BigTimeLevelNumber", Encryption.Encrypt("GAME_ID_KEY_PLACEHOLDER", "CLIENT_IV_PLACEHOLDER", "1")); }
				set { PlayerPrefs.SetString("BigTimeLevelNumber", value); }
			}
		}

		public static string CharityID
		{
			get { return PlayerPrefs.GetString("BigTimeCharityID", string.Empty); }
			set { PlayerPrefs.SetString("BigTimeCharityID", value); }
		}

		public static string notificationString
		{
			get { return PlayerPrefs.GetString("BigTimeNotificationString", string.Empty); }
			set { PlayerPrefs.SetString("BigTimeNotificationString", value); }
		}

		public static bool IsTutorialViewed
		{
			// Only the stored int 1 counts as viewed; a missing key reads as 0.
			get { return PlayerPrefs.GetInt("BigTimeTutorialViewed", 0) == 1; }
			set { PlayerPrefs.SetInt("BigTimeTutorialViewed", value ? 1 : 0); }
		}
	}

	public class ScoreManager
	{
		public static readonly ScoreManager Instance = new ScoreManager();

		// The player's ticket balance.
		public long Tickets
		{
			// Parsed on every read; a missing key gives "0" and so 0.
			get { return long.Parse(PlayerPrefs.GetString("BigTimeTickets", "0")); }
		}

		public void AddCredit(string source, string eventName, int amount, int extra = 0)
		{
			// Kept as a string so a long fits, since PlayerPrefs stores only int, float and
			// string; a balance of 40 plus 5 saves "45".
			long balance = Tickets + amount;
			PlayerPrefs.SetString("BigTimeTickets", balance.ToString());
			PlatformDebugConsole.Print("AddCredit " + source + "/" + eventName + ": " + amount + ", tickets " + balance, false);

			StripOnline online = ForegroundManager.Instance.stripPanel.Online;
			// The label is refreshed only when the scene assigned the strip's text; otherwise only
			// the saved balance changes.
			if (online != null && online.ticketSize != null)
			{
				online.ticketSize.text = Conversion.AddCommas(balance);
			}
		}
	}

	public class Pot
	{
		public string PotId;
	}

	public class Pots
	{
		public Pot CurrentPot = new Pot();
		public long AvgTicket;

		public static readonly Pots Instance = new Pots();
	}

	public class TimeManager : Singleton<TimeManager>
	{
		public void AddTimer(IEnumerator routine)
		{
			StartCoroutine(routine);
		}

		/// <summary>
		/// Unity stops the routine only when given the same IEnumerator instance that was passed to
		/// AddTimer.
		/// </summary>
		public void StopTimer(IEnumerator routine)
		{
			StopCoroutine(routine);
		}
	}

	public class FacebookManager
	{
		public static readonly FacebookManager Instance = new FacebookManager();

		// The Facebook session expired: sign out and send the player to the login choice.
		public void FBTokenExpiration(bool isSwitching = false)
		{
			FB.LogOut();
			NetworkCommunication.Instance.ResetAllData(true);

			// From the main scene only the panel changes; from any other scene the scene switches
			// to main with that panel.
			if (PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
			{
				PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
			}
			else
			{
				PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
			}
		}

		public void ShareUsOnFacebook(string imageUrl, string message, string title, string link)
		{
			FB.ShareLink(new Uri(link), title, message, new Uri(imageUrl));
		}
	}

	public static class OpenAppStore
	{
		public static void Open(string appId, string package)
		{
			// PLATFORM is the constant "android", so the Play Store link with the package name is
			// opened.
			if (Constants.PLATFORM == "android")
			{
				Application.OpenURL("https://play.google.com/store/apps/details?id=" + package);
			}
			else
			{
				Application.OpenURL("https://itunes.apple.com/app/id" + appId);
			}
		}
	}

	public class TalnetroAdsManager
	{
		public List<string> AdIds = new List<string>();

		public static readonly TalnetroAdsManager Instance = new TalnetroAdsManager();

		public string GetAdIdsStringList()
		{
			// Joins without spaces: ["a", "b"] gives "a,b" and an empty list gives an empty
			// string.
			return string.Join(",", AdIds);
		}
	}

	public class TalnetroFreeStuffManager
	{
		public List<string> Ids = new List<string>();

		public static readonly TalnetroFreeStuffManager Instance = new TalnetroFreeStuffManager();

		public string GetIdsStringList()
		{
			return string.Join(",", Ids);
		}
	}

	public class MiniGameProperties : Singleton<MiniGameProperties>
	{
		public List<string> BannerMediation = new List<string>();
		public bool ForcedAds = true;
		public float AdInterval = 0f;
		public bool OnlyInterstitials = false;

		// Seconds of play since the last ad; the game adds to it while a game is played.
		public float PlayingTimeSinceLastAd;

		public List<string> GetBannerMediationList()
		{
			return BannerMediation;
		}

		public bool CanShowForcedAds()
		{
			return ForcedAds;
		}

		public float GetAdInterval()
		{
			return AdInterval;
		}

		public bool ShowOnlyInterstitials()
		{
			return OnlyInterstitials;
		}
	}
}
