// Stand-in for the Unity engine (UnityEngine): coroutine handles and yield instructions. Not the real engine; it lets the game's code run.
using System.Collections;

namespace UnityEngine
{
    // Handle returned by StartCoroutine; the host loop (Host) drives it.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal double resumeAt;
        internal long yieldUpdate;
        internal long yieldFixed;
        internal long yieldEndOfFrame;
        internal bool done;
        internal Coroutine waiter;
        internal Coroutine implicitChild;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
