// Part of the Unity engine stand-in's player loop: runs MonoBehaviour coroutines as the engine does
// (null, WaitForSeconds in scaled time, WaitForEndOfFrame, WaitUntil, nested coroutines),
// stopping them when their object is deactivated or destroyed.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityHost
{
    internal sealed class CoroutineScheduler
    {
        private List<Coroutine> running = new List<Coroutine>();

        internal void Clear()
        {
            running = new List<Coroutine>();
        }

        internal Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "null") + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            running.Add(co);
            Advance(co);
            return co;
        }

        internal void Stop(Coroutine co)
        {
            if (co != null)
            {
                Finish(co);
            }
        }

        internal void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.owner == owner && ReferenceEquals(co.routine, routine))
                {
                    Finish(co);
                }
            }
        }

        internal void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    Finish(co);
                }
            }
        }

        private void Finish(Coroutine co)
        {
            co.finished = true;
            running.Remove(co);
        }

        internal void ResumeAfterUpdate()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.finished || co.waitingOn is WaitForEndOfFrame)
                {
                    continue;
                }
                if (!Alive(co))
                {
                    Finish(co);
                    continue;
                }
                if (co.yieldFrame < Time.frameCount && Ready(co))
                {
                    Advance(co);
                }
            }
        }

        internal void ResumeEndOfFrame()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (!co.finished && co.waitingOn is WaitForEndOfFrame)
                {
                    if (Alive(co))
                    {
                        Advance(co);
                    }
                    else
                    {
                        Finish(co);
                    }
                }
            }
        }

        private static bool Alive(Coroutine co)
        {
            return co.owner && co.owner.gameObject.activeInHierarchy;
        }

        private static bool Ready(Coroutine co)
        {
            object wait = co.waitingOn;
            if (wait == null)
            {
                return true;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= co.resumeTime;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).finished;
            }
            if (wait is IEnumerator)
            {
                return !((IEnumerator)wait).MoveNext();
            }
            return true;
        }

        private void Advance(Coroutine co)
        {
            bool moved = false;
            Engine.Guard(() => moved = co.routine.MoveNext());
            if (!moved || co.finished)
            {
                Finish(co);
                return;
            }
            object current = co.routine.Current;
            co.yieldFrame = Time.frameCount;
            co.waitingOn = current;
            if (current is WaitForSeconds)
            {
                co.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
            }
            else if (current is IEnumerator && !(current is CustomYieldInstruction))
            {
                co.waitingOn = Start(co.owner, (IEnumerator)current);
            }
            else if (current is CustomYieldInstruction && !((CustomYieldInstruction)current).keepWaiting)
            {
                co.waitingOn = null;
            }
        }
    }
}
