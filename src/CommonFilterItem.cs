// The game's CommonFilterItem, written from its callers: one choice (team, album, collection, group, position or lock) of the card filter panel.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of one of CommonFilterAndSort's lists, cloned from the list's template. Its type is the code
/// the panel gives it: 0 team, 1 album, 2 collection, 3 sub collection, 4 position, 5 lock. The panel
/// reads isSelected and the row's text when the filter is applied.
/// </summary>
public class CommonFilterItem : MonoBehaviour
{
    public Text itemText;
    /// <summary>Shown while the row is selected.</summary>
    public GameObject selectedObject;
    public bool isSelected;

    private int _type;
    private CommonFilterAndSort _handler;

    /// <summary>
    /// Shows the text and the selection already set on the row (the panel selects the first album
    /// before this).
    /// </summary>
    public void SetData(string text, int type, CommonFilterAndSort handler)
    {
        itemText.text = text;
        _type = type;
        _handler = handler;
        ShowSelection();
    }

    public void SelectItem()
    {
        isSelected = true;
        ShowSelection();
    }

    public void UnSelectItem()
    {
        isSelected = false;
        ShowSelection();
    }

    /// <summary>
    /// Called by the row's button. An album or a collection is a single choice: the tapped row is
    /// selected and the others of its list are cleared. Teams, groups, positions and lock types
    /// toggle. The panel is told the row's type, text and new state.
    /// </summary>
    public void TapAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        if (_type == 1 || _type == 2)
        {
            for (int i = 0; i < transform.parent.childCount; i++)
            {
                CommonFilterItem other = transform.parent.GetChild(i).GetComponent<CommonFilterItem>();
                if (other != null && other != this)
                {
                    other.UnSelectItem();
                }
            }
            SelectItem();
        }
        else if (isSelected)
        {
            UnSelectItem();
        }
        else
        {
            SelectItem();
        }
        _handler.ItemTapped(_type, itemText.text, isSelected);
    }

    private void ShowSelection()
    {
        if (selectedObject != null)
        {
            selectedObject.SetActive(isSelected);
        }
    }
}
