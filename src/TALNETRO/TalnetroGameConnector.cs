using UnityEngine;

namespace TALNETRO
{
    public class TalnetroGameConnector : MonoBehaviour
    {
        private static TalnetroGameConnector _instance;

        [SerializeField]
        private MiniGame.GameManager miniGameManager;

        public static TalnetroGameConnector Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(TalnetroGameConnector)) as TalnetroGameConnector;
                    if (_instance == null)
                        _instance = new GameObject("TalnetroGameConnector").AddComponent<TalnetroGameConnector>();
                }
                return _instance;
            }
        }

        public MiniGame.GameManager MiniGameManager
        {
            get
            {
                if (miniGameManager == null)
                    miniGameManager = FindObjectOfType(typeof(MiniGame.GameManager)) as MiniGame.GameManager;
                return miniGameManager;
            }
        }
    }
}
