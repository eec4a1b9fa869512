/*
 * The accept handler calls the dismiss delegate if one is set, then hides its own GameObject.
 */
using UnityEngine;

public class PermissionHelper : MonoBehaviour
{
    public OnPermissionDismiss onPermissionDismiss;
	public void OnClickAccept()
    {
        if (onPermissionDismiss != null)
        {
            onPermissionDismiss();
        }
        gameObject.SetActive(false);
    }
}
