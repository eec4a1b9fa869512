/*
 * Holds inspector-set power data and lets callers fire the click listeners of the UI Button on the
 * same object.
 */
using UnityEngine;

    public class EnergyManager : MonoBehaviour
    {
        public PowerType powerType;
        public int timeToReduce;
        public string Name;
        public int index;
        public bool Buy;

        public void UpdateActions()
        {
            GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
    }
