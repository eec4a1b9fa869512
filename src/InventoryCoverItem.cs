using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows counts of insert and base covers, hides each part whose count is zero, and switches to an
/// empty state when both are zero. The use button plays a tap sound and switches to the card hunter
/// scene.
/// </summary>
public class InventoryCoverItem : MonoBehaviour {
    private GameManager gameManager;
    public SceneHandler _sceneHandler;
    public GameObject noCoversdata;
    public GameObject coversContent;
    public GameObject InsertCover;
    public GameObject BaseCover;
    public Text insertCoverCount;
    public Text baseCoverCount;
   

    public void SetData(CoversDetails Covers, SceneHandler handler) {
        // Unity's overloaded equality makes this false once the component has been destroyed.
        if (this != null) {
            // For example, i_cvrs 3 and b_cvrs 0 give a total of 3: the insert count shows "3" and
            // the base part is hidden.
            int totalCounts = Covers.i_cvrs + Covers.b_cvrs;
            if (totalCounts > 0) {
                noCoversdata.SetActive(false);
                if (Covers.i_cvrs > 0) {
                    insertCoverCount.text = Covers.i_cvrs.ToString();
                } else {
                    InsertCover.gameObject.SetActive(false);
                }

                if (Covers.b_cvrs > 0) {
                    baseCoverCount.text = Covers.b_cvrs.ToString();
                } else {
                    BaseCover.gameObject.SetActive(false);
                }
            } else {
                coversContent.gameObject.SetActive(false);
                noCoversdata.SetActive(true);
            }

        }
    }
    
    public void UseButtonAction() {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameManager.getInstance().sceneController.SwitchScene(SceneType.CardHunterUnity);
    }
}
