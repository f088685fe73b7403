/*
 * Gathers network helpers. It gives a reachability flag and the device id, and sends a backup
 * report run as a TimeManager coroutine. It also probes the server URL with a timeout, and signs
 * out by deleting stored ids and the Facebook token. A full restart also clears isSessionExpired
 * and returns to the intro scene.
 */
using System;
using System.Collections;
using Facebook.Unity;
using LanlaTix;
using UnityEngine;

namespace TALNETRO
{
	public class NetworkCommunication : Singleton<NetworkCommunication>
	{
		public bool isSessionExpired;

		// The device has a network.
		public bool isOnline
		{
			get { return Application.internetReachability != NetworkReachability.NotReachable; }
		}

		public string GetUniqueIdentifier()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		// Reports a failed call to the server's backup path.
		public void SecondaryBackup(string issue)
		{
			RestBackup request = new RestBackup(REST.BACKUP, Constants.SERVER_URL + "backup", issue);
			request.Start();

			// A request whose fields check as empty is logged as an error and never handed to
			// TimeManager.
			if (request.CheckNullAndEmpty())
			{
				PlatformDebugConsole.Print("SecondaryBackup not sent, a field is empty: " + issue, true);
				return;
			}

			TimeManager.Instance.AddTimer(request.WaitForRequest());
		}

		public void CheckConnectionWithCallbackAndReturn(Action<bool> callback, float timeout)
		{
			TimeManager.Instance.AddTimer(CheckConnection(callback, timeout));
		}

		private IEnumerator CheckConnection(Action<bool> callback, float timeout)
		{
			float time = 0f;

			using (WWW www = new WWW(Constants.SERVER_URL))
			{
				// Stops on completion, on an error or once summed frame times reach timeout. A
				// timeout reports false because isDone is still false; with timeout 5 at 60 fps
				// that is about 300 frames.
				while (!www.isDone && string.IsNullOrEmpty(www.error) && time < timeout)
				{
					time += Time.deltaTime;
					yield return null;
				}

				callback(www.isDone && string.IsNullOrEmpty(www.error));
			}
		}

		// Forgets the signed-in user.
		public void ResetAllData(bool resetAll)
		{
			NetworkID.DeleteID("BigTimeUserID");
			NetworkID.DeleteID("BigTimeUserAccessToken");
			AccessToken.CurrentAccessToken = null;
		}

		public void ReConnectionCallback(bool isConnected)
		{
			isSessionExpired = false;
		}

		public void DestroyAllObjectsAndReStart(bool restart)
		{
			ResetAllData(true);
			isSessionExpired = false;
			PlatformPanelManager.Instance.SwitchScene(SCENE.INTRO, PANEL.NONE);
		}
	}
}
