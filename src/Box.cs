// The store's box opening animation (prefabs Store/Box, Store/Box_PowerUp_Anim and
// Store/BoxCoverOpen_Anim): a bought box of packs, a combo of power-ups, or card hunter covers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The box's animator plays its opening as soon as the prefab is made. A box of packs or of
/// covers removes itself once the opening has played; a combo box is removed by its store item,
/// which times the opening by the number of power-ups.
/// </summary>
public class Box : MonoBehaviour
{
    /// <summary>
    /// The box art, tinted with the box's colour.
    /// </summary>
    public Image boxImage;
    /// <summary>
    /// The number of packs a box of packs holds.
    /// </summary>
    public Text packCountText;
    /// <summary>
    /// The icon of the coins slot in a combo box.
    /// </summary>
    public Sprite coinSprite;
    /// <summary>
    /// What a covers box shows: base covers (sleeves) or insert covers (hard covers).
    /// </summary>
    public GameObject baseCoverObject;
    public GameObject insertCoverObject;

    /// <summary>
    /// Set by the store item when the combo holds coins; the coins take the last power-up slot.
    /// </summary>
    public bool coinexist;

    /// <summary>
    /// How long the box stays after its opening clip, so the contents can be seen.
    /// </summary>
    const float ContentsShowTime = 2f;

    List<PackDetail> boxPacks;
    bool isIAP;
    int expireTime;

    /// <summary>
    /// A bought box of packs. When it has opened, its packs go to the inventory (and the top bar's
    /// inventory badge in the store), VIP bought with it starts, and the box goes.
    /// </summary>
    public void SetView(List<PackDetail> packs, string clr, bool isIAP, int expireTime, Sprite sprite)
    {
        boxPacks = packs != null ? packs : new List<PackDetail>();
        this.isIAP = isIAP;
        this.expireTime = expireTime;

        SetBoxImage(clr, sprite);
        packCountText.text = boxPacks.Count.ToString();

        Invoke("PacksOpened", OpeningTime());
    }

    /// <summary>
    /// A combo box: its colour and art. The store item fills the power-up slots and removes it.
    /// </summary>
    public void SetViewForCombo(string clr, Sprite sprite)
    {
        SetBoxImage(clr, sprite);
    }

    /// <summary>
    /// The slot the coins take in a combo box (slots are "PowerUp_1" ... in the order the store
    /// item fills them); it shows the coin icon when the combo holds coins.
    /// </summary>
    public void PowerUpCount(int count)
    {
        if (!coinexist)
        {
            return;
        }
        Transform icon = transform.Find("PowerUp_" + count + "/PowerUp/Icon");
        if (icon != null)
        {
            icon.GetComponent<Image>().sprite = coinSprite;
        }
    }

    /// <summary>
    /// A bought covers box shows the kind of covers bought, then goes once it has opened.
    /// </summary>
    public void SetViewForCover(CoverType coverType)
    {
        baseCoverObject.SetActive(coverType == CoverType.baseCove);
        insertCoverObject.SetActive(coverType == CoverType.insertCover);

        Destroy(gameObject, OpeningTime());
    }

    void SetBoxImage(string clr, Sprite sprite)
    {
        if (sprite != null)
        {
            boxImage.sprite = sprite;
        }
        if (!string.IsNullOrEmpty(clr))
        {
            boxImage.color = GameManager.getInstance().ConvertHexToColor(clr);
        }
    }

    float OpeningTime()
    {
        Animator animator = GetComponent<Animator>();
        float clipLength = animator != null ? animator.GetCurrentAnimatorStateInfo(0).length : 0f;
        return clipLength + ContentsShowTime;
    }

    /// <summary>
    /// Called by name through Invoke once the box of packs has opened.
    /// </summary>
    void PacksOpened()
    {
        GameManager gameManager = GameManager.getInstance();
        gameManager.inventoryPacksCount += boxPacks.Count;
        if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Store))
        {
            UIManager.Instance.CurrentView.SceneHandler.topPanel.SetImage(ButtonSide.Right, TopBarImages.Inventory, gameManager.inventoryPacksCount);
        }
        gameManager.EnableVIP(isIAP, expireTime);
        Destroy(gameObject);
    }
}
