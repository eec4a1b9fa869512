// The core of the game's API handler: the user's saved info, the server clock, the request headers
// and the transport, and the old launch sequence (user, game info, session) with its events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace API
{
    public partial class APIHandler : MonoBehaviour
    {
        /// <summary>
        /// False once a request got no reply at all; the game saves nothing while it is false.
        /// </summary>
        public static bool internectConnected = true;

        public UserInfo userInfo;
        public APIHandlerNativeAndroid nativeAPIHandler;

        /// <summary>
        /// The access token in memory. GetHeaders takes the saved token file's token when there is
        /// one, and this one otherwise (GetToken sets it after a refresh).
        /// </summary>
        public string authToken;

        /// <summary>
        /// The last server time seen (seconds) and the local time at which it was seen.
        /// </summary>
        public int currentTimestamp;
        DateTime savedtime;

        /// <summary>
        /// The launch step that failed last, which RetryForTheFailedRequest runs again with callBack.
        /// </summary>
        APIStatus currentlyFailedRequest = APIStatus.NONE;
        OnSKOperationsCompleted callBack;

        public Action OnGameDataDownloaded;
        public Action OnSessionRead;
        public Action OnSessionWrite;
        /// <summary>
        /// Raised with the default profile name when no session is saved yet.
        /// </summary>
        public Action<string> OnDefaultSessionCreate;

        /// <summary>
        /// The account name the old user calls send: this device's id.
        /// </summary>
        string Username
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }

        void Awake()
        {
            userInfo = UserInfo.Read();
            if (nativeAPIHandler == null)
            {
                nativeAPIHandler = GetComponent<APIHandlerNativeAndroid>();
                if (nativeAPIHandler == null)
                {
                    nativeAPIHandler = gameObject.AddComponent<APIHandlerNativeAndroid>();
                }
            }
        }

        #region Headers
        /// <summary>
        /// The headers of a request. Every request carries the platform and app version (the
        /// server answers 426 to an old version) and a signature of the body, so the body given
        /// here must be the exact string that is sent. Generic requests carry the user's access
        /// token, Token requests the refresh token; Login and Basic requests go without a user
        /// token, and None with no signature.
        /// </summary>
        public Dictionary<string, string> GetHeaders(EHeaderType headerType, string body = "")
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("x-platform", "Android");
            headers.Add("x-app-version", Application.version);
            if (headerType == EHeaderType.None)
            {
                return headers;
            }

            headers.Add("x-signature", Signature(body));

            switch (headerType)
            {
                case EHeaderType.Generic:
                case EHeaderType.CardHunter:
                    string token = ReadSavedToken(false);
                    if (!string.IsNullOrEmpty(token))
                    {
                        authToken = token;
                    }
                    if (!string.IsNullOrEmpty(authToken))
                    {
                        headers.Add("Authorization", "Bearer " + authToken);
                    }
                    break;
                case EHeaderType.Token:
                    string refreshToken = ReadSavedToken(true);
                    if (!string.IsNullOrEmpty(refreshToken))
                    {
                        headers.Add("Authorization", "Bearer " + refreshToken);
                    }
                    break;
            }
            return headers;
        }

        static string Signature(string body)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(body ?? string.Empty));
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }

        /// <summary>
        /// The saved token file's access or refresh token, or null while no readable token is
        /// saved (a new player).
        /// </summary>
        string ReadSavedToken(bool refresh)
        {
            try
            {
                return refresh ? GetRefreshToken() : GetAuthToken();
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Notes whether a request got a reply: any HTTP status means the servers are reachable,
        /// none at all (code 0 with an error) means they are not.
        /// </summary>
        void ResponseCode(long responseCode, string error)
        {
            internectConnected = !(responseCode == 0 && !string.IsNullOrEmpty(error));
        }

        #region Launch operations
        /// <summary>
        /// Registers this device's user, then reads or downloads the game info, then the session,
        /// and calls callBack once all of them are done. A failed step records itself in
        /// currentlyFailedRequest and stops the sequence.
        /// </summary>
        public void ProcessSKOperations(OnSKOperationsCompleted callBack)
        {
            this.callBack = callBack;
            StartCoroutine(AddUser((bool isUserAdded) =>
            {
                if (!isUserAdded)
                {
                    return;
                }
                CheckAndDownloadGameInfo(() =>
                {
                    CheckAndDownloadSession();
                    if (callBack != null)
                    {
                        callBack();
                    }
                });
            }));
        }

        /// <summary>
        /// Raises OnGameDataDownloaded with the saved game info, downloading it first when none is
        /// saved; onFinished runs after. A failed download records DOWNLOAD_GAMEINFO_FAILED.
        /// </summary>
        public void CheckAndDownloadGameInfo(Action onFinished)
        {
            StartCoroutine(DownloadGameInfo(onFinished));
        }

        IEnumerator DownloadGameInfo(Action onFinished)
        {
            if (!File.Exists(AppConfig.Instance.GameInfoPath))
            {
                UnityWebRequest request = UnityWebRequest.Get(AppConfig.Instance.skRemoteConfigURL + "/games/info.json?username=" + Username);
                yield return request.SendWebRequest();
                ResponseCode(request.responseCode, request.error);
                if (request.isNetworkError || request.isHttpError)
                {
                    currentlyFailedRequest = APIStatus.DOWNLOAD_GAMEINFO_FAILED;
                    yield break;
                }
                FileEncryptor.Write(AppConfig.Instance.GameInfoPath, request.downloadHandler.text);
            }

            if (OnGameDataDownloaded != null)
            {
                OnGameDataDownloaded();
            }
            if (onFinished != null)
            {
                onFinished();
            }
        }

        /// <summary>
        /// Raises OnSessionRead when a session is saved; otherwise creates the default session for
        /// the user's default profile name and saves it.
        /// </summary>
        public void CheckAndDownloadSession()
        {
            if (File.Exists(AppConfig.Instance.SessionInfoPath))
            {
                if (OnSessionRead != null)
                {
                    OnSessionRead();
                }
                return;
            }

            if (OnDefaultSessionCreate != null)
            {
                OnDefaultSessionCreate(userInfo.defaultProfileName);
            }
            if (OnSessionWrite != null)
            {
                OnSessionWrite();
            }
        }

        /// <summary>
        /// Saves the session locally and posts it to the server, as the backup copy when isBackup
        /// is set. A failure records UPLOAD_SESSION_FAILED.
        /// </summary>
        public IEnumerator UploadUserSession(bool isBackup)
        {
            if (OnSessionWrite != null)
            {
                OnSessionWrite();
            }
            SessionDataModel session = GameManager.getInstance().dataHandler.SessionData;
            if (session == null)
            {
                yield break;
            }

            WWWForm form = new WWWForm();
            form.AddField("session", JsonUtility.ToJson(session));
            string url = AppConfig.Instance.skRemoteConfigURL + "/users/session.json?username=" + Username + "&backup=" + (isBackup ? "1" : "0");
            UnityWebRequest request = UnityWebRequest.Post(url, form);
            yield return request.SendWebRequest();
            ResponseCode(request.responseCode, request.error);
            currentlyFailedRequest = request.isNetworkError || request.isHttpError ? APIStatus.UPLOAD_SESSION_FAILED : APIStatus.UPLOAD_SESSION_SUCCESS;
        }
        #endregion
    }
}
