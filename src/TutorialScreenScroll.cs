/*
 * Page scroller for the card hunter swipe tutorial. Its drag, page-select and animate overrides
 * pass straight to PageScroll, SelectView exposes page selection to other code, and
 * OnTutorialDestroy closes the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class TutorialScreenScroll : PageScroll {

    #region Initialization
    #endregion

    #region Public properties
    #endregion

    #region Private Properties
    #endregion

    #region Monobehavior Callbacks
    protected override void Start()
    {
        base.Start();
    }
    #endregion

    #region Private Functions
    #endregion

    #region Public Functions

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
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
    }

    public void SelectView(int index)
    {
        OnPageSelect(index);
    }

    /// <summary>
    /// Cancels every Invoke still pending on this component as it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        CancelInvoke();
    }

    /// <summary>
    /// Fires the analytics event with an empty parameter set. Destroy takes effect at the end of
    /// the frame, so the lines after it still run. The controller updates and the saved tutorial
    /// flag happen only when CardHunterController.Instance exists.
    /// </summary>
    public void OnTutorialDestroy()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        Dictionary<string, object> parms = new Dictionary<string, object>();
        AnalyticsManager.FireAnalyticsEvent("CardHunterSwipeTips", parms);

        Destroy(transform.parent.gameObject);
        if (CardHunterController.Instance != null)
        {
            CardHunterController.Instance.canBlockTouches = false;
            CardHunterController.Instance.uimanger.MoveToastMessage();
            PlayerPrefs.SetString("CardHunterTutorial", "true");
        }
    }
    #endregion
}
