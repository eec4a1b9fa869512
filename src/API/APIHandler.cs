/*
 * Wraps this app's HTTP traffic. Coroutines built on UnityWebRequest handle device registration,
 * profile edits, login and image or file downloads. Callback methods send banner, album,
 * collection, card, bookmark and wishlist requests through nativeAPIHandler. Each of those
 * callback methods builds its URL from an AppConfig base, takes headers from GetHeaders and parses
 * the reply with JsonUtility; a status of 200 reports success, and any other status raises a
 * localized warning through CreateAlert and reports failure. The shared state is userInfo (saved
 * with UserInfo.Write), currentlyFailedRequest (read by RetryForTheFailedRequest) and the
 * currentTimestamp/savedtime pair that keeps a server-based clock; the IEnumerator methods only
 * run when started as coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Linq;
using System.IO;
using UnityEngine.Networking;
using System.ComponentModel;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using ModelObjects.DTO.Users;

namespace API
{
    public partial class APIHandler : MonoBehaviour
    {
        /// <summary>
        /// Registers or logs in the device user with a GET query and stores the identity the server
        /// returns. The callback gets false only on a transport failure; in that case the failure
        /// kind is recorded so that RetryForTheFailedRequest can run the flow again.
        /// </summary>
        public IEnumerator AddUser(Action<bool> action)
        {
            string url;
            // Clearing udid first means that a failed request leaves no earlier id in userInfo;
            // udid becomes non-empty only after a successful parse further down.
            userInfo.udid = string.Empty;
            // Each value is appended as a raw query parameter: deviceId and facebookId are sent
            // empty, installAppVersion is fixed at "1.0", and the device model is URL-escaped
            // because it can hold spaces.
            url = AppConfig.Instance.skRemoteConfigURL + "/users/login.json?username=" + Username + "&deviceId=" + string.Empty +
            "&facebookId=" + WWW.EscapeURL(string.Empty) +
            "&installAppVersion=" + "1.0" +
            "&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel);
            // The platform value is fixed rather than read from the running device.
            url = url + "&platform=" + WWW.EscapeURL("Android");
            UnityWebRequest request = UnityWebRequest.Get(url);

            yield return request.Send();

            // ResponseCode runs before the branch, so it sees the status code and error text for
            // both successful and failed requests.
            ResponseCode(request.responseCode, request.error);

            // Only isNetworkError decides the branch, so an HTTP error status with a reachable
            // server falls through to the parsing branch below.
            if (request.isNetworkError)
            {
                // Recording ADD_USER_FAILED is what lets RetryForTheFailedRequest route a later
                // retry back through ProcessSKOperations.
                currentlyFailedRequest = APIStatus.ADD_USER_FAILED;
                if (action != null)
                    action(false);
            }
            else
            {
                // The body is expected to hold a userDet object; its name becomes the default
                // profile name and its uid becomes the device's udid.
                AddUserResponse addUserResponse = JsonUtility.FromJson<AddUserResponse>(request.downloadHandler.text);
                userInfo.defaultProfileName = addUserResponse.userDet.name;
                userInfo.udid = addUserResponse.userDet.uid;
                // Saves the updated userInfo, so the new udid and default name remain after the
                // app restarts.
                UserInfo.Write(userInfo);
                if (action != null)
                    action(true);
            }
        }

        /// <summary>
        /// Saves the nickname locally, then uploads it together with a bundled profile image as a
        /// multipart POST. On success, the image path the server returns goes into the session
        /// data. The string passed to the callback is always empty.
        /// </summary>
        public IEnumerator SaveNickName(string nickname, string profilePic, Action<bool, string> action)
        {
            // Yields one frame before any work, so the local save and the upload start on the
            // frame after the coroutine is started.
            yield return 0;
            // The local profile name is written and saved before the request is sent, so it keeps
            // the new nickname even when the upload fails.
            userInfo.ProfileName = nickname;
            UserInfo.Write(userInfo);
            string url = AppConfig.Instance.skRemoteConfigURL + "/users/edit-profile.json?username=" + Username + "&name=" + WWW.EscapeURL(nickname ?? string.Empty);
            WWWForm form = new WWWForm();
            // profilePic names an asset under a Resources folder, for example "avatar3" loads
            // Images/ProfilePics/avatar3 and uploads it as avatar3.png.
            string path = string.Format("Images/ProfilePics/{0}", profilePic);
            Texture2D tex = Resources.Load(path) as Texture2D;
            byte[] data = tex.EncodeToPNG();
            // The image bytes go in the multipart field "userPhoto", while the nickname travels in
            // the query string.
            form.AddBinaryData("userPhoto", data, string.Format("{0}.png", profilePic));
            UnityWebRequest request = UnityWebRequest.Post(url, form);

            yield return request.Send();

            // As in AddUser, only transport failures report false; any reply from the server is
            // parsed as an AddUserResponse.
            if (request.isNetworkError)
            {
                if (action != null)
                    action(false, string.Empty);
            }
            else
            {
                AddUserResponse editProfileResponse = JsonUtility.FromJson<AddUserResponse>(request.downloadHandler.text);
                // The server-side image path is stored on the shared session data, not in
                // userInfo, so it is not saved by UserInfo.Write.
                GameManager.getInstance().dataHandler.SessionData.profilePicPath = editProfileResponse.userDet.image_path;
                if (action != null)
                    action(true, string.Empty);
            }
        }

        /// <summary>
        /// Yields once and ends without sending any request.
        /// </summary>
        public IEnumerator SearchTrade()
        {
            yield return 0;
        }
        #region Timestamp
        /// <summary>
        /// Accepts the timestamp as text; null or empty text leaves the clock unchanged, and
        /// non-numeric text makes long.Parse throw.
        /// </summary>
        public void SetCurrentTimestamp(string timestamp)
        {
            if (!string.IsNullOrEmpty(timestamp))
                SetCurrentTimestamp(long.Parse(timestamp));
        }

        /// <summary>
        /// Normalizes the value to seconds and stores it as the new base of the server clock; zero
        /// or negative values are ignored.
        /// </summary>
        public void SetCurrentTimestamp(long timestamp)
        {
            if (timestamp > 0)
            {
                // A value longer than ten digits is treated as milliseconds, for example
                // 1234567890123 (13 digits) becomes 1234567890; a ten-digit value is kept as
                // seconds.
                if (timestamp.ToString().Length > 10)
                {
                    timestamp /= 1000;
                }
                currentTimestamp = (int)timestamp;
                // savedtime marks the local moment the base was taken, which GetCurrentTimeStamp
                // uses to add elapsed time.
                savedtime = DateTime.Now;
            }
        }

        /// <summary>
        /// Stores a value that is already in seconds, with no millisecond check; zero or negative
        /// values are ignored, as in the long overload.
        /// </summary>
        public void SetCurrentTimestamp(int timestamp)
        {
            if (timestamp > 0)
            {
                currentTimestamp = timestamp;
                savedtime = DateTime.Now;
            }
        }

        /// <summary>
        /// Estimates the current server time as the last received timestamp plus the local seconds
        /// elapsed since it arrived; for example, a base of 1000 and 2.7 s elapsed gives 1002.7,
        /// and the int cast truncates this to 1002.
        /// </summary>
        public int GetCurrentTimeStamp()
        {
            return (int)((currentTimestamp) + (DateTime.Now - savedtime).TotalSeconds);
        }
        #endregion

        #region Image
        /// <summary>
        /// Returns a Sprite through handler, reading it from FilePath/FileName when that file
        /// exists and otherwise downloading it from URL and caching it there. The handler receives
        /// null on an empty URL, a download error or an access-denied reply. On a cache hit the
        /// coroutine ends before the handler runs, because the sprite is built later on the main
        /// thread.
        /// </summary>
        public IEnumerator DownloadImage(string URL, string FilePath, string FileName, Action<Sprite> handler = null)
        {
            // An empty URL ends the request at once, even when a cached file exists for this name.
            if (string.IsNullOrEmpty(URL))
            {
                if (handler != null)
                    handler(null);
                yield break;
            }
            Texture2D myTexture = null;
            // The cache path is joined with "/", so an empty FileName gives a path that ends in
            // the separator and never matches a cached file.
            string filePath = FilePath + "/" + FileName;
            // Creates the cache folder up front, so that the File.WriteAllBytes call further down
            // has a folder to write into.
            if (!(Directory.Exists(FilePath)))
            {
                Directory.CreateDirectory(FilePath);
            }
            // Cache hit: the file is read on a background worker so that disk I/O does not block
            // the frame.
            if (File.Exists(filePath))
            {
                LoadSprite(filePath, FileName, (data) =>
                {
                    // The worker's completion callback may run off Unity's main thread, so
                    // creating the texture and sprite is queued to the main-thread dispatcher.
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        // The 2x2 size is only a placeholder; LoadImage resizes the texture to the
                        // decoded image's dimensions.
                        myTexture = new Texture2D(2, 2);
                        myTexture.LoadImage(data);
                        Sprite sprite;
                        // The sprite covers the whole texture, with its pivot at the centre (0.5,
                        // 0.5).
                        sprite = Sprite.Create(myTexture, new Rect(0, 0, myTexture.width, myTexture.height), new Vector2(0.5f, 0.5f));
                        sprite.name = FileName;
                        if (handler != null)
                            handler(sprite);
                    });
                });
            }
            else
            {
                if (string.IsNullOrEmpty(URL) && handler != null)
                {
                    handler(null);
                    yield break;
                }
                // Cache miss: the image is fetched as a texture request, but the raw bytes are
                // used below to write the cache and build the sprite.
                var request = UnityWebRequestTexture.GetTexture(URL);
                yield return request.Send();
                // A transport failure or any error text counts as a failure and returns null
                // without writing to the cache.
                if (request.isNetworkError || !string.IsNullOrEmpty(request.error))
                {
                    if (handler != null)
                        handler(null);
                    yield break;
                }
                // The file is cached only when a file name is given; without one, the sprite is
                // still built from the downloaded bytes.
                if (!string.IsNullOrEmpty(FileName))
                {
                    // A body containing "AccessDenied" is treated as an error reply, so it is
                    // neither cached nor decoded.
                    if (request.downloadHandler.text.Contains("AccessDenied"))
                    {
                        if (handler != null)
                            handler(null);
                        yield break;
                    }
                    // Empty or missing bytes are not written, which keeps an empty file from being
                    // treated as a cache hit on a later call.
                    if (request.downloadHandler.data != null && request.downloadHandler.data.Length > 0)
                    {
                        File.WriteAllBytes(filePath, request.downloadHandler.data);

                    }
                }    
                // Builds the sprite from the downloaded bytes the same way the cache-hit path
                // does, but inline, because this code already runs on the main thread inside the
                // coroutine.
                myTexture = new Texture2D(2, 2);
                myTexture.LoadImage(request.downloadHandler.data);
                Sprite sprite;
                sprite = Sprite.Create(myTexture, new Rect(0, 0, myTexture.width, myTexture.height), new Vector2(0.5f, 0.5f));
                sprite.name = FileName;
                if (handler != null)
                    handler.Invoke(sprite);
            }
        }

        /// <summary>
        /// Reads a file on a BackgroundWorker and passes its bytes to ResponseData when the worker
        /// completes. The bytes pass from DoWork to RunWorkerCompleted through the captured
        /// response variable. If the read throws, response stays null and the callback receives
        /// null.
        /// </summary>
        private void LoadSprite(string filepath, string fileName, Action<byte[]> ResponseData)
        {
            BackgroundWorker worker = new BackgroundWorker();
            byte[] response = null;
            worker.DoWork += (sender, e) =>
            {
                // Runs on a worker thread; any exception is caught by BackgroundWorker and does
                // not reach the caller.
                response = LoadTexture(filepath, fileName);
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Runs after DoWork finishes, so response already holds the file bytes or null.
                ResponseData(response);
            };
            worker.RunWorkerAsync(response);
        }

        /// <summary>
        /// Reads the whole file into memory; fileName has no effect on the read.
        /// </summary>
        private byte[] LoadTexture(string filePath, string fileName)
        {
            var fileBytes = System.IO.File.ReadAllBytes(filePath);
            return fileBytes;
        }
        #endregion

        /// <summary>
        /// Sends a plain GET to the auth login endpoint and reports success unless the transport
        /// fails; the response body is not read.
        /// </summary>
        public IEnumerator Login(Action<bool> action)
        {
            string url;

            url = AppConfig.Instance.skRemoteConfigURL + "/auth/login";
            UnityWebRequest request = UnityWebRequest.Get(url);

            yield return request.Send();

            // Only isNetworkError is checked, so the callback reports true for any reply from the
            // server, whatever its status.
            if (request.isNetworkError)
            {
                if (action != null)
                    action(false);
                yield break;
            }
            if (action != null)
                action(true);
        }
        /// <summary>
        /// Reruns the step named by currentlyFailedRequest; a value not listed in the switch does
        /// nothing.
        /// </summary>
        public void RetryForTheFailedRequest()
        {
            switch (currentlyFailedRequest)
            {
                // A user-details failure and an add-user failure take the same route: the whole
                // ProcessSKOperations flow runs again with the stored callBack.
                case APIStatus.USER_DETAILS_FAILED:
                    ProcessSKOperations(callBack);
                    break;
                case APIStatus.ADD_USER_FAILED:
                    ProcessSKOperations(callBack);
                    break;
                // A game-info failure re-downloads the game info and then the session, in that
                // order, because the session download is started from the game-info completion
                // callback.
                case APIStatus.DOWNLOAD_GAMEINFO_FAILED:
                    CheckAndDownloadGameInfo(() =>
                    {
                        CheckAndDownloadSession();
                    });
                    break;
                case APIStatus.DOWNLOAD_SESSION_FAILED:
                    CheckAndDownloadSession();
                    break;
            }
        }
        /// <summary>
        /// Starts a raw HttpWebRequest download of url into the file path fileName; the response is
        /// handled on a thread-pool callback, not in a coroutine.
        /// </summary>
        private void DownloadCurrent(string url, string fileName)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Timeout = 30000;
            // The request and the target file name travel together in an object array as the async
            // state, so PlayResponeAsync can recover both.
            request.BeginGetResponse(new AsyncCallback(PlayResponeAsync), new object[] { request, fileName });
        }
        /// <summary>
        /// Completes the download started by DownloadCurrent and streams the response body into the
        /// target file; it runs on a background thread and reports nothing back.
        /// </summary>
        private void PlayResponeAsync(System.IAsyncResult asyncResult)
        {
            long fileSize = 0;
            int bytesRead = 0;
            // Unpacks the state array in the order DownloadCurrent packed it: index 0 is the
            // request and index 1 is the file path.
            object[] state = (object[])asyncResult.AsyncState;
            HttpWebRequest request = (HttpWebRequest)state[0];
            string fileName = (string)state[1];
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult))
                {
                    byte[] buffer = new byte[1024];
                    // File.Create truncates any existing file with this name, so a repeated
                    // download replaces the earlier copy.
                    var outputStream = File.Create(fileName);
                    using (var input = response.GetResponseStream())
                    {
                        fileSize = response.ContentLength;
                        // Copies the body in chunks of up to 1024 bytes until Read returns 0,
                        // which marks the end of the stream.
                        int size = input.Read(buffer, 0, buffer.Length);
                        while (size > 0)
                        {
                            outputStream.Write(buffer, 0, size);
                            bytesRead += size;
                            size = input.Read(buffer, 0, buffer.Length);
                        }
                    }
                    outputStream.Flush();
                    outputStream.Close();
                }
            }
            catch (Exception)
            {
            }
        }


        #region WardsDataHandle
        /// <summary>
        /// Starts DownloadCorotine on this component and passes only the status to action, dropping
        /// the response text.
        /// </summary>
        public void Download(string url, string filePath, string fileName, Action<bool> action)
        {
            StartCoroutine(DownloadCorotine(url, filePath, fileName, (status, responseString) =>
            {
                action(status);
            }));
        }

        /// <summary>
        /// Fetches url and, on success, writes the raw bytes to filePath/fileName before giving the
        /// callback the body as text. On a transport failure the callback gets false and an empty
        /// string, and no file is written.
        /// </summary>
        private IEnumerator DownloadCorotine(string url, string filePath, string fileName, Action<bool, string> action)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.Send();
            if (request.isNetworkError)
            {
                if (action != null)
                    action(false, string.Empty);
            }
            else
            {
                // The file write sits inside this null check, so a null callback means nothing is
                // saved.
                if (action != null)
                {
                    // WriteAllBytes replaces any existing file at this path; an HTTP error body is
                    // written too, because only transport failures are filtered out above.
                    File.WriteAllBytes(Path.Combine(filePath, fileName), request.downloadHandler.data);
                    action(true, request.downloadHandler.text);
                }
            }
        }
        #endregion

        #region BannerAPI
        /// <summary>
        /// Fetches banner entries of the given type and passes them to action. Unlike the other
        /// handlers in this file, it passes the server's data on failure too and updates the server
        /// clock from the reply.
        /// </summary>
        public void GetBannersData(string type, bool isAsync, Action<bool, List<BannerDetailsModel>> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForBanners + "?type=" + type;

            var headers = new Dictionary<string, string>();
            // The "login" type uses Basic headers and every other type uses Generic headers; the
            // comparison is exact and case-sensitive.
            if (type.Equals("login"))
            {
                headers = GetHeaders(EHeaderType.Basic);
            }
            else
            {
                headers = GetHeaders(EHeaderType.Generic);
            }
            string contentType = "application/json";
            // nativeAPIHandler returns the response as a string, and the whole callback is wrapped
            // in try/catch, so a failed parse reports (false, null).
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    BannerResponseModel bannerResponse = JsonUtility.FromJson<BannerResponseModel>(response);
                    // The clock is updated from every parsed reply, whatever its status.
                    SetCurrentTimestamp(bannerResponse.timestamp);
                    // The 400 and 401 branches and the final else all do the same thing: show the
                    // server message in a warning alert and report false.
                    if (bannerResponse.status.Equals(200))
                    {
                        action(true, bannerResponse.data);
                    }
                    else if (bannerResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), bannerResponse.message, bannerResponse.status);
                        action(false, bannerResponse.data);
                    }
                    else if (bannerResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), bannerResponse.message, bannerResponse.status);
                        action(false, bannerResponse.data);
                    }
                    else if (bannerResponse.status.Equals(426))
                    {
                        // For status 426 the raw response string is passed to CreateAlert as an
                        // extra argument, unlike the other statuses.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), bannerResponse.message, bannerResponse.status, response);
                        action(false, bannerResponse.data);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), bannerResponse.message, bannerResponse.status);
                        action(false, bannerResponse.data);
                    }
                }
                catch (Exception)
                {
                    // The catch also covers exceptions thrown inside action, so a callback that
                    // throws after (true, data) is called again with (false, null).
                    action(false, null);
                }
            });
        }
        #endregion

        #region Albums

        #region Album GET
        /// <summary>
        /// Fetches the album list from the v2 endpoint, with timeStamp sent as t and limit as l.
        /// Status 200 passes the data on; 401, 426 and any other status show a warning alert and
        /// pass null. A parse failure passes null silently.
        /// </summary>
        public void GetAlbums(bool isAsync, string timeStamp, string limit, Action<bool, List<Album>> action)
        {
            // Query values are appended unescaped, so callers must pass plain text; null or empty
            // values produce "t=" or "l=".
            string url = AppConfig.Instance.remoteConfigURLForStaging + "/v2/albums" + "?t=" + timeStamp + "&l=" + limit;
            string contentType = "application/json";
            var headers = GetHeaders(EHeaderType.Generic);
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    AlbumResponse albumResponse = JsonUtility.FromJson<AlbumResponse>(response);
                    if (albumResponse.status.Equals(200))
                    {
                        action(true, albumResponse.data);
                    }
                    else if (albumResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), albumResponse.message, albumResponse.status);
                        action(false, null);
                    }
                    else if (albumResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), albumResponse.message, albumResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), albumResponse.message, albumResponse.status);
                        action(false, null);
                    }

                }
                catch (Exception ex)
                {
                    action(false, null);
                }
            });
        }

        /// <summary>
        /// Fetches the collections inside one album; status handling matches GetAlbums.
        /// </summary>
        public void GetAllCollectionForAlbumId(bool isAsync, string albumId, string timeStamp, string limit, Action<bool, List<Collection>> action)
        {
            // The album id becomes a path segment without escaping, for example "42" gives
            // /v2/albums/42/collections?t=…&l=….
            string url = AppConfig.Instance.remoteConfigURLForStaging + "/v2/albums/" + albumId + "/collections" + "?t=" + timeStamp + "&l=" + limit;
            string contentType = "application/json";
            var headers = GetHeaders(EHeaderType.Generic);
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    CollectionResponse collectionResponse = JsonUtility.FromJson<CollectionResponse>(response);
                    if (collectionResponse.status.Equals(200))
                    {
                        action(true, collectionResponse.data);
                    }
                    else if (collectionResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), collectionResponse.message, collectionResponse.status);
                        action(false, null);
                    }
                    else if (collectionResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), collectionResponse.message, collectionResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), collectionResponse.message, collectionResponse.status);
                        action(false, null);
                    }

                }
                catch (Exception ex)
                {
                    action(false, null);
                }
            });
        }

        /// <summary>
        /// Fetches one collection and returns only its groups list; status handling matches
        /// GetAlbums.
        /// </summary>
        public void GetCollectionGroupForCollectionId(bool isAsync, string collectionParentId, string timeStamp, string limit, Action<bool, List<CollectionGroup>> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForStaging + "/v2/collections/" + collectionParentId + "?t=" + timeStamp + "&l=" + limit;
            string contentType = "application/json";
            var headers = GetHeaders(EHeaderType.Generic);
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    SubSubCollectionResponse subcollectionResponse = JsonUtility.FromJson<SubSubCollectionResponse>(response);
                    if (subcollectionResponse.status.Equals(200))
                    {
                        // The callback receives data.groups, not the whole data object.
                        action(true, subcollectionResponse.data.groups);
                    }
                    else if (subcollectionResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), subcollectionResponse.message, subcollectionResponse.status);
                        action(false, null);
                    }
                    else if (subcollectionResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), subcollectionResponse.message, subcollectionResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), subcollectionResponse.message, subcollectionResponse.status);
                        action(false, null);
                    }

                }
                catch (Exception ex)
                {
                    action(false, null);
                }
            });
        }


        /// <summary>
        /// Fetches the teams of a group and returns the whole CollectionTeamData object. A parse
        /// failure or callback exception reports failure and then shows a "Under Maintenance" alert
        /// with code 111.
        /// </summary>
        public void GetTeamsForCollectionIdAndGroupId(bool isAsync, string collectionId, string groupId, Action<bool, CollectionTeamData> action)
        {
            // The path is built from groupId alone, and the t and l parameters are sent empty.
            string url = AppConfig.Instance.remoteConfigURLForStaging + "/collection/" + groupId + "/teams" + "?t=" + "" + "&l=" + "";
            string contentType = "application/json";
            var headers = GetHeaders(EHeaderType.Generic);
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    TeamResponse teamResponse = JsonUtility.FromJson<TeamResponse>(response);
                    if (teamResponse.status.Equals(200))
                    {
                        action(true, teamResponse.data);
                    }
                    else if (teamResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), teamResponse.message, teamResponse.status);
                        action(false, null);
                    }
                    else if (teamResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), teamResponse.message, teamResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), teamResponse.message, teamResponse.status);
                        action(false, null);
                    }

                }
                catch (Exception ex)
                {
                    action(false, null);
                    // The alert is raised after the callback, so whatever the callback changes on
                    // screen happens before the alert appears.
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111);

                }
            }, string.Empty);
        }

        /// <summary>
        /// Fetches the cards of one team within a collection group, using an unversioned path with
        /// empty t and l parameters. Status handling matches GetTeamsForCollectionIdAndGroupId,
        /// including the "Under Maintenance" alert on a failed parse.
        /// </summary>
        public void GetCardForCollectionIdAndGroupId(bool isAsync, string collectionId, string groupId, int teamId, Action<bool, List<Card>> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForStaging + "/collection/" + collectionId + "/" + groupId + "/" + teamId + "/cards?t=&l=";
            string contentType = "application/json";
            var headers = GetHeaders(EHeaderType.Generic);
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    CardResponse cardResponse = JsonUtility.FromJson<CardResponse>(response);
                    if (cardResponse.status.Equals(200))
                    {
                        // Only the cards list inside data is passed to the callback.
                        action(true, cardResponse.data.cards);
                    }
                    else if (cardResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), cardResponse.message, cardResponse.status);
                        action(false, null);
                    }
                    else if (cardResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), cardResponse.message, cardResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), cardResponse.message, cardResponse.status);
                        action(false, null);
                    }

                }
                catch (Exception ex)
                {
                    action(false, null);
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111);
                }
            }, string.Empty);
        }

        /// <summary>
        /// Posts the filter as JSON to the v5 user-cards endpoint and returns the matching cards.
        /// Paging uses p rather than t, and the URL and body come from timeStamp, limit and
        /// filterBody only.
        /// </summary>
        public void GetUserCards(FilterBody filterBody, bool isAsync, string collectionId, string groupId, string teamId, string timeStamp, string limit, Action<bool, List<Card>> action)
        {
            // Uses the purchase base URL, unlike the album and collection calls, which use the
            // staging base.
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v5/user/cards" + "?p=" + timeStamp + "&l=" + limit;
            string contentType = "application/json";

            var body = JsonUtility.ToJson(filterBody);
            // The serialized body is passed to GetHeaders as well, so the headers are built from
            // the exact string that is sent.
            var headers = GetHeaders(EHeaderType.Generic, body);

            nativeAPIHandler.Post(url, body, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    UserCardResponse userCardResponse = JsonUtility.FromJson<UserCardResponse>(response);
                    if (userCardResponse.status.Equals(200))
                    {
                        action(true, userCardResponse.data);
                    }
                    else if (userCardResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status);
                        action(false, null);
                    }
                    else if (userCardResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status);
                        action(false, null);
                    }

                }
                catch (Exception ex)
                {
                    action(false, null);
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111);

                }
            });
        }
        #endregion

        #region Book Mark Tag
        /// <summary>
        /// Marks a card as bookmarked with a PUT to /user/cards/bookmark/{card_id}; only the
        /// success flag is returned. Status 400 is handled in its own branch, though it behaves
        /// like the default.
        /// </summary>
        public void BookMarkUserCard(bool isAsync, string card_id, Action<bool> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/user/cards/bookmark/" + card_id;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic);
            // The PUT has an empty body; the card id in the path identifies the bookmark.
            nativeAPIHandler.Put(url, string.Empty, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    GeneralResponse generalResponse = JsonUtility.FromJson<GeneralResponse>(response);
                    if (generalResponse.status.Equals(200))
                    {
                        action(true);
                    }
                    else if (generalResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }
                    else if (generalResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }
                    else if (generalResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }

                }
                catch (Exception ex)
                {
                    action(false);
                }

            });
        }

        /// <summary>
        /// Removes a bookmark by sending DELETE to the same URL that BookMarkUserCard uses with
        /// PUT; status handling matches BookMarkUserCard.
        /// </summary>
        public void RemoveBookmarkUserCard(bool isAsync, string card_id, Action<bool> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/user/cards/bookmark/" + card_id;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic);
            // The DELETE also sends an empty body string.
            nativeAPIHandler.Delete(url, string.Empty, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    GeneralResponse generalResponse = JsonUtility.FromJson<GeneralResponse>(response);
                    if (generalResponse.status.Equals(200))
                    {
                        action(true);
                    }
                    else if (generalResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }
                    else if (generalResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }
                    else if (generalResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }

                }
                catch (Exception ex)
                {
                    action(false);
                }
            });
        }

        /// <summary>
        /// Lists bookmarked cards with the same filter-body POST and p/l paging as GetUserCards,
        /// and shows the "Under Maintenance" alert when parsing fails.
        /// </summary>
        public void GetAllBookMarkCard(FilterBody filterBody, bool isAsync, string timeStamp, string limit, Action<bool, List<Card>> action)
        {
            // The bookmark listing uses the v5 path, while adding and removing bookmarks use the
            // unversioned path.
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v5/user/cards/bookmark" + "?p=" + timeStamp + "&l=" + limit;
            string contentType = "application/json";

            // The filter body and its headers are built the same way as in GetUserCards, so the
            // filter shape must match that endpoint's.
            var body = JsonUtility.ToJson(filterBody);
            var headers = GetHeaders(EHeaderType.Generic, body);

            nativeAPIHandler.Post(url, body, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    UserCardResponse userCardResponse = JsonUtility.FromJson<UserCardResponse>(response);
                    if (userCardResponse.status.Equals(200))
                    {
                        action(true, userCardResponse.data);
                    }
                    else if (userCardResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status);
                        action(false, null);
                    }
                    else if (userCardResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status);
                        action(false, null);
                    }

                }
                catch (Exception ex)
                {
                    action(false, null);
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111);
                }
            });
        }
        #endregion

        #region Wishlist 
        /// <summary>
        /// Adds a card to the wishlist with a POST that has an empty body; status handling matches
        /// BookMarkUserCard.
        /// </summary>
        public void WishlistUserCard(bool isAsync, string card_meta_id, Action<bool> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/user/wishList/" + card_meta_id;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic);
            // The wishlist entry is keyed by card_meta_id in the path, not by the card's own id.
            nativeAPIHandler.Post(url, string.Empty, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    GeneralResponse generalResponse = JsonUtility.FromJson<GeneralResponse>(response);
                    if (generalResponse.status.Equals(200))
                    {
                        action(true);
                    }
                    else if (generalResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }
                    else if (generalResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }
                    else if (generalResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }

                }
                catch (Exception ex)
                {
                    action(false);
                }

            });
        }

        /// <summary>
        /// Removes a wishlist entry with DELETE /user/wishList/{_id}; status handling matches
        /// WishlistUserCard.
        /// </summary>
        public void RemoveWishlistUserCard(bool isAsync, string _id, Action<bool> action)
        {
            // The id here comes from the _id parameter, which is a separate argument from the
            // card_meta_id used when adding.
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/user/wishList/" + _id;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic);
            nativeAPIHandler.Delete(url, string.Empty, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    GeneralResponse generalResponse = JsonUtility.FromJson<GeneralResponse>(response);
                    if (generalResponse.status.Equals(200))
                    {
                        action(true);
                    }
                    else if (generalResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }
                    else if (generalResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }
                    else if (generalResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), generalResponse.message, generalResponse.status);
                        action(false);
                    }

                }
                catch (Exception ex)
                {
                    action(false);
                }
            });
        }

        /// <summary>
        /// Lists wishlist cards with a GET using t/l paging, in contrast to the bookmark list's
        /// POST with p/l. A parse failure reports (false, null) and then shows the "Under
        /// Maintenance" alert.
        /// </summary>
        public void GetAllWishlistCard(bool isAsync, string timeStamp, string limit, Action<bool, List<Card>> action)
        {
            // The URL uses the unversioned /user/wishList path on the purchase base.
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/user/wishList" + "?t=" + timeStamp + "&l=" + limit;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic);
            // The list is parsed as a UserCardResponse, the same model the user-card and bookmark
            // lists use.
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    UserCardResponse userCardResponse = JsonUtility.FromJson<UserCardResponse>(response);
                    if (userCardResponse.status.Equals(200))
                    {
                        action(true, userCardResponse.data);
                    }
                    else if (userCardResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status);
                        action(false, null);
                    }
                    else if (userCardResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), userCardResponse.message, userCardResponse.status);
                        action(false, null);
                    }

                }
                catch (Exception ex)
                {
                    action(false, null);
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111);

                }
            }, string.Empty);
        }
        #endregion

        #endregion
    }
}
