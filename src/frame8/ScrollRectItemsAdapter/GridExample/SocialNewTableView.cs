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
                GridPaging.AtBottomEdge(scrollRect, () =>
                {
                    if (Owner != null)
                    {
                        Owner.OnAPICall();
                    }
                });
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
            viewsHolder.root.name = user.user_id;
            if (viewsHolder.button != null)
            {
                viewsHolder.button.onClick.RemoveAllListeners();
                viewsHolder.button.onClick.AddListener(() => OpenProfile(user));
            }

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
        /// Opens the user's profile over the list. Unfollowing a friend or a followed player there takes
        /// them out of the Friends or Following list.
        /// </summary>
        private void OpenProfile(UserDetailsResponseModel user)
        {
            GameObject panel = UIManager.Instance.CreateSubScreen("Prefabs/User_Profile/FriendsProfileViewPanel", 2, null, true);
            panel.GetComponent<OtherUserProfileView>().SetView(user, (bool isFollowing) =>
            {
                if (!isFollowing && Owner != null && (Owner.currentTab == SocialTab.Friends || Owner.currentTab == SocialTab.Following))
                {
                    Owner.RemoveUser(user.user_id);
                }
            });
        }
    }

    /// <summary>
    /// One user's cell: the nickname (the NameText child of its views), the profile picture (ProfileImage) and
    /// the cell's button, which opens the user's profile.
    /// </summary>
    public class SocialUserViewsHolder : CellViewsHolder
    {
        public Text nameText;
        public Image profileImage;
        public Button button;

        public override void CollectViews()
        {
            base.CollectViews();
            button = root.GetComponent<Button>();
            Transform name = views.Find("NameText");
            Transform picture = views.Find("ProfileImage");
            nameText = name != null ? name.GetComponent<Text>() : null;
            profileImage = picture != null ? picture.GetComponent<Image>() : null;
        }
    }
}
