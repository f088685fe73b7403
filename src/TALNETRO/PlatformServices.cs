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
			get { return PlayerPrefs.GetInt("BigTimeTutorialViewed", 0) == 1; }
			set { PlayerPrefs.SetInt("BigTimeTutorialViewed", value ? 1 : 0); }
		}
	}

	public class ScoreManager
	{
		private static ScoreManager _instance;

		public static ScoreManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new ScoreManager();
				return _instance;
			}
		}

		// The player's ticket balance.
		public long Tickets
		{
			get { return long.Parse(PlayerPrefs.GetString("BigTimeTickets", "0")); }
		}

		public void AddCredit(string source, string eventName, int amount, int extra = 0)
		{
			long balance = Tickets + amount;
			PlayerPrefs.SetString("BigTimeTickets", balance.ToString());
			PlatformDebugConsole.Print("AddCredit " + source + "/" + eventName + ": " + amount + ", tickets " + balance, false);

			StripOnline online = ForegroundManager.Instance.stripPanel.Online;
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
		private static Pots _instance;

		public Pot CurrentPot = new Pot();
		public long AvgTicket;

		public static Pots Instance
		{
			get
			{
				if (_instance == null)
					_instance = new Pots();
				return _instance;
			}
		}
	}

	public class TimeManager : Singleton<TimeManager>
	{
		public void AddTimer(IEnumerator routine)
		{
			StartCoroutine(routine);
		}

		public void StopTimer(IEnumerator routine)
		{
			StopCoroutine(routine);
		}
	}

	public class FacebookManager
	{
		private static FacebookManager _instance;

		public static FacebookManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new FacebookManager();
				return _instance;
			}
		}

		// The Facebook session expired: sign out and send the player to the login choice.
		public void FBTokenExpiration(bool isSwitching = false)
		{
			FB.LogOut();
			AccessToken.CurrentAccessToken = null;
			NetworkID.DeleteID("BigTimeUserID");
			NetworkID.DeleteID("BigTimeUserAccessToken");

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
		private static TalnetroAdsManager _instance;

		public List<string> AdIds = new List<string>();

		public static TalnetroAdsManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new TalnetroAdsManager();
				return _instance;
			}
		}

		public string GetAdIdsStringList()
		{
			return string.Join(",", AdIds);
		}
	}

	public class TalnetroFreeStuffManager
	{
		private static TalnetroFreeStuffManager _instance;

		public List<string> Ids = new List<string>();

		public static TalnetroFreeStuffManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new TalnetroFreeStuffManager();
				return _instance;
			}
		}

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
