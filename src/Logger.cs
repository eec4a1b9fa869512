// The game's log: it hands on to Unity's console.
using UnityEngine;

public static class Logger
{
	public static void LogError (string message)
	{
		Debug.LogError (message);
	}
}
