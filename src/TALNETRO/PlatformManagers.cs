/*
 * Minimal platform managers keep the current scene, panel and popup as plain fields and log
 * changes rather than loading anything. PanelManager remembers the outgoing panel type on each
 * open. PlatformPanelManager records the scene and then opens the panel. ForegroundManager hands
 * each closed popup's type name to the callback of the button pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
	public class Panel
	{
		public PANEL type;
	}

	public class PanelManager : Singleton<PanelManager>
	{
		public PANEL type = PANEL.NONE;
		public PANEL lastType = PANEL.NONE;
		public Panel lastPanel;

		public void OpenPanel(PANEL panel)
		{
			// lastType takes the outgoing type before it is replaced; opening the same panel twice
			// makes both equal.
			lastType = type;
			type = panel;
			// A fresh Panel each call, so anyone holding the previous lastPanel keeps its earlier
			// type.
			lastPanel = new Panel { type = panel };
			PlatformDebugConsole.Print("Panel " + panel, false);
		}
	}

	public class PlatformPanelManager : Singleton<PlatformPanelManager>
	{
		public SCENE currentScene = SCENE.MAIN;

		public void SwitchScene(SCENE scene, PANEL panel)
		{
			PlatformDebugConsole.Print("Scene " + scene, false);
			currentScene = scene;
			PanelManager.Instance.OpenPanel(panel);
		}

		public void CheckFirstTimeTutorial()
		{
			// Switches only while the stored flag is not 1; this method does not set the flag, so
			// repeated calls switch again each time.
			if (!PlayerProfile.IsTutorialViewed)
			{
				SwitchScene(SCENE.GAME, PANEL.NONE);
			}
		}
	}

	// The multi-game platform's scene manager; in this single-game app it forwards to PlatformPanelManager.
	public class SceneManager : Singleton<SceneManager>
	{
		public GameInfo gameInfo = new GameInfo();

		public bool IsSlot
		{
			get { return false; }
		}

		public SCENE currentScene
		{
			get { return PlatformPanelManager.Instance.currentScene; }
		}

		public void SwitchScene(SCENE scene, PANEL panel)
		{
			PlatformPanelManager.Instance.SwitchScene(scene, panel);
		}

		public void CheckFirstTimeTutorial()
		{
			PlatformPanelManager.Instance.CheckFirstTimeTutorial();
		}
	}

	public class Popup
	{
		public POPUP type;
		public string text;
		public string title;
		public Action<string> okCallback;
		public Action<string> cancelCallback;
	}

	// The strip's online part, set by the scene.
	[Serializable]
	public class StripOnline
	{
		public GameObject noConnectionAlert1;
		public GameObject noConnectionAlert2;
		public GameObject ticketLock;
		public Text ticketSize;
	}

	[Serializable]
	public class StripPanel
	{
		public StripOnline Online;
	}

	public class ForegroundManager : Singleton<ForegroundManager>
	{
		public StripPanel stripPanel = new StripPanel();
		public bool isLoading;

		// The popup showing now (null when none); popups opened meanwhile wait in the queue.
		public Popup popup;
		private Queue<Popup> _waiting = new Queue<Popup>();

		public bool isPopupShow
		{
			get { return popup != null; }
		}

		public void HideLoader()
		{
			isLoading = false;
		}

		public void OpenPopupSimple(POPUP type, string text, long[] values, string[] strValues, Action<string> okCallback, Action<string> cancelCallback = null, TextAnchor anchor = TextAnchor.UpperCenter, BUTTON_NUM buttons = BUTTON_NUM.NONE)
		{
			// Only type, text and the two callbacks are kept; values, strValues, anchor and
			// buttons are not read here.
			Open(new Popup { type = type, text = text, okCallback = okCallback, cancelCallback = cancelCallback });
		}

		public void OpenPopupSpecial(POPUP type, string text, long[] values, string[] strValues, Action<string> okCallback, Action<string> cancelCallback = null, TextAnchor anchor = TextAnchor.UpperCenter, BUTTON_NUM buttons = BUTTON_NUM.NONE)
		{
			if (strValues != null && strValues.Length > 0)
			{
				// strValues fill {0}, {1} and so on in text: "Won {0} of {1}" with ["3", "5"]
				// becomes "Won 3 of 5". An index beyond the array makes string.Format throw
				// FormatException.
				text = string.Format(text, strValues);
			}
			Open(new Popup { type = type, text = text, okCallback = okCallback, cancelCallback = cancelCallback });
		}

		public void OpenPopup1Btn(POPUP type, string message, string title, string buttonText, Action<string> callback, TextAnchor anchor = TextAnchor.UpperCenter)
		{
			Open(new Popup { type = type, text = message, title = title, okCallback = callback });
		}

		public void OpenPopup2Btn(POPUP type, string message, string title, string button1, string button2, Action<string> callback1, Action<string> callback2, TextAnchor anchor = TextAnchor.UpperCenter)
		{
			Open(new Popup { type = type, text = message, title = title, okCallback = callback1, cancelCallback = callback2 });
		}

		// The popup's first button.
		public void ClickOk()
		{
			// With no popup showing, a click does nothing.
			if (popup != null)
			{
				Close(popup.okCallback);
			}
		}

		// The popup's second button; a popup without one closes as with OK.
		public void ClickCancel()
		{
			if (popup != null)
			{
				Close(popup.cancelCallback ?? popup.okCallback);
			}
		}

		private void Open(Popup next)
		{
			if (popup != null)
			{
				_waiting.Enqueue(next);
				return;
			}
			Show(next);
		}

		private void Show(Popup next)
		{
			popup = next;
			PlatformDebugConsole.Print("Popup " + next.type + ": " + next.text, false);
		}

		private void Close(Action<string> callback)
		{
			// The type is read before popup is cleared, because the callback runs after the field
			// has moved on to the next popup.
			POPUP type = popup.type;
			popup = null;

			// The next queued popup is shown before the callback runs. A callback that opens a
			// popup therefore finds one already showing, and its popup joins the end of the queue.
			if (_waiting.Count > 0)
			{
				Show(_waiting.Dequeue());
			}

			if (callback != null)
			{
				// Callbacks get the POPUP name, such as "NO_INTERNET", not which button was
				// pressed.
				callback(type.ToString());
			}
		}
	}
}
