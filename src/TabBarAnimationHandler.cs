/*
 * Switches between tab views when toggles turn on, sliding the chosen view in with DOTween. Start
 * moves every view except the first 1536 units to the right and enables the Animator on each view
 * or on its first child. SelectTab blocks tabs 5 and 6 for unregistered users and activates only
 * the chosen view. It then slides that view to x 0 and triggers "Bounce" when the slide ends,
 * moves the previous view to -1536, records currentTab and calls tabAction.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ToggleGroup))]
public class TabBarAnimationHandler : MonoBehaviour
{
    public List<Toggle> tabs;
    public List<RectTransform> tabViews;
    public RectTransform previousView;
    /// <summary>
    /// -1 means no tab has been selected yet, so the first selection plays no tab sound.
    /// </summary>
    public int currentTab = -1;
    public Action<int> tabAction;

    private void Start()
    {
        DOTween.Init();
        for (int i = 0; i < tabViews.Count; i++)
        {
            // Index 0 stays in place as the view visible at start.
            if (i > 0)
                tabViews[i].DOAnchorPosX(1536, 0.1f);

            //For Animations
            if (tabViews[i].GetComponent<Animator>() != null)
            {
                tabViews[i].GetComponent<Animator>().enabled = true;
            }
            else
            {
                if (tabViews[i].GetChild(0).GetComponent<Animator>() != null)
                {
                    tabViews[i].GetChild(0).GetComponent<Animator>().enabled = true;
                }
            }
        }
    }

    public void SelectTab(int index)
    {
        // Toggle events where the toggle went off, or where the current tab is selected again, are
        // ignored.
        if (tabs[index].isOn && currentTab != index)
        {
            if (currentTab != -1)
                GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);

            //Check if Wall or Guild as these correlate to Reg and Alliance and have special naming. If the user is not RegUser, dont allow them through
            if (index == 6 || index == 5)
            {
                // The tab switch is undone. Turning the previous toggle back on lets the toggle
                // group switch the refused one off. With no previous tab, the refused toggle is
                // switched off directly.
                if (!GameManager.getInstance().IsRegisteredUser())
                {
                    //Reset the toggle
                    if (currentTab != -1)
                        tabs[currentTab].isOn = true;
                    else
                        tabs[index].isOn = false;
                    string description = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
                    GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), description, false);
                    return;
                }
            }

            // Every view is deactivated first, so only the chosen one ends up active.
            for (int i = 0; i < tabViews.Count; i++)
            {
                tabViews[i].gameObject.SetActive(false);
            }
            // An index with no matching view still updates currentTab and calls tabAction, but no
            // view changes.
            if (index < tabViews.Count)
            {
                tabViews[index].gameObject.SetActive(true);
                tabViews[index].DOAnchorPosX(0, 0.4f).OnComplete(() =>
                {
                    //For Animations
                    if (tabViews[index].GetComponent<Animator>() != null)
                    {
                        tabViews[index].GetComponent<Animator>().SetTrigger("Bounce");
                    }
                    else
                    {
                        if (tabViews[index].GetChild(0).GetComponent<Animator>() != null)
                        {
                            tabViews[index].GetChild(0).GetComponent<Animator>().SetTrigger("Bounce");
                        }
                    }
                });
                // The view being left is parked at -1536, so when it is chosen again it slides in
                // from the left instead of the right.
                if (previousView != null)
                    previousView.DOAnchorPosX(-1536, 0.1f);
                previousView = tabViews[index];
            }
            currentTab = index;
            if (tabAction != null) tabAction(index);
        }
    }

}
