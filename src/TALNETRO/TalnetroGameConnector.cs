/*
 * Returns the scene's MiniGame.GameManager from the serialized field or, when that is empty, from
 * a scene-wide search whose result is cached; a failed search repeats on the next read.
 */
using UnityEngine;

namespace TALNETRO
{
    public class TalnetroGameConnector : Singleton<TalnetroGameConnector>
    {
        [SerializeField]
        private MiniGame.GameManager miniGameManager;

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
