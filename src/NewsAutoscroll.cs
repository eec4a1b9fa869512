// The game's news ticker of the arena's landing page: the row of stadium owners scrolls sideways on
// its own, and starts over from the right once it has all gone by.
using UnityEngine;

/// <summary>
/// Sits on the ticker's content. StartAutoScroll starts (or restarts) the scroll from the content's
/// place at that time; the content moves left by speed units a second, and once its full length has
/// passed it comes back in from the right edge of its viewport.
/// </summary>
public class NewsAutoscroll : MonoBehaviour
{
    /// <summary>Canvas units a second.</summary>
    public float speed = 100f;

    RectTransform content;
    Vector2 startPosition;
    bool scrolling;

    public void StartAutoScroll()
    {
        content = transform as RectTransform;
        if (!scrolling)
        {
            startPosition = content.anchoredPosition;
        }
        content.anchoredPosition = startPosition;
        scrolling = true;
    }

    void Update()
    {
        if (!scrolling || content == null)
        {
            return;
        }
        float length = ContentLength();
        if (length <= 0f)
        {
            return;
        }
        Vector2 position = content.anchoredPosition;
        position.x -= speed * Time.deltaTime;
        if (position.x < startPosition.x - length)
        {
            RectTransform viewport = content.parent as RectTransform;
            position.x = startPosition.x + (viewport != null ? viewport.rect.width : 0f);
        }
        content.anchoredPosition = position;
    }

    /// <summary>The row's length: the content's own width, or its items' widths where that is larger.</summary>
    float ContentLength()
    {
        float items = 0f;
        foreach (Transform child in content)
        {
            RectTransform item = child as RectTransform;
            if (item != null && child.gameObject.activeSelf)
            {
                items += item.rect.width;
            }
        }
        return Mathf.Max(content.rect.width, items);
    }
}
