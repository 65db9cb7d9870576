// Stand-in for Unity's coroutine machinery: Coroutine, the yield instructions and AsyncOperation, resumed by EngineHost's frame phases.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            None,
            Frame,
            Seconds,
            Operation,
            EndOfFrame,
            FixedUpdate,
            Routine
        }

        internal static readonly List<Coroutine> all = new List<Coroutine>();
        private static int yieldSerial;

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal bool finished;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private Wait wait;
        private int waitFrame;
        private int waitSerial;
        private double waitUntil;
        private AsyncOperation operation;
        private Coroutine awaited;
        private List<Coroutine> waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Resume()
        {
            wait = Wait.None;
            while (!finished)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.ReportException(e);
                    Stop();
                    return;
                }
                if (finished)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other)
                {
                    if (other.finished)
                    {
                        continue;
                    }
                    awaited = other;
                    if (other.waiters == null)
                    {
                        other.waiters = new List<Coroutine>();
                    }
                    other.waiters.Add(this);
                    SetWait(Wait.Routine);
                    return;
                }
                if (yielded is AsyncOperation op)
                {
                    if (op.isDone)
                    {
                        continue;
                    }
                    operation = op;
                    SetWait(Wait.Operation);
                    return;
                }
                if (yielded is WaitForSeconds seconds)
                {
                    waitUntil = Time.preciseTime + seconds.seconds;
                    SetWait(Wait.Seconds);
                    return;
                }
                SetWait(yielded is WaitForEndOfFrame ? Wait.EndOfFrame : yielded is WaitForFixedUpdate ? Wait.FixedUpdate : Wait.Frame);
                return;
            }
        }

        private void SetWait(Wait kind)
        {
            wait = kind;
            waitFrame = Time.frameCount;
            waitSerial = ++yieldSerial;
        }

        internal void Stop()
        {
            if (finished)
            {
                return;
            }
            finished = true;
            stack.Clear();
            owner.coroutines.Remove(this);
            if (waiters == null)
            {
                return;
            }
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.finished && waiter.wait == Wait.Routine && ReferenceEquals(waiter.awaited, this))
                {
                    waiter.awaited = null;
                    waiter.Resume();
                }
            }
            waiters = null;
        }

        internal static void RunFramePhase()
        {
            int start = yieldSerial;
            int frame = Time.frameCount;
            foreach (Coroutine c in all.ToArray())
            {
                if (c.finished || c.waitSerial > start)
                {
                    continue;
                }
                bool ready = c.wait == Wait.Frame && c.waitFrame < frame
                    || c.wait == Wait.Seconds && c.waitFrame < frame && Time.preciseTime >= c.waitUntil
                    || c.wait == Wait.Operation && c.operation.isDone;
                if (ready)
                {
                    c.Resume();
                }
            }
        }

        internal static void RunPhase(Wait kind)
        {
            int start = yieldSerial;
            foreach (Coroutine c in all.ToArray())
            {
                if (!c.finished && c.wait == kind && c.waitSerial <= start)
                {
                    c.Resume();
                }
            }
        }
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

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private double until = -1;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0)
                {
                    until = Time.preciseRealtime + seconds;
                }
                if (Time.preciseRealtime < until)
                {
                    return true;
                }
                until = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> onCompleted;
        private bool done;
        private bool ready;
        private bool allowActivation = true;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            // Jumps from 0 to 0.9 when marked ready and to 1 when done, unlike Unity, which
            // reports progress rising gradually while an operation loads.
            get { return done ? 1f : ready ? 0.9f : 0f; }
        }

        public bool allowSceneActivation
        {
            get { return allowActivation; }
            set { allowActivation = value; }
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done)
                {
                    value(this);
                }
                else
                {
                    onCompleted += value;
                }
            }
            remove { onCompleted -= value; }
        }

        internal void MarkReady()
        {
            ready = true;
        }

        internal void Complete()
        {
            if (done)
            {
                return;
            }
            done = true;
            Action<AsyncOperation> handlers = onCompleted;
            onCompleted = null;
            if (handlers == null)
            {
                return;
            }
            try
            {
                handlers(this);
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e);
            }
        }
    }
}
