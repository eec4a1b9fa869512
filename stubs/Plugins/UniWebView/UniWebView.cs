// Stand-in for the UniWebView plugin: a web view that draws nothing and records what it is asked to load and show.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge { None }

public class UniWebView : MonoBehaviour
{
    /// <summary>What the game asked of any web view, one entry a call, e.g. "Load(http://...)"; each is also logged.</summary>
    public static readonly List<string> Calls = new List<string>();

    public void Load(string url) => Record("Load(" + url + ")");

    static void Record(string call)
    {
        Calls.Add(call);
        Debug.Log("UniWebView." + call);
    }

    /// <summary>Shows at once: the transition has no length here, so the completion handler runs now.</summary>
    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Record("Show(" + fade + ", " + edge + ")");
        completionHandler?.Invoke();
        return true;
    }
}
