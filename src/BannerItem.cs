/*
 * Shows one banner and handles taps on it. SetView hides the icon. When the item has an image URL,
 * it asks GameManager to download that image into the temporary cache under the URL's file name.
 * The download callback shows the sprite and, if a banner view was given, calls its
 * OnEnableBannerScroll. TapAction sets the store source, fires two analytics events and maps the
 * item's link_to value to a view type for the deep link manager.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class BannerItem : MonoBehaviour
{
    #region Public Properties

    public Image icon;

    #endregion

    #region Private Properties

    private BannerDetailsModel _item;
    private IADSBannersView iADSBannersView;

    #endregion


    public void SetView(BannerDetailsModel item, IADSBannersView iADSBannersView = null)
	{
	    _item = item;

        icon.enabled = false;

        if (!string.IsNullOrEmpty(_item.a_img))
        {
            GameManager.getInstance().DownloadFile(_item.a_img, Application.temporaryCachePath, Path.GetFileName(_item.a_img), QueuePriority.High, null,
                (sprite) => 
                {                    
					if (icon != null && sprite != null)
					{
						icon.sprite = sprite;
						icon.enabled = true;
					}
                    
                    // This runs whether or not a sprite arrived, so the owning view is asked to
                    // reveal its scroll after each download callback; that view's own guards
                    // decide whether anything happens.
                    if (iADSBannersView != null)
                    {
                        iADSBannersView.OnEnableBannerScroll();
                    }
                });
        }
	}

	public void TapAction()
    {
        GameManager.getInstance().storeDriven = "ClickOnBanner";

        Dictionary<string, object> mapParameters = new Dictionary<string, object>();
        mapParameters.Add("VisitThrough", "ClickOnBanner");
        AnalyticsManager.FireAnalyticsEvent("VisitStore", mapParameters);

        mapParameters = new Dictionary<string, object>();
        mapParameters.Add("Action", "Banner");
        AnalyticsManager.FireAnalyticsEvent("TapInHome", mapParameters);

		SetDeepLinkData(_item.link_to);
    }

    private void SetDeepLinkData(string item)
    {
        // A link_to value that matches no case leaves this empty, and the empty type is still
        // passed to SwitchScreen.
        string viewType = string.Empty;

        switch (item)
        {
            case "pack":

                viewType = "store_packs";
                break;

            case "coin":

                viewType = "store_coins";
                break;

            case "box":

                viewType = "store_boxes";
                break;

            case "pack_wars":
                viewType = "packBattle";
                break;

            case "casebreak":

                // Unregistered users get a warning alert. The break leaves viewType empty, and
                // SwitchScreen is still called after the switch.
                if (!GameManager.getInstance().IsRegisteredUser())
                {
                    string str = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
                    GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), str, false);
                    break;
                }

                viewType = "case_breaker_active";
                break;
        }

		Others others = new Others ();
		others.t = viewType;

        GameManager.getInstance().deepLinkManager.SwitchScreen(others);
    }
}
