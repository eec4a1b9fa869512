using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Class to check Internet Connection
/// </summary>
public class NetworkCheck {
   
    /// <summary>
    /// Delegate for Internet connection check
    /// </summary>
    /// <param name="state">if set to <c>false</c> we don't hava connectivity.</param>
    public delegate void CheckInternetStateDelegate (bool state);

    /// <summary>
    /// Occurs when On Internet availability check.
    /// </summary>
    public static event CheckInternetStateDelegate OnInternetCheck;

    /// <summary>
    /// Set after OnInternetCheck is raised, so handlers still read the previous state.
    /// </summary>
    public static bool gBLastConnectionState; // To check previous connection state
    public static bool IsInternetAvailable; // To set internet connected or notfication

    /// <summary>
    /// Check for internet connectivity
    /// </summary>
    public static bool CheckConnectivity () {
      // Reports true only when the first 80 characters of a 2xx response contain the marker. A
      // page that places the marker later reports false.
      string Html = GetHtmlFromUri(AppConfig.Instance.connectivityCheckURL);

      if (string.IsNullOrEmpty(Html))
      {
        // Notify
        if (OnInternetCheck != null) {
          OnInternetCheck(false);
        }

        gBLastConnectionState = false;
        return false;
      }
      else if (!Html.Contains("schema.org/WebPage"))
      {
        // Notify
        if (OnInternetCheck != null) {
          OnInternetCheck(false);
        }

        gBLastConnectionState = false;

        return false;
      }

      // Notify
      if (OnInternetCheck != null) {
        OnInternetCheck(true);
      }

      gBLastConnectionState = true;
      return true;      
    }

    public static string GetHtmlFromUri(string resource)
    {
      string html = string.Empty;
      HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
      // In milliseconds: a reply slower than 3 seconds throws and counts as no connection.
      req.Timeout = 3000;

      try
      {
        // GetResponse throws for error statuses, and the catch below turns that into an empty
        // string.
        using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
        {
          bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
          if (isSuccess)
          {
            using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
            {
              //We are limiting the array to 80 so we don't have
              //to parse the entire html document feel free to 
              //adjust (probably stay under 300)
              char[] cs = new char[80];
              // Read may fill fewer than 80 characters. The rest stay '\0' and are still appended,
              // so a success always yields 80 characters.
              sr.Read(cs, 0, cs.Length);
              foreach (char ch in cs)
              {
                html += ch;
              }
            }
          }
        }
      }
      catch
      {
        return string.Empty;
      }
      return html;
    }

}
