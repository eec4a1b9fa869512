/*
 * Runs a tab bar whose items are Toggles. When an item's toggle turns on, the item broadcasts its
 * index through onTabSelected, and every subscribed item then shows or hides its own panel. All
 * setup waits for the first SelectTab call, which wires each item with its index and can switch on
 * the default tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabBarController : MonoBehaviour
{
    public List<TabBarItem> tabs;
    public int defaultTabNumber;
    public bool canStartOnInit = true;
    public delegate void OnTabSelected(int tabNumber);
    public OnTabSelected onTabSelected;
    private bool isInitizalized = false;

    [HideInInspector]
    private int currentTabNumber = -1;
    public int CurrentTabNumber
    {
        get { return currentTabNumber; }
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
    }

    private void Initialize()
    {
        if (isInitizalized)
        {
            return;
        }

        // Keeps CurrentTabNumber in step with every broadcast, including ones started by a user
        // tapping a toggle rather than by SelectTab.
        onTabSelected += DisableTabs;

        for (int i = 0; i < tabs.Count; i++)
        {
            tabs[i].Initizalize(i, this);
        }

        if (canStartOnInit)
        {
            // Turning this toggle on fires its onValueChanged, which reaches the item's
            // eventHandler and broadcasts defaultTabNumber.
            tabs[defaultTabNumber].toggle.isOn = true;
        }

        isInitizalized = true;
    }

    public void SelectTab(int num)
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.tab_tap);
        int maxValue = tabs.Count;
        // An index at or past the count is ignored after the tap sound has already played.
        if (num >= maxValue)
        {
            return;
        }

        if (!isInitizalized)
        {
            Initialize();
        }

        tabs[num].toggle.isOn = true;
        // Setting isOn on a toggle that is already on raises no change event, so this call covers
        // that case. For SelectTab(1) from tab 0, the toggle event already broadcasts 1, and this
        // call then sees CurrentTabNumber 1 and does not broadcast again.
        tabs[num].eventHandler(true);

        currentTabNumber = num;
    }

    private void DisableTabs(int num)
    {
        currentTabNumber = num;
    }

    private void TabsSetActive()
    {
        int tabsCount = tabs.Count;
        Toggle tgl = null;
        for (int i = 0; i < tabsCount; i++)
        {

            tgl = tabs[i].toggle;

            if (i != currentTabNumber)
            {
                tgl.isOn = false;
                tgl.interactable = true;
                tabs[i].tabPanelObject.SetActive(false);

            }
            else
            {
                tabs[i].tabPanelObject.SetActive(true);
                tgl.interactable = false;

            }
        }
    }

    private void OnDestroy()
    {
        // Drops DisableTabs and every item's handler together.
        onTabSelected = null;
    }
}
