using UnityEngine;
using System.IO;

/// <summary>
/// Drives the startup loading bar. StartGame runs only when the bar reports completion.
/// </summary>
public class LoadingView : MonoBehaviour
{
    public LoadingBar loadingBar;
    public SceneHandler sceneHandler;
    TimeStamps timestamps;

    void Awake()
    {
        // The top panel and canvas are registered first so later views can use them.
        UIManager.Instance.UINatigationController.topPanel = sceneHandler.topPanel;
		UIManager.Instance.UINatigationController.topCanvasTrans = sceneHandler.topCanvas.transform;

		//Load the totalProgress at starting for total weightage.
        //Updates for IAP and total weightage for launch downloads to 100.
		loadingBar.UpdateProgressBar(GameLoadingBarType.SKOperationsInitialized); 
		//call backed called when progress reaches 100. (OnCompleteLoadingBar)
		loadingBar.OnComplete += OnCompleteLoadingBar; 

		//Initialize timestamp. call IAP.
		DataHandler dataHandler = GameManager.getInstance().dataHandler;
		timestamps = dataHandler.timestamps;

		//call back for sngle laucn api call
		timestamps.OnSingleLaunchAPIFinished += OnSingleLaunchAPIFinished;

		//call back for all launch api calls finished.
		timestamps.OnLaunchDownloadsFinished += OnFinishedLaunchDownloading;

		// With a token file, user details decide how IAP starts: bundles load unless on_boarding
		// is 0, and also when the details are null.
		if (File.Exists (AppConfig.Instance.TokenPath)) {
			dataHandler.GetUpdatedUserDetails (true, (UserDetailsResponseModel data) => {
				bool isBundleLoad = true;
				if (data != null && data.on_boarding.Equals (0)) {
					isBundleLoad = false;
				}
				GameManager.getInstance ().InitializeIAP (isBundleLoad, (bool isAPIsLoaded) => {
					loadingBar.UpdateProgressBar (GameLoadingBarType.SKOperationsFinished);
					// Launch downloads may finish before IAP does, and the event would then be
					// missed. The flag is rechecked here to still reach the final step.
					if (dataHandler.timestamps.IsLaunchDownloadFinished) {
						OnFinishedLaunchDownloading ();
					}
				});
			});
		} else {
			loadingBar.UpdateProgressBar (GameLoadingBarType.SKOperationsFinished);
			if (dataHandler.timestamps.IsLaunchDownloadFinished) {
				OnFinishedLaunchDownloading ();
			}
		}

    }

    void OnFinishedLaunchDownloading()
    {
        //Stop listening events.
        timestamps.OnSingleLaunchAPIFinished -= OnSingleLaunchAPIFinished;
        timestamps.OnLaunchDownloadsFinished -= OnFinishedLaunchDownloading;
        loadingBar.UpdateProgressBar(GameLoadingBarType.FirstLaunchAPICalls);
    }

    void OnSingleLaunchAPIFinished(int increment)
    {
        //Updates progressBar when each api call launch subtasks are finished.
        loadingBar.UpdateProgressBar(increment);
    }

    void OnCompleteLoadingBar()
    {
        // Unsubscribing first makes the game start only once.
        loadingBar.OnComplete -= OnCompleteLoadingBar; 
        sceneHandler.OnSceneLoaded();
        GameManager.getInstance().StartGame();
    }
}
