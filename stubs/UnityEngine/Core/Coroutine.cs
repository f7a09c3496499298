// Stand-in for Unity's coroutines and yield instructions: the routine runs to its first yield at
// once, then resumes in the phase its yield names (Update, FixedUpdate, end of frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A routine moves forward only inside Coroutine.Step, which descends through nested
    /// enumerators until something other than an IEnumerator is yielded. Wait then records the
    /// phase and counter at that point, and Engine's pass for each phase asks IsDue before stepping
    /// again. The frame-count check in IsDue keeps a routine from resuming in the frame it yielded,
    /// and IsDue stops the routine once its owner is destroyed or inactive.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Waits while keepWaiting is true, checked once a frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, FixedUpdate, EndOfFrame }

        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private Phase _phase;
        private int _yieldedAt;
        private float _resumeAt;
        private Coroutine _waitCoroutine;
        private AsyncOperation _waitOperation;

        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            _owner.coroutines.Remove(this);
        }

        internal bool IsDue(Phase phase)
        {
            if (done || phase != _phase) return false;
            if (_owner.destroyed || !_owner.gameObject.activeInHierarchy)
            {
                Stop();
                return false;
            }
            switch (phase)
            {
                case Phase.FixedUpdate:
                    return Engine.FixedSteps > _yieldedAt;
                case Phase.EndOfFrame:
                    return Engine.EndOfFrames > _yieldedAt;
            }
            if (Time.frameCount <= _yieldedAt) return false;
            if (_waitCoroutine != null) return _waitCoroutine.done;
            if (_waitOperation != null) return _waitOperation.isDone;
            return Time.time >= _resumeAt;
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        internal void Step()
        {
            _waitCoroutine = null;
            _waitOperation = null;
            _resumeAt = float.NegativeInfinity;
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
                    Stop();
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                Wait(yielded);
                return;
            }
        }

        private void Wait(object yielded)
        {
            _phase = Phase.Update;
            _yieldedAt = Time.frameCount;
            switch (yielded)
            {
                case WaitForSeconds w:
                    _resumeAt = Time.time + w.seconds;
                    break;
                case WaitForFixedUpdate _:
                    _phase = Phase.FixedUpdate;
                    _yieldedAt = Engine.FixedSteps;
                    break;
                case WaitForEndOfFrame _:
                    _phase = Phase.EndOfFrame;
                    _yieldedAt = Engine.EndOfFrames;
                    break;
                case Coroutine c:
                    _waitCoroutine = c;
                    break;
                case AsyncOperation op:
                    _waitOperation = op;
                    break;
            }
        }
    }
}
