/*
 * Drives a step-by-step arena tutorial overlay: each tutorial state indexes one TutorialStep that
 * places the overlay, its hand pointer and localized text, and lifts that step's canvases above
 * the rest while the arena manager's main canvases are switched off. Whether anything shows
 * depends on a registered user, no completion key in PlayerPrefs and a static flag.
 * DisableTutorial undoes the highlighting and switches the main canvases back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class Arena_Tuorial : MonoBehaviour
{
    /// <summary>
    /// Static, so once TutorialComple clears it, every instance stops showing the tutorial for the
    /// rest of the session.
    /// </summary>
    public static bool m_ShowTutorial = true;
    public GameObject tutorialPrefab;
    public TutorialStep[] steps;

    public enum AreanaTutorialState
    {
        LandingPage,
        SelectAreana,
        CardSelect,
        PlaceCard,
        SecoundCardConfirm
    }

    public AreanaTutorialState currentstate;
    int count = 0;
    public string tutorialCompleteKey = "ArenaTutorialComplete";

    public void ShowTutorial(AreanaTutorialState state)
    {
        if (!ShowTutorial())
        {
            return;
        }
        if (currentstate != state)
        {
            count++;
        }
        currentstate = state;
        // Clears highlighting from every step first so only the current step's items stay raised.
        ResethightLightObjects();
        // Enum order maps straight to array index (LandingPage is 0, SecoundCardConfirm is 4), so
        // steps must hold at least five entries in that order.
        int stepIndex = (int)state;

        tutorialPrefab.SetActive(true);
        this.gameObject.SetActive(true);
        tutorialPrefab.transform.GetComponent<RectTransform>().anchoredPosition3D = steps[stepIndex].position;
        tutorialPrefab.transform.Find("hand").localEulerAngles = steps[stepIndex].handDirection;
        tutorialPrefab.transform.Find("hand").localPosition = steps[stepIndex].handPosition;
        tutorialPrefab.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText(steps[stepIndex].info).ToUpper();
        for (int i = 0; i < steps[stepIndex].highlightitems.Length; i++)
        {
            if (steps[stepIndex].highlightitems[i] != null)
            {
                steps[stepIndex].highlightitems[i].overrideSorting = true;
                // Overriding sorting with order 31 gives each nested canvas its own sort order, so
                // it draws above siblings with a lower order.
                steps[stepIndex].highlightitems[i].sortingOrder = 31;
            }
        }

        for (int i = 0; i < Arena_Manger.instance.maincanvas.Length; i++)
        {
            Arena_Manger.instance.maincanvas[i].enabled = false;
        }
    }

    public void TutorialComple()
    {
        m_ShowTutorial = false;
        // Only the key's presence matters, since ShowTutorial checks it with HasKey, so an empty
        // value is enough.
        PlayerPrefs.SetString(tutorialCompleteKey, string.Empty);
    }

    public void ResethightLightObjects()
    {
        for (int i = 0; i < steps.Length; i++)
        {
            for (int j = 0; j < steps[i].highlightitems.Length; j++)
            {
                if (steps[i].highlightitems[j] != null)
                {
                    steps[i].highlightitems[j].overrideSorting = false;
                }
            }
        }
    }

    public void DisableTutorial()
    {
        ResethightLightObjects();
        this.gameObject.SetActive(false);
        tutorialPrefab.SetActive(false);

        for (int i = 0; i < Arena_Manger.instance.maincanvas.Length; i++)
        {
            Arena_Manger.instance.maincanvas[i].enabled = true;
        }
    }

    public bool ShowTutorial()
    {
        if (!GameManager.getInstance().IsRegisteredUser())
            return false;

        if (PlayerPrefs.HasKey(tutorialCompleteKey))
            return false;

        return m_ShowTutorial;
    }

    public void PanMap()
    {
    }
}
