/*
 * Binds one Toggle and its panel to an index in a controller. Turning the toggle on asks the
 * controller to broadcast that index, and the handler here then shows or hides this item's panel.
 * Initizalize must run before the toggle changes, because eventHandler reads the controller it
 * stores.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
[RequireComponent(typeof(Image))]

public class TabBarItem : MonoBehaviour
{
    public GameObject tabPanelObject;
    private TabBarController tabController;
    private int tabId;
    public Toggle toggle;

    private void Awake()
    {
        // RequireComponent guarantees a Toggle on this object, so the lookup finds one.
        if (toggle == null)
        {
            toggle = GetComponent<Toggle>();
        }
    }

    public void Initizalize(int tabId, TabBarController tabController)
    {
        this.tabController = tabController;
        this.tabId = tabId;
        toggle.onValueChanged.AddListener(eventHandler);
        tabController.onTabSelected += HandleOnTabSelected;
    }

    private void HandleOnTabSelected(int tabNumber)
    {
        if (tabNumber != tabId)
        {
            // Turning this toggle off calls eventHandler with false, which does nothing, so no
            // second broadcast starts here.
            toggle.isOn = false;
            toggle.interactable = true;
            if (tabPanelObject != null)
            {
                tabPanelObject.SetActive(false);
            }
        }
        else
        {
            // The active tab is locked so tapping it again cannot turn it off.
            toggle.interactable = false;
            if (tabPanelObject != null)
            {
                tabPanelObject.SetActive(true);
            }
        }
    }

    public void eventHandler(bool state)
    {
        if (state && toggle.isOn)
        {
            // Skips the broadcast when this index is already current, as when SelectTab calls
            // eventHandler after the toggle event.
            if (tabController.onTabSelected != null && tabController.CurrentTabNumber != tabId)
            {
                tabController.onTabSelected(tabId);
            }
        }
    }

    private void OnDestroy()
    {

        toggle.onValueChanged.RemoveListener(eventHandler);
        // The controller stays null when Initizalize never ran.
        if (tabController != null)
        {
            tabController.onTabSelected -= HandleOnTabSelected;
        }
    }
}
