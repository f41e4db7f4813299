// Part of the Unity engine stand-in's physics: at each fixed step, enabled colliders on active
// objects whose axis-aligned bounds start to overlap, one of them a trigger, get OnTriggerEnter
// (and OnTriggerExit when they part), sent to both objects and to their rigidbodies' objects.
using System.Collections.Generic;
using UnityEngine;

namespace UnityHost
{
    /// <summary>
    /// Pairs need no Rigidbody here. In Unity, a trigger message is only sent when at least one of
    /// the two colliders has a Rigidbody.
    /// </summary>
    internal sealed class TriggerWorld
    {
        private HashSet<long> touching = new HashSet<long>();
        private readonly Dictionary<long, KeyValuePair<Collider, Collider>> pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        internal void Clear()
        {
            touching = new HashSet<long>();
            pairs.Clear();
        }

        internal void Step(List<Collider> all)
        {
            List<Collider> colliders = new List<Collider>();
            List<Bounds> bounds = new List<Bounds>();
            bool anyTrigger = false;
            foreach (Collider collider in all)
            {
                if (collider.enabled && collider.gameObject.activeInHierarchy)
                {
                    colliders.Add(collider);
                    anyTrigger |= collider.isTrigger;
                }
            }
            if (!anyTrigger && touching.Count == 0)
            {
                return;
            }
            foreach (Collider collider in colliders)
            {
                bounds.Add(collider.bounds);
            }

            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (!colliders[i].isTrigger)
                {
                    continue;
                }
                for (int j = 0; j < colliders.Count; j++)
                {
                    if (i == j || (colliders[j].isTrigger && j < i))
                    {
                        continue;
                    }
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if (a.gameObject == b.gameObject || !bounds[i].Intersects(bounds[j]))
                    {
                        continue;
                    }
                    Rigidbody ra = a.attachedRigidbody;
                    if (ra != null && ra == b.attachedRigidbody)
                    {
                        continue;
                    }
                    long key = Key(a, b);
                    now.Add(key);
                    // No OnTriggerStay is sent for pairs that stay overlapping. Unity sends
                    // OnTriggerStay to both objects on each fixed step while they overlap.
                    if (!touching.Contains(key))
                    {
                        pairs[key] = new KeyValuePair<Collider, Collider>(a, b);
                        Send(a, b, "OnTriggerEnter");
                    }
                }
            }
            foreach (long key in touching)
            {
                if (!now.Contains(key))
                {
                    KeyValuePair<Collider, Collider> pair;
                    if (pairs.TryGetValue(key, out pair))
                    {
                        pairs.Remove(key);
                        if (pair.Key && pair.Value)
                        {
                            Send(pair.Key, pair.Value, "OnTriggerExit");
                        }
                    }
                }
            }
            touching = now;
        }

        private static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        private static void Send(Collider a, Collider b, string message)
        {
            Deliver(a, b, message);
            Deliver(b, a, message);
        }

        private static void Deliver(Collider self, Collider other, string message)
        {
            if (!self || !other || !self.enabled || !other.enabled)
            {
                return;
            }
            GameObject target = self.gameObject;
            Engine.SendTrigger(target, message, other);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != target)
            {
                Engine.SendTrigger(body.gameObject, message, other);
            }
        }
    }
}
