/*
 * Holds the pack list behind an inventory grid and pages more packs in from the API. SetData seeds
 * the list, the cursor and the empty label. OnAPICall fetches the next page. RemovePack, called by
 * cells after a pack is opened, drops one entry. The grid's data is a single count, which is
 * cleared, re-added and refreshed whenever the list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using frame8.ScrollRectItemsAdapter.GridExample;
using UnityEngine.UI;

public class InventoryPackTableView : MonoBehaviour {

    [SerializeField] public GridInventoryPack tableView;
    public GameObject noDataText;
    public List<PackDetail> items;
    public SceneHandler _sceneHandler;
    /// <summary>
    /// The paging cursor, replaced by SetData and then by each page's last c_dt.
    /// </summary>
    private string timestamp = "0";

    public void SetData(List<PackDetail> packList, SceneHandler handler ,string lastTimeStamp) {
        timestamp = lastTimeStamp;
        _sceneHandler = handler;
        // Stores the caller's list itself, so removals and appends change that list too.
        items = packList;
        if (items.Count == 0) {
            noDataText.SetActive(true);
        } else {
            noDataText.SetActive(false);
        }
    }

    public void RemovePack(PackDetail detail) {
        items.Remove(detail);
        // The grid data holds only the item count. For example, removing one of 3 packs leaves it
        // as [2].
        tableView.Data.Clear();
        tableView.Data.Add(items.Count);
        tableView.Refresh();
        if (items.Count == 0) {
            noDataText.SetActive(true);
        } else {
            noDataText.SetActive(false);
        }
    }
    #region ListViewDelegates
    /// <summary>
    /// Requests up to 100 packs after the cursor. They are appended, or become the list if it was
    /// empty, and the grid takes the new count. The cursor then moves to the last pack's c_dt.
    /// Returns true at once, before any response.
    /// </summary>
    public bool OnAPICall(TableView sender)
    {
        GameManager.getInstance().apiHandler.GetUserPacks(true, timestamp, "100", (isSuccess, packs, count) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() => {
                if (this != null)
                {
                    if (isSuccess)
                    {
                        if (packs == null)
                        {
                            packs = new List<PackDetail>();
                        }
                        // If the list was empty or null, the page replaces it instead of being
                        // appended.
                        if (items != null && items.Count > 0)
                        {
                            items.AddRange(packs);
                        }
                        else
                        {
                            items = packs;
                        }

                        // A non-empty page leaves items non-empty after the merge, so the label is
                        // hidden. An empty page changes neither the label, the cursor nor the
                        // grid.
                        if (packs.Count > 0)
                        {
                            if (items.Count > 0)
                            {
                                noDataText.SetActive(false);
                            }
                            else
                            {
                                noDataText.SetActive(true);
                            }
                        }

                        if (packs.Count > 0)
                        {
                            // The last pack's c_dt becomes the cursor for the next request.
                            timestamp = packs[packs.Count - 1].c_dt;
                            tableView.Data.Clear();
                            tableView.Data.Add(items.Count);
                            tableView.Refresh();
                        }
                    }
                }
            });
            
        });
        return true;
    }

    private string OnGetURL(TableView sender)
    {
        return null;
    }
#endregion
}
