// The game's CommonFilterSortItem, written from its callers: one sort choice (new, power ranking, multiplier, inserts) of the card filter panel.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of CommonFilterAndSort's sort list, cloned from the list's template. sortBy is the row's
/// 1-based place in that list, which the panel sends as the sort field.
/// </summary>
public class CommonFilterSortItem : MonoBehaviour
{
    public Text itemText;
    /// <summary>Shown while the list is sorted by this row, ascending.</summary>
    public GameObject ascendingObject;
    /// <summary>Shown while the list is sorted by this row, descending.</summary>
    public GameObject descendingObject;

    private int _sortBy;
    private CommonFilterAndSort _handler;
    private CommonSortStatus status = CommonSortStatus.None;

    public void SetData(string text, int sortBy, CommonFilterAndSort handler)
    {
        itemText.text = text;
        _sortBy = sortBy;
        _handler = handler;
        ShowStatus();
    }

    public void UnSelectItem()
    {
        status = CommonSortStatus.None;
        ShowStatus();
    }

    /// <summary>
    /// Called by the row's button. Only one row sorts at a time, so the other rows are cleared. The
    /// first tap sorts descending and each further tap reverses the order; the panel is told the
    /// field and the order.
    /// </summary>
    public void TapAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            CommonFilterSortItem other = transform.parent.GetChild(i).GetComponent<CommonFilterSortItem>();
            if (other != null && other != this)
            {
                other.UnSelectItem();
            }
        }
        status = status == CommonSortStatus.Descending ? CommonSortStatus.Ascending : CommonSortStatus.Descending;
        ShowStatus();
        _handler.ItemTapped(_sortBy, status);
    }

    private void ShowStatus()
    {
        if (ascendingObject != null)
        {
            ascendingObject.SetActive(status == CommonSortStatus.Ascending);
        }
        if (descendingObject != null)
        {
            descendingObject.SetActive(status == CommonSortStatus.Descending);
        }
    }
}
