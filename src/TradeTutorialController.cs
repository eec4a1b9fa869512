using UnityEngine;

public class TradeTutorialController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened controller wins.
    /// </summary>
    public static TradeTutorialController instance;
    public PackWarsTutorial tutorial;
    public bool isArena = false;
    private void Awake()
    {
        instance = this;
    }


    public bool IsShowingTutorial()
    {
        //if the trade tutorial prefab is active then we are currently showing a tutorial
        if (tutorial.tutorialPrefab.activeInHierarchy){ return true; }
        return false; //if it is not active then we are not currently showing a tutorial
    }

    //calls the pack wars tutorial to show the inputted tutorial state
    public void ShowTutorial(State tutorialState, GameObject highlightObject)
    {
        tutorial.ShowTradeTutorial(tutorialState, highlightObject);
    }

    //disables the trade tutorial
    public void DisableTutorial()
    {
        tutorial.DisableTutorial();
    }

    //checks if the inputted tutorial state can be shown
    //we do not show a tutorial state if the player has not gone through all 
    //    packwars tutorials
    //or if the player already has a player pref for the state -> has already seen it before
    public bool CanShowTutorial(string state)
    {
        // The "_a" suffix keeps arena tutorial flags separate from the normal ones for the same
        // state name.
        if (isArena)
        { state = state + "_a"; }
        // Shows the step only when on_boarding is not 0 and the step has no saved key yet.
        return (!GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(0) && !PlayerPrefs.HasKey(state));
    }
    
    public bool HasKey(string state)
    {
        if (isArena)
        { state = state + "_a"; }
        // Exact negation of CanShowTutorial.
        return (GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(0) || PlayerPrefs.HasKey(state));
    }

    public void SetTutorialKey(string state)
    {
        if (isArena)
        { state = state + "_a"; }
        if (!GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
        { PlayerPrefs.SetString(state, string.Empty); }
    }
}
