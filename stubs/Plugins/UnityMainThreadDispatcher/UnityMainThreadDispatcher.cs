// Stand-in for the UnityMainThreadDispatcher script: a singleton MonoBehaviour, kept across scenes, that runs
// the actions queued from any thread on the main loop's next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static readonly Queue<Action> queue = new Queue<Action>();
    static UnityMainThreadDispatcher instance;

    /// <summary>The dispatcher of the scene, or a new one kept across scenes. Call it first on the main thread.</summary>
    public static UnityMainThreadDispatcher Instance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<UnityMainThreadDispatcher>();
            if (instance == null)
            {
                var go = new GameObject("UnityMainThreadDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UnityMainThreadDispatcher>();
            }
        }
        return instance;
    }

    public void Enqueue(Action action)
    {
        if (action == null) return;
        lock (queue) queue.Enqueue(action);
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Update()
    {
        Action[] due;
        lock (queue)
        {
            due = queue.ToArray();
            queue.Clear();
        }
        foreach (var action in due)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Lifecycle.Report(e);
            }
        }
    }

    void OnDestroy()
    {
        if (instance != this) return;
        instance = null;
        // The actions still queued go with the game's dispatcher: the next run starts with none.
        lock (queue) queue.Clear();
    }
}
