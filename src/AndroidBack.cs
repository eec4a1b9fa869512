/*
 * Maps the hardware back key (Escape) to a single back action for whatever UI is on top. Update
 * walks an ordered chain of checks, finding scene objects by type, and the first check that
 * matches handles the press. Later branches are reached only when no earlier one matched. When
 * nothing specific applies, QuitGame raises a localized confirmation alert through the shared
 * alert controller, and that alert's callback quits the application.
 */
using UnityEngine;
using System;

public class AndroidBack : MonoBehaviour {

	private void QuitGame()
	{
		var model= new AlertModel ();
		model.alertType = AlertType.Confirmation;
		model.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
		model.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
		model.description = LocalizationManager.Instance.GetText ("QuitTheGame");
		model.title = LocalizationManager.Instance.GetText ("QuitGame");
		model.path = "Prefabs/Alerts/AlertView";
		// The callback quits only when it receives true; a false answer leaves the game running.
		model.buttonTapped =(bool isYesButtonPressed) => {
			if(isYesButtonPressed)
			{
				Application.Quit();
			}
		};
		UIManager.Instance.alertViewController.CreateAlert(model);
	}

	
	void Update () {
		// Back presses are ignored entirely until the game manager reports the game as launched.
		if (!GameManager.getInstance ().IsGameLaunched) {
			return;
		}
		// GetKeyDown is true only on the frame the key goes down, so holding Escape triggers one
		// action, not one per frame.
		if (Input.GetKeyDown (KeyCode.Escape)){
			if (FindObjectOfType<LoginScreen>() != null) {		
				FindObjectOfType<LoginScreen>().CancelButtonAction();
			}
			else if (FindObjectOfType<SignUpScreen> () != null) {
				FindObjectOfType<SignUpScreen>().CancelButtonAction(false);
			}
			else if (FindObjectOfType<LoginScreen>() != null) {				
				FindObjectOfType<LoginScreen>().CancelButtonAction();
			}
			else if (FindObjectOfType<LaunchScreen>() != null) {
				// Escape on the launch screen asks to quit rather than navigating.
				QuitGame ();
			} else if (GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding == 0 || 
						TradeTutorialController.instance != null && TradeTutorialController.instance.IsShowingTutorial()) {
							
			}
			else if(UIManager.Instance.alertViewController.CurrentAlertView!=null){
				// Reached only when onboarding is finished (on_boarding not 0) and no trade
				// tutorial is showing, since that case swallows the press above. An open alert is
				// dismissed without running its button callback, and it closes before any
				// screen-specific handling below.
				UIManager.Instance.alertViewController.RemoveAlertWithoutCallBack();
			} else if(FindObjectOfType<StorePowerScrollView>() != null){
				FindObjectOfType<StorePowerScrollView>().OnClosedButtonAction();
			}
			else if (UIManager.Instance.UINatigationController.IsTransitionRunning || GameManager.getInstance ().IsLoaderIsRunning () || FindObjectOfType<StorePackAnimationHandler>()!=null || FindObjectOfType<Box>() != null || FindObjectOfType<PackAnimationHelper>() != null) {
				//Do nothing
			} else if(FindObjectOfType<TopPanel>()!=null && FindObjectOfType<TopPanel>().IsSideMenuShowing()){
				// Reached only when no transition, loader or pack or box animation is running,
				// because that branch swallows the press. An open side menu closes before any
				// popup below is checked.
				FindObjectOfType<TopPanel>().HomeButtonAnimation();
			} else if (FindObjectOfType<BigCardView> () != null) {
				FindObjectOfType<BigCardView>().CloseAction();
			} else if (FindObjectOfType<PurchaseSuccessPopUp> () != null) {
				// Back on the purchase success popup acts like its open-now button.
				FindObjectOfType<PurchaseSuccessPopUp>().OpenNowButtonAction();
			} else if (FindObjectOfType<ConsolidatedCardsView>()!=null) {
				FindObjectOfType<ConsolidatedCardsView>().OkButton();
			}else if (FindObjectOfType<ChangePasswordView>()!=null) {
				// Back on the change-password view runs its save action, not a cancel.
				FindObjectOfType<ChangePasswordView>().OnSaveAction();

			} else if (FindObjectOfType<DailyBonusData>()!=null) {
				FindObjectOfType<DailyBonusData>().PopUpButtonAction();

			} else if (FindObjectOfType<ProfilePicSelectionController>()!=null) {
				FindObjectOfType<ProfilePicSelectionController>().OnCancelButtonAction();

			} else if (FindObjectOfType<SuccessFullAlert>()!=null) {
				FindObjectOfType<SuccessFullAlert>().OnTapClose();

			} else if (FindObjectOfType<BuyAlertView>()!=null) {
				FindObjectOfType<BuyAlertView>().OnTapCancle();
            
        	} else if (FindObjectOfType<CaseBreakerAlertView>()!=null) {
				FindObjectOfType<CaseBreakerAlertView>().DestroyMe();
            
       		} else if (FindObjectOfType<CaseBreakerPurchasedSlotView>()!=null) {
				FindObjectOfType<CaseBreakerPurchasedSlotView>().DestroyMe();
            
        	} else if (UIManager.Instance.GetCurrentScreenID () == ScreenId.Inventory) {
				// On the Inventory screen, back from the main panel asks to quit; from any other
				// inventory panel it returns to the main panel.
				if (FindObjectOfType<InventoryView> ().mainPanel.activeInHierarchy) {
					QuitGame ();
				} else {
					FindObjectOfType<InventoryView> ().BackToMainScreen ();
				}
			} else if (UIManager.Instance.GetCurrentScreenID() == ScreenId.None) {
				// With no current screen, a login screen is cancelled, or a launch screen asks to
				// quit; otherwise nothing happens.
				if (FindObjectOfType<LoginScreen>() != null) {		
					FindObjectOfType<LoginScreen>().CancelButtonAction();
				}
				else if (FindObjectOfType<LaunchScreen>() != null) {
					QuitGame ();
				}
			}else if (UIManager.Instance.GetCurrentScreenID ()==ScreenId.Arena) {
				// While the arena tutorial is showing, the press is swallowed.
				if (Arena_Manger.instance.arenatutorial.ShowTutorial()) {
					return;
				}
					// Outside the Screen1D3D state, the top panel's left button steps back; in
					// Screen1D3D the press asks to quit.
					if (Arena_Manger.instance.Uimanger.currentState != Arena_Manger.UiState.Screen1D3D) {
					UIManager.Instance.UINatigationController.topPanel.LeftButtonAction ();
				} else {
					QuitGame ();
				}

			} else if (UIManager.Instance.GetCurrentScreenID () != ScreenId.None && UIManager.Instance.GetCurrentScreenID () != ScreenId.Arena &&  UIManager.Instance.UINatigationController.GetSubviewCount () > 0) {
				// Only None and Arena are excluded here, so any other screen with at least one
				// subview goes to the previous screen, CardHunterUnity included. The
				// CardHunterUnity branch below therefore runs only when the subview count is 0.
				UIManager.Instance.UINatigationController.GoToPreviousScreen ();
			}
			else if(GameObject.Find("StorePopUPPanel(Clone)")!=null){
				// Unity names instantiated copies with a "(Clone)" suffix, so this finds the store
				// popup spawned from its prefab by name.
				GameObject.Find("StorePopUPPanel(Clone)").GetComponent<StorePackScrollView>().OnCloseButtonAction();
			}

			
			else if (UIManager.Instance.GetCurrentScreenID () == ScreenId.CardHunterUnity) {
				CardHunterController.Instance.uimanger.BackEvent ();
			}
			
			else {
				// Fallback for anything unmatched: ask to quit.
				QuitGame ();

			}
		}
	}	
}
