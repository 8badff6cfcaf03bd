// Stand-in for Unity's UnityEngine.Coroutine (headless; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A running coroutine; resumed by the frame loop as its yielded value says.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        double _resumeTime;
        int _resumeFrame;
        object _waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        /// <summary>
        /// Whether the coroutine may go on now.
        /// </summary>
        internal bool Ready()
        {
            if (done || Time._frameCount < _resumeFrame || Time._time + 1e-6 < _resumeTime)
            {
                return false;
            }
            if (_waitFor is Coroutine co)
            {
                return co.done;
            }
            if (_waitFor is AsyncOperation op)
            {
                return op.isDone;
            }
            return true;
        }

        internal void Resume()
        {
            _waitFor = null;
            _resumeTime = 0;
            while (!done)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    done = _stack.Count == 0;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _resumeFrame = Time._frameCount + 1;
                if (y is WaitForSeconds w)
                {
                    _resumeTime = Time._time + w._seconds;
                }
                else
                {
                    _waitFor = y;
                }
                return;
            }
        }
    }
}
