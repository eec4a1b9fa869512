/*
 * Drives the home screen's middle carousel of four pages. In Start, AutoScrollEnable sets the
 * first title and, unless the user's on_boarding value is 0, calls ChangePage every 5 seconds
 * after a 5 second delay. Start also fetches power-up boosts and stores them, plus a pack count,
 * on GameManager. Each Animate call sets the title from the page index. SelectItemAction fires a
 * TapInHome event and switches to the scene for the tapped page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HomeMiddleInfiniteScroll : InfinitePageScroll
{
     public Text titleText;

     public Transform packwarTrans;
     public Transform forumchatTrans;
     public Transform achievementTrans;

    protected override void Start()
    {
        base.Start();
        AutoScrollEnable();
        getAllcombosUserHave();
    }
	public void getAllcombosUserHave()
	{
		GameManager.getInstance ().apiHandler.getPOwerUpBoosts (true, (isSuccess,powerData) => 
		{
			UnityMainThreadDispatcher.Instance().Enqueue(()=>
				{
					if (isSuccess)
					{
						// The reply is queued through the main thread dispatcher, so GameManager
						// is updated from Unity's main thread.
						GameManager.getInstance().powerData= powerData.data;
			
						// The pack count is the sum of the reply's t and p fields.
						GameManager.getInstance().inventoryPacksCount = powerData.data.t+powerData.data.p;
						}
					
					});

			});

		}
	public void AutoScrollEnable()
	{
		titleText.text = LocalizationManager.Instance.GetText("keyTrade").ToUpper();

		// When on_boarding is 0 no repeat is started, so the carousel only moves by hand.
		if (!GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
		{
			
			InvokeRepeating ("ChangePage", 5f, 5f);
		}
		
		

	}

    public override void OnPageSelect(int index)
    {
        base.OnPageSelect(index);
    }

    public override void Animate(int index)
    {
        base.Animate(index);
        SetTitle(index);
    }

    public void SelectView(int index)
	{
		OnPageSelect (index);
	}

    private void OnDestroy()
	{
		CancelInvoke ();
	}

    private void SetTitle(int index)
    {
        // The index is taken modulo totalCount, so a growing page index still maps to a title. For
        // example, index 6 with four pages gives case 2, Achievements. A remainder above 3 leaves
        // the title as it is.
        switch (index % totalCount)
        {
            case 0:
                titleText.text = LocalizationManager.Instance.GetText("keyTrade").ToUpper();
                break;

            case 1:
                titleText.text = LocalizationManager.Instance.GetText("PackBattle").ToUpper();
                break;

            case 2:
                titleText.text = LocalizationManager.Instance.GetText("Achievements").ToUpper();
                break;

            case 3:
                titleText.text = LocalizationManager.Instance.GetText("Social").ToUpper();
                break;
        }
    }
    public void SelectItemAction(int index)
    {
        Dictionary<string, object> mapParameters = new Dictionary<string, object>();

        switch (index)
        {
            case 0:
                
                mapParameters = new Dictionary<string, object>();
                mapParameters.Add("Action", "Trade");
                AnalyticsManager.FireAnalyticsEvent("TapInHome", mapParameters);
                GameManager.getInstance().sceneController.SwitchScene(SceneType.TradeScene);

                break;

            case 1:

                mapParameters = new Dictionary<string, object>();
                mapParameters.Add("Action", "PackBattle");
                AnalyticsManager.FireAnalyticsEvent("TapInHome", mapParameters);

                GameManager.getInstance().sceneController.SwitchScene(SceneType.PackwarScene);


                break;

            case 2:
				// An empty table is passed as the profile scene's data.
				Hashtable dict = new Hashtable ();
                mapParameters = new Dictionary<string, object>();
                mapParameters.Add("Action", "Achievements");
                AnalyticsManager.FireAnalyticsEvent("TapInHome", mapParameters);
		GameManager.getInstance().sceneController.SwitchScene(SceneType.ProfileScene,dict);



                break;

            case 3:

                // Unregistered users get a warning alert instead of the social scene, and no
                // analytics event fires.
                if (!GameManager.getInstance().IsRegisteredUser())
                {
                    string str = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
                    GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), str, false);
                }
                else
                {
					Hashtable data = new Hashtable ();
					// The social scene receives loadTab 5 in its data.
					data.Add ("loadTab", 5);
                    mapParameters = new Dictionary<string, object>();
                    mapParameters.Add("Action", "Social");
                    AnalyticsManager.FireAnalyticsEvent("TapInHome", mapParameters);





                    GameManager.getInstance().sceneController.SwitchScene(SceneType.SocialScene, data);
                }


                break;
        }
    }	
}
