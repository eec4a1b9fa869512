/*
 * Shares a screenshot on Android. It captures the screen to a file, polls until the file exists,
 * then hands the path and text to the Prime31 Etcetera share intent. Instance finds the scene
 * object lazily.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class NativeShare : MonoBehaviour
{
    private static NativeShare _instance;

    public string ScreenshotName = "screenshot.png";

    public static NativeShare Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<NativeShare>();
            }
            return _instance;
        }
    }

    public void ShareScreenshotWithText(string text)
    {
        string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;
        // Deleting the old file first makes the polling loop wait for the new capture instead of
        // sharing the stale image at once.
        if (File.Exists(screenShotPath))
            File.Delete(screenShotPath);

        ScreenCapture.CaptureScreenshot(ScreenshotName);

        StartCoroutine(delayedShare(screenShotPath, text));
    }

    IEnumerator delayedShare(string screenShotPath, string text)
    {
        while (!File.Exists(screenShotPath))
        {
            yield return new WaitForSeconds(0.05f);
        }

        Share(text, screenShotPath, string.Empty, string.Empty);
    }

    /// <summary>
    /// url and subject are not passed to the share intent.
    /// </summary>
    public void Share(string shareText, string imagePath, string url, string subject = "")
    {
        Prime31.EtceteraAndroid.shareImageWithNativeShareIntent(imagePath, shareText);
    }
}
