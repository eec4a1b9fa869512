/*
 * Shows a device camera feed full-screen in a RawImage. The Start coroutine picks the first camera
 * whose facing matches frontFacing, requests 1280x720 at 30 fps and plays it. Update keeps the
 * aspect ratio, vertical mirroring and rotation in step with the live texture, and OnEnable and
 * OnDisable resume or stop playback only once Start has succeeded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WebCamUGUIFullScreen : MonoBehaviour
{
    private bool camAvailable;
    private WebCamTexture cameraTexture;
    /// <summary>
    /// The RawImage's own texture, saved in Start before the camera feed replaces it.
    /// </summary>
    private Texture defaultBackground;
    public RawImage background;
    public AspectRatioFitter fit;

    public bool frontFacing;

    IEnumerator Start()
    {
        defaultBackground = background.texture;
        WebCamDevice[] devices = WebCamTexture.devices;

        if (devices.Length == 0)
        {
            yield break;
        }

        for (int i = 0; i < devices.Length; i++)
        {
            WebCamDevice device = devices[i];
            // Only the first device matching frontFacing is used. If none matches, Start exits and
            // the background keeps its texture.
            if (device.isFrontFacing == frontFacing)
            {
                cameraTexture = new WebCamTexture(device.name, 1280, 720, 30);
                break;
            }
        }

        if (cameraTexture == null)
        {
            yield break;
        }

        cameraTexture.Play();
        background.texture = cameraTexture;

        camAvailable = true;
    }

    /// <summary>
    /// camAvailable is set only at the end of Start, so nothing plays or stops before the camera
    /// has started.
    /// </summary>
    void OnEnable()
    {
        if (camAvailable)
        {
            cameraTexture.Play();
        }
    }

    void OnDisable()
    {
        if (camAvailable)
        {
            cameraTexture.Stop();
        }
    }

    void Update()
    {
        if (cameraTexture == null)
        {
            return;
        }

        // Recomputed every frame because the texture's size can change after playback begins; a
        // 1280x720 feed gives a ratio of about 1.78.
        float ratio = (float)cameraTexture.width / (float)cameraTexture.height;
        fit.aspectRatio = ratio;

        float scaleY = cameraTexture.videoVerticallyMirrored ? -1f : 1f;
        background.rectTransform.localScale = new Vector3(1f, scaleY, 1f);

        // Negating videoRotationAngle turns the image back upright; a reported 90 degrees gives
        // −90 about z.
        int orient = -cameraTexture.videoRotationAngle;
        background.rectTransform.localEulerAngles = new Vector3(0, 0, orient);
    }
}
