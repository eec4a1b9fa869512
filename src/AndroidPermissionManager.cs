/*
 * Wraps a Java Android permission plugin through static AndroidJavaClass calls, opening and
 * disposing a fresh class handle for each query. Callers can check whether the device uses runtime
 * permissions, check one permission, decide whether to show a rationale, and request several
 * permissions at once as one comma-joined string. A counter kept in PlayerPrefs survives restarts
 * and makes the first rationale check return true without asking the plugin.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AndroidPermissionManager {

	// Java class name of AndroidPermission plugin.
	private const string ANDROID_PERMISSION_CLASS_NAME = "androidnativeplugin.unity.akky.androidpermission.AndroidPermission";

	// This device is has android permission system or not.
	public static bool IsRuntimePermissionDevice()
	{
		bool isRuntimePermission = false;

		using (var javaClass = new AndroidJavaClass (ANDROID_PERMISSION_CLASS_NAME)) 
		{
			isRuntimePermission = javaClass.CallStatic<bool> ("isRuntimePermissionDevice");
		}

		return isRuntimePermission;
	}

	// Request Permissions.
	public static void RequestPermissions (IEnumerable<AndroidPermission> _permissions) { 

		// Permission values are joined with commas, so values A, B and C become "A,B,C". Aggregate
		// has no seed, so the sequence must not be empty, and this runs before the device check.
		var permissionsString =  _permissions
			.Select(permission => permission.permissionValue)
			.Aggregate((sum, next) => sum + "," + next);

		// Devices without runtime permissions get no native request at all.
		if (!IsRuntimePermissionDevice()) {
			return;
		}

		using (var javaClass = new AndroidJavaClass (ANDROID_PERMISSION_CLASS_NAME))
		{
			javaClass.CallStatic ("requestPermissions", permissionsString);
		}				
	}

	// Pemission is required right now or not.
	public static bool CheckSelfPermission(AndroidPermission permission) {

		bool checkSelfPermissionResult = true;

		using (var javaClass = new AndroidJavaClass (ANDROID_PERMISSION_CLASS_NAME))
		{
			var nativeResult = javaClass.CallStatic<int> ("checkSelfPermission", permission.permissionValue);

			// Only a native result of 0 returns true; any other value returns false.
			if (nativeResult != 0) {
				checkSelfPermissionResult = false;
			}
		}

		return checkSelfPermissionResult;
	}

	public static bool ShouldShowRequestPermissionRationale(AndroidPermission permission) {

        // The counter is stored in PlayerPrefs, so only the first call since the key was created
        // returns true without a plugin call. Every later call asks the plugin, even after the app
        // restarts.
        PermissionCounter++;

        if (PermissionCounter == 1)
            return true;

		bool result = false;
		using (var javaClass = new AndroidJavaClass (ANDROID_PERMISSION_CLASS_NAME))
		{
			result = javaClass.CallStatic<bool> ("shouldShowRequestPermissionRationale", permission.permissionValue);
		}
        return result;
	}

    private static int PermissionCounter
    {
        get
        {
            // Seeds the key with 0 on first read, so the first increment stores 1.
            if (!PlayerPrefs.HasKey("PermissionCounter"))
            {
                PlayerPrefs.SetInt("PermissionCounter", 0);
            }
            return PlayerPrefs.GetInt("PermissionCounter");
        }
        set { PlayerPrefs.SetInt("PermissionCounter", value); }
    }
}
