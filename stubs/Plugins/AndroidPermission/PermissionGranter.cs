// Stand-in for the Android runtime-permission plugins: a device that grants every permission it is asked for.
using System;
using System.Collections.Generic;

public static class PermissionGranter
{
    /// <summary>The permissions asked for, in order.</summary>
    public static readonly List<string> Calls = new List<string>();

    /// <summary>Raised with the user's answer to each request.</summary>
    public static event Action<bool> PermissionRequestCallback;

    /// <summary>Granted at once.</summary>
    public static void GrantPermission(string permission)
    {
        Calls.Add(permission);
        PermissionRequestCallback?.Invoke(true);
    }
}

/// <summary>A permission as AndroidPermissionManager passes it to the device.</summary>
public class AndroidPermission
{
    public string permissionValue { get; }
}
