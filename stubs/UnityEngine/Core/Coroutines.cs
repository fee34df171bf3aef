// Stand-in for the Unity engine's coroutines and yield instructions, resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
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

    /// <summary>
    /// Unlike Unity's, this class is a YieldInstruction, not a CustomYieldInstruction, so it is no
    /// IEnumerator and has no keepWaiting to poll; the coroutine code waits on it by time instead.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, FixedUpdate, EndOfFrame }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait phase;
        int readyFrame;
        int readyFixedStep;
        Func<bool> until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        internal bool ReadyIn(Wait current)
        {
            if (current != phase || Time.frameCount < readyFrame) return false;
            if (phase == Wait.FixedUpdate && Time.fixedStepCount < readyFixedStep) return false;
            return until == null || until();
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        internal void Advance()
        {
            while (!done)
            {
                if (stack.Count == 0)
                {
                    done = true;
                    return;
                }
                var top = stack.Peek();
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
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                var current = top.Current;
                var nested = current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                SetWait(current);
                return;
            }
        }

        void SetWait(object current)
        {
            phase = Wait.Frame;
            readyFrame = Time.frameCount + 1;
            until = null;
            float now = Time.time;
            float realNow = Time.realtimeSinceStartup;
            var seconds = current as WaitForSeconds;
            var realtime = current as WaitForSecondsRealtime;
            var other = current as Coroutine;
            var operation = current as AsyncOperation;
            if (seconds != null)
            {
                until = () => Time.time >= now + seconds.seconds;
            }
            else if (realtime != null)
            {
                until = () => Time.realtimeSinceStartup >= realNow + realtime.seconds;
            }
            else if (other != null)
            {
                readyFrame = Time.frameCount;
                until = () => other.done;
            }
            else if (operation != null)
            {
                readyFrame = Time.frameCount;
                until = () => operation.isDone;
            }
            else if (current is WaitForEndOfFrame)
            {
                phase = Wait.EndOfFrame;
                readyFrame = Time.frameCount;
            }
            else if (current is WaitForFixedUpdate)
            {
                phase = Wait.FixedUpdate;
                readyFrame = 0;
                readyFixedStep = Time.fixedStepCount + 1;
            }
        }
    }
}
