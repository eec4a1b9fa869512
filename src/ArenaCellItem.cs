/*
 * Fills one arena list row from an AreanaContent record and routes a tap on that row to the arena
 * UI. Load runs per row with the record, its position and the scene handler. It toggles row and
 * scroll interaction according to whether the arena tutorial is showing, registers the first row
 * as the tutorial's highlight, and writes names, rank, ownership colours and busy state, then
 * requests team logos through callbacks. ButtonAction reads the stored item, so Load must run
 * before the row is tapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaCellItem : MonoBehaviour {

    [Header("Ref")]
	public Image outerCircle;
    public Image teamLogo;
    public Text arenaName;
    public Text nickName;
    public Text rankText;
    public Text owenText;
    public Image image;
    public SceneHandler _sceneHandler;
    /// <summary>
    /// Set only by Load; ButtonAction reads item, so it stays null until Load has run.
    /// </summary>
    public int index { get; private set; }
    public AreanaContent item { get; private set; }

    /// <summary>
    /// Background colours for the row's image: battleacolor for arenas the user does not own,
    /// ownedcolor for owned ones.
    /// </summary>
    public Color battleacolor;
    public Color ownedcolor;

    void Start () {
		
	}

    public void Load(AreanaContent item, int index, SceneHandler handler, int cellCount)
    {
        // While the tutorial is showing, the row's Image stops receiving raycasts and the
        // ScrollRect is disabled, so the list cannot be scrolled.
        if (Arena_Manger.instance.arenatutorial.ShowTutorial())
        {
            if (gameObject.GetComponent<Image>())
            {
                gameObject.GetComponent<Image>().raycastTarget = false;
            }
            // The ScrollRect must sit exactly four levels above this row; if that ancestor has
            // none, nothing is disabled.
            if (this.transform.parent.parent.parent.parent.GetComponent<ScrollRect>())
            {
                this.transform.parent.parent.parent.parent.GetComponent<ScrollRect>().enabled = false;
            }

        }
        else
        {
            // The row's raycastTarget and the scroll are both re-enabled here.
            if (gameObject.GetComponent<Image>())
            {
                gameObject.GetComponent<Image>().raycastTarget = true;
            }
            if (this.transform.parent.parent.parent.parent.GetComponent<ScrollRect>())
            {
                this.transform.parent.parent.parent.parent.GetComponent<ScrollRect>().enabled = true;
            }
        }
        // Runs only for row 0 and only while the highlight slot is empty, so Canvas and
        // GraphicRaycaster are added once even if Load is called again. overrideSorting lets the
        // row use its own sorting order rather than its parent canvas's.
        if (Arena_Manger.instance.arenatutorial.ShowTutorial() && index == 0 && Arena_Manger.instance.arenatutorial.steps[1].highlightitems[0] == null)
        {
            Canvas can = gameObject.AddComponent<Canvas>();
            can.overrideSorting = true;
            gameObject.AddComponent<GraphicRaycaster>();
            Arena_Manger.instance.arenatutorial.steps[1].highlightitems[0] = can;
        }
        _sceneHandler = handler;
        this.item = item;
        this.index = index;
        if (!string.IsNullOrEmpty(item.a_name))
        {
            arenaName.text = item.a_name.ToUpper();
        }
        else
        {
            arenaName.text = string.Empty;
        }
        if (!string.IsNullOrEmpty(item.o_user_name))
        {
            nickName.text = item.o_user_name.ToUpper();
        }
        else
        {
            nickName.text = string.Empty;
        }
        // For a float input Mathf.Abs returns a float and the cast truncates, so -12.7 displays as
        // 12.
        rankText.text = ((int)Mathf.Abs(item.avg_p_rank)).ToString();

        if (item.is_owner)
        {
            image.color = ownedcolor;
            owenText.text = LocalizationManager.Instance.GetText("owned").ToUpper();
            arenaName.color = Color.yellow;
            rankText.color = Color.yellow;
            outerCircle.color = Color.yellow;
        }
        else
        {
            image.color = battleacolor;
            owenText.text = LocalizationManager.Instance.GetText("Battle").ToUpper();
            arenaName.color = Color.white;
            rankText.color = Color.white;
            outerCircle.color = Color.white;
        }

        // A busy arena hides the owned marker and shows the busy panel with the logo for c_team_id
        // at 120 by 120. The logo is only replaced when the callback returns a sprite.
        if (item.in_progress)
        {
            transform.Find("OwnedImage").gameObject.SetActive(false);
            transform.Find("BusyPanel").gameObject.SetActive(true);
            transform.Find("BusyPanel/BattleBusyText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("BusyinBattle").ToUpper();
            GameManager.getInstance().GetTeamLogo(item.c_team_id.ToString(), (sprite) =>
            {
                if (sprite != null)
                {
                    transform.Find("BusyPanel/BusyTeamMask/TeamLogo").GetComponent<Image>().sprite = sprite;

                    transform.Find("BusyPanel/BusyTeamMask/TeamLogo").GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                }
            });
        }
        else {
            transform.Find("OwnedImage").gameObject.SetActive(true);
            transform.Find("BusyPanel").gameObject.SetActive(false);
        }
        // Runs for every row: the o_team_id logo is first sized natively and then forced to 220 by
        // 220, and a null sprite leaves the previous one in place.
        GameManager.getInstance().GetTeamLogo(this.item.o_team_id.ToString(), (sprite) =>
        {
            if (sprite != null)
            {
                teamLogo.sprite = sprite;
                teamLogo.SetNativeSize();
                teamLogo.GetComponent<RectTransform>().sizeDelta = new Vector2(220, 220);
            }
        });
    }
    public void ButtonAction()
    {
        // Unregistered users only get an onboarding alert. Registered users hear the tap sound,
        // and the arena's id, ownership flag and name are passed to OnselectedArena.
        if (!GameManager.getInstance().IsRegisteredUser())
        {
            string message = LocalizationManager.Instance.GetText("OnlyRegisteredUsers").ToUpper();
            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), message, false);
        }
        else
        {
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
            Arena_Manger.instance.Uimanger.OnselectedArena(item.a_id, item.is_owner,item.a_name);
        }
    }
}
