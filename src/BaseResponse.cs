/*
 * Common status, message and timestamp fields that serializable server response types inherit.
 */
using UnityEngine;

[System.Serializable]
public class BaseResponse
{
    public int status;
    public string message;
    public string timestamp;
}
