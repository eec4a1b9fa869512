/*
 * Displays one avatar in the picker table. OnLoad binds the model, index and toggle group, shows a
 * placeholder, and requests the image asynchronously. Taps on a toggle that is on are reported to
 * the controller through ISelectCell.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePicView : TableViewCell {

    [Header("Hand Ref")]
    public Image highLight;
    public Image avatarPic;
    public Toggle toggle;
    public AvatarDataModel dataModel;

    private bool defaultPic;

    public int index { get; private set;}

    public void OnLoad(AvatarDataModel item, int index, ToggleGroup toggleGroup,ISelectCell iSelectCell) { 
        this.iSelectCell = iSelectCell;
        this.dataModel = item;
        this.index = index;
        this.toggle.group = toggleGroup;
        SetView();
    }

    private void SetView() {
        avatarPic.sprite = tableView.placeHolder;
        string requestedUrl = dataModel.imageUrl;
        // The requested URL is captured so that a sprite arriving after the cell has been rebound
        // to another model is ignored.
        GameManager.getInstance().GetProfilePic(requestedUrl, true, sprite => {
            if (avatarPic != null && dataModel.imageUrl == requestedUrl) {
                avatarPic.sprite = sprite;
            }
        });
        highLight.gameObject.SetActive(dataModel.isSelected);

    }

    public void OnEnableToggle() {
        if (dataModel.isSelected) {
            // Once set, defaultPic stays true for this cell, so its later taps play no sound.
            defaultPic = true;
            toggle.isOn = true;
            highLight.gameObject.SetActive(true);
        } else {
            toggle.isOn = false;
            highLight.gameObject.SetActive(false);
        }
    }

    public void OnTapAction() {
        if (toggle.isOn) {
            if (!defaultPic) {
                GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
            }
            iSelectCell.OnSelectCell(this, true);
        }
    }
}
