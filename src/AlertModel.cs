/*
 * Carries everything one alert needs: its texts, button titles, tap callback and type, the
 * Resources prefab path, and an optional parent transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlertModel {
    public string title = string.Empty;
    public string description = string.Empty;
    public List<string> buttonTitles = new List<string>();
    public Action<bool> buttonTapped;
    public bool autoDismiss = true;
    public AlertType alertType; 
    public string path;
    public bool isImageRequired = false;
    /// <summary>
    /// Null makes the controller use the navigation top canvas.
    /// </summary>
    public Transform parent = null;

    public AlertModel() {
        this.path = "Prefabs/Alerts/AlertView";
    }
}
