/*
 * Displays one collectible card in a scrolling grid and drives its badges, flip state, lock and
 * selection marks, and an energy countdown. A caller fills the cell through one of three loaders.
 * The trade Load works out the lock mark from duplicate copies and then hands over to the full
 * Load with no TableView. LoadNew serves arena, trade and card hunter screens and also starts or
 * clears the countdown. The countdown is a Timer kept in cardExpireTime whose completion callback
 * is updateCardAfterFull; Update reads it every frame to refresh the time text and progress bar,
 * so any code that replaces the timer destroys the old one first. Taps and the trade button open
 * duplicate, big card or store popups, toggle a card's arena power-up selection in shared
 * GameManager state, or hand the cell to an ISelectCell controller that may flip its trade lock
 * and reload it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using frame8.ScrollRectItemsAdapter.GridExample;

public class SmallCardCell : TableViewCell
{
    /// <summary>
    /// newPanel, countPanel, lockPanel and go_BookMarkImage are switched off at the start of each
    /// full load and then switched back on from the card's data.
    /// </summary>
    public GameObject newPanel;
    public GameObject countPanel;
    public GameObject lockPanel;
    public GameObject overlayPanel;
    public GameObject shineObject;
    public GameObject go_BookMarkImage;
    public GameObject lockContestPanel;
    public GameObject specialFrame;
    public GameObject frameObject;
    public Animator animatorComponent;
    public Text countText;
    public RawImage playerFrontIcon;
    public Image playerFrontOldTableViewIcon;
    public Image playerBackIcon;
    public Text playerNameText;
    public Text playerText;
    public Text powerRankingText;
    public Text positionNameText;
    public Text multiplierText;
    public Image teamLogo;
    public string imageUrl;
    public int serverTimeStamp;
    /// <summary>
    /// LoadNew sets this to the same value as index; the other loaders leave it as it was.
    /// </summary>
    public int imageIdNumber;
    public GameObject frameAndbar;
    public GameObject Frame;


    [Space]
    [Header("progressBar Panel")]
    public Image progressBar;
    public Image progressBarGreen;
    public Text timerText;
    public Text percentText;
    /// <summary>
    /// Position given by the caller; ToggleButton passes it back into Load when it reloads the
    /// cell.
    /// </summary>
    public int index;

    /// <summary>
    /// Only the loaders set the card, through the private setter. Most handlers read it without a
    /// null check, so they need a load to have run first; ShowFlipAnimation is the one that returns
    /// on null.
    /// </summary>
    private Card _CardItem;
    public Card item
    {
        get
        {
            return _CardItem;
        }
        private set
        {
            _CardItem = value;
        }
    }

    /// <summary>
    /// True while the back picture is shown. The loaders set it from isFront for owned cards,
    /// ShowFlipAnimation toggles it, and ChangeView and ToggleButton read it.
    /// </summary>
    public bool isFlipped;
    /// <summary>
    /// Stored from showCardBackOnly and passed on to BigCardView and to the reload in ToggleButton.
    /// </summary>
    public bool showCardBackDirect;

    public Image selectedInTrade;
    public Button tradeButton;
    public Image tradeActive;
    public Image tradeInActive;
    /// <summary>
    /// Selects the trade variants of a tap. Duplicate popups get this cell through
    /// SetTradeCardsData, and taps on unlocked cards wait while the trade tutorial is showing.
    /// LoadNew sets it from the scene, the trade Load from its argument, and the TableView Load
    /// leaves it unchanged.
    /// </summary>
    public bool isInTrade;


    /// <summary>
    /// This will be in card hunter scene
    /// </summary>
    [Space]
    [Header("Card Hunter")]
    public Image coverImage;
    public RectTransform playerFrontTrans;
    public RectTransform playerBackTrans;
    public Sprite baseCoverSprite;
    public Sprite insertCoverSprite;


    /// <summary>
    /// LoadNew sets this from the current scene before SetCardsView runs; SetCardsView does nothing
    /// when it is false.
    /// </summary>
    private bool isInCardHunter;
    public bool isInArena;
    /// <summary>
    /// Mirrors item.isCardSelected for the arena power-up selection; addPowerData toggles both
    /// together and ShowBigcard clears both.
    /// </summary>
    public bool iscardSelceted;
    public GameObject timerparent;
    public GameObject applypoweranim;
    public GameObject timecompleteanim;
    /// <summary>
    /// Kept from LoadNew only when a view is given, so a later LoadNew without one keeps the
    /// earlier view. It is reset before a big card opens.
    /// </summary>
    private ArenaComboPowerUpView comboViewArena;
    float incPow;

    float ct = 0f;
    /// <summary>
    /// Full length of the countdown in seconds, set in updateProgressBarWithPercentage and used as
    /// the divisor in updatePercentage.
    /// </summary>
    float totalTime;

    /// <summary>
    /// The running countdown, or null. Its completion callback is updateCardAfterFull, and Update
    /// polls it every frame while it is not null.
    /// </summary>
    public Timer cardExpireTime;
    /// <summary>
    /// Cleared at the start of LoadNew and set to true once the card is shown as full.
    /// </summary>
    bool cardEnergyFull = false;
    public GameObject jucs;
    public GameObject bars;
    public GameObject boost;
    int timeToReduce;

    /// <summary>
    /// Clears the trade, lock, selection and power-up marks when the cell is disabled, so a reused
    /// cell shows none of them until a loader turns them back on. selectedInTrade, lockPanel and
    /// tradeButton have to be assigned; the other objects are checked for null.
    /// </summary>
    void OnDisable()
    {
        // Only unowned cards write their name here, so it is emptied to keep a reused cell from
        // showing the old name.
        playerText.text = null;
        if (timerparent != null)
        {
            timerparent.SetActive(false);
        }
        selectedInTrade.gameObject.SetActive(false);
        if (tradeActive != null)
            tradeActive.gameObject.SetActive(false);
        if (applypoweranim != null)
            applypoweranim.SetActive(false);
        lockPanel.SetActive(false);
        tradeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loader for trade lists. It works out whether the card counts as locked and shows that on the
    /// selection and trade toggle images. It then runs the full Load with no TableView, so no
    /// thumbnail is downloaded and the old table view sprite is copied from playerFrontIcon
    /// instead.
    /// </summary>
    public void Load(Card item, int index, bool isFront, bool showCardBackOnly, bool isTradeCell, ISelectCell controller = null)
    {
        tradeButton.gameObject.SetActive(true);
        isInTrade = isTradeCell;

        #region check if current card is lock status is same as other duplicated card

        // With several copies during onboarding (on_boarding 0), only this card's own flag counts.
        // After onboarding, the card is locked if any copy has lock_status true with lock_undr
        // "trade"; a copy locked under anything else does not count here, unlike in the other
        // loaders.
        bool isLock = false;
        if (item.card_count > 1)
        {
            if (GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
            {
                isLock = item.lock_status;
            }
            else
            {
                for (int i = 0; i < item.sameCards.Count; i++)
                {
                    if (item.sameCards[i].lock_status == true && item.sameCards[i].lock_undr == "trade")
                    {
                        isLock = true;
                        break;
                    }
                }
            }
        }
        else
        {
            isLock = item.lock_status;
        }
        // Here selectedInTrade shows the lock state, whereas LoadNew uses the same image for the
        // arena selection.
        selectedInTrade.gameObject.SetActive(isLock);
        #endregion



        // Outside trade cells the active and inactive toggle images are left as they are.
        if (isInTrade)
        {
            tradeActive.gameObject.SetActive(isLock);
            tradeInActive.gameObject.SetActive(!isLock);
        }
        // Passing null as the TableView makes the full Load take its copy-texture branch.
        Load(item, index, isFront, showCardBackOnly, null, controller);
    }

    /// <summary>
    /// Full loader for arena, trade and card hunter screens. Unlike Load, it decides isInTrade from
    /// the scene, stores the arena flag and combo view, and shows the frame in arena. It also sets
    /// up the energy countdown: a positive exp_at starts a Timer, and anything else ends it at once
    /// and shows the card as full. It never downloads a thumbnail.
    /// </summary>
    public void LoadNew(Card item, int index, bool isFront, bool showCardBackOnly, TableView tableView, ISelectCell controller = null, bool isArena = false,ArenaComboPowerUpView comboView = null)
    {
        // Cleared first so each load starts as not full; updateCardAfterFull sets it again when
        // exp_at is not positive.
        cardEnergyFull = false;
        specialFrame.SetActive(false);
        this.item = item;
        // Card hunter uses the cover image and scaled pictures from SetCardsView, while other
        // scenes hide the cover and show the normal frame. item is assigned just above because
        // SetCardsView reads item.typ.
        if (GameManager.getInstance().sceneController.CurrentScene == SceneType.CardHunterUnity)
        {
            isInCardHunter = true;
            SetCardsView();
        }
        else
        {
            isInCardHunter = false;
            if (coverImage != null)
            {
                coverImage.enabled = false;
            }
            frameObject.SetActive(true);
        }

        this.index = index;
        imageIdNumber = index;

        isInTrade = false;

        if (comboView != null)
        {
            comboViewArena = comboView;
        }

        // Arena and trade scenes both count as trade, so taps there use the trade variants.
        if (GameManager.getInstance().sceneController.CurrentScene == SceneType.ArenaScene || GameManager.getInstance().sceneController.CurrentScene == SceneType.TradeScene)
        {
            isInTrade = true;
        }

        iscardSelceted = item.isCardSelected;
        isInArena = isArena;
        showCardBackDirect = showCardBackOnly;
        this.tableView = tableView;
        iSelectCell = controller;

        bool isNew = false;

        overlayPanel.SetActive(true);

        // A card is new when the parsed cDt is less than 24 hours behind DateTime.Now after the
        // local UTC offset is added. For example, with an offset of 0 and cDt ten hours ago, the
        // difference is 10 and the card is new. An empty cDt is never new, and a cDt that
        // DateTime.Parse cannot read throws.
        if (!string.IsNullOrEmpty(item.cDt))
        {
            TimeSpan timeDiff = DateTime.Now - DateTime.Parse(item.cDt) + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            double hoursDiff = timeDiff.TotalHours;
            if (hoursDiff < 24)
            {
                isNew = true;
            }
        }

        if (item.haveIt)
        {
            // The pictures' parent is read as a quaternion. A nonzero y component means it is
            // still turned by the flip animation, so the Front trigger turns it back before
            // visibility is set.
            Quaternion currentRotation = playerFrontIcon.transform.parent.localRotation;
            if (currentRotation.y != 0)
            {
                animatorComponent.SetTrigger("Front");
            }

            // Owned cards open on the side given by isFront, and isFlipped records that side for
            // ShowFlipAnimation and ChangeView. The old table view icon is touched only when a
            // TableView was given.
            if (isFront)
            {
                playerFrontIcon.gameObject.SetActive(true);

                if (this.tableView != null)
                {
                    playerFrontOldTableViewIcon.gameObject.SetActive(true);
                }

                playerBackIcon.gameObject.SetActive(false);
                isFlipped = false;
            }
            else
            {
                playerFrontIcon.gameObject.SetActive(false);

                if (this.tableView != null)
                {
                    playerFrontOldTableViewIcon.gameObject.SetActive(false);
                }

                playerBackIcon.gameObject.SetActive(true);
                isFlipped = true;
            }

            // typ 0 is the plain frame; any other typ shows specialFrame.
            if (item.typ == 0)
            {
                specialFrame.SetActive(false);
            }
            else
            {
                specialFrame.SetActive(true);
            }

        }
        else
        {
            // A card that is not owned always shows the front with its name upper-cased in
            // playerText; isFlipped is left as it was.
            playerText.text = item.Card_Full_Name.ToString().ToUpper();
            playerFrontIcon.gameObject.SetActive(true);

            if (this.tableView != null)
            {
                playerFrontOldTableViewIcon.gameObject.SetActive(true);
            }

            playerBackIcon.gameObject.SetActive(false);
        }

        #region check if current card is lock status is same as other duplicated card

        bool isLock = false;
        // Here any locked copy counts, whatever it was locked under. With one or no entries in
        // sameCards, only the card's own lock_status is read, even if that one entry differs from
        // it.
        if (item.sameCards.Count > 1)
        {
            for (int i = 0; i < item.sameCards.Count; i++)
            {
                if (item.sameCards[i].lock_status == true)
                {
                    isLock = true;
                    break;
                }
            }
        }
        else
        {
            if (item.lock_status)
            {
                isLock = true;
            }
        }
        #endregion

        // All four badges are cleared first so a reused cell drops the previous card's badges;
        // each one is then switched on only for owned cards.
        newPanel.SetActive(false);
        countPanel.SetActive(false);
        lockPanel.SetActive(false);
        go_BookMarkImage.SetActive(false);

        if (!item.haveIt)
        {
            overlayPanel.SetActive(true);
        }
        else
        {
            overlayPanel.SetActive(false);

            if (isLock)
            {
                lockPanel.SetActive(true);
            }

            // The count badge and the new badge exclude each other. A card held more than once
            // shows its count (card_count 3 shows "3"), and only a single copy can show the new
            // badge.
            if (item.card_count > 1)
            {
                countPanel.SetActive(true);
                countText.text = item.card_count.ToString();
            }
            else
            {
                if (isNew)
                {
                    newPanel.SetActive(true);
                }
            }

            // For duplicates, the bookmark shows if any copy is bookmarked; a single copy uses its
            // own flag.
            bool isBookMarked = false;
            if (item.card_count > 1)
            {
                isBookMarked = IsDuplicateCardsBookmarked(item);
            }
            else
            {
                isBookMarked = item.bookmarked;
            }

            if (isBookMarked)
            {
                go_BookMarkImage.SetActive(true);
            }
            else
            {
                go_BookMarkImage.SetActive(false);
            }
        }

        if (item.haveIt)
        {
            powerRankingText.text = item.powRank.ToString();
            multiplierText.text = item.mulplr + "x";
            playerNameText.text = item.Card_Full_Name;
            positionNameText.text = item.PlayerPosition;
            // The logo is fetched by team id through a callback. A null sprite leaves the logo
            // already on the image in place.
            GameManager.getInstance().GetTeamLogo(item.tmId.ToString(), delegate (Sprite sprite)
            {
                if (sprite != null)
                {
                    teamLogo.sprite = sprite;
                }
            });
        }
        // The arena frame and bar are only ever switched on here, never off.
        if (isInArena)
        {
            frameAndbar.SetActive(true);
            Frame.SetActive(true);
        }
        // A positive exp_at starts a countdown. Otherwise any running timer is destroyed and set
        // to null so Update stops polling it, and the card is shown full at once. timerparent has
        // to be assigned on this path.
        if (item.exp_at > 0)
        {
            updateProgressBarWithPercentage(item);
        }
        else
        {
            if (cardExpireTime != null)
            {
                cardExpireTime.DestroyTime();
                cardExpireTime = null;
            }
            updateCardAfterFull();
            timerparent.SetActive(false);
        }

        // Selection marks follow item.isCardSelected, which addPowerData and ShowBigcard update.
        selectedInTrade.gameObject.SetActive(item.isCardSelected);
        if (tradeActive != null)
            tradeActive.gameObject.SetActive(item.isCardSelected);

        // With both bars present, the grey bar shows while the card charges and the green bar
        // shows once it is full. The trade button is only available while charging; for example,
        // exp_at 0 shows green and hides the button.
        if (progressBar != null && progressBarGreen != null)
        {
            bool isFull = true;
            if (item.exp_at > 0)
            {
                isFull = false;
            }
            progressBar.gameObject.SetActive(!isFull);
            progressBarGreen.gameObject.SetActive(isFull);
            tradeButton.gameObject.SetActive(!isFull);

        }
        // Hides a power-up animation that applyPoweranim may have left running on this cell.
        if (applypoweranim != null)
            applypoweranim.SetActive(false);

    }

    /// <summary>
    /// Full loader; the trade Load calls it with no TableView. With a TableView, it shows a
    /// placeholder and downloads the thumbnail into the Cards folder of the temporary cache.
    /// Without one, it builds a sprite from whatever texture playerFrontIcon already holds. It does
    /// not touch isInTrade, the countdown or the progress bars.
    /// </summary>
    public void Load(Card item, int index, bool isFront, bool showCardBackOnly, TableView tableView, ISelectCell controller = null)
    {
        specialFrame.SetActive(false);
        this.item = item;
        this.index = index;
        showCardBackDirect = showCardBackOnly;
        this.tableView = tableView;
        iSelectCell = controller;

        bool isNew = false;

        if (!string.IsNullOrEmpty(item.cDt))
        {
            TimeSpan timeDiff = DateTime.Now - DateTime.Parse(item.cDt) + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            double hoursDiff = timeDiff.TotalHours;
            if (hoursDiff < 24)
            {
                isNew = true;
            }
        }
        
		if (this.tableView != null)
		{
            // The placeholder goes in first, so the previous picture is not seen while the
            // download runs.
            playerFrontOldTableViewIcon.sprite = GameManager.getInstance().cardPlaceHolder;

			if (!string.IsNullOrEmpty(item.thmb_img))
			{
				string fileName = Path.GetFileName(item.thmb_img);
				tableView.DownLoadSprite(item.thmb_img, Application.temporaryCachePath + "/Cards", fileName, delegate (Sprite sprite) {

                    if (playerFrontOldTableViewIcon != null)
                    {
                        if (sprite != null)
                        {
                            
                            // The downloaded sprite is used only when its name equals the file
                            // name taken from thmb_img; a sprite with another name puts the
                            // placeholder back. A null sprite, or an icon that has been destroyed,
                            // changes nothing.
                            if (fileName.Equals(sprite.name))
                            {
                                playerFrontOldTableViewIcon.sprite = sprite;
                            }
                            else
                            {
                                playerFrontOldTableViewIcon.sprite = GameManager.getInstance().cardPlaceHolder;
                            }
                        }
                    }
                    
                });
			}
		}
        else if (playerFrontOldTableViewIcon != null && playerFrontIcon.texture != null)
        {
            // Copies the Texture2D that playerFrontIcon holds once its picture has come; another
            // texture type throws here.
            var texture = (Texture2D)playerFrontIcon.texture;
            // The sprite covers the whole texture with a centred pivot; a 256 by 356 texture gives
            // Rect(0, 0, 256, 356).
            playerFrontOldTableViewIcon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            playerFrontOldTableViewIcon.sprite.name = playerFrontIcon.name;
        }
        SceneType scene = GameManager.getInstance().sceneController.CurrentScene;
        if (scene.Equals(SceneType.ArenaScene))
        {
            // In the arena scene, the PowerRank child is looked up by path on every load and shows
            // powRank, so the prefab must keep Views/PowerRank/Text.
            transform.Find("Views/PowerRank").gameObject.SetActive(true);
            transform.Find("Views/PowerRank/Text").gameObject.GetComponent<Text>().text = item.powRank.ToString();
        }

        if (item.haveIt)
        {
            Quaternion currentRotation = playerFrontIcon.transform.parent.localRotation;
            if (currentRotation.y != 0)
            {
                animatorComponent.SetTrigger("Front");
            }

            if (isFront)
            {
                playerFrontIcon.gameObject.SetActive(true);

                if (this.tableView != null)
                {
                    playerFrontOldTableViewIcon.gameObject.SetActive(true);
                }

                playerBackIcon.gameObject.SetActive(false);
                isFlipped = false;
            }
            else
            {
                playerFrontIcon.gameObject.SetActive(false);

                if (this.tableView != null)
                {
                    playerFrontOldTableViewIcon.gameObject.SetActive(false);
                }

                playerBackIcon.gameObject.SetActive(true);
                isFlipped = true;
            }

            if (item.typ == 0)
            {
                specialFrame.SetActive(false);
            }
            else
            {
                specialFrame.SetActive(true);
            }

        }
        else
        {
            playerText.text = item.Card_Full_Name.ToString().ToUpper();
            playerFrontIcon.gameObject.SetActive(true);

            if (this.tableView != null)
            {
                playerFrontOldTableViewIcon.gameObject.SetActive(true);
            }

            playerBackIcon.gameObject.SetActive(false);
        }

        #region check if current card is lock status is same as other duplicated card

        // Same lock rule as in LoadNew: any locked copy counts when there are two or more entries.
        bool isLock = false;
        if (item.sameCards.Count > 1)
        {
            for (int i = 0; i < item.sameCards.Count; i++)
            {
                if (item.sameCards[i].lock_status == true)
                {
                    isLock = true;
                    break;
                }
            }
        }
        else
        {
            if (item.lock_status)
            {
                isLock = true;
            }
        }
        #endregion

        newPanel.SetActive(false);
        countPanel.SetActive(false);
        lockPanel.SetActive(false);
        go_BookMarkImage.SetActive(false);

        if (!item.haveIt)
        {
            overlayPanel.SetActive(true);
        }
        else
        {
            overlayPanel.SetActive(false);

            if (isLock)
            {
                lockPanel.SetActive(true);
            }

            if (item.card_count > 1)
            {
                countPanel.SetActive(true);
                countText.text = item.card_count.ToString();
            }
            else
            {
                if(isNew)
                {
                    newPanel.SetActive(true);
                }
            }
            bool isBookMarked = false;
            if (item.card_count > 1)
            {
                isBookMarked = IsDuplicateCardsBookmarked(item);
            }
            else
            {
                isBookMarked = item.bookmarked;
            }

            if (isBookMarked)
            {
                go_BookMarkImage.SetActive(true);
            }
            else
            {
                go_BookMarkImage.SetActive(false);
            }
        }

        // The count badge is set again here, outside the owned branch, so a card held more than
        // once shows its count even when haveIt is false.
        if (item.card_count > 1)
        {
            countPanel.SetActive(true);
            countText.text = item.card_count.ToString();
        }

        if (item.haveIt)
        {
            powerRankingText.text = item.powRank.ToString();
            multiplierText.text = item.mulplr + "x";
            playerNameText.text = item.Card_Full_Name;
            positionNameText.text = item.PlayerPosition;
            GameManager.getInstance().GetTeamLogo(item.tmId.ToString(), delegate (Sprite sprite)
            {
                if (sprite != null)
                {
                    teamLogo.sprite = sprite;
                }
            });
        }
    }

    /// <summary>
    /// Maps a power name to the user's stock of that power in GameManager.powerData; an unknown
    /// name gives 0.
    /// </summary>
    int getPowersCount(String powerType)
    {
        int count = 0;
        if (powerType == "jucs")
            count = GameManager.getInstance().powerData.j;
        else if (powerType == "bars")
            count = GameManager.getInstance().powerData.b;
        else if (powerType == "boost")
            count = GameManager.getInstance().powerData.bt;

        return count;
    }
    /// <summary>
    /// Returns the stock for the power type of the given EnergyManager, or 0 for null or a type not
    /// listed. TapAction uses it to send the user to the store when the selected power has run out.
    /// </summary>
    private int GetPowerCount(EnergyManager e)
    {
        int count = 0;
        if (e == null)
            return 0;
        switch (e.powerType)
        {
            case PowerType.bars:
                count = GameManager.getInstance().powerData.b;
                break;
            case PowerType.boost:
                count = GameManager.getInstance().powerData.bt;
                break;
            case PowerType.jucs:
                count = GameManager.getInstance().powerData.j;
                break;
        }

        return count;

    }
    /// <summary>
    /// Plays the popup sound and opens the combo power popup on the current view's top canvas.
    /// </summary>
    void MoveToStore()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_popup);
        Transform topTransform = UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform;
        GameObject selectPowerPopUp = (GameObject)Instantiate(Resources.Load("Prefabs/Views/ComboPopUPPanel"),topTransform,false);
    }

    /// <summary>
    /// True if any entry of sameCards is bookmarked; an empty list gives false.
    /// </summary>
    private bool IsDuplicateCardsBookmarked(Card item)
    {
        for (int i = 0; i < item.sameCards.Count; i++)
        {
            if (item.sameCards[i].bookmarked)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Handles a tap on the cell. When the arena power-up view exists, the card is first added to
    /// comboscards once. A used-up power then opens the store, and otherwise a card still charging
    /// has its power-up selection toggled through addPowerData. Outside that view, duplicates open
    /// the consolidated list, a locked single card opens the big card view, and an unlocked one
    /// opens it with any direct trade partner from the controller.
    /// </summary>
    public void TapAction()
    {
        if (ArenaComboPowerUpView.instance != null)
        {

            if (!GameManager.getInstance().comboscards.Contains(item))
            {
                GameManager.getInstance().comboscards.Add(item);
            }

            // A null selectedPower also gives a count of 0, so it opens the store as well.
            if (GetPowerCount(GameManager.getInstance().selectedPower) <= 0)
            {
                MoveToStore();
                return;
            }
            else
            {
                if (GameManager.getInstance().selectedPower != null)
                {
                    // A card that is already full (exp_at 0 or less) ends the tap with no change.
                    if (item.exp_at <= 0)
                        return;
                    addPowerData();
                    return;
                }
                else
                {
                    if (GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.ArenaScene))
                    {
                        MoveToStore();
                    }
                }

            }

            
        }

        // Several copies open a consolidated list of the copies instead of one big card. In trade,
        // the card select tutorial step is marked and closed first, and the list also receives
        // this cell.
        if (item.card_count > 1)
        {
            SmallCardCell cellref = this;
            GameObject cardView = Instantiate(Resources.Load("Prefabs/Store/ConsolidatedView"), UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false) as GameObject;
            if (isInTrade)
            {
                if (TradeTutorialController.instance != null)
                {
                    TradeTutorialController.instance.SetTutorialKey(State.CardSelect.ToString());
                    TradeTutorialController.instance.DisableTutorial();
                }
                cardView.transform.Find("ConsolidatedCardTableView").GetComponent<ConsolidatedCardsView>().SetTradeCardsData(item.GetSameCards(),false,0, cellref, "DuplicateCards");
            }
            else
            {
                cardView.transform.Find("ConsolidatedCardTableView").GetComponent<ConsolidatedCardsView>().SetData(item.GetSameCards(),false, 0,"DuplicateCards");
            }
        }
        else
        {
            if (item.lock_status)
            {
                GameManager gameManager = GameManager.getInstance();
                BidUserDetails value=null;
                gameManager.soundManager.PlaySound(ESoundEffect.trade_card_select);
                gameManager.LoadPrefabAsync("Prefabs/Album/AlbumCardPanel", delegate (GameObject bigCardObj)
                {
                    GameObject bigcard;
                    bigcard = (GameObject)Instantiate(Resources.Load("Prefabs/Album/AlbumCardPanel"));
                    bigcard.transform.SetParent(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);
                    // Isfromexpired is true when exp_at and reduced_time differ, for example
                    // 90,000 and 60,000; equal values give false.
                    var Isfromexpired = false;
                    if (Mathf.Abs(item.exp_at - item.reduced_time) > 0)
                    {
                        Isfromexpired = true;
                    }
                    if (comboViewArena != null)
                    {
                        comboViewArena.Reset();
                    }

                    // UpdateTime is passed so the big card can restart this cell's countdown from
                    // the card's current data.
                    bigcard.GetComponent<BigCardView>().SetData(item, false, true, value, Isfromexpired, null, UpdateTime);


                });
            }
            else
            {
                if (isInTrade)
                {
                    if (TradeTutorialController.instance != null)
                    {
                        // While the trade tutorial is showing its card select step, taps on
                        // unlocked cards in trade are ignored.
                        if (TradeTutorialController.instance.CanShowTutorial(State.CardSelect.ToString()) && TradeTutorialController.instance.IsShowingTutorial())
                        {
                            return;
                        }
                    }
                }
                GameManager gameManager = GameManager.getInstance();
                gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                BidUserDetails directTradeUserInfo = null;
                gameManager.soundManager.PlaySound(ESoundEffect.trade_card_select);
                gameManager.LoadPrefabAsync("Prefabs/Album/AlbumCardPanel", delegate (GameObject bigCardObj)
                {
                    GameObject bigcard;
                    bigcard = (GameObject)Instantiate(Resources.Load("Prefabs/Album/AlbumCardPanel"));
                    bigcard.transform.SetParent(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);

                    if (iSelectCell != null)
                    {
                        // The controller's data may carry a BidUserDetails under
                        // directTradeUserInfo. Without a controller, a table or that entry, it
                        // stays null.
                        Hashtable hashTable = iSelectCell.OnGetControllerData();
                        if (hashTable != null)
                        {
                            if (hashTable["directTradeUserInfo"] != null)
                            {
                                directTradeUserInfo = hashTable["directTradeUserInfo"] as BidUserDetails;
                            }
                        }
                    }

                    // This path passes showCardBackDirect, isInTrade and the live cardExpireTime,
                    // where the locked path passes fixed flags and Isfromexpired.
                    bigcard.GetComponent<BigCardView>().SetData(item, showCardBackDirect, isInTrade, directTradeUserInfo, cardExpireTime, null, UpdateTime);
                });
            }
        }
    }
    /// <summary>
    /// Stops any running countdown when the cell is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(cardExpireTime != null)
        {
            cardExpireTime.DestroyTime();
        }
    }

    /// <summary>
    /// Plays the flip animation for owned cards only and keeps isFlipped in step with the trigger
    /// sent; an unowned card or an empty cell ignores it.
    /// </summary>
    public void ShowFlipAnimation()
    {
        if (item == null)
        {
            return;
        }

        if (item.haveIt)
        {
            if (isFlipped)
            {
                animatorComponent.SetTrigger("Front");
                isFlipped = false;
            }
            else
            {
                animatorComponent.SetTrigger("Back");
                isFlipped = true;
            }
        }

    }

    /// <summary>
    /// Restarts the countdown from the current item; it is handed to BigCardView as its callback.
    /// </summary>
    public void UpdateTime()
    {
        updateProgressBarWithPercentage(item);
    }

    /// <summary>
    /// Opens the big card view for this card with its arena selection cleared and haveIt forced to
    /// true. A second Timer is created from cardExpireTime.currenttime and given to the view
    /// together with totalTime, so the view can show the same progress. cardExpireTime and
    /// tradeActive have to be set.
    /// </summary>
    public void ShowBigcard()
    {
        if (comboViewArena != null)
        {
            comboViewArena.Reset();
        }

        iscardSelceted = false;
        item.isCardSelected = false;
        selectedInTrade.gameObject.SetActive(iscardSelceted);
        tradeActive.gameObject.SetActive(iscardSelceted);

        Card cardData = item;
        // The parent here is found by the object name TopCanvas, not through UIManager as in the
        // other popups.
        GameObject BigCardObj = (GameObject)Instantiate(Resources.Load("Prefabs/Album/AlbumCardPanel"), GameObject.Find("TopCanvas").transform, false);
        BigCardObj.transform.localPosition = Vector3.zero;
        cardData.haveIt = true;
        BigCardObj.GetComponent<BigCardView>().SetData(cardData, false, true, null, true, progressBar, UpdateTime);
        Timer timer = Timer.Createtimer(cardExpireTime.currenttime, null, "bugcard", true);
        BigCardObj.GetComponent<BigCardView>().progresstimer = timer;
        BigCardObj.GetComponent<BigCardView>().totaltime = totalTime;
    }

    /// <summary>
    /// Applies isFlipped to the pictures at once, without the animator; the old table view icon is
    /// touched only when a TableView is set.
    /// </summary>
    public void ChangeView()
    {
        if (!isFlipped)
        {
            playerFrontIcon.gameObject.SetActive(true);
            if (tableView != null)
            {
                playerFrontOldTableViewIcon.gameObject.SetActive(true);
            }

            playerBackIcon.gameObject.SetActive(false);
        }
        else
        {
            playerFrontIcon.gameObject.SetActive(false);
            if (tableView != null)
            {
                playerFrontOldTableViewIcon.gameObject.SetActive(false);
            }
            playerBackIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Coroutine that plays the energy-applied sound and shows the power-up animation with the
    /// selected power's icon for three seconds. It reads ArenaComboPowerUpView.instance and
    /// GameManager.selectedPower without checks, so both must be set. Without applypoweranim it
    /// ends at once.
    /// </summary>
    public IEnumerator applyPoweranim()
    {
        
        if (applypoweranim != null)
        {
            AudioClip energyappliedsound = Resources.Load<AudioClip>("Audio/sfx_arena_energy applied");
            ATSoundManager.Instance.PlaySound(null, energyappliedsound, false);
            applypoweranim.SetActive(true);
            applypoweranim.transform.Find("PowerUp_Icon/logo").GetComponent<Image>().sprite =
                ArenaComboPowerUpView.instance.powerupicons[GameManager.getInstance().selectedPower.index];
           
            yield return new WaitForSeconds(3f);
            applypoweranim.SetActive(false);
        }
    }

    /// <summary>
    /// Handles the trade toggle. After onboarding (on_boarding 1), the card select tutorial is
    /// closed, and a card with several copies opens the consolidated list instead of toggling. An
    /// unlocked card is selected and locked for trade through ToggleButton only if the controller's
    /// CanSelectCell allows it. A locked card goes to OnSelectCell without being toggled here.
    /// Nothing happens without a controller.
    /// </summary>
    public void OnTradeButtonAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.trade_card_select);
        if (GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(1))
        {
            if (TradeTutorialController.instance != null)
            {
                TradeTutorialController.instance.SetTutorialKey(State.CardSelect.ToString());
                TradeTutorialController.instance.DisableTutorial();
            }
            if (item.card_count > 1)
            {
                GameObject cardView = Instantiate(Resources.Load("Prefabs/Store/ConsolidatedView"), UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false) as GameObject;
                cardView.transform.Find("ConsolidatedCardTableView").GetComponent<ConsolidatedCardsView>().SetTradeCardsData(item.GetSameCards(), false, 0, this, "DuplicateCards");
                return;
            }
        }
        if (!item.lock_status)
        {
            if (iSelectCell != null)
            {
                if (iSelectCell.CanSelectCell(this))
                {
                    iSelectCell.OnSelectCell(this, item.lock_status);
                    ToggleButton();
                }
            }
            
        }
        else
        {
            if (iSelectCell != null)
            {
                iSelectCell.OnSelectCell(this, item.lock_status);
            }
        }
    }

    /// <summary>
    /// Flips the card's trade lock and reloads the cell. lock_undr becomes "trade" when locking and
    /// empty when unlocking, which is what the trade Load checks for duplicates. The reload passes
    /// !isFlipped as isFront so the same side stays shown.
    /// </summary>
    public void ToggleButton()
    {
        item.lock_status = !item.lock_status;

        if (item.lock_status)
        {
            item.lock_undr = "trade";
        }
        else
        {
            item.lock_undr = string.Empty;
        }

        Load(item, index, !isFlipped, showCardBackDirect, true, iSelectCell);
    }
    #region card Hunter Related

    /// <summary>
    /// Scales both pictures to 0.64, turns the cover on and hides the normal frame. typ 0 gets the
    /// base cover at 283 by 389, typ 1 the insert cover at 325 by 446, and any other typ keeps the
    /// cover it had.
    /// </summary>
    private void SetCardsView()
    {// This functions is being used to set up scale and sprites in card hunter
        if (isInCardHunter)
        {
            playerFrontTrans.localScale = new Vector3(0.64f, 0.64f, 1f);
            playerBackTrans.localScale = new Vector3(0.64f, 0.64f, 1f);
            coverImage.enabled = true;
            frameObject.SetActive(false);
            if (item.typ == 0)
            {
                coverImage.GetComponent<RectTransform>().sizeDelta = new Vector2(283f, 389f);
                coverImage.sprite = baseCoverSprite;
            }
            else if (item.typ == 1)
            {
                coverImage.GetComponent<RectTransform>().sizeDelta = new Vector2(325f, 446f);
                coverImage.sprite = insertCoverSprite;
            }
        }

    }



    /// <summary>
    /// Shows the card as fully charged: 100% text, an empty grey bar with the green bar over it, a
    /// zero timer and no trade buttons. It runs as the Timer's completion callback and is also
    /// called directly from LoadNew and DestroyTime. timerText, tradeButton and tradeActive have to
    /// be assigned.
    /// </summary>
    private void updateCardAfterFull()
    {

        // After the first run, the completion animation is skipped, because the card's isFullEnergy
        // flag is set. That flag is set only when both progress bars exist.
        bool wasFull = item.isFullEnergy;
        if (percentText != null)
        {
            percentText.text = "100%";
        }
        timerText.text = string.Empty;
        if (progressBar != null && progressBarGreen != null)
        {
            progressBar.GetComponent<Image>().fillAmount = 0;
            progressBarGreen.gameObject.SetActive(true);
            item.isFullEnergy = true;
            progressBar.gameObject.SetActive(true);
        }
        timerText.text = "00:00:00";
        CancelInvoke("udpateTimeRemaining");

        if (timerparent != null)
        {
            timerparent.SetActive(false);
        }

        cardEnergyFull = true;
        if (timecompleteanim != null && !wasFull)
        {
            timecompleteanim.SetActive(true);
        }
        // DisiableTImeanim hides the completion animation two seconds later; it is scheduled even
        // when the animation was not shown.
        Invoke("DisiableTImeanim", 2f);

        tradeButton.gameObject.SetActive(false);
        tradeActive.gameObject.SetActive(false);
    }
    void DisiableTImeanim()
    {
        if (timecompleteanim != null)
        {
            timecompleteanim.SetActive(false);
        }
    }

    void OnDestory()
    {
        if(cardExpireTime != null)
        {
            cardExpireTime.DestroyTime();
        }
    }
    /// <summary>
    /// Ends the countdown at once and shows the card as full, also clearing its selection mark and
    /// trade buttons; timerparent has to be assigned.
    /// </summary>
    public void DestroyTime()
    {
        if(cardExpireTime != null)
        {
            cardExpireTime.DestroyTime();
        }
        updateCardAfterFull();
        timerparent.SetActive(false);

        cardEnergyFull = true;

        selectedInTrade.gameObject.SetActive(false);
        tradeButton.gameObject.SetActive(false);
        tradeActive.gameObject.SetActive(false);

    }

    /// <summary>
    /// Replaces any countdown with a new Timer that runs for the seconds left until exp_at and then
    /// calls updateCardAfterFull. Without timerparent it stops after clearing isFullEnergy and
    /// destroying the old timer, so no new countdown starts.
    /// </summary>
    public void updateProgressBarWithPercentage(Card cardData)
    {
        long reducedTime = cardData.reduced_time;
        long expAt = cardData.exp_at;
        long CurrentTimeStamp = GameManager.getInstance().apiHandler.GetCurrentTimeStamp();
        // exp_at is in milliseconds and the server timestamp is in seconds, so exp_at is divided
        // by 1000 first. For example, exp_at 90,000 with a timestamp of 30 leaves 60 seconds on
        // the timer. An exp_at already past leaves 0, and only a countdown with time left clears
        // isFullEnergy, so the completion animation plays once for it.
        long timeremaining = Math.Max(0L, expAt / 1000 - CurrentTimeStamp);
        if (timeremaining > 0)
            cardData.isFullEnergy = false;
        if (cardExpireTime != null)
            cardExpireTime.DestroyTime();
        if (timerparent == null)
            return;
        timerparent.SetActive(true);
        if (cardExpireTime != null)
        {
            cardExpireTime.DestroyTime();
        }
        // totalTime is the span between exp_origin and reduced_time in whole seconds, made
        // positive: reduced_time 150,000 and exp_origin 30,000 give 120. The progress percentage
        // is measured against it.
        long total = (reducedTime - cardData.exp_origin) / 1000;
        totalTime = total;
        totalTime = Mathf.Abs(totalTime);

        // When exp_at or reduced_time is 0, a one-second timer with a one-second total is used
        // instead, so the card shows full after one second.
        if (expAt == 0 || reducedTime == 0)
        {
            timeremaining = 1;
            totalTime = 1;
        }
        cardExpireTime = Timer.Createtimer(timeremaining, updateCardAfterFull, cardData.c_id, true);
    }

    /// <summary>
    /// Gives the attribute exactly one unit of the selected power type, zeroing the other two
    /// first. With no selected power or no attribute nothing changes, and an unlisted type leaves
    /// all three at 0.
    /// </summary>
    private void Applypower(CombocardsAttribute cmb)
    {
        var temp = GameManager.getInstance().selectedPower;

        if (temp == null)
        {
            return;
        }
        else
        {
            if (cmb == null)
            {
                return;
            }
            else
            {
                cmb.bars = 0;
                cmb.boost = 0;
                cmb.jucs = 0;
                if (temp.powerType == PowerType.jucs)
                {
                    cmb.jucs = 1;

                }
                else if (temp.powerType == PowerType.bars)
                {
                    cmb.bars = 1;

                }
                else if (temp.powerType == PowerType.boost)
                {
                    cmb.boost = 1;
                }
            }

        }
       

    }

    /// <summary>
    /// Toggles this card in the shared powerAppliedModel, keyed by c_id, and creates the model if
    /// needed. Deselecting removes the card's entry. Selecting either adds an entry or rewrites the
    /// existing one through Applypower, so this path keeps at most one entry per card. The
    /// selection images then follow the new state.
    /// </summary>
    public void addPowerData()
    {
        if (GameManager.getInstance().powerAppliedModel == null)
        {
            GameManager.getInstance().powerAppliedModel = new ComboSelectedCards();
        }
        CombocardsAttribute cmb = GameManager.getInstance().powerAppliedModel.attributes.Find(x => x.c_id == this.item.c_id);
        iscardSelceted = !iscardSelceted;
        item.isCardSelected = iscardSelceted;
        if (!iscardSelceted)
        {
            if (cmb != null)
            {
                GameManager.getInstance().powerAppliedModel.attributes.Remove(cmb);
            }
            selectedInTrade.gameObject.SetActive(item.isCardSelected);
            tradeActive.gameObject.SetActive(item.isCardSelected);
            return;
        }

        if (cmb == null)
        {
            cmb = new CombocardsAttribute();
            cmb.c_id = item.c_id;
            Applypower(cmb);
            GameManager.getInstance().powerAppliedModel.attributes.Add(cmb);
        }
        else
        {
            Applypower(cmb);
        }
        selectedInTrade.gameObject.SetActive(item.isCardSelected);
        tradeActive.gameObject.SetActive(item.isCardSelected);
    }

    /// <summary>
    /// Records timeToReduce for the card's c_id the first time only; later calls for the same card
    /// leave the stored value.
    /// </summary>
    void updatePowerData(String powerType, int count)
    {
        if (!GameManager.getInstance().powerUpdata.ContainsKey(item.c_id))
        {

            GameManager.getInstance().powerUpdata.Add(item.c_id, timeToReduce);

        }
    }
    void showPowerAddedUI(String powerType)
    {
    }

    void addPowerToCard()
    {
        JSONObject requestJSON = new JSONObject();
        requestJSON.AddField(UserRequestKeys.attributes, JsonUtility.ToJson(GameManager.getInstance().powerAppliedModel));
        GameManager.getInstance().powerAppliedModel.attributes.Clear();
        GameManager.getInstance().apiHandler.Applybartocard(false, JsonUtility.ToJson(GameManager.getInstance().powerAppliedModel), delegate (bool isSuccess)
        {
            if (isSuccess)
            {

            }
        });
    }

    /// <summary>
    /// While a countdown exists, refreshes the time text and progress every frame.
    /// </summary>
    private void Update()
    {
        if (null != cardExpireTime)
        {
            timerText.text = cardExpireTime.GetFormatedText();
            updatePercentage();
        }
    }

    /// <summary>
    /// Progress is the part of totalTime already used: 1 minus currenttime over totalTime. With
    /// totalTime 120 and 30 seconds left, 30/120 = 0.25, so the bar fills to 0.75 and the text
    /// reads 75%; CeilToInt rounds 74.2 up to 75. cardExpireTime must not be null, which Update
    /// checks before calling.
    /// </summary>
    public void updatePercentage()
    {
        float percentage = Mathf.Abs(cardExpireTime.currenttime / totalTime);
        percentage = Math.Abs(1f - percentage);
        if(progressBar != null && percentText != null)
        {
            percentText.text = Mathf.CeilToInt(percentage * 100f) + "%";
            progressBar.fillAmount = percentage;
        }
    }

    #endregion


}
