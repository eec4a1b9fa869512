/*
 * Displays the player's coins and XP and plays a launch animation whenever DataHandler raises a
 * score update. Awake subscribes to the update, caches the latest user details and fetches the
 * current level's details asynchronously; these give the end value of the XP bar. OnEnable and
 * Start refresh the coin text and the XP value from the stored user details. OnAnimationFinished
 * notifies OnAnimationCompleted and destroys the object unless canDestroyAfterAnimation is false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScoreUpdateHandler : MonoBehaviour
{
    public Text coinsText;
    public Text xpValueText;
    public Image xpFillAmount;
    public System.Action OnAnimationCompleted;
    public Animator animator;
    public Image reg_leftSeperator, reg_rightSeperator, vip_leftSeperator, vip_rightSeperator;

    private DataHandler dataHandler;
    private UserDetailsResponseModel userDetails;
    private LevelsDetail nextLevelDetails;
    private int currentXP_Value;
    /// <summary>
    /// Overwritten on every score update, so its inspector value only matters until the first
    /// update arrives.
    /// </summary>
    public bool canDestroyAfterAnimation = true;
    private void Awake()
    {
        dataHandler = GameManager.getInstance().dataHandler;
        dataHandler.OnScoreUpdate += OnScoreUpdate;
        userDetails = dataHandler.GetLatestUserDetails();
        // nextLevelDetails stays null until this callback runs, and UpdateXP leaves the bar
        // unchanged until then.
        dataHandler.GetLevelDetails(userDetails.score.level, (LevelsDetail nextLevelDetails) =>
        {
            this.nextLevelDetails = nextLevelDetails;
        });
    }

    private void OnEnable()
    {
        userDetails = dataHandler.GetLatestUserDetails();
        coinsText.text = userDetails.score.coins.ToString();
        currentXP_Value = userDetails.score.xp_points;
    }

    private void Start()
    {
        currentXP_Value = userDetails.score.xp_points;
        coinsText.text = userDetails.score.coins.ToString();
    }

    private void OnDestroy()
    {
        if (dataHandler != null)
        {
            dataHandler.OnScoreUpdate -= OnScoreUpdate;
        }
    }

    private void OnScoreUpdate(ScoreType type, int value, bool canDestroyAfterAnimation)
    {
        // NOTE: Some issue is found where a score veiw is instantiated but never got the update in certain senario (as mentioned in ticket #4781).
        // Added below condition to differeniate scenes which may have stop in scene lifecyle.
        SceneType currentSceneType = GameManager.getInstance().sceneController.CurrentScene;
        // In these three scenes the object is never destroyed after the animation, whatever the
        // caller asks for.
        if (currentSceneType == SceneType.PackwarScene || currentSceneType == SceneType.CaseBreakerScene ||
            currentSceneType == SceneType.ArenaScene)
        {
            this.canDestroyAfterAnimation = false;
        }
        else
        {
            this.canDestroyAfterAnimation = canDestroyAfterAnimation;
        }

        // The coroutine can only run on an active object; the score text is still updated when the
        // object is inactive.
        if (gameObject.activeSelf)
        {
            StartCoroutine(SetAnimation());
        }
        SetScore(type, value);
    }
    private void SetScore(ScoreType type, int value)
    {
        switch (type)
        {
            case ScoreType.Coins:
                coinsText.text = value.ToString();
                // A coin update also rewrites the XP text from the user details cached at Awake or
                // OnEnable.
                xpValueText.text = userDetails.score.xp_points.ToString();
                break;
            case ScoreType.Xp:
                xpValueText.text = value.ToString();
                UpdateXP(value);
                break;
        }
    }

    private void UpdateXP(int value)
    {
        // value is the player's XP total (AddLocalUserScore raises the running total). For
        // example, 150 with end_xp 300 fills half the bar.
        currentXP_Value = value;
        if (nextLevelDetails != null)
        {
            // Image.fillAmount clamps to 0 to 1, so a total above end_xp shows a full bar.
            xpFillAmount.fillAmount = (float)currentXP_Value / (float)nextLevelDetails.end_xp;
        }
    }

    public void OnAnimationFinished()
    {
        if (OnAnimationCompleted != null)
            OnAnimationCompleted.Invoke();
        if (canDestroyAfterAnimation)
            Destroy(gameObject);
    }

    IEnumerator SetAnimation()
    {
        // The Launch trigger is set one frame after the update, not in the same frame.
        yield return null;
        if (animator != null)
        {
            animator.SetTrigger("Launch");
        }
    }
}
