// A small replacement, written for this project, for the coroutine part of the routine library
// the code uses: routines hosted by a MonoBehaviour and stepped once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BeauRoutine
{
    public enum RoutinePhase
    {
        Update,
        RealtimeUpdate
    }

    /// <summary>
    /// Handle to a running routine; default holds none.
    /// </summary>
    public struct Routine
    {
        private RoutineRunner.Entry m_Entry;

        /// <summary>
        /// Starts a routine; it takes its first step in the next frame's Update.
        /// </summary>
        static public Routine Start(MonoBehaviour inHost, IEnumerator inRoutine)
        {
            return new Routine() { m_Entry = RoutineRunner.Add(inHost, inRoutine) };
        }

        /// <summary>
        /// Stops the routine this handle holds, then starts the given one in its place.
        /// </summary>
        public Routine Replace(MonoBehaviour inHost, IEnumerator inRoutine)
        {
            Stop();
            this = Start(inHost, inRoutine);
            return this;
        }

        public void Stop()
        {
            if (m_Entry != null)
                m_Entry.Fiber.Stop();
        }

        public bool Exists()
        {
            return m_Entry != null && !m_Entry.Fiber.Done;
        }

        /// <summary>
        /// Both phases step with the frame's delta, since the engine here has no time scale.
        /// </summary>
        public Routine SetPhase(RoutinePhase inPhase)
        {
            return this;
        }

        public IEnumerator Wait()
        {
            RoutineRunner.Entry entry = m_Entry;
            while (entry != null && !entry.Fiber.Done)
                yield return null;
        }

        static public implicit operator bool(Routine inRoutine)
        {
            return inRoutine.Exists();
        }

        /// <summary>
        /// Steps every branch each frame and ends when all have ended; null branches are skipped.
        /// </summary>
        static public IEnumerator Combine(IEnumerable<IEnumerator> inRoutines)
        {
            return new CombineEnumerator(inRoutines);
        }

        private sealed class CombineEnumerator : IEnumerator, IDisposable
        {
            private readonly List<Fiber> m_Branches = new List<Fiber>();

            public CombineEnumerator(IEnumerable<IEnumerator> inRoutines)
            {
                foreach (IEnumerator routine in inRoutines)
                {
                    if (routine != null)
                        m_Branches.Add(new Fiber(routine));
                }
            }

            public object Current { get { return null; } }

            public bool MoveNext()
            {
                bool bRunning = false;
                foreach (Fiber branch in m_Branches)
                    bRunning |= branch.Step();
                return bRunning;
            }

            public void Dispose()
            {
                foreach (Fiber branch in m_Branches)
                    branch.Stop();
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// Steps a stack of enumerators: yielding null waits a frame, yielding an IEnumerator runs it
    /// nested from at once, yielding an AsyncOperation waits until it is done.
    /// </summary>
    internal sealed class Fiber
    {
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private bool m_Stepping;

        public Fiber(IEnumerator inRoutine)
        {
            m_Stack.Push(inRoutine);
        }

        public bool Done { get; private set; }

        /// <summary>
        /// Returns false once the routine has ended.
        /// </summary>
        public bool Step()
        {
            if (Done)
                return false;

            m_Stepping = true;
            try
            {
                while (!Done && m_Stack.Count > 0)
                {
                    IEnumerator top = m_Stack.Peek();
                    if (!top.MoveNext())
                    {
                        m_Stack.Pop();
                        (top as IDisposable)?.Dispose();
                        continue;
                    }

                    object current = top.Current;
                    if (current is IEnumerator)
                        m_Stack.Push((IEnumerator) current);
                    else if (current is AsyncOperation)
                        m_Stack.Push(WaitFor((AsyncOperation) current));
                    else if (!Done)
                        return true;
                }
            }
            catch
            {
                Done = true;
                throw;
            }
            finally
            {
                m_Stepping = false;
                if (Done)
                    DisposeAll();
            }

            Done = true;
            return false;
        }

        /// <summary>
        /// Ends the routine, disposing the enumerators it was running.
        /// </summary>
        public void Stop()
        {
            Done = true;
            if (!m_Stepping)
                DisposeAll();
        }

        private void DisposeAll()
        {
            while (m_Stack.Count > 0)
                (m_Stack.Pop() as IDisposable)?.Dispose();
        }

        static private IEnumerator WaitFor(AsyncOperation inOperation)
        {
            while (!inOperation.isDone)
                yield return null;
        }
    }

    /// <summary>
    /// Steps the routines once a frame from its Update, on a hidden object made at first use.
    /// </summary>
    internal sealed class RoutineRunner : MonoBehaviour
    {
        internal sealed class Entry
        {
            public MonoBehaviour Host;
            public Fiber Fiber;
        }

        static private RoutineRunner s_Instance;
        private readonly List<Entry> m_Entries = new List<Entry>();

        static public Entry Add(MonoBehaviour inHost, IEnumerator inRoutine)
        {
            if (s_Instance == null)
                s_Instance = new GameObject("[Routines]").AddComponent<RoutineRunner>();

            Entry entry = new Entry() { Host = inHost, Fiber = new Fiber(inRoutine) };
            s_Instance.m_Entries.Add(entry);
            return entry;
        }

        private void Update()
        {
            foreach (Entry entry in m_Entries.ToArray())
            {
                // A routine ends with its host.
                if (entry.Host == null)
                    entry.Fiber.Stop();
                else
                    entry.Fiber.Step();
            }
            m_Entries.RemoveAll(entry => entry.Fiber.Done);
        }
    }
}
