// Stand-in for Unity's UnityEngine.Coroutine (headless; see README).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A running coroutine; resumed by the frame loop as its yielded value says.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal bool done;
        readonly IEnumerator _routine;
        double _resumeTime;
        int _resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routine = routine;
        }

        /// <summary>
        /// Whether the coroutine may go on now: on a later frame, its WaitForSeconds over.
        /// </summary>
        internal bool Ready()
        {
            return !done && Time._frameCount >= _resumeFrame && Time._time + 1e-6 >= _resumeTime;
        }

        /// <summary>
        /// Runs to the next yield (the callers yield null or WaitForSeconds); an exception ends it, logged.
        /// </summary>
        internal void Resume()
        {
            try
            {
                done = !_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
            }
            _resumeFrame = Time._frameCount + 1;
            _resumeTime = _routine.Current is WaitForSeconds w ? Time._time + w._seconds : 0;
        }
    }
}
