/*
 * Downloads arena map images for one country once a login token arrives. The constructor
 * subscribes LoadCountry to the token event. LoadCountry fetches the country list and passes the
 * first country's id to DownloadedCountrydata. DownloadedCountrydata fetches that country's map
 * data, and LoadMap queues each map image for download into a "Mapdata" folder under the temporary
 * cache path. Parse errors at each step are caught and ignored, which ends the chain quietly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using P31.Framework.Core;
using P31.ScriptableObjectDB;
public class Arena_Content_Downloaded
{
    static Action<Sprite> OnRemove;
    public Arena_Content_Downloaded()
    {

        // The event subscription holds a reference to this instance until the handler is removed
        // in the success callback below.
        GameManager.getInstance().OnTokenReceived += LoadCountry;
    }
    void LoadCountry()
    {
        string URL = Arena_confic.Instance.LIST_OF_CONTRIES;

        string contentType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic);
        GameManager.getInstance().apiHandler.nativeAPIHandler.Get(
        URL, contentType, headers, true,
         onSuccess: (string response) => {
             Coutries clscovarge = null;
             try
             {
                 clscovarge = UnityEngine.JsonUtility.FromJson<Coutries>(response);

                 if (clscovarge.status == 200)
                 {
                     if (clscovarge.data != null && clscovarge.data.Count > 0)
                     {
                         // Only the first country's c_id is used, and only when the status is 200
                         // and the list is not empty; otherwise no map data is requested.
                         DownloadedCountrydata(clscovarge.data[0].c_id.ToString());
                     }
                 }
             }
             catch (Exception)
             {
             }
             // This sits outside the try/catch, so the handler is removed after any successful
             // response, even one that fails to parse; a later token then starts nothing.
             GameManager.getInstance().OnTokenReceived -= LoadCountry;
         }
        );
    }
    void DownloadedCountrydata(string countryID)
    {
        string URL = Arena_confic.Instance.MAP_DATA;
        // Every "^" in the configured URL becomes the country id; for example "maps/^" with id 7
        // gives "maps/7".
        URL = URL.Replace("^", countryID);
        string contentType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic);
        GameManager.getInstance().apiHandler.nativeAPIHandler.Get(
        URL, contentType, headers, true,
         onSuccess: (string response) => {

             Maps clscovarge = null;
             try
             {
                 clscovarge = UnityEngine.JsonUtility.FromJson<Maps>(response);
                 // An exception thrown inside LoadMap, such as one from a null data list, is
                 // swallowed by the same catch.
                 LoadMap(clscovarge);

             }
             catch (Exception)
             {
             }
         }
        );


    }
    ~Arena_Content_Downloaded()
    {
    }

    void LoadMap(Maps map)
    {
        string PATH_DownloadedImages = String.Empty;

        // Both branches build the same path, so the platform check does not change the result.
        if (Application.platform == RuntimePlatform.Android)
        {
            PATH_DownloadedImages = Application.temporaryCachePath + "/" + "Mapdata";
        }
        else
        {
            PATH_DownloadedImages = Application.temporaryCachePath + "/" + "Mapdata";
        }

        // Base Path: Path to '{iOS App Name}/Library/Caches' folder on iOS and '{Android App Name}/cache' folder on Android
        if (!Directory.Exists(PATH_DownloadedImages))
        {
            Directory.CreateDirectory(PATH_DownloadedImages);
        }

        for (int imgIndex = 0; imgIndex < map.data.Count; ++imgIndex)
        {
            // The saved name is the last segment of the image URL, so "x/y/map1.png" is saved as
            // "map1.png"; images that share a file name get the same target file.
            string saveFileName = Path.GetFileName(map.data[imgIndex].img);
            // The completion callback is empty, so the images are only written to the cache here
            // and not shown.
            GameManager.getInstance().DownloadFile(map.data[imgIndex].img, PATH_DownloadedImages, saveFileName, QueuePriority.Medium,
                 null,
                (Sprite sprite) =>
                {
                     
                });
        }
    }
}
