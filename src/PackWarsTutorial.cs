// The game's tutorial overlay for Pack Wars and for the battles and trades that reuse it: a hand
// and a hint shown over the step's highlighted items, one step per tutorial state.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pack Wars (CardsBattle, its store) asks ShowTutorialPackBattle; the arena's battle (PackBattle)
/// asks ShowTutorialareana, which follows the arena's own tutorial (Arena_Tuorial); ShowTutorial()
/// answers for the battle of the screen this overlay is on. A step is highlighted by raising its
/// canvases above the rest (sorting order 31), as the arena tutorial does. The trade screens show
/// their steps through ShowTradeTutorial with the object to highlight.
/// </summary>
public class PackWarsTutorial : MonoBehaviour
{
    public GameObject tutorialPrefab;
    /// <summary>One step per TutorialState, in the enum's order.</summary>
    public TutorialStep[] steps;
    /// <summary>One step per trade tutorial State, in the enum's order.</summary>
    public TutorialStep[] tradeSteps;
    public TutorialState currentstate = TutorialState.CardSelect;
    const string tutorialCompleteKey = "PackWarsTutorialComplete";

    /// <summary>The canvas of the object that the trade step raised.</summary>
    Canvas tradeHighlight;

    /// <summary>
    /// Whether the Pack Wars tutorial is still to be played: only registered users get it, until
    /// tutorialComplete has been called once (kept in PlayerPrefs).
    /// </summary>
    public bool ShowTutorialPackBattle()
    {
        if (!GameManager.getInstance().IsRegisteredUser())
        {
            return false;
        }
        return !PlayerPrefs.HasKey(tutorialCompleteKey);
    }

    /// <summary>Whether the arena's tutorial is running, which the arena's battle follows.</summary>
    public bool ShowTutorialareana()
    {
        return Arena_Manger.instance != null && Arena_Manger.instance.arenatutorial != null
            && Arena_Manger.instance.arenatutorial.ShowTutorial();
    }

    /// <summary>The tutorial of the battle on screen: the arena's while an arena is open, else Pack Wars'.</summary>
    public bool ShowTutorial()
    {
        if (Arena_Manger.instance != null)
        {
            return ShowTutorialareana();
        }
        return ShowTutorialPackBattle();
    }

    /// <summary>Marks the Pack Wars tutorial as played, so it does not show again.</summary>
    public void tutorialComplete()
    {
        PlayerPrefs.SetString(tutorialCompleteKey, string.Empty);
    }

    /// <summary>
    /// Shows the state's step while the tutorial is running: the overlay moves to the step's place
    /// with its hand and hint, and the step's items are raised above the rest.
    /// </summary>
    public void ShowTutorial(TutorialState state)
    {
        if (!ShowTutorial())
        {
            return;
        }
        currentstate = state;
        ResethightLightObjects();
        ShowStep(steps, (int)state);
    }

    /// <summary>
    /// Shows a trade tutorial step with highlightObject raised above the rest. The object gets a
    /// canvas of its own (and a raycaster, so it still takes taps) when it has none.
    /// </summary>
    public void ShowTradeTutorial(State state, GameObject highlightObject)
    {
        ResethightLightObjects();
        ShowStep(tradeSteps, (int)state);
        if (highlightObject == null)
        {
            return;
        }
        tradeHighlight = highlightObject.GetComponent<Canvas>();
        if (tradeHighlight == null)
        {
            tradeHighlight = highlightObject.AddComponent<Canvas>();
            if (highlightObject.GetComponent<GraphicRaycaster>() == null)
            {
                highlightObject.AddComponent<GraphicRaycaster>();
            }
        }
        tradeHighlight.overrideSorting = true;
        tradeHighlight.sortingOrder = 31;
    }

    /// <summary>Lowers every highlighted item back into its canvas.</summary>
    public void ResethightLightObjects()
    {
        if (steps != null)
        {
            for (int i = 0; i < steps.Length; i++)
            {
                LowerItems(steps[i].highlightitems);
            }
        }
        if (tradeSteps != null)
        {
            for (int i = 0; i < tradeSteps.Length; i++)
            {
                LowerItems(tradeSteps[i].highlightitems);
            }
        }
        if (tradeHighlight != null)
        {
            tradeHighlight.overrideSorting = false;
        }
        tradeHighlight = null;
    }

    /// <summary>
    /// Hides the overlay and lowers its highlights. The player is then free to pick a card, so the
    /// state goes back to CardSelect, the step that card taps wait for.
    /// </summary>
    public void DisableTutorial()
    {
        ResethightLightObjects();
        if (tutorialPrefab != null)
        {
            tutorialPrefab.SetActive(false);
        }
        currentstate = TutorialState.CardSelect;
    }

    void ShowStep(TutorialStep[] stepList, int index)
    {
        gameObject.SetActive(true);
        tutorialPrefab.SetActive(true);
        // A step the prefab has no entry for shows the overlay where it is, with no hint.
        if (stepList == null || index < 0 || index >= stepList.Length)
        {
            return;
        }
        TutorialStep step = stepList[index];
        tutorialPrefab.GetComponent<RectTransform>().anchoredPosition3D = step.position;
        Transform hand = tutorialPrefab.transform.Find("hand");
        if (hand != null)
        {
            hand.localEulerAngles = step.handDirection;
            hand.localPosition = step.handPosition;
        }
        Transform hint = tutorialPrefab.transform.Find("Text");
        if (hint != null && !string.IsNullOrEmpty(step.info))
        {
            hint.GetComponent<Text>().text = LocalizationManager.Instance.GetText(step.info).ToUpper();
        }
        if (step.highlightitems != null)
        {
            for (int i = 0; i < step.highlightitems.Length; i++)
            {
                if (step.highlightitems[i] != null)
                {
                    step.highlightitems[i].overrideSorting = true;
                    step.highlightitems[i].sortingOrder = 31;
                }
            }
        }
    }

    static void LowerItems(Canvas[] items)
    {
        if (items == null)
        {
            return;
        }
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null)
            {
                items[i].overrideSorting = false;
            }
        }
    }
}
