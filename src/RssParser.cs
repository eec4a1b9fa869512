/*
 * Downloads and parses an RSS feed synchronously in the constructor, blocking the calling thread
 * for the whole fetch. An XmlTextReader with DTD processing ignored loads into an XmlDocument with
 * no resolver. The code then finds the rss root and its channel element and copies four channel
 * fields. Each item element becomes an items struct. The first img src in each item's description
 * is kept as matchString for thumbnails.
 */
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class RssParser
{

    //Declare rss reading variables
    XmlTextReader rssReader;
    XmlDocument rssDoc;
    XmlNode nodeRss;
    XmlNode nodeChannel;
    XmlNode nodeItem;

    public channel itemList;
    public struct channel
    {
        public string title;
        public string link;
        public string description;
        public string docs;
        public string managingEditor;
        public string webMaster;
        public string lastBuildDate;
        public List<items> item;

    }


    public struct items
    {
        public string title;
        public string category;
        public string creator;
        public string guid;
        public string link;
        public string pubDate;
        public string description;
        public string matchString;
    }

    public RssParser(string feedURL)
    {
        itemList = new channel();
        itemList.item = new List<items>();

        rssReader = new XmlTextReader(feedURL);
        rssReader.DtdProcessing = DtdProcessing.Ignore;


        rssDoc = new XmlDocument();
        rssDoc.XmlResolver = null;
        rssDoc.Load(rssReader);
        // When several matching children exist, the last one wins. With no rss element, nodeRss
        // stays null and the next loop throws NullReferenceException.
        for (int i = 0; i < rssDoc.ChildNodes.Count; i++)
        {
            if (rssDoc.ChildNodes[i].Name == "rss")
            {
                nodeRss = rssDoc.ChildNodes[i];
            }
        }
        for (int i = 0; i < nodeRss.ChildNodes.Count; i++)
        {
            if (nodeRss.ChildNodes[i].Name == "channel")
            {
                nodeChannel = nodeRss.ChildNodes[i];
            }
        }

        // The XmlNode indexer returns the first child with that name, or null. A channel or item
        // missing any of these elements therefore throws NullReferenceException and aborts the
        // whole parse.
        itemList.title = nodeChannel["title"].InnerText;
        itemList.link = nodeChannel["link"].InnerText;
        itemList.description = nodeChannel["description"].InnerText;
        itemList.lastBuildDate = nodeChannel["lastBuildDate"].InnerText;

        for (int i = 0; i < nodeChannel.ChildNodes.Count; i++)
        {
            if (nodeChannel.ChildNodes[i].Name == "item")
            {
                nodeItem = nodeChannel.ChildNodes[i];
                items feedItems = new items();
                feedItems.title = nodeItem["title"].InnerText;
                feedItems.link = nodeItem["link"].InnerText;
                feedItems.category = nodeItem["category"].InnerText;
                feedItems.creator = nodeItem["dc:creator"].InnerText;
                feedItems.guid = nodeItem["guid"].InnerText;
                feedItems.pubDate = nodeItem["pubDate"].InnerText;
                feedItems.description = nodeItem["description"].InnerText;
                // Captures the src value of the first img tag, whether single- or double-quoted;
                // for example, <img class="a" src='x.png'> gives x.png. Without an img tag,
                // Groups[1].Value is an empty string. The pattern has no Singleline option, so a
                // tag split across lines does not match.
                feedItems.matchString = Regex.Match(feedItems.description.ToString(), "<img.+?src=[\"'](.+?)[\"'].*?>", RegexOptions.IgnoreCase).Groups[1].Value;
                itemList.item.Add(feedItems);
            }
        }
    }
}
