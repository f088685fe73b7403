using System;
using System.Collections.Generic;
using SmartLocalization;

namespace TALNETRO
{
	public static class ExclusiveConstants
	{
		public const bool SINGLE_GAME_PLATFORM = true;
	}

	public static class Constants
	{
		public const string OS = "Android";
		public const string PLATFORM = "android";
		public const int VIDEO_TO_WATCH = 5;

		public static bool IS_SEND_CACHE_DATA = false;
		public static string FACEBOOK_TEXT = string.Empty;
		public static string TWITTER_TEXT = string.Empty;

		// Base URL of the game server, ending with '/'; each request appends its path.
		public static string SERVER_URL = Environment.GetEnvironmentVariable("BIGTIME_SERVER_URL") ?? "http://127.0.0.1:8642/";

		public static AdLists AD_LISTS = new AdLists();

		// Popup texts live in Resources/Language.en.json under "TALNETRO.Popup.<key>".
		public static string GetSimpleInfo(string key)
		{
			return LanguageManager.Instance.GetTextValue("TALNETRO.Popup." + key);
		}

		public static string GetSpecialInfo(string key)
		{
			return LanguageManager.Instance.GetTextValue("TALNETRO.Popup." + key);
		}

		public static string GetInfo(string key)
		{
			return LanguageManager.Instance.GetTextValue("TALNETRO.Popup." + key);
		}
	}

	// Game numbers the server lists for a banner, and for a video (once per video).
	public class AdLists
	{
		public List<long> BannerGames = new List<long>();
		public List<long> VideoGames = new List<long>();

		public bool ShowBanner(long gameNumber)
		{
			return BannerGames.Contains(gameNumber);
		}

		public long CountVideo(long gameNumber)
		{
			return VideoGames.FindAll(n => n == gameNumber).Count;
		}
	}
}
