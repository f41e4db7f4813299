using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions handed in from any thread (the ad SDKs' callbacks) on the main thread, in its next
/// Update.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher instance;

    private readonly Queue<Action> executionQueue = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance()
    {
        return instance;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void Enqueue(Action action)
    {
        lock (executionQueue)
        {
            executionQueue.Enqueue(action);
        }
    }

    private void Update()
    {
        Action[] actions;
        lock (executionQueue)
        {
            actions = executionQueue.ToArray();
            executionQueue.Clear();
        }

        foreach (Action action in actions)
        {
            action();
        }
    }
}
