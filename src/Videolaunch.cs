/*
 * Runs the launch scene. Awake sets up the UI manager with this canvas as its top canvas and takes
 * the language and region from system settings. Start hooks the video's end to loading scene 1;
 * then, without write-storage permission, it asks for the permission popup, and otherwise
 * StartGame initializes GameManager and loads scene 1 at once. While an alert is on screen,
 * FixedUpdate pauses the audio and video every physics step.
 */
using UnityEngine;
using UnityEngine.Video;


public class Videolaunch : MonoBehaviour {

    public VideoPlayer videoPlayer;
    public Canvas canvas;
    public AudioSource audioSource;
    public PermissionHelper permissionHelper;
    public GameObject permissionDeniedAlertView;
    [HideInInspector]
    public bool isGoneToAppDetails = false;

    private void Awake() {
        UIManager.Instance.Init();
        UIManager.Instance.SetNavigationalTopCanvas(canvas.transform);
        LocalizationManager.Instance.LoadUsingSystemLanguage();
        GameManager.getInstance().region = LocalizationManager.Instance.GetSystemRegion();
    }

    // Use this for initialization
    void Start() {

        // Subscribed before the permission check, so the end of the video also leads on to scene
        // 1.
        videoPlayer.loopPointReached += EndReached;
        if (!Prime31.EtceteraAndroid.checkSelfPermission("android.permission.WRITE_EXTERNAL_STORAGE")) {
            GameManager.getInstance().LoadPermissionPopUp();
        } else {
            StartGame();
        }
    }

    public void StartGame() {
        GameManager.getInstance().Initialize();
        // Loads the next scene immediately without waiting for the video; the player argument is
        // not used.
        EndReached(null);

    }

    void EndReached(UnityEngine.Video.VideoPlayer vp) {
        Resources.UnloadUnusedAssets();
        // Unused assets are released before the scene at build index 1 loads.
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }

    void FixedUpdate() {
        if (UIManager.Instance.alertViewController.CurrentAlertView != null) {
            GetComponent<AudioSource>().Pause();
            videoPlayer.Pause();
        }
    }

    void PlayVideo() {
        audioSource.Play();
        videoPlayer.Play();
    }

    void PauseVideo() {
        audioSource.Pause();
        videoPlayer.Pause();
    }
}
