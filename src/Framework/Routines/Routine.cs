using System;
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Time;
using UnityEngine;

namespace Pelsara.Framework.Routines
{
    /// <summary>
    /// A coroutine that needs no MonoBehaviour of its own: it runs on a hidden runner that survives
    /// scene loads. Started with an owner it stops, as a coroutine on that owner would, when the
    /// owner is destroyed or its GameObject is deactivated, and it does not start on an inactive
    /// owner. The body begins on the runner's next step, after the caller of Start has gone on. It
    /// may yield null, the engine's yield instructions, a Coroutine, a Routine (waits for it), a
    /// nested IEnumerator (run as part of this routine) or a LinkToStopRoutine. A Routine can itself be yielded by routines and
    /// coroutines; it keeps them waiting until it finishes or is stopped.
    /// </summary>
    public class Routine : CustomYieldInstruction
    {
        #region Fields
        private static readonly List<Routine> runningRoutines = new List<Routine>();
        private static RoutineRunner runner;

        private readonly Stack<IEnumerator> enumerators = new Stack<IEnumerator>();
        private readonly List<Routine> linkedRoutines = new List<Routine>();
        private readonly MonoBehaviour owner;
        private readonly bool hasOwner;
        private RoutineRunner startedOn;
        private Coroutine coroutine;
        private bool done;
        #endregion

        private Routine(IEnumerator enumerator, MonoBehaviour owner)
        {
            enumerators.Push(enumerator);
            this.owner = owner;
            hasOwner = !ReferenceEquals(owner, null);
        }

        /// <summary>
        /// True until the routine has finished or was stopped.
        /// </summary>
        public override bool keepWaiting
        {
            get { return !done; }
        }

        private bool OwnerLost
        {
            get { return hasOwner && (owner == null || !owner.gameObject.activeInHierarchy); }
        }

        #region Starting
        public static Routine Start(IEnumerator enumerator)
        {
            return Start(enumerator, null);
        }

        /// <summary>
        /// Runs the enumerator until it ends, Stop is called or the owner is destroyed or deactivated.
        /// </summary>
        public static Routine Start(IEnumerator enumerator, MonoBehaviour owner)
        {
            var routine = new Routine(enumerator, owner);
            if (routine.OwnerLost)
            {
                Debug.LogWarning("Routine couldn't be started because its owner is destroyed or inactive");
                routine.done = true;
                return routine;
            }

            runningRoutines.Add(routine);
            routine.startedOn = Runner;
            routine.coroutine = routine.startedOn.StartCoroutine(routine.Run());
            return routine;
        }

        /// <summary>
        /// A routine that only waits, in scaled time; yield it or link it to wait for it.
        /// </summary>
        public static Routine WaitForSeconds(float seconds)
        {
            return WaitForSeconds(seconds, false, null);
        }

        public static Routine WaitForSeconds(float seconds, Action onComplete)
        {
            return WaitForSeconds(seconds, false, onComplete);
        }

        /// <summary>
        /// Calls onComplete after the given seconds, in real time when realTime is set, so a changed
        /// time scale does not stretch the wait.
        /// </summary>
        public static Routine WaitForSeconds(float seconds, bool realTime, Action onComplete)
        {
            return Start(Wait(realTime ? (object)new WaitForRealSeconds(seconds) : new UnityEngine.WaitForSeconds(seconds), onComplete));
        }

        /// <summary>
        /// Calls onComplete after the given scaled seconds unless the owner is lost before then.
        /// </summary>
        public static Routine WaitForSeconds(MonoBehaviour owner, float seconds, Action onComplete)
        {
            return Start(Wait(new UnityEngine.WaitForSeconds(seconds), onComplete), owner);
        }

        /// <summary>
        /// Calls onComplete once the given number of frames has passed.
        /// </summary>
        public static Routine WaitForNumberOfFrames(int frames, Action onComplete)
        {
            return Start(WaitFrames(frames, onComplete));
        }

        /// <summary>
        /// Calls the action every frame, from the runner's next step, until the routine is stopped.
        /// </summary>
        public static Routine Update(Action action)
        {
            return Start(UpdateEnumerator(action));
        }

        /// <summary>
        /// Calls onUpdate every frame, from the runner's next step, with a timer over the given scaled seconds,
        /// then onComplete once the timer has finished.
        /// </summary>
        public static Routine UpdateSeconds(MonoBehaviour owner, float seconds, Action<Timer> onUpdate, Action onComplete)
        {
            return Start(UpdateSecondsEnumerator(seconds, onUpdate, onComplete), owner);
        }
        #endregion

        /// <summary>
        /// Stops the routine and every routine linked to it; harmless once it is over.
        /// </summary>
        public void Stop()
        {
            if (done)
            {
                return;
            }

            Finish();
            if (coroutine != null && startedOn != null)
            {
                startedOn.StopCoroutine(coroutine);
            }

            Routine[] linked = linkedRoutines.ToArray();
            linkedRoutines.Clear();
            foreach (Routine routine in linked)
            {
                routine.Stop();
            }
        }

        /// <summary>
        /// Called by the runner every frame, so a routine stops as soon as its owner is lost even while
        /// it waits.
        /// </summary>
        internal static void StopRoutinesOfLostOwners()
        {
            foreach (Routine routine in runningRoutines.ToArray())
            {
                if (routine.OwnerLost)
                {
                    routine.Stop();
                }
            }
        }

        private static RoutineRunner Runner
        {
            get
            {
                if (runner == null)
                {
                    // The coroutines of a lost runner are gone, so the routines it ran are over.
                    foreach (Routine routine in runningRoutines.ToArray())
                    {
                        if (routine.startedOn != null)
                        {
                            routine.Finish();
                        }
                    }

                    var gameObject = new GameObject("Routines");
                    UnityEngine.Object.DontDestroyOnLoad(gameObject);
                    runner = gameObject.AddComponent<RoutineRunner>();
                }

                return runner;
            }
        }

        private void Finish()
        {
            done = true;
            enumerators.Clear();
            runningRoutines.Remove(this);
        }

        private IEnumerator Run()
        {
            yield return null;
            while (!done)
            {
                if (OwnerLost)
                {
                    Stop();
                    yield break;
                }

                IEnumerator current = enumerators.Peek();
                bool more;
                try
                {
                    more = current.MoveNext();
                }
                catch
                {
                    Finish();
                    throw;
                }

                // The body may have stopped its own routine.
                if (done)
                {
                    yield break;
                }

                if (!more)
                {
                    enumerators.Pop();
                    if (enumerators.Count == 0)
                    {
                        Finish();
                    }
                    continue;
                }

                object yielded = current.Current;
                if (yielded is LinkToStopRoutine link)
                {
                    if (link.LinkedRoutine != null)
                    {
                        linkedRoutines.Add(link.LinkedRoutine);
                    }
                    continue;
                }

                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    enumerators.Push(nested);
                    continue;
                }

                yield return yielded;
            }
        }

        private static IEnumerator Wait(object wait, Action onComplete)
        {
            yield return wait;
            onComplete?.Invoke();
        }

        private static IEnumerator WaitFrames(int frames, Action onComplete)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            onComplete?.Invoke();
        }

        private static IEnumerator UpdateEnumerator(Action action)
        {
            while (true)
            {
                action();
                yield return null;
            }
        }

        private static IEnumerator UpdateSecondsEnumerator(float seconds, Action<Timer> onUpdate, Action onComplete)
        {
            Timer timer = Timer.StartTimer(seconds);
            while (!timer.IsFinished)
            {
                onUpdate?.Invoke(timer);
                yield return null;
            }
            onComplete?.Invoke();
        }
    }
}
