/*
 * Runs an avatar picker built on a TableView. On start it asks the API handler for avatar data. If
 * the server timestamp differs from the one stored in PlayerPrefs, it downloads and unzips an
 * archive into the profile pictures folder before listing that folder; otherwise it lists the
 * folder as it is. Each file becomes an AvatarDataModel whose imageUrl is the bucket link plus the
 * file name, and the entry whose file name matches currentSelectedPic is marked selected. Cells
 * report taps through ISelectCell, which updates currentSelectedPic and the isSelected flags.
 * Saving calls the callback given to SetDefaultProfilePic, updates the user details locally and on
 * the server, and destroys the picker.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.IO;
using System;
using System.Linq;

public class ProfilePicSelectionController : MonoBehaviour, ISelectCell {
    public List<AvatarDataModel> profilePics;
    public TableView tableView;

    public Button savebButton;
    public Button cancelButton;
    public ToggleGroup toggleGroup;

    /// <summary>
    /// Set only by SetDefaultProfilePic. While it is null, saving skips both the callback and
    /// SaveProfilePic but still closes the picker.
    /// </summary>
    Action<String> OnSelectPic;
    public String currentSelectedPic;

    /// <summary>
    /// The table's data delegates are attached here and detached in OnDisable, so the table queries
    /// this controller only while it is enabled.
    /// </summary>
    void OnEnable() {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
    }


    void OnDisable() {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    void Start() {
        // getImages only appends, so any entries the list already holds are dropped first.
        profilePics.Clear();
        AnalyticsManager.FirePage("AVATAR");

        string path = AppConfig.Instance.ProfilePicsPath;
        // The default "0" never equals a round-trip date string, so the first run always downloads
        // the archive.
        string avatarTimestamp = PlayerPrefs.GetString("avatarTimestamp", "0");
        
        Transform canvas = null;
        // The spinner is parented to the current view's top canvas, or to the scene's TopCanvas
        // object when there is no current view or scene handler.
        if(UIManager.Instance.CurrentView == null || UIManager.Instance.CurrentView.SceneHandler == null) {
            canvas = GameObject.Find("TopCanvas").transform;
        } else {
            canvas = UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform;
        }
        GameManager.getInstance().startLoadingSpinner(canvas);
        
        GameManager.getInstance().apiHandler.GetProfilePics(true, (status, userData) =>
        {
            // The API callback is moved onto the main thread before it touches UI, PlayerPrefs or
            // coroutines.
            UnityMainThreadDispatcher.Instance().Enqueue(() => {

                GameManager.getInstance().stopLoadingSpinner();
                // On failure only the spinner stops, and the list stays empty.
                if (status) {
                    // Both sides are ISO 8601 round-trip strings, so any change in m_dt triggers a
                    // fresh download.
                    if (!avatarTimestamp.Equals(userData.m_dt.ToString("o"))) {
                        // The new timestamp and link are stored when the download starts, before
                        // extraction has finished.
                        PlayerPrefs.SetString("avatarTimestamp", userData.m_dt.ToString("o"));
                        PlayerPrefs.SetString("ProfilePicAppendLink", userData.avtr_bkt_cloud_url);
                        GameManager.getInstance().DownloadFile(userData.avtr_cloud_url, Application.temporaryCachePath, "avatarimages.zip", QueuePriority.High, transform, sprite =>
                        {
                            StartCoroutine(UnzipProfileImages(Application.temporaryCachePath + "/avatarimages.zip", path, () =>
                            {
                                getImages(userData.avtr_bkt_cloud_url);
                                var picUrl = profilePics.Find(obj => Path.GetFileName(obj.imageUrl).Equals(Path.GetFileName(currentSelectedPic)));
                                if (picUrl != null) {
                                    picUrl.isSelected = true;
                                }
                                ReloadTableView();
                            }));
                        });
                    } else {
                        // Unchanged timestamp: the files already on disk are taken as current and
                        // listed directly.
                        getImages(userData.avtr_bkt_cloud_url);
                        var picUrl = profilePics.Find(obj => Path.GetFileName(obj.imageUrl).Equals(Path.GetFileName(currentSelectedPic)));
                        if (picUrl != null) {
                            picUrl.isSelected = true;
                        }
                        ReloadTableView();
                    }
                }
            });
        });
    }

    int CellCountForTableView(TableView sender) {
        return profilePics.Count;
    }

    /// <summary>
    /// Cells are reused, so each one is rebound to the model at its index every time it is shown.
    /// </summary>
    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index) {
        ProfilePicView view = cell.GetComponent<ProfilePicView>();
        if (view != null) {
           view.OnLoad(profilePics[index], index, toggleGroup,this);
        }
    }

    

    /// <summary>
    /// May run before Start has filled the list. In that case the file-name match in Start marks
    /// the preset picture once the list is loaded.
    /// </summary>
    public void SetDefaultProfilePic(string name, Action<string> action) {
        currentSelectedPic = name;
        this.OnSelectPic = action;

        ReloadTableView();
    }

    /// <summary>
    /// Every child of the content must carry a ProfilePicView with a bound dataModel, or this loop
    /// throws.
    /// </summary>
    void ReloadTableView() {
		tableView.Reload();
        var T = tableView.ScrollViewRect.content;
        ProfilePicView view = null;
        foreach (Transform t in T) {
            view = t.GetComponent<ProfilePicView>();
            if (view.dataModel.isSelected) {
                view.OnEnableToggle();
            }
        }
    }

    public void OnTapAction(ProfilePicView picView) {
        if (picView.toggle.isOn) {
            picView.highLight.gameObject.SetActive(true);
            // Stores the cell's GameObject name, whereas OnSelectCell stores the model's imageUrl.
            currentSelectedPic = picView.name;
        } else {
            picView.highLight.gameObject.SetActive(false);
        }
    }

    public void OnSaveButtonAction() {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        if (OnSelectPic != null) {
            OnSelectPic(currentSelectedPic);
            SaveProfilePic();
        }
        Destroy(gameObject);

    }

    /// <summary>
    /// The user details are updated locally before the server request is sent, and no request is
    /// made when there are no details, when both the old and the new picture are empty, or when the
    /// picture is unchanged.
    /// </summary>
    public void SaveProfilePic() {
        GameManager gameManager = GameManager.getInstance();
        UserDetailsResponseModel currentUserDetails = gameManager.dataHandler.GetLatestUserDetails();
        if (currentUserDetails == null) {
            return;
        }
        if (String.IsNullOrEmpty(currentUserDetails.profile_picture) && String.IsNullOrEmpty(currentSelectedPic)) {
            return;
        }
        if (currentUserDetails.profile_picture != null && currentUserDetails.profile_picture.Equals(currentSelectedPic)) {
            return;
        }else
        if (currentUserDetails != null) { 
            gameManager = GameManager.getInstance();
            JSONObject jsonvalues = new JSONObject(); 
            jsonvalues.AddField(UserDetailsRequestKeys.profile_picture, currentSelectedPic);
            jsonvalues.AddField(UserDetailsRequestKeys.source, currentUserDetails.source);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add(UserRequestKeys.attributes, jsonvalues.ToString());
            currentUserDetails.profile_picture = currentSelectedPic;
            gameManager.dataHandler.SetLocalUserDetails(currentUserDetails);
            // For "Social" users, a request is sent only from the Profile screen or the sign-up
            // screen. While a login screen exists, only the local copy changes.
            if (currentUserDetails.source == "Social") {
                if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Profile)) {
                    // The result flag is ignored; the callback only stops the spinner.
                    gameManager.apiHandler.UpdateUserDetails(param, null, string.Empty, string.Empty, true, (isSuccess) => {
				        UnityMainThreadDispatcher.Instance().Enqueue(() => {
                            GameManager.getInstance().stopLoadingSpinner();
					    });
				    });
                } else if (FindObjectOfType<LoginScreen>() != null) {

                } else if (FindObjectOfType<SignUpScreen>() != null) {
                    gameManager.apiHandler.UpdateUserDetails(param, null, string.Empty, string.Empty, true, (isSuccess) => {
				        UnityMainThreadDispatcher.Instance().Enqueue(() => {
                            GameManager.getInstance().stopLoadingSpinner();
                        });
				    });
                }
            } else {
                gameManager.apiHandler.UpdateUserDetails(param, null, string.Empty, string.Empty, true, (isSuccess) => {
				    UnityMainThreadDispatcher.Instance().Enqueue(() => {
                        GameManager.getInstance().stopLoadingSpinner();
                    });
				});
            }
        }
    }

    public void OnCancelButtonAction() {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        Destroy(gameObject);
    }

    /// <summary>
    /// Every selection is cleared first, so at most one model stays marked after a tap.
    /// </summary>
    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected) {
        ProfilePicView view = selectedCell.GetComponent<ProfilePicView>();
        currentSelectedPic = view.dataModel.imageUrl;
        ClearSelectedPics();
        view.dataModel.isSelected = true;
        view.highLight.gameObject.SetActive(true);
    }

    /// <summary>
    /// Visible cells and the full model list are both cleared, because off-screen models have no
    /// cell to reset.
    /// </summary>
    void ClearSelectedPics() {
        var T = tableView.ScrollViewRect.content;
        ProfilePicView view = null;
        foreach (Transform t in T) {
            view = t.GetComponent<ProfilePicView>();
            view.dataModel.isSelected = false;
            view.highLight.gameObject.SetActive(false);
        }
        for (int i = profilePics.Count, j = 0; j < i; j++) {
            profilePics[j].isSelected = false;
        }
    }

    public bool CanSelectCell(TableViewCell selectedCell) {
        return true;
    }

    public System.Collections.Hashtable OnGetControllerData() {
        return null;
    }

    IEnumerator UnzipProfileImages(string filePath, string outputUnzipPath, Action callback) {
        // Extraction runs synchronously. Yielding once then delays the callback by one frame.
        ZipUtil.Unzip(filePath, outputUnzipPath);
        yield return null;
        if (callback != null) {
            callback();
        }
    }

    public void getImages(string linktoAppend) {
        // Lists every file in the folder, in the order GetFiles returns. For example, link "base"
        // and file "7.png" give "base/7.png".
        DirectoryInfo dir = new DirectoryInfo(AppConfig.Instance.ProfilePicsPath);
        FileInfo[] imginfo = dir.GetFiles();

        for (int i = 0; i < imginfo.Length; i++) {
            AvatarDataModel profilePicdataModel = new AvatarDataModel();
            if((imginfo != null) && (imginfo[i].FullName!=null)) {
                profilePicdataModel.isSelected = false;
                profilePicdataModel.imageUrl = linktoAppend + "/" + imginfo[i].Name;
                profilePics.Add(profilePicdataModel);
            }
        }
    }
}
