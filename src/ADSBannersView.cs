/*
 * Builds a horizontal strip of advertising banners on request. The scroll object is hidden in
 * Awake. OnEnableBannerScroll runs only when it is allowed and the strip is still hidden: it may
 * add a VIP item, loads the banner prefab, requests "ads" banner data and shows the strip straight
 * away. The reply is moved to the main thread and passed to LoadItems, which builds items only
 * while Home is the current screen. Items are spaced 1536 units apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class ADSBannersView : MonoBehaviour, IADSBannersView
{
    #region Public Properties

    [Header ("Hand Ref")]
	public Transform content;
	public GameObject bannerAddsScrollObject;
	public bool isEnableAllowed;
	#endregion

    #region Private Properties

    GameObject item;
	bool isVipEnabled;

	#endregion

    void Awake()
	{
		bannerAddsScrollObject.SetActive (false);
	}

	void Start()
	{
	}

	public void OnEnableBannerScroll()
	{
		if (isEnableAllowed && bannerAddsScrollObject != null && !bannerAddsScrollObject.activeSelf) 
		{
			// Unity reports a destroyed component as null, and this method can be reached from a
			// BannerItem download callback.
			if (this == null) return;
			
			isVipEnabled = GameManager.getInstance().vipManager.isUserVIPEnabled;

			if (isVipEnabled)
				Instantiate (Resources.Load ("Prefabs/Home/VipItem"), content, false);

			item = Resources.Load ("Prefabs/Home/BannerItem") as GameObject;

            GameManager.getInstance().apiHandler.GetBannersData("ads", true, (isSuccess, bannerDetailsList) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && bannerDetailsList != null)
                    {
                        // The reply can arrive after this view is destroyed. Unity's overloaded
                        // null check stops the work on the dead object.
                        if (this == null) return;
                        
                        LoadItems(bannerDetailsList);
                    }
                });
            });

            // The strip is activated before the reply arrives, so activeSelf is already true for
            // any later call and the guard above blocks a second request.
            bannerAddsScrollObject.SetActive (true);
		}
	}

	void LoadItems(List<BannerDetailsModel> bannerDetailsList)
    {
        if (UIManager.Instance.GetCurrentScreenID() == ScreenId.Home)
        {
            int numberOfItems = bannerDetailsList.Count;

            BannerItem bannerItem = null;

            if (!isVipEnabled)
            {
                for (int i = 0; i < numberOfItems; i++)
                {
                    GameObject go = Instantiate(item, content, false);
                    go.transform.localPosition = new Vector3(i * 1536, 0, 0);
                    bannerItem = go.GetComponent<BannerItem>();
                    bannerItem.SetView(bannerDetailsList[i], this);
                }
            }
            else
            {
                for (int i = 0; i < numberOfItems; i++)
                {
                    GameObject go = Instantiate(item, content, false);
                    // With VIP the first banner starts one slot over, for example i = 2 gives x =
                    // 4608, so no banner sits at x = 0.
                    go.transform.localPosition = new Vector3((i + 1) * 1536, 0, 0);
                    bannerItem = go.GetComponent<BannerItem>();
                    bannerItem.SetView(bannerDetailsList[i], this);
                }
            }
        }
    }

}
