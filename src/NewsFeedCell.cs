/*
 * A table cell for one RSS item. Load shows the title and publication date. When the item carries
 * an image URL, Load downloads it to persistent storage under a file name built from the title and
 * shows it as the thumbnail. Tapping opens the item's link in the system browser and logs an
 * analytics event with the article title.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class NewsFeedCell : TableViewCell
{

    public Image thumbnail;
    public Text headLine;
    public Text date;
    RssParser.items rssFeedItem;

    public RectTransform webViewnews;
    public string imageUrl;
    GameObject Obj;

    public SceneHandler SceneHandler
    {
        get;
        set;
    }

    public void Load(RssParser.items item, ISelectCell iSelectCell, RectTransform webViewnews)
    {
        this.iSelectCell = iSelectCell;
        rssFeedItem = item;
        this.webViewnews = webViewnews;
        GameManager gameManager = GameManager.getInstance();
        imageUrl = rssFeedItem.matchString;
        // matchString is empty when the description has no img tag; the thumbnail is then left
        // unchanged.
        if (!string.IsNullOrEmpty(rssFeedItem.matchString))
        {
            gameManager.DownloadFile(rssFeedItem.matchString, UnityEngine.Application.persistentDataPath,
                string.Format("{0}.png", FileNameFromTitle(rssFeedItem.title)),
                QueuePriority.Medium,
                null,
                (sprite) =>
                {
                    // This guards against a destroyed Image component and against a download that
                    // yields no sprite.
                    if (thumbnail != null && sprite != null)
                    {
                        thumbnail.sprite = sprite;
                        thumbnail.enabled = true;
                        thumbnail.GetComponent<UnityEngine.UI.Image>().preserveAspect = true;
                    }
                });
        }
        headLine.text = item.title;
        date.text = item.pubDate;
    }

    /// <summary>
    /// Replaces every character that is invalid in file names with '_'. For example, "A/B" becomes
    /// "A_B". A null title gives an empty name, and so the file "".png"". Titles that differ only
    /// in such characters map to the same file.
    /// </summary>
    private static string FileNameFromTitle(string title)
    {
        string name = title ?? string.Empty;
        foreach (char c in System.IO.Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        return name;
    }

    void removeLoadingView()
    {
        GameManager.getInstance().stopLoadingSpinner();
    }

    /// <summary>
    /// Raises the tap news feed event.
    /// </summary>
    public void OnTapNewsFeed()
    {
        string url = rssFeedItem.link;
        Application.OpenURL(url);
        Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
        parameters.Add("ArticleName", rssFeedItem.title);
        AnalyticsManager.FireAnalyticsEvent("ViewArticle", parameters);
    }
}
