/*
 * Serializable settings asset holding IDs, logging, location and cellular switches, a dispatch
 * interval, a data region and two endpoint addresses, with defaults from field initializers.
 */
using UnityEngine;

[System.Serializable]
public class EndPoints
{
    public string api = "https://api.goupshot.com/webservices/";
    public string events = "https://events.goupshot.com:3000/";
}

[System.Serializable]
public class UpshotEditor : ScriptableObject
{
    public string appId;
    public string sandBoxAppId;
    public string ownerId;
    public bool debugLogs;
    public bool location;
    public int dispatchInterval = 30;

    public bool exceptionalHandler = true;

    public bool cellularData = true;
    public string dataRegion = "usa";
    public EndPoints endPoints = new EndPoints();
}
