// The game's CollectionBookMarkTable, written from its callers: the album's grid of cards (all cards, bookmarks or wishlist).
using System;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.MultiplePrefabsExample;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a BookmarkView: one SmallCardCell per card of the view's grouped list, or of its
    /// search results while isSearch is set. The view gets its list in SetData and sets Data only on
    /// later changes (search, paging, bookmarks).
    /// </summary>
    public class CollectionBookMarkTable : CountedViewListGrid<BookmarkView, Card>
    {
        /// <summary>The view that owns the grid; it sets itself here when it wakes.</summary>
        [NonSerialized]
        public BookmarkView bookmarkView;

        protected override BookmarkView View
        {
            get { return bookmarkView; }
        }

        /// <summary>
        /// Each time the player scrolls to the end of the cards, the view asks the server for the next page.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            GridPaging.AtBottomEdge(GetComponent<ScrollRect>(), () => bookmarkView.APIcall());
        }

        protected override List<Card> Items
        {
            get { return isSearch ? bookmarkView.searchedItems : bookmarkView.items; }
        }

        /// <summary>
        /// The cell loads its card on the side the view shows now (a swipe flips every card), with no
        /// table view and no controller. A tap on the cell hands its card to GameManager's
        /// CardTapAction, which the enabled view sets: the big cards open on it. The grid loads the
        /// card's thumbnail into the cell's front picture.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, Card model)
        {
            SmallCardCell cell = viewsHolder.views.GetComponent<SmallCardCell>();
            cell.LoadNew(model, viewsHolder.ItemIndex, bookmarkView.isFront, false, null);
            Button button = viewsHolder.views.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => GameManager.getInstance().CardTapAction?.Invoke(model));
            cell.imageUrl = model.thmb_img;
            RemoteImageBehaviour frontImage = cell.playerFrontIcon.GetComponent<RemoteImageBehaviour>();
            if (frontImage != null && !string.IsNullOrEmpty(model.thmb_img))
                frontImage.Load(model.thmb_img, true);
        }
    }
}
