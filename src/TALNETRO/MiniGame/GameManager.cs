/*
 * Links the sling game to the platform. Start loads the saved level and tutorial flag, Update
 * marks the tutorial done and counts play time toward the next ad, and GameOver credits tickets,
 * saves, opens the game-over panel and asks for ads. Both values live in PlayerPrefs under the two
 * keys.
 */
using UnityEngine;

namespace TALNETRO.MiniGame
{
    public class GameManager : MonoBehaviour
    {
        private const string LEVEL_KEY = "BigTimeSlingLevel";
        private const string TUTORIAL_KEY = "BigTimeSlingTutorialComplete";

        public bool TutorialComplete;

        // The scene creates this object before the SlingGameManager one, so this Start runs
        // after SlingGameManager.Awake (level "1") and before SlingGameManager.Start (PrepareGame).
        private void Start()
        {
            SlingGameManager sling = Singleton<SlingGameManager>.Instance;
            // The level is kept as a plain int in PlayerPrefs and encrypted only in memory; a
            // first run starts at 1.
            sling.CurrentLevel.EncryptedVariable = PlayerPrefs.GetInt(LEVEL_KEY, 1).ToString();
            TutorialComplete = PlayerPrefs.GetInt(TUTORIAL_KEY, 0) == 1;
            sling.CurrentCharacterIndex = 0;
        }

        private void Update()
        {
            SlingGameManager sling = Singleton<SlingGameManager>.Instance;
            // Checking TutorialComplete first makes the save run once, on the first frame the step
            // reaches 2.
            if (!TutorialComplete && sling.CurrentTutorialStep >= 2)
            {
                TutorialComplete = true;
                SaveData();
            }

            if (sling.GameState == SlingGameManager.GameStates.Playing)
                MiniGameProperties.Instance.PlayingTimeSinceLastAd += Time.deltaTime;
        }

        public void SaveData()
        {
            PlayerPrefs.SetInt(LEVEL_KEY, Singleton<SlingGameManager>.Instance.CurrentLevel.GetDecryptedInt);
            PlayerPrefs.SetInt(TUTORIAL_KEY, TutorialComplete ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void GameOver()
        {
            // Tickets are stored as float text and the cast drops any fraction, so 3.7 gives 3; a
            // count of 0 skips the credit.
            int tickets = (int)Singleton<SlingGameManager>.Instance.CurrentTickets.GetDecryptedFloat;
            if (tickets > 0)
                ScoreManager.Instance.AddCredit("Sling", "game_over", tickets);
            SaveData();
            PanelManager.Instance.OpenPanel(PANEL.GAMEOVER);
            AdMediator.Instance.ShowAds();
        }

        public bool GameHasPriority()
        {
            return PanelManager.Instance.type == PANEL.NONE;
        }

        public bool InteractionAllowed()
        {
            return !ForegroundManager.Instance.isPopupShow && !ForegroundManager.Instance.isLoading;
        }
    }
}
