/*
 * Displays one card in a table cell: Load binds a card, index, selection handler and cell type,
 * SetView and LockCard set up the buttons and lock panels, and DownloadImage fetches the
 * thumbnail. Tapping goes through OnSelectedCell to the ISelectCell handler, after which
 * ToggleButton re-reads the card's lock_status to set the overlay and button. Locked server cards
 * are routed through the deselection path every time the image is refreshed.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CardCell : TableViewCell {

    #region Public Fields
    public enum ECardCellType {
        None,
        UserCardCell,
        ServerCardCell,
        InfoCell,
    }

    [Space]
    [Header("Hand Ref")]
    public Image cardImage;

    public Image overlay;

    public Image addImage;
    public Image vipAddimage;
    public Button cardButton;

    public GameObject lockPanel;
    public GameObject lockContestPanel;

    public Sprite placeHolder;

    [Space]
    [Header("Input")]
    public Card cardData;

    public ECardCellType cellType;

    [Space]
    [Header("Local")]
    private bool isCellSelected;
    /// <summary>
    /// Read once in Start, so a cell loaded before Start runs shows the non-VIP add image.
    /// </summary>
    private bool isVIPEnabled;

    /// <summary>
    /// Only changed by LockCard for server cells with data; it gates OnSelectedCell.
    /// </summary>
    private bool isLocked;
    public int Index { get; private set; }
    public bool IsCellSelected { get { return isCellSelected; } }
    #endregion Public Fields

    #region Private Methods

    private void Start() {
        isVIPEnabled = GameManager.getInstance().vipManager.isUserVIPEnabled;
    }

    #endregion Private Methods

    #region Involked
    public void Load(Card cardData, int index, ISelectCell selectCell, ECardCellType cellType = ECardCellType.ServerCardCell, bool canSetImage = true) {
        this.cardData = cardData;
        Index = index;
        this.iSelectCell = selectCell;
        this.cellType = cellType;

        // SetView runs before the download so the lock and button state are right while the image
        // is still loading.
        SetView();

        if (canSetImage) {
            DownloadImage();
        }
    }

    private void SetView() {
        EnableCardImage();
        if (iSelectCell == null) {
            // Without a handler the cell is display-only. For a locked server card the
            // interactable state is left as it was, because the locked path in EnableCardImage
            // sets it through ToggleButton.
            cardButton.interactable = false;
        } else if (cardData == null || cellType != ECardCellType.ServerCardCell || !cardData.lock_status) {
            cardButton.interactable = true;
        }
        addImage.enabled = !isVIPEnabled;
        vipAddimage.enabled = isVIPEnabled;
        LockCard();

    }

    private void LockCard() {
        if (cardData != null && cellType == ECardCellType.ServerCardCell) {
            if (cardData.lock_status) {
                // Trade and arena locks show only the plain lock panel, while contest locks below
                // also show the contest panel.
                if (cardData.lock_undr == "trade" || cardData.lock_undr == "arena") {
                    lockPanel.SetActive(true);
                    lockContestPanel.SetActive(false);
                    isLocked = true;
                    return;
                }
            }
            if (cardData.lock_status && cardData.lock_undr == "contest") {
                lockContestPanel.SetActive(true);
                lockPanel.SetActive(true);
                isLocked = true;
                return;
            }

            // Any other server card is treated as unlocked; cells of other types or with no card
            // keep their previous isLocked value.
            lockPanel.SetActive(false);
            isLocked = false;
        }
    }

    public void SetCardImage(Sprite sprite) {
        // The sprite is applied only when the cell is empty, which is how OnDeSelectedCell clears
        // a user cell; with a card present the downloaded thumbnail is used instead.
        if (cardData == null) {
            SetImage(sprite);
        }
        DownloadImage();
    }


    public void SetImage(Sprite sprite) {
        cardImage.sprite = sprite;
        EnableCardImage();
    }

    private void EnableCardImage() {
        bool isCardExists = false;
        if (cardData != null) {
            isCardExists = true;
        }
        cardImage.enabled = isCardExists;
        // The image is shown opaque only when there is both a card and a sprite; otherwise it is
        // made transparent and its sprite dropped.
        if (cardImage.enabled && cardImage.sprite != null)
            cardImage.color = new Color(1, 1, 1, 1);
        else {
            cardImage.color = new Color(0, 0, 0, 0);
            cardImage.sprite = null;
        }
        // Locked server cards are forced through deselection, which also sets lock_undr when it is empty.
        if (cardData != null && cellType == ECardCellType.ServerCardCell) {
            if (cardData.lock_status)
                OnDeSelectedCell();
        }
    }

    public void DownloadImage() {
        if (cardData != null) {
            Card requestedCard = cardData;
            GameManager.getInstance().DownloadFile(cardData.thmb_img, Application.temporaryCachePath + "/Cards", Path.GetFileName(cardData.thmb_img), QueuePriority.High, null, (sprite) => {
                // The cell may be reloaded with another card before the download finishes, so a
                // result for a card other than the current one is discarded.
                if (cardData != requestedCard)
                    return;
                if(cardImage != null && sprite != null)
                    SetImage(sprite);
                // A failed download shows the placeHolder sprite.
                if (sprite == null)
                SetImage(placeHolder);
            });
        }
    }



    public void OnSelectedCell() {
        if (GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.ArenaScene))
        {
            AudioClip clip = Resources.Load<AudioClip>("Audio/sfx_unselect card");
            ATSoundManager.Instance.PlaySound(Arena_Manger.instance.commonAudioSource, clip, false);
        }
        if (isLocked == false)
            OnDoubleTapAction();
    }

    public void OnDeSelectedCell() {
        ToggleButton();

        // User cells are emptied on deselection: SetCardImage(null) sees no card, so
        // SetImage(null) hides the image and DownloadImage does nothing.
        if (cellType == ECardCellType.UserCardCell) {
            cardData = null;
            SetCardImage(null);
        }
    }

    private void ToggleButton() {
        if (cardData != null) {
            // Selection mirrors the card's lock flag, and an unlocked card also has its lock
            // reason cleared.
            isCellSelected = cardData.lock_status;
            if (isCellSelected)
            {
                // A locked card with no lock reason ends up marked as locked under trade here.
                if (string.IsNullOrEmpty(cardData.lock_undr))
                    cardData.lock_undr = "trade";
            }
            else
            {
                cardData.lock_undr = string.Empty;
            }            
            overlay.gameObject.SetActive(isCellSelected);
            cardButton.interactable = !isCellSelected;
            LockCard();
        }
    }



    private void OnDoubleTapAction() {
        if (iSelectCell != null) {
            if (iSelectCell.CanSelectCell(this)) {
                // The handler receives the selection state from before this tap; ToggleButton then
                // recomputes it from lock_status.
                iSelectCell.OnSelectCell(this, isCellSelected);

                // Info cells notify the handler but play no sound and keep their overlay and
                // button unchanged.
                if (cellType != ECardCellType.InfoCell) {
                    if (cellType == ECardCellType.ServerCardCell) {
                      GameManager.getInstance().soundManager.PlaySound(ESoundEffect.trade_card_select);
                    } else if (cellType == ECardCellType.UserCardCell) {
                      GameManager.getInstance().soundManager.PlaySound(ESoundEffect.trade_card_deSelect);
                    }

                    ToggleButton();
                }
            }
        }
    }
    #endregion Involked
}
