// The game's coroutine helpers.
using System;
using System.Collections;
using UnityEngine;

public static class HelperMethods
{
    /// <summary>A coroutine that waits the given seconds of game time, then runs the action.</summary>
    public static IEnumerator CallAfter(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        if (action != null)
        {
            action();
        }
    }
}
