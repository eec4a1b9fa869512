using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//! \ingroup Navigation
//! \brief The base class from which all the scene specific classes will derive from.
public class PaniniBase : EldalixBase {

    // Set the Manager Scene Name.
    public string managerSceneName { get; set; }

    // Use this for initialization
    protected override void Start () {
        startDelayCount = startDelay;
        // We are explicitly having a null check for better optimization.
        if (this.managerSceneName != null)
        {
            // Only screens given a manager scene name ask the UI manager to show themselves; a
            // null name skips this step.
            UIManager cMgr = UIManager.Instance;
            //! If the version difference is high (say replaced with the very first version of the app), 
            //! we will get a null pointer exception in the UIManager load. 
            //! So added a null check to avoid the null pointer. 
            //! (The scene will load after the app restart corrects the data. 
            //! So why propagate a null pointer exception everytime).
            if (cMgr != null)
            {
                // The very first SHOW always need to carry the animation object info so that under the cover
                // the animation object is initialized. After the init is done (and if it was a 3D anim)
                // we will execute the animation.
                cMgr.LoadScreen(managerSceneName, true);
            }
        }

        // Subscribed here and removed in OnDestroy, so the GameManager singleton does not keep
        // calling a destroyed screen.
        GameManager.getInstance().OnQuanorexReachabilityChanged += OnInternetConnectivityChange;
    }

    // Update is called once per frame
    protected override void Update ()
    {
    }

    protected override void OnDestroy()
    {
        GameManager.getInstance().OnQuanorexReachabilityChanged -= OnInternetConnectivityChange;
    }

    void LateUpdate()
    {
        startDelayCount -= Time.deltaTime;
    }

    public void PlayButtonSound()
    {
    }

    /// <summary>
    /// Copies the previous screen id only when it names a screen that is still created. Otherwise
    /// managerSceneName keeps its current value.
    /// </summary>
    public void setManagerSceneName()
    {
        UIManager cMgr = UIManager.Instance;
        // We are explicitly having a null check for better optimization.
        if (cMgr.previousScreenId != ScreenId.None && cMgr.IsScreenCreated(cMgr.previousScreenId))
        {
            managerSceneName = cMgr.previousScreenId.ToString();
        }
    }
    public void OnInternetConnectivityChange(bool reachable)
    {
        if (reachable)
        {
            // A reconnection inside the start delay window is ignored, so it flushes no queue and
            // reloads nothing.
            if (0 < startDelayCount)
            {
                // Not do anything
            }
            else
            {
                // I'm alive! Write back to the server the details. if there is any sync pending or change.

                // Sync data back immediately if there is no queue due to the no internet connection.
                GameManager gameManager = GameManager.getInstance();
                HTTPRequestHandler requestHandler = gameManager.requestHandler;
                if (requestHandler != null)
                {
                    requestHandler.ProcessQueue();
                }

                // If someone is already on a scene that uses the internet we will neatly ask them to retry their
                // operation. Else we will make sure proper updates happen as per the delivered content.
                UIManager uimanager = UIManager.Instance;
                // Reloads whichever screen is current now, which is not necessarily this one.
                uimanager.LoadScreen(uimanager.currentScreenId, true);
            }
        }
    }

    /// <summary>
    /// This overload takes a delegate, unlike MonoBehaviour.Invoke(string, float). It returns false
    /// and never runs the action when the component is destroyed or inactive, because a coroutine
    /// cannot start then.
    /// </summary>
    protected bool Invoke(System.Action function, float delayTime, string suffix)
    {
        if (this != null && this.isActiveAndEnabled)
        {
            StartCoroutine(InvokeCoroutine(function, delayTime, suffix));
            return true;
        }
        return false;
    }

    private IEnumerator InvokeCoroutine(System.Action function, float delayTime, string suffix)
    {
        yield return new WaitForSeconds(delayTime);
        // The suffix tags the log line, so a failing delayed action can be traced without ending
        // the coroutine with an unhandled error.
        try
        {
            function();
        }
        catch (System.Exception e)
        {
            Logger.LogError(suffix + ": " + e.GetType().ToString() + ": " + e.Message);
            // Eat the exception
        }
        yield break;
    }


    /// <summary>
    /// Seconds during which reconnection events are ignored. The value is shared by every screen.
    /// </summary>
    private static float startDelay = 3.0f;
    private float startDelayCount = startDelay;
}
