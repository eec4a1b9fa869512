// Stand-in for the Android runtime-permission plugins: the phone's permission state and its system prompt.
// By default it holds every permission; GAME_DEVICE_PERMISSIONS (or a test) sets it to hold none.
using System;
using System.Collections.Generic;

/// <summary>
/// The phone's answers to permission checks and prompts: Granted (every permission is held already), Ask
/// (none is held, and the system prompt grants the one asked for) or Refuse (none is held, and the prompt
/// refuses). GAME_DEVICE_PERMISSIONS=granted|ask|refuse sets it for a run.
/// </summary>
public static class DevicePermissions
{
    public enum Answer { Granted, Ask, Refuse }

    static readonly HashSet<string> granted = new HashSet<string>();
    static Answer setting = Enum.TryParse(Environment.GetEnvironmentVariable("GAME_DEVICE_PERMISSIONS"), true, out Answer a) ? a : Answer.Granted;

    /// <summary>The phone's state; setting it forgets what its prompt granted.</summary>
    public static Answer Setting
    {
        get => setting;
        set { setting = value; granted.Clear(); }
    }

    /// <summary>Whether the permission ("android.permission.X" or "X") is held.</summary>
    public static bool IsGranted(string permission) => setting == Answer.Granted || granted.Contains(Name(permission));

    /// <summary>The system prompt for the permission: the user's answer.</summary>
    internal static bool Prompt(string permission)
    {
        if (setting == Answer.Ask) granted.Add(Name(permission));
        return IsGranted(permission);
    }

    static string Name(string permission) => permission.Substring(permission.LastIndexOf('.') + 1);
}

public static class PermissionGranter
{
    /// <summary>The permissions asked for, in order.</summary>
    public static readonly List<string> Calls = new List<string>();

    /// <summary>Raised with the user's answer to each request.</summary>
    public static event Action<bool> PermissionRequestCallback;

    /// <summary>Shows the system prompt; its answer comes at once.</summary>
    public static void GrantPermission(string permission)
    {
        Calls.Add(permission);
        PermissionRequestCallback?.Invoke(DevicePermissions.Prompt(permission));
    }
}

/// <summary>A permission as AndroidPermissionManager passes it to the device.</summary>
public class AndroidPermission
{
    public string permissionValue { get; }
}
