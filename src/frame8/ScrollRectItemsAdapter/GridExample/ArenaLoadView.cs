// The game's list of the stadiums of the state chosen in the arena's zone view: one ArenaCellItem
// row a stadium, as the server lists them for the state.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Arena_Manger calls LoadStatedata with the index of the state picked in its dropdown (it maps
    /// the index to the state's id) and ClearData when the zone view is left. A row's views hold its
    /// ArenaCellItem, which sits four levels below the ScrollRect (views, cell, content, viewport).
    /// </summary>
    public class ArenaLoadView : GridAdapter<GridParams, CellViewsHolder>
    {
        /// <summary>How many stadiums one request asks for (the first page of the state's list).</summary>
        const int PageSize = 50;

        List<AreanaContent> stadiums = new List<AreanaContent>();
        /// <summary>Counts the requests, so that a late answer for a state left since is ignored.</summary>
        int request;

        /// <summary>Empties the list and asks for the stadiums of the state at that dropdown index.</summary>
        public void LoadStatedata(int stateIndex)
        {
            ClearData();
            int thisRequest = request;
            Arena_Manger.instance.GetAllArenas(stateIndex, 0, PageSize, (bool isSuccess, List<AreanaContent> content) =>
            {
                if (this == null || thisRequest != request || !isSuccess || content == null)
                {
                    return;
                }
                stadiums = content;
                ResetItems(stadiums.Count);
            });
        }

        /// <summary>Removes every row; an answer still on its way is dropped.</summary>
        public void ClearData()
        {
            request++;
            stadiums = new List<AreanaContent>();
            ResetItems(0);
        }

        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            ArenaCellItem row = viewsHolder.views.GetComponent<ArenaCellItem>();
            if (row == null)
            {
                row = viewsHolder.root.GetComponentInChildren<ArenaCellItem>();
            }
            if (row != null)
            {
                row.Load(stadiums[viewsHolder.ItemIndex], viewsHolder.ItemIndex, GameManager.getInstance().sceneHandler, stadiums.Count);
            }
        }
    }
}
