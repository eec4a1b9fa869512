/*
 * Drives the card pack opening sequence: it shows the pack artwork, triggers the pack animator,
 * and lets the user swipe down to advance cards. SetPackImages must run first, because it stores
 * the purchase flag, expiry and quantity that later callbacks pass to EnableVIP and the inventory
 * count. Closing, or finishing the unlock animation, deletes cached pack card files and opens the
 * consolidated card list. When the onboarding view is active, its knight animation is passed
 * along.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StorePackAnimationHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameObject go_PackAnimation;

    public GameObject go_BottomSet;

    public List<Card> cardsList;

    public StoreCardView cardView;

    public Image packStripImage;

    public Image packFullImage;

    public Image packtopstripimage;

    public SkinnedMeshRenderer fullImageMeshRenderer;

    public GameObject bgPanel;

    private int _quantity;
    private bool _isIAP;
    private int _expireTime;

    float startPointY;
    float endPointY;

    /// <summary>
    /// Any trigger other than Purchase disables interaction on the main and top canvases;
    /// CloseButtonAction and OnMoveToInventoryAnimationFinished turn it back on.
    /// </summary>
    public void SetPackImages(Sprite fullImgSprite, Sprite stripImgSprite, List<Card> cards, string trigger,bool isIAP,int expireTime,int quantity)
    {
        _isIAP = isIAP;
        _expireTime = expireTime;
        _quantity = quantity;
        if (cardView == null)
            cardView = FindObjectOfType<StoreCardView>();
        if (trigger == "Purchase")
            bgPanel.SetActive(true);
        else
        {
            UIManager.Instance.CurrentView.SceneHandler.mainCanvas.GetComponent<CanvasGroup>().interactable = false;
            UIManager.Instance.CurrentView.SceneHandler.topCanvas.GetComponent<CanvasGroup>().interactable = false;
            bgPanel.SetActive(false);
        }

        go_PackAnimation.SetActive(true);
        go_PackAnimation.GetComponent<AnimationEventHandler>().animatorComponent.SetTrigger(trigger);

        packFullImage.sprite = fullImgSprite;
        packStripImage.sprite = stripImgSprite;
        packtopstripimage.sprite = stripImgSprite;
        fullImageMeshRenderer.material.mainTexture = fullImgSprite.texture;

        // A null card list keeps the previous cardsList; a non-null list needs at least one card,
        // because the first is shown at once.
        if (cards != null)
        {
            cardsList = cards;
            cardView.SetData(cardsList[0], 0);
        }
    }

    public void CloseButtonAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // Removes every file in the PackCards folder under the temporary cache path.
        Array.ForEach(Directory.GetFiles(Application.temporaryCachePath + "/PackCards"), File.Delete);
        UserDetailsResponseModel _user = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        if(_user.on_boarding.Equals(0) && FindObjectOfType<OnBoardingView>() != null)
        {
            OnBoardingView onbaoardingObj = FindObjectOfType<OnBoardingView>();
            onbaoardingObj.CardsAnimationCompletionAction(false);
            onbaoardingObj.spine_Kinght.GetComponent<MeshRenderer>().sortingOrder = 0;
            ShowConsolidatedList(onbaoardingObj.spine_Kinght);
        }
        else
        {
            ShowConsolidatedList();
        }

        GameManager.getInstance().EnableVIP(_isIAP, _expireTime);

        UIManager.Instance.CurrentView.SceneHandler.mainCanvas.GetComponent<CanvasGroup>().interactable = true;
        UIManager.Instance.CurrentView.SceneHandler.topCanvas.GetComponent<CanvasGroup>().interactable = true;
        // Destroying the handler ends the sequence, so this comes after every other step.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Destroys the current card view's object and keeps the given one as the view to drive.
    /// </summary>
    public void DestroyPreviousCardView(StoreCardView view)
    {
        Destroy(this.cardView.gameObject);
        this.cardView = view;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tap_held);
        startPointY = eventData.position.y;
    }
    public void OnDrag(PointerEventData eventData)
    {

    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (cardView == null)
            cardView = FindObjectOfType<StoreCardView>();
        endPointY = eventData.position.y;
        // A downward drag of more than 100 pixels advances the card: start 800 and end 650 give
        // -150 and slide down. Nothing happens while the bottom set is hidden.
        if (((endPointY - startPointY) < (-100)) && go_BottomSet.activeInHierarchy)
        {
            cardView.SlideDown();
        }
    }

    /// <summary>
    /// Performs the same cleanup and opens the same list as CloseButtonAction, but it neither
    /// restores canvas interaction nor destroys the handler.
    /// </summary>
    public void OnPackUnlockAnimationFinished()
    {
        Array.ForEach(Directory.GetFiles(Application.temporaryCachePath + "/PackCards"), File.Delete);

        UserDetailsResponseModel _user = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        if (_user.on_boarding.Equals(0) && FindObjectOfType<OnBoardingView>() != null)
        {
            OnBoardingView onbaoardingObj = FindObjectOfType<OnBoardingView>();
            onbaoardingObj.CardsAnimationCompletionAction(false);
            onbaoardingObj.spine_Kinght.GetComponent<MeshRenderer>().sortingOrder = 0;
            ShowConsolidatedList(onbaoardingObj.spine_Kinght);
        }
        else
        {
            ShowConsolidatedList();
        }
        GameManager.getInstance().EnableVIP(_isIAP, _expireTime);
    }

    /// <summary>
    /// Call on Completion of Move to inventory animation
    /// </summary>
    public  void OnMoveToInventoryAnimationFinished()
    {
        
        GameManager.getInstance().EnableVIP(_isIAP, _expireTime);
        UIManager.Instance.CurrentView.SceneHandler.mainCanvas.GetComponent<CanvasGroup>().interactable = true;
        UIManager.Instance.CurrentView.SceneHandler.topCanvas.GetComponent<CanvasGroup>().interactable = true;
        // The quantity is added to the inventory pack count in both branches; only on the Store
        // screen is the top bar inventory badge refreshed with it.
        if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Store))
        {
            GameManager.getInstance().inventoryPacksCount += _quantity;
            UIManager.Instance.CurrentView.SceneHandler.topPanel.SetImage(ButtonSide.Right, TopBarImages.Inventory, GameManager.getInstance().inventoryPacksCount);
        }
        else
        {
            GameManager.getInstance().inventoryPacksCount += _quantity;
        }
       
    }

    /// <summary>
    /// Call on click the button
    /// </summary>
    public void FlipButtonAction()
    {
        cardView.CardFlipAction();
    }

    void ShowConsolidatedList(SkeletonAnimation knightAnim = null)
    {
        //Show Consolidated view
        GameObject consolidatedObj = (GameObject) Instantiate(Resources.Load("Prefabs/Store/ConsolidatedView"), UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);

        // The consolidated view receives the cards, the purchase flag and the expiry; knightAnim
        // is null outside onboarding.
        consolidatedObj.transform.Find("ConsolidatedCardTableView").GetComponent<ConsolidatedCardsView>().SetData(cardsList, _isIAP, _expireTime, "YourCards", knightAnim);

    }
}
