/*
 * Connects Unity object lifetime to PermissionGranter: Awake subscribes to its callback, OnDestroy
 * unsubscribes, and each granted or denied result is passed on to GameManager. A request records
 * the option's code in the static selectedPermission and sends the enum member's name as a string.
 */
using UnityEngine;

public class PermissionController : MonoBehaviour {
	/// <summary>
	/// Member names are what gets sent, via ToString, so renaming one changes the string
	/// PermissionGranter receives.
	/// </summary>
	public enum OPTIONS : int
    {
        NONE = 0,
        READ_EXTERNAL_STORAGE = 1,
        WRITE_EXTERNAL_STORAGE = 2,
        READ_PHONE_STATE = 3,
        CALL_PHONE = 4,
        READ_CALL_LOG = 5,
        WRITE_CALL_LOG = 6,
        ADD_VOICEMAIL = 7,
        USE_SIP = 8,
        PROCESS_OUTGOING_CALLS = 9,
        CAMERA = 10,
        READ_CONTACTS = 11,
        WRITE_CONTACTS = 12,
        GET_ACCOUNTS = 13,
        SEND_SMS = 14,
        RECEIVE_SMS = 15,
        READ_SMS = 16,
        RECEIVE_WAP_PUSH = 17,
        RECEIVE_MMS = 18,
        READ_CALENDAR = 19,
        WRITE_CALENDAR = 20,
        ACCESS_FINE_LOCATION = 21,
        ACCESS_COARSE_LOCATION = 22,
        RECORD_AUDIO = 23,
        BODY_SENSORS = 24,
        MAX_OPTIONS = 25
    };

    /// <summary>
    /// Static, so all instances share it; both grantPermission and getPermissionValue overwrite it.
    /// </summary>
    public static int selectedPermission;
	public PermissionController () {
	}

	public void initHelpText()
	{
		for (int i = 0; i < (int)OPTIONS.MAX_OPTIONS; i++) {

		}
	}

	public void Awake() {
		PermissionGranter.PermissionRequestCallback += PermissionResponseCallback;
	}

	/// <summary>
	/// This mirrors Awake so the static event stops holding this destroyed component.
	/// </summary>
	public void OnDestroy() {
		PermissionGranter.PermissionRequestCallback -= PermissionResponseCallback;
	}

	public void PermissionResponseCallback(bool isPermissionGranted) {
		GameManager.getInstance().PermissionCallBack(isPermissionGranted);
	}

	public static void grantPermission(OPTIONS option) {
		selectedPermission = (int)option;
        PermissionGranter.GrantPermission(option.ToString());
    }

	public string getPermissionValue(int code)
	{
		selectedPermission = code;
		// A code outside the enum yields its digits, so 30 gives "30".
		return ((OPTIONS)code).ToString();
	}

	public void request()
	{
		
	}

}
