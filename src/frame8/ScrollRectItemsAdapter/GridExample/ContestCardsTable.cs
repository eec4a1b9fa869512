// The game's grid of the contest's eligible cards ("my team"): the cards of the chosen field
// position, each draggable onto the field.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// A cell's root carries the Dragcard (and its LayoutElement); its views hold the
    /// ContestCardData that is dragged.
    /// </summary>
    public class ContestCardViewsHolder : CellViewsHolder
    {
        public ContestCardData cardData;
        public Dragcard dragcard;
        public LayoutElement layoutElement;

        public override void CollectViews()
        {
            base.CollectViews();
            cardData = views.GetComponent<ContestCardData>();
            if (cardData == null)
                cardData = root.GetComponentInChildren<ContestCardData>();
            dragcard = root.GetComponent<Dragcard>();
            layoutElement = root.GetComponent<LayoutElement>();
        }
    }

    /// <summary>
    /// Grid of the cards that can fill the chosen position. SetData takes the list and Refresh
    /// shows it. A card dropped on the field leaves the list (and the card it replaced there comes
    /// back); a card dragged off the field comes back to it.
    /// </summary>
    public class ContestCardsTable : GridAdapter<GridParams, ContestCardViewsHolder>
    {
        List<Card> items = new List<Card>();
        MyTeamController teamController;
        ScrollRect _ScrollRect;

        /// <summary>
        /// Takes the cards to show; the list is kept, not copied, so a card leaving or coming back
        /// changes the caller's list too. scrollToStart brings the grid back to its first card, as
        /// for a newly loaded position; a search keeps the grid where it is.
        /// </summary>
        public void SetData(List<Card> cards, bool scrollToStart)
        {
            items = cards ?? new List<Card>();
            if (scrollToStart)
            {
                if (_ScrollRect == null)
                    _ScrollRect = GetComponent<ScrollRect>();
                if (_ScrollRect != null)
                    _ScrollRect.normalizedPosition = new Vector2(0f, 1f);
            }
        }

        /// <summary>
        /// Rebuilds the cells from the list as it is now.
        /// </summary>
        public override void Refresh(bool contentPanelEndEdgeStationary, bool keepVelocity = false)
        {
            _CellsCount = items.Count;
            base.Refresh(false, keepVelocity);
        }

        /// <summary>
        /// After placedCard was dropped on a field position: it leaves the list, and replacedCard
        /// (the card that the position held before, or null) comes back to it.
        /// </summary>
        public void removeCellCardAfterCreatingTeam(Card placedCard, Card replacedCard)
        {
            items.Remove(placedCard);
            if (replacedCard != null && replacedCard != placedCard)
                addCardBackToGroup(replacedCard);
            else
                Refresh();
        }

        /// <summary>
        /// Puts a card taken off the field back at the head of the list, unless it is there already.
        /// </summary>
        public void addCardBackToGroup(Card card)
        {
            if (card != null && !items.Exists(x => x == card || (!string.IsNullOrEmpty(card.CardId) && x.CardId == card.CardId)))
                items.Insert(0, card);
            Refresh();
        }

        protected override void UpdateCellViewsHolder(ContestCardViewsHolder viewsHolder)
        {
            Card model = items[viewsHolder.ItemIndex];
            if (viewsHolder.cardData != null)
                viewsHolder.cardData.SetData(model);

            // The cell's drag handler moves the card's views and reports drops to this grid and to
            // the team.
            if (viewsHolder.dragcard != null && viewsHolder.cardData != null)
            {
                LayoutElement layoutElement = viewsHolder.layoutElement != null ? viewsHolder.layoutElement : viewsHolder.dragcard.layoutElement;
                viewsHolder.dragcard.InitializeDrag(layoutElement, viewsHolder.cardData.gameObject);
                viewsHolder.dragcard.contestScroll = this;
                if (teamController == null)
                    teamController = GetComponentInParent<MyTeamController>();
                if (teamController != null)
                    viewsHolder.dragcard.teamController = teamController;
            }
        }
    }
}
