/*
 * Three concrete requests built on NetworkRequest: fetching asset-bundle information with version
 * checks, confirming that bundles were loaded, and fetching ad data. Each one adds its own form
 * fields in Initialize and maps response codes to success callbacks, popups or retries. All three
 * override the offline handling to report failure with false instead of showing the base class's
 * no-internet popup.
 */
using System.Security.Cryptography;

using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class GetAssetBundle : NetworkRequest
	{
		public GetAssetBundle(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
			AddField("cv", "0");
			AddField("platform", Constants.PLATFORM);
		}

		/// <summary>
		/// Code 0 is success. Code 1 means a newer version exists: one popup callback continues
		/// with the data, and the other resets data and opens the store. Any other code retries.
		/// </summary>
		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else if (_responseCode == 1)
			{
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_AVAILABLE, Constants.GetSpecialInfo("version_available"), null, null,
					data =>
					{
						if (OnCallSucceed != null)
						{
							OnCallSucceed(_restType, _responseData);
						}
					},
					data =>
					{
						NetworkCommunication.Instance.ResetAllData(true);
						OpenAppStore.Open("YOUR_APP_STORE_ID", "YOUR_PACKAGE_NAME");
					}, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
			}
			else
			{
				RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
			// Code 2 on a 412 means an update is required, so the popup's only action resets data
			// and opens the store.
			if (_responseCode == 2)
			{
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_NEED, Constants.GetSpecialInfo("version_need"), null, null,
					data =>
					{
						NetworkCommunication.Instance.ResetAllData(true);
						OpenAppStore.Open("YOUR_APP_STORE_ID", "YOUR_PACKAGE_NAME");
					}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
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
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}

	public class AssetBundleLoaded : NetworkRequest
	{
		public AssetBundleLoaded(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize() { }

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				// The persisted flag records the successful confirmation before subscribers are
				// notified.
				PlayerPrefs.SetInt("BigTimeBundleLoaded", 1);
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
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
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}

	public class GetTalnetroAds : NetworkRequest
	{
		public GetTalnetroAds(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
			AddField("talnetroAdIds", TalnetroAdsManager.Instance.GetAdIdsStringList());
		}

		protected override void ResponseStatus200()
		{
			// When the code is 0 but nobody is subscribed, nothing happens: there is no callback
			// and no retry.
			if (_responseCode == 0 && OnCallSucceed != null)
			{
				OnCallSucceed(_restType, _responseData);
			}
			else if (_responseCode != 0)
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
			RetryCall();
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
