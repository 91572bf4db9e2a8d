// Stand-in for the Unity engine (UnityEngine): coroutines and the instructions they yield.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal object m_Waiting;
        internal float m_WaitUntil;
        internal int m_LastFrame = -1;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal System.Func<bool> m_IsDone;

        public bool isDone { get { return m_IsDone == null || m_IsDone(); } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, unlike Unity, which reports fractions while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
