// Stand-in for Unity's coroutines and yield instructions, resumed by the engine stand-in's frame loop.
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

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }


    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }


    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < until; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool finished;
        internal object waitingOn;
        internal float resumeAt;
        internal int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            owner.coroutines.Add(c);
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.finished)
            {
                c.Stop();
                running.Remove(c);
                return;
            }
            object y = c.routine.Current;
            c.waitingOn = y;
            c.resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            else if (y is IEnumerator nested && !(y is CustomYieldInstruction)) c.waitingOn = Start(c.owner, nested);
        }

        static bool Ready(Coroutine c, bool fixedPhase)
        {
            object y = c.waitingOn;
            if (y is WaitForFixedUpdate) return fixedPhase;
            if (fixedPhase || Time.frameCount < c.resumeFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeAt;
            if (y is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (y is Coroutine child) return child.finished;
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over, in the fixed or the frame phase.</summary>
        public static void Resume(bool fixedPhase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.finished)
                {
                    running.Remove(c);
                    continue;
                }
                if (Ready(c, fixedPhase)) Advance(c);
            }
        }
    }
}
