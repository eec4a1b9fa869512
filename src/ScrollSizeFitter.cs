/*
 * Drives a horizontal country list that has a search field and snapping. OnEnable swaps the top
 * panel title for the search input and subscribes OnSearchEnter; OnDisable unsubscribes and clears
 * the stored search. SearchCountry hides children whose names do not match, while an empty query
 * shows them all and schedules UpdatePostion. UpdatePostion scales each child by its distance from
 * the mask and passes interior visible children to CenterToItem, which plays the scroll sound and
 * tweens the content to centre the item, holding disable true until the tween ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScrollSizeFitter : MonoBehaviour
{
    public float duration = 0.5f;
    public ScrollRect ScollRect;
    public float maxpos;
    public GameObject noData;
    public Vector3 hideScale;
    public RectTransform _MaskTransform;
    public string searchString = string.Empty;
    public float maxVelocityForaudio = 15f;

    private float maxVelocity = 350;
    private RectTransform mContent;
    private bool disable;
    private Vector3 initalpos;
    private AudioSource audisource;
    private RectTransform lastplayedAudio;
    private int count;
    private bool search;

    private void Awake()
    {
        
    }

    private void Start()
    {
        audisource = gameObject.AddComponent<AudioSource>();
        var audio = Resources.Load<AudioClip>("Audio/sfx_scroll");
        // Keeps the source returned by PlaySound for the Play calls in CenterToItem.
        audisource = ATSoundManager.Instance.PlaySound(audisource, audio, false, 0);
        noData.SetActive(false);
        mContent = ScollRect.content;
        initalpos = mContent.transform.position;
    }
    private void OnEnable()
    {
        UIManager.Instance.UINatigationController.topPanel.titleText.gameObject.SetActive(false);
        UIManager.Instance.UINatigationController.topPanel.searchInputField.gameObject.SetActive(true);
        UIManager.Instance.UINatigationController.topPanel.searchInputField.text = searchString;
        UIManager.Instance.UINatigationController.topPanel.str_SearchString = LocalizationManager.Instance.GetText("SearchCountry").ToUpper();
        UIManager.Instance.CurrentView.SceneHandler.topPanel.SearchTextEnter += OnSearchEnter;
        noData.SetActive(false);
    }
    private void OnDisable()
    {
        UIManager.Instance.CurrentView.SceneHandler.topPanel.SearchTextEnter -= OnSearchEnter;
        searchString = string.Empty;
        noData.SetActive(false);
    }
    public void OnSearchEnter(string value)
    {
        SearchCountry(value);
    }
    public void SearchCountry(string name)
    {
        count = 0;
        noData.SetActive(false);
        // Only the query is lowered; Contains on the child name is case-sensitive, so only
        // lower-case parts of names can match.
        name = name.ToLower();

        if (name.Length >= 1)
        {
            search = true;
            foreach (Transform item in ScollRect.content)
            {
                if (item.name.Contains(name))
                {
                    item.gameObject.SetActive(true);
                    count++;
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            search = false;
            foreach (Transform item in ScollRect.content)
            {
                item.gameObject.SetActive(true);
                // Any child sets count to 1, so noData stays hidden; with no children count stays
                // 0 and noData shows.
                count = 1;
            }
            mContent.DOMoveX(0, 0.1f);
            // The delay matches the 0.1 second move, and Invoke finds the method by this exact
            // name.
            Invoke("UpdatePostion", 0.1f);
        }
        if (count <= 0)
        {
            noData.SetActive(true);
        }
        else
        {
            noData.SetActive(false);
        }
    }

    public void UpdatePostion()
    {
        if (disable)
        {
            return;
        }

        foreach (Transform item in ScollRect.content)
        {
            // Distance is measured in world space from the mask's position, and children farther
            // than maxpos shrink to hideScale.
            if (Vector3.Distance(item.transform.position, _MaskTransform.transform.position) > maxpos)
            {
                item.DOScale(hideScale, duration);
            }
            else
            {
                item.DOScale(Vector3.one, duration).OnComplete(() =>
                {
                    return;
                });

                // The first child, the last child and hidden children are never centred.
                if (item.GetSiblingIndex() != ScollRect.content.childCount -1 && item.GetSiblingIndex() != 0 && item.gameObject.activeInHierarchy)
                {
                    CenterToItem(item.GetComponent<RectTransform>());
                }
            }
        }
    }


    public void CenterToItem(RectTransform obj)
    {
        // The sound plays when a new item is reached with no search pending, and once after a
        // search, which then clears the flag.
        if (lastplayedAudio != obj && search == false)
        {
            audisource.Play();
        }
        else if (search == true)
        {
            audisource.Play();
            search = false;
        }
            lastplayedAudio = obj;
        // While the pointer is held, the snap is skipped and disable is cleared.
        if (Input.GetMouseButton(0))
        {
            disable = false;
            return;
        }

        Vector2 Velocity = ScollRect.velocity;

        // Snapping happens only at speeds between 50 and 350.
        if (Velocity.magnitude < maxVelocity)
        {
            if (ScollRect.velocity.magnitude > 50)
            {
                // diff moves the content by the gap between the item and the centre of the mask's
                // rect; only x is tweened, over 0.6 seconds.
                var centertoMask = _MaskTransform.position + (Vector3)_MaskTransform.rect.center;
                Vector3 diff = centertoMask - obj.position;
                diff.z = 0f;
                Vector3 newpos = mContent.position + diff;
                newpos.y = initalpos.y;
                disable = true;
                mContent.DOMoveX(newpos.x, 0.6f).OnComplete(() =>
                {
                    disable = false;
                    return;
                });
            }
        }
    }
}
