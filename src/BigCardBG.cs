/*
 * Paged full-size card viewer built on PageScroll. SetView instantiates one BigCardCell per card
 * under the panel, sets the page count and fills the bottom bar for the first card. Each page
 * animation calls SetBottomView, which shows the counts and either wishlist toggles (unowned card)
 * or bookmark toggles (owned card). For an unowned card it also asks the API whether packs exist
 * so the trade button can become a chase button. The button handlers call the API and, only on
 * success and on the main thread, update the card object, the toggles, analytics and GameManager's
 * WishListAction or BookMarkAction listeners.
 */
using Google.MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BigCardBG : PageScroll
{
    public Text cardGlobalCountText;
    public Text cardMyCountText;
    public Text centerCardCountText;
    public GameObject tradeButton;
    public GameObject shareButton;
    public GameObject bookMarkActive;
    public GameObject bookMarkInActive;

    public GameObject wishListActive;
    public GameObject wishListInActive;


    /// <summary>
    /// Assigned by SetView and indexed by SetBottomView, so SetView must run before any page
    /// animation.
    /// </summary>
    List<Card> cardsList;
    Card currentCard;
    /// <summary>
    /// Set when the chase lookup for an unowned card returns at least one pack; TradeButtonAction
    /// reads it to decide whether to open the store.
    /// </summary>
    bool canChase = false;
    GameManager gameManager;

    void Awake()
    {
        // Cached here so SetView and the button handlers can use it without repeated lookups.
        gameManager = GameManager.getInstance();
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // These overrides only defer to PageScroll. BigCardCell calls them directly so that
        // dragging a card also moves the pages.
        base.OnDrag(eventData);
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }

    public override void OnPageSelect(int index)
    {
        base.OnPageSelect(index);
    }

    public override void Animate(int index)
    {
        base.Animate(index);
        // Page changes land here, so the bottom bar always reflects the card now centered.
        SetBottomView(index);
    }

    public void SetView(List<Card> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            // The prefab is loaded from Resources once per card, and the cast requires the loaded
            // asset to be a GameObject.
            GameObject card = (GameObject)Instantiate(Resources.Load("Prefabs/Album/BigCardCell"));
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the panel.
            card.transform.SetParent(panel.transform, false);
            card.GetComponent<BigCardCell>().SetData(cards[i]);
        }
        // The inherited page count must match the number of instantiated cells.
        this.count = cards.Count;
        cardsList = cards;
        // An empty list makes cardsList[0] out of range here.
        SetBottomView(0);
    }

    void SetBottomView(int index)
    {
        currentCard = cardsList[index];
        // For this lmt value the serial and global-limit texts are blanked and only the user's own
        // count is shown. Otherwise the center reads sNo/lmt, e.g. sNo 12 and lmt 500 give
        // "12/500".
        if (currentCard.lmt == "99999")
        {
            centerCardCountText.text = string.Empty;
            cardMyCountText.text = currentCard.card_count.ToString();
            cardGlobalCountText.text = string.Empty;
        }
        else
        {
            centerCardCountText.text = currentCard.sNo + "/" + currentCard.lmt;
            cardMyCountText.text = currentCard.card_count.ToString();
            cardGlobalCountText.text = currentCard.lmt.ToString();
        }
        // Unowned cards clear the serial text and show the trade button and wishlist toggles.
        // Owned cards take the bookmark branches, and the trade button is not touched there.
        if (!currentCard.haveIt)
        {
            centerCardCountText.text = string.Empty;
            tradeButton.SetActive(true);

            // The reply is marshalled onto the main thread, and the this != null check uses
            // Unity's destroyed-object comparison so a viewer closed before the reply is left
            // alone.
            gameManager.apiHandler.ChaseCard(true, currentCard.colId, string.Empty, string.Empty, (isSuccess, packs) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null)
                    {
                        if (isSuccess && packs != null && packs.Count > 0)
                        {
                            // Relabels the trade button with the localized "chasecard" text in
                            // upper case.
                            tradeButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("chasecard").ToUpper();
                            canChase = true;
                        }
                    }
                });
            });

            if (currentCard.wishIt)
            {
                wishListActive.SetActive(true);
                wishListInActive.SetActive(false);
            }
            else
            {
                wishListInActive.SetActive(true);
                wishListActive.SetActive(false);
            }
        }
        else if (currentCard.bookmarked)
        {
            bookMarkActive.SetActive(true);
            bookMarkInActive.SetActive(false);
        }
        else
        {
            bookMarkActive.SetActive(false);
            bookMarkInActive.SetActive(true);
        }
    }

    public void TradeButtonAction()
    {
        // The sound plays and the viewer is destroyed whether or not a chase is available; only
        // the store switch and its analytics depend on canChase.
        gameManager.soundManager.PlaySound(ESoundEffect.trade_card_select);
        if (canChase)
        {
            Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
            eventAttributes.Add("VisitThrough", "ClickOnChase");
            AnalyticsManager.FireAnalyticsEvent("VisitStore", eventAttributes);
            GameManager gamemanager = GameManager.getInstance();
            // storeDriven records on GameManager which action led into the store scene.
            gamemanager.storeDriven = "ClickOnChase";
            gamemanager.sceneController.SwitchScene(SceneType.StoreScene);
        }
        Destroy(gameObject);
    }

    public void ShareButtonAction()
    {
        string sharingLink = "https://itunes.apple.com/us/developer/example-studio/id0000000000?mt=8";
        string androidSharingLink = "https://play.google.com/store/apps/developer?id=Example+Studio";
        // The message text depends on whether the user owns the card, and both store links are
        // appended in either case.
        if (currentCard.haveIt)
        {
            NativeShare.Instance.ShareScreenshotWithText("Hey! I have this super interesting card with me, wanna trade? Download Card Trader by Example Studio app now.\n" + sharingLink + "\n" + androidSharingLink);
        }
        else
        {
            NativeShare.Instance.ShareScreenshotWithText("Hey! I am looking for this exciting card. Do you have it? Download Card Trader by Example Studio app to find more cards.\n" + sharingLink + "\n" + androidSharingLink);
        }

        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
        eventAttributes.Add("CardName", currentCard.nm);
        eventAttributes.Add("CardId", currentCard.cmId);
        eventAttributes.Add("From", "PacksHave");
        // The event logs the card name, its cmId and the fixed source "PacksHave".
        AnalyticsManager.FireAnalyticsEvent("ShareCard", eventAttributes);
    }

    public void BookMarkButtonAction()
    {
        // Four cases: unowned cards are added to or removed from the wishlist by cmId, and owned
        // cards are bookmarked or unbookmarked by c_id. Local state changes only after the API
        // reports success.
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        if (!currentCard.haveIt)
        {
            if (!currentCard.wishIt)
            {
                // Requests are made with cmId even when it is empty; only removal falls back to
                // _id.
                gameManager.apiHandler.WishlistUserCard(true, currentCard.cmId , (isSuccess) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess && this != null)
                        {
                            currentCard.wishIt = true;
                            wishListActive.SetActive(true);
                            wishListInActive.SetActive(false);


                            Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
                            eventAttributes.Add("Action", "Add");
                            eventAttributes.Add("CardMetaId", currentCard.cmId);
                            AnalyticsManager.FireAnalyticsEvent("WishList", eventAttributes);
                          
                            // Listeners are notified after currentCard is updated, so they see the
                            // new wishIt value.
                            if (gameManager.WishListAction != null)
                            {
                                gameManager.WishListAction(true, currentCard);
                            }
                        }
                    });
                });
            }
            else
            {
                string tempCmId = currentCard.cmId;
                if (string.IsNullOrEmpty(tempCmId))
                {
                    // Falls back to _id when cmId is null or empty.
                    tempCmId = currentCard._id; 
                }
                gameManager.apiHandler.RemoveWishlistUserCard(true, tempCmId, (isSuccess) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess && this != null)
                        {
                            currentCard.wishIt = false;
                            wishListActive.SetActive(false);
                            wishListInActive.SetActive(true);

                            Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
                            eventAttributes.Add("Action", "Remove");
                            eventAttributes.Add("CardMetaId", currentCard.cmId);
                            AnalyticsManager.FireAnalyticsEvent("WishList", eventAttributes);

                            if (gameManager.WishListAction != null)
                            {
                                gameManager.WishListAction(false, currentCard);
                            }
                        }
                    });
                });
            }
        }
        else if (currentCard.bookmarked)
        {
            // The bookmark calls identify the card by c_id, while analytics still logs cmId.
            gameManager.apiHandler.RemoveBookmarkUserCard(true, currentCard.c_id, (isSuccess) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && this != null)
                    {
                        bookMarkActive.SetActive(false);
                        bookMarkInActive.SetActive(true);
                        currentCard.bookmarked = false;

                        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
                        eventAttributes.Add("Action", "Remove");
                        eventAttributes.Add("CardMetaId", currentCard.cmId);
                        AnalyticsManager.FireAnalyticsEvent("Bookmark", eventAttributes);

                        if (gameManager.BookMarkAction != null)
                        {
                            gameManager.BookMarkAction(false, currentCard);
                        }
                    }
                });
            });
        }
        else
        {
            gameManager.apiHandler.BookMarkUserCard(true, currentCard.c_id, (isSuccess) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && this != null)
                    {
                        currentCard.bookmarked = true;
                        bookMarkActive.SetActive(true);
                        bookMarkInActive.SetActive(false);

                        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
                        eventAttributes.Add("Action", "Add");
                        eventAttributes.Add("CardMetaId", currentCard.cmId);
                        AnalyticsManager.FireAnalyticsEvent("Bookmark", eventAttributes);

                        if (gameManager.BookMarkAction != null)
                        {
                            gameManager.BookMarkAction(true, currentCard);
                        }
                    }
                });
            });
        }
    }
}
