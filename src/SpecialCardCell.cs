/*
 * Shows one insert card image in a table cell and, on tap, opens a big card panel for it. The
 * owning SpecialCardView supplies the card and the current-user flag through Load. The panel is
 * set up one way for the current user's cards (bookmark toggles) and another for other users'
 * cards (wish-list toggles, back side shown).
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SpecialCardCell : TableViewCell
{
    private SpecialCardView view;
    public Image image;
    private Card card;
    public GameObject opaqueLayer;
    private int index = 0;
    private UserDetailsResponseModel userModel;
    private bool isCurrentUser;

    /// <summary>
    /// Clearing the card on disable makes a later tap fall back to the view's insertCard list.
    /// </summary>
    private void OnDisable()
    {
        card = null;
    }

    public void Load(int index, bool IsCurrentUser, Card _card, SpecialCardView _view)
    {
        isCurrentUser = IsCurrentUser;
        view = _view;
        card = _card;

        // The spinner is stopped as soon as DownloadFile returns, not in its callback. The sprite
        // is assigned later, when the callback runs, if the Image still exists.
        GameManager.getInstance().startLoadingSpinner(transform);

        GameManager.getInstance().DownloadFile(card.img, Application.temporaryCachePath,
                            Path.GetFileName(card.img), QueuePriority.High, null, (sprite) =>
                            {
                                if (image != null)
                                {
                                    image.sprite = sprite;
                                }
                            });
        GameManager.getInstance().stopLoadingSpinner();
    }

    public void OnTapCardAction()
    {
        GameManager gm = GameManager.getInstance();
        gm.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        // StopLoader is invoked by name after 1s, so renaming that method would leave the spinner
        // running.
        Invoke("StopLoader", 1f);

        gm.soundManager.PlaySound(ESoundEffect.trade_card_select);
        GameObject cardPanel = (GameObject)Instantiate(Resources.Load("Prefabs/Album/AlbumCardPanel"));
        cardPanel.transform.SetParent(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);

        // With no card, the SummaryView four levels above the view is reloaded, and the next card
        // is taken from view.insertCard at backCount. For example, backCount 1 with three cards
        // takes insertCard[1] and leaves backCount at 2. If none is found, the panel is destroyed.
        if (card == null)
        {
            view.gameObject.transform.parent.parent.parent.parent.GetComponent<SummaryView>().Reload();
            if (view.backCount < view.insertCard.Count)
            {
                card = view.insertCard[view.backCount++];
            }
            if (card == null)
            {
                Destroy(cardPanel);
                return;
            }
        }

        // haveIt is written onto the shared Card object itself, so other holders of that card see
        // the change.
        if (isCurrentUser)
        {
            card.haveIt = true;
            cardPanel.GetComponent<BigCardView>().SetData(card, false, true, null);
            cardPanel.GetComponent<BigCardView>().bookMarkInActive.SetActive(!card.bookmarked);
            cardPanel.GetComponent<BigCardView>().bookMarkActive.SetActive(card.bookmarked);
        }
        else
        {
            card.haveIt = false;
            cardPanel.GetComponent<BigCardView>().SetData(card, true, true);
            cardPanel.GetComponent<BigCardView>().wishListInActive.SetActive(!card.wishIt);
            cardPanel.GetComponent<BigCardView>().wishListActive.SetActive(card.wishIt);
            cardPanel.GetComponent<BigCardView>().playerBackObject.SetActive(true);
            cardPanel.GetComponent<BigCardView>().playerFrontObject.SetActive(false);
        }

        // Trade and share buttons are shown in both branches.
        cardPanel.GetComponent<BigCardView>().tradeButton.SetActive(true);
        cardPanel.GetComponent<BigCardView>().shareButton.SetActive(true);
    }

    private void StopLoader()
    {
        GameManager.getInstance().stopLoadingSpinner();
    }
}
