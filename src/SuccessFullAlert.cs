/*
 * Shows the result popup after a slot purchase. On failure it shows message and enables OK. On
 * success it fills a strip with every team logo from the stored teams file and scrolls the strip
 * several times. It then shows the purchased team's name and hides every logo but that team's.
 * Closing works only once OK is active; it refreshes the slot view, then destroys this popup and
 * the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SuccessFullAlert : MonoBehaviour
{
    public Text teamName;
    public SlotView slotView;
    public Text congratsText;
    public Text failureText;
    public GameObject slotObject;
    public GameObject previousPopUp;
    /// <summary>
    /// Used as the failure text, so it must be set before Load(false).
    /// </summary>
    public string message = "";
    /// <summary>
    /// Pass duration is width * factor, and the next pass starts after duration * delay seconds.
    /// </summary>
    public float factor = 0.0004f;
    public float delay = 0.5f;
    public GameObject okButton;
    public GameObject bigPanel;
    public GameObject smallPanel;
    public Image teamLogo;
    public RectTransform dummyLogo;
    private float width;
    public GameObject successObj;
    public GameObject failedObj;
    public slotType type = slotType.none;
    public List<string> team_name = new List<string>();
    public List<string> team_ids = new List<string>();
    /// <summary>
    /// Counts the scroll passes done, against the rotations limit. Load and SetStatus declare
    /// locals of the same name that leave this field alone.
    /// </summary>
    public int count = 0;
    public int rotations = 0;

    void OnEnable()
    {
        // OK is hidden on every enable, so OnTapClose does nothing until Load or SetStatus shows
        // it.
        okButton.SetActive(false);
    }

    public void Load(bool success)
    {

        if (!success)
        {
            failureText.text = message;
            okButton.SetActive(true);
            failedObj.SetActive(true);
        }
        else
        {
            successObj.SetActive(true);
            bigPanel.SetActive(true);

            // Teams are read through FileEncryptor and parsed with JsonUtility. Logos arrive
            // asynchronously as clones of the template child, each named by team id; SetStatus
            // later matches on that name. Logos that arrive after scrolling starts are still
            // added.
            string data = FileEncryptor.Read(AppConfig.Instance.TeamsInfoPath);
            TeamsZipModel _teams = JsonUtility.FromJson<TeamsZipModel>(data);

            List<TeamDetailsModel> teamsList = _teams.list;
            int count = teamsList.Count;
            Image dummy = dummyLogo.GetChild(0).GetComponent<Image>();
            for (int i = 0; i < count; i++)
            {
                string logoTeamId = teamsList[i].id.ToString();
                GameManager.getInstance().GetTeamLogo(logoTeamId, (sprite) =>
                {

                    if (dummy != null && sprite != null)
                    {
                        Image _slot = Instantiate(dummy, dummyLogo.transform);
                        _slot.gameObject.SetActive(true);
                        _slot.sprite = sprite;
                        _slot.name = logoTeamId;
                    }

                });
            }

            StartCoroutine("PlayAnimation");
        }
    }

    /// <summary>
    /// Waits a frame so layout has set the strip's width. Example: width 3000 and factor 0.0004
    /// give a 1.2s tween from -1000 to 1500, with the next pass after 0.6s. Each pass kills the
    /// previous tween, and rotations 2 yields three passes.
    /// </summary>
    IEnumerator PlayAnimation()
    {
        dummyLogo.DOKill();
        yield return new WaitForEndOfFrame();
        width = dummyLogo.rect.width;
        dummyLogo.anchoredPosition = new Vector2(-width / 3, 0);

        float duration = width * factor;
        dummyLogo.DOAnchorPosX(width / 2, duration, true);

        yield return new WaitForSeconds(duration * delay);
        if (count < rotations)
        {
            count++;
            StartCoroutine("PlayAnimation");
        }
        else
        {
            dummyLogo.DOKill();
            SetStatus(true);
        }
    }

    public void SetStatus(bool isSuccess)
    {
        congratsText.text = LocalizationManager.Instance.GetText("Congratulations");
        // team_name and, outside nonTier, team_ids must be non-empty. If no CasebreakerController
        // is found on main canvas child 1, the name stays an empty string rather than null, so the
        // team_name fallback is not used.
        if (type == slotType.nonTier)
        {
            teamName.text = LocalizationManager.Instance.GetText("UpcomingCasebreaker").Replace("@", team_name[0].ToUpper()).ToUpper();
        }
        else
        {
            CasebreakerController casebreaker = GameManager.getInstance().sceneHandler.mainCanvas.transform.GetChild(1).GetComponent<CasebreakerController>();

            string _teamName = string.Empty;
            if (casebreaker != null)
            {
                _teamName = casebreaker.GetTeamName(team_ids[0]);
            }
            if (_teamName != null)
            {
                teamName.text = LocalizationManager.Instance.GetText("UpcomingCasebreaker").Replace("@", _teamName.ToUpper()).ToUpper();
            }

            else
            {
                teamName.text = LocalizationManager.Instance.GetText("UpcomingCasebreaker").Replace("@", team_name[0].ToUpper()).ToUpper();
            }
        }

        okButton.SetActive(true);
        bigPanel.SetActive(false);
        smallPanel.SetActive(true);
        // GetComponentsInChildren returns active objects including dummyLogo itself, which is
        // skipped. Every other logo not named team_ids[0] is hidden.
        if (team_ids.Count > 0)
        {
            var arrChildren = dummyLogo.transform.GetComponentsInChildren<Transform>();
            int count = arrChildren.Length;
            for (int i = 0; i < count; i++)
            {
                if (arrChildren[i] != dummyLogo.transform && !arrChildren[i].name.Equals(team_ids[0]))
                {
                    arrChildren[i].gameObject.SetActive(false);
                }
            }
        }
        dummyLogo.anchoredPosition = Vector2.zero;
    }

    public void OnTapClose()
    {
        // Blocks closing until OK is visible, so the logo animation can't be cut short.
        if (!okButton.activeSelf)
            return;
        AnalyticsManager.FireActivity("CaseBreakerSuccess");
        CheckForTier();
        Destroy(previousPopUp);
        Destroy(gameObject);
    }

    /// <summary>
    /// Refetches and reloads the slot list in the slot view, if one was assigned.
    /// </summary>
    void CheckForTier()
    {
        if (slotView != null)
        {
            slotView.SetData();
            slotView.Reload();
        }
    }

    public enum slotType
    {
        none,
        nonTier
    }
}
