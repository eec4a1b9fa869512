// The game's SocialNewTableView, written from its caller SocialUserTableView: the grid of the Social screen's
// user lists, one cell per user.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Shows the users of the SocialUserTableView it sits under. Data holds the number of cells (the owner
    /// clears it and adds its item count before each Refresh). Scrolling to the bottom asks the owner for the
    /// next page.
    /// </summary>
    public class SocialNewTableView : GridAdapter<GridParams, SocialUserViewsHolder>
    {
        public List<int> Data = new List<int>();

        private SocialUserTableView owner;
        private bool atBottom;

        /// <summary>
        /// The user list that this grid shows, found above it.
        /// </summary>
        private SocialUserTableView Owner
        {
            get
            {
                if (owner == null)
                {
                    owner = GetComponentInParent<SocialUserTableView>();
                }
                return owner;
            }
        }

        protected override void Start()
        {
            base.Start();
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            if (scrollRect != null)
            {
                scrollRect.onValueChanged.AddListener(OnScroll);
            }
        }

        /// <summary>
        /// Rebuilds the cells with the count that Data holds.
        /// </summary>
        public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            int count = 0;
            for (int i = 0; i < Data.Count; i++)
            {
                count += Data[i];
            }
            _CellsCount = count;
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        protected override void UpdateCellViewsHolder(SocialUserViewsHolder viewsHolder)
        {
            if (Owner == null || Owner.items == null || viewsHolder.ItemIndex >= Owner.items.Count)
            {
                return;
            }
            UserDetailsResponseModel user = Owner.items[viewsHolder.ItemIndex];
            int itemIndex = viewsHolder.ItemIndex;

            if (viewsHolder.nameText != null)
            {
                viewsHolder.nameText.text = string.IsNullOrEmpty(user.nick_name) ? string.Empty : user.nick_name.ToUpper();
            }
            if (viewsHolder.profileImage == null)
            {
                return;
            }
            viewsHolder.profileImage.sprite = null;
            GameManager.getInstance().GetProfilePic(user.profile_picture, false, (Sprite sprite) =>
            {
                // The cell may show another user by the time the picture arrives.
                if (viewsHolder.profileImage != null && viewsHolder.ItemIndex == itemIndex)
                {
                    viewsHolder.profileImage.sprite = sprite;
                }
            });
        }

        /// <summary>
        /// Asks once each time the list reaches its bottom edge.
        /// </summary>
        private void OnScroll(Vector2 position)
        {
            bool bottom = position.y <= 0f;
            if (bottom && !atBottom && Owner != null)
            {
                Owner.OnAPICall();
            }
            atBottom = bottom;
        }
    }

    /// <summary>
    /// One user's cell: the nickname (the NameText child of its views) and the profile picture (ProfileImage).
    /// </summary>
    public class SocialUserViewsHolder : CellViewsHolder
    {
        public Text nameText;
        public Image profileImage;

        public override void CollectViews()
        {
            base.CollectViews();
            Transform name = views.Find("NameText");
            Transform picture = views.Find("ProfileImage");
            nameText = name != null ? name.GetComponent<Text>() : null;
            profileImage = picture != null ? picture.GetComponent<Image>() : null;
        }
    }
}
