/*
 * Wraps account, notification, onboarding-trade and store endpoints in callback methods. Each
 * method builds a URL from an AppConfig base, gets headers from GetHeaders, sends the request
 * through nativeAPIHandler and parses the JSON reply with JsonUtility. Each handler branches on
 * the status field inside the parsed body: 200 is the success path, and every other status shows a
 * localized warning through CreateAlert. For a 426 reply the raw response is also passed into
 * CreateAlert so it can read an update link from it, and a 401 alert logs the user out once
 * confirmed. Token state is shared between the authToken field and an encrypted token file, which
 * GetToken, GetRefreshToken and GetAuthToken all reach through FileEncryptor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace API
{
    public partial class APIHandler : MonoBehaviour
    {
        #region FORGOT PASSWORD-API
        /// <summary>
        /// Requests a password reset for the given email and reports through action whether the
        /// body status was 200. Success and every failure status both show an alert here, so the
        /// caller need not show its own message.
        /// </summary>
        public void ForgotPassword(string email, Action<bool> action)
        {
            // The URL ends at the query key. The email is not concatenated here but passed as the
            // final argument of Get.
            string _BaseURL = AppConfig.Instance.remoteConfigURLForLogin + "/forgot-pwd?q=";
            string _QueryParam = email;

            string _ContentType = "application/json";
            // Login headers are built with an empty body, since this GET sends nothing.
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Login, string.Empty);

            // The false argument is fixed here, while most methods below forward their isAsync
            // parameter in this position.
            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, false, (response) =>
            {
                try
                {
                    // Success is judged by the status field in the JSON body. An unparseable reply
                    // throws and lands in the catch, which reports false and shows no alert.
                    ForgotPasswordResponseModel _ForgotPasswordResponse = JsonUtility.FromJson<ForgotPasswordResponseModel>(response);

                    // Status 200 is the only path that reports true, and the success text shown is
                    // the server's own message.
                    if (_ForgotPasswordResponse.status.Equals(200))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Success"), _ForgotPasswordResponse.message, _ForgotPasswordResponse.status);
                        action(true);
                    }
                    else if (_ForgotPasswordResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _ForgotPasswordResponse.message, _ForgotPasswordResponse.status);
                        action(false);
                    }
                    else if (_ForgotPasswordResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _ForgotPasswordResponse.message, _ForgotPasswordResponse.status);
                        action(false);
                    }
                    else if (_ForgotPasswordResponse.status.Equals(426))
                    {
                        // Only the 426 branch forwards the raw response, so that CreateAlert can
                        // read the update data from it for the OK button.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _ForgotPasswordResponse.message, _ForgotPasswordResponse.status, response);
                        action(false);
                    }
                    else
                    {
                        // Any status not listed above, for example 500, still shows the server
                        // message under a Warning title.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _ForgotPasswordResponse.message, _ForgotPasswordResponse.status);
                        action(false);
                    }
                }
                catch (Exception)
                {
                    // Any exception inside the try ends here, including one thrown by action
                    // itself, so in that case action can run a second time with false.
                    action(false);
                }
            }, _QueryParam);
        }
        #endregion

        #region UPDATE PASSWORD-API
        /// <summary>
        /// Posts the serialized model and returns both the outcome and the server message, so the
        /// caller can show the text. The reply is read in the RegisterResponseModel shape.
        /// </summary>
        public void UpdatePassword(UpdatePasswordModel model, Action<bool, string> callback)
        {
            string _BaseURL = AppConfig.Instance.remoteConfigURLForLogin + "/updatePassword";
            // The same serialized string is both sent as the body and handed to GetHeaders below.
            string _RequestBody = JsonUtility.ToJson(model);

            string _ContentType = "application/json";
            // Unlike ForgotPassword, generic headers are used and the body is passed in, so
            // GetHeaders receives exactly the string that will be posted.
            Dictionary<string, string> _Headers =GetHeaders(EHeaderType.Generic, _RequestBody);

            nativeAPIHandler.Post(_BaseURL, _RequestBody, _ContentType, _Headers, false, (response) =>
            {
                try
                {
                    RegisterResponseModel _UpdatePasswordResponse = JsonUtility.FromJson<RegisterResponseModel>(response);

                    if (_UpdatePasswordResponse.status.Equals(200))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Success"), _UpdatePasswordResponse.message, _UpdatePasswordResponse.status);
                        // The message is returned even on success, so callers do not need to
                        // re-parse the response.
                        callback(true , _UpdatePasswordResponse.message);
                    }
                    else if (_UpdatePasswordResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _UpdatePasswordResponse.message, _UpdatePasswordResponse.status);
                        callback(false, _UpdatePasswordResponse.message);
                    }
                    else if (_UpdatePasswordResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _UpdatePasswordResponse.message, _UpdatePasswordResponse.status);
                        callback(false, _UpdatePasswordResponse.message);
                    }
                    else if (_UpdatePasswordResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _UpdatePasswordResponse.message, _UpdatePasswordResponse.status, response);
                        callback(false, _UpdatePasswordResponse.message);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _UpdatePasswordResponse.message, _UpdatePasswordResponse.status);
                        callback(false, _UpdatePasswordResponse.message);
                    }                   
                }
                catch (Exception)
                {
                    // A parse failure yields a null message, so callers must handle null in the
                    // second argument.
                    callback(false,null);
                }
            });
        }
        #endregion

        #region REFRESH TOKEN-API
        /// <summary>
        /// Fetches a fresh auth token with Token headers and stores it both in the authToken field
        /// and in the encrypted token file. It takes no callback, so a caller cannot learn from it
        /// whether the refresh succeeded.
        /// </summary>
        public void GetToken()
        {
            string _BaseURL = AppConfig.Instance.remoteConfigURLForLogin + "/token";

            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Token, string.Empty);
            // Path of the encrypted token file, which GetRefreshToken and GetAuthToken also read.
            string jsonFilePath = AppConfig.Instance.TokenPath;

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, true, (response) =>
            {
                try
                {
                    // The reply is read in the login response shape, whose data holds the new
                    // token.
                    LogInResponseModel _RefreshTokenResponse = JsonUtility.FromJson<LogInResponseModel>(response);

                    if (_RefreshTokenResponse.status.Equals(200))
                    {
                        // data is serialized back to JSON and parsed as TokenModel, a round trip
                        // that moves matching field names from the login data shape into the token
                        // shape.
                        string _RefreshTokenResp = JsonUtility.ToJson(_RefreshTokenResponse.data);

                        TokenModel _RefreshTokenModel = JsonUtility.FromJson<TokenModel>(_RefreshTokenResp);
                        // The new token must be saved in authToken now, because the next lines
                        // reuse _RefreshTokenModel for the stored file contents.
                        authToken = _RefreshTokenModel.token;

                        // The stored model is read back so that only its token field changes. The
                        // refresh token and any other saved fields keep their file values.
                        string readText = FileEncryptor.Read(jsonFilePath);
                        _RefreshTokenModel = JsonUtility.FromJson<TokenModel>(readText);
                        _RefreshTokenModel.token = authToken;
                        string writeText = JsonUtility.ToJson(_RefreshTokenModel);
                        // After this write on a 200 reply, the file and authToken hold the same
                        // token.
                        FileEncryptor.Write(jsonFilePath, writeText);
                    }
                    else if (_RefreshTokenResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _RefreshTokenResponse.message, _RefreshTokenResponse.status);
                    }
                    else if (_RefreshTokenResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _RefreshTokenResponse.message, _RefreshTokenResponse.status);
                    }
                    else if (_RefreshTokenResponse.status.Equals(426))
                    {
                        // A 426 here still gets the raw response, so the update link works even
                        // though no caller is waiting.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _RefreshTokenResponse.message, _RefreshTokenResponse.status, response);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _RefreshTokenResponse.message, _RefreshTokenResponse.status);
                    }
                }
                catch (Exception)
                {
                }
            },String.Empty);
        }
        #endregion

        /// <summary>
        /// Shows a one-button alert. When the user confirms, it acts on the status code: 401 logs
        /// out, 426 opens an update link, 111 returns to the home scene, and any other code just
        /// closes the alert.
        /// </summary>
        public void CreateAlert(string _Title, string _Message, int _StatusCode,string _Data  = null)
        {
            // All work, including parsing _Data, is queued on the main-thread dispatcher, so the
            // Unity UI and scene calls run on the main thread whichever thread called CreateAlert.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // Defaults to a new ForceUpdateData so the 426 branch below has an object even
                // when no response text was supplied. Its url is then whatever that default holds.
                ForceUpdateData _UpdateData = new ForceUpdateData();
                if (_Data != null)
                {
                    // _Data is the raw text of a 426 reply, parsed again in the
                    // ForceUpdateResponse shape. Only its first data element is used.
                    ForceUpdateResponse _ForceUpdateResponse = JsonUtility.FromJson<ForceUpdateResponse>(_Data);
                    if (_ForceUpdateResponse.data[0] != null)
                    {
                        _UpdateData = _ForceUpdateResponse.data[0];
                    }
                    

                }
                // The button list has one entry, the localized Ok text in upper case. The callback
                // receives whether that button was pressed.
                UIManager.Instance.alertViewController.CreateAlert(_Title, _Message, AlertType.toggle, new List<string>() { LocalizationManager.Instance.GetText("Ok").ToUpper() }, (buttonAction) =>
                {
                    // A false buttonAction does nothing, whatever the status code.
                    if (buttonAction)
                    {
                        if (_StatusCode.Equals(401))
                        {
                            // A 401 from any handler that calls CreateAlert ends the session once
                            // the user dismisses the alert.
                            GameManager.getInstance().Logout();
                        }
                         else if(_StatusCode.Equals(426))
                        {
                            // Opens the url taken from the first element of the 426 payload.
                            Application.OpenURL(_UpdateData.url);
                            
                        }
                        else if(_StatusCode.Equals(111))
                        {
                            // Status 111 takes the user to the home scene with no scene data.
                            GameManager.getInstance().sceneController.SwitchScene(SceneType.HomeScene, null);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Reads and decrypts the token file on every call and returns its refreshToken. Nothing is
        /// cached, so a write by GetToken shows up on the next call.
        /// </summary>
        public string GetRefreshToken()
        {
            string readText = FileEncryptor.Read(AppConfig.Instance.TokenPath);
            TokenModel _RefreshTokenModel = JsonUtility.FromJson<TokenModel>(readText);
            return _RefreshTokenModel.refreshToken;

        }

        /// <summary>
        /// Returns the token stored in the file, not the authToken field. The two agree after
        /// GetToken finishes its 200 path.
        /// </summary>
        public string GetAuthToken()
        {
            string readText = FileEncryptor.Read(AppConfig.Instance.TokenPath);
            TokenModel _RefreshTokenModel = JsonUtility.FromJson<TokenModel>(readText);
            return _RefreshTokenModel.token;

        }
        #region UPDATE NOTIFICATION DETAILS-API
        /// <summary>
        /// Posts a user and notification id pair to the notification base URL and reports success
        /// as a bool. A 200 reply shows no alert here, unlike the password methods.
        /// </summary>
        public void UpdateNotificationDetails(bool isAsync, string notificationId,string userId, Action<bool> action)
        {
            string _BaseURL = AppConfig.Instance.remoteNotificationURL;
           
            string _ContentType = "application/json";
            // JsonUtility writes field names as they are, so user_id and notification_id become
            // the JSON keys.
            NotificationBody body = new NotificationBody();
            body.user_id = userId;
            body.notification_id = notificationId;
            string _NotificationBody = JsonUtility.ToJson(body);
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, _NotificationBody);

            // isAsync is forwarded, so the caller chooses how the request is sent.
            nativeAPIHandler.Post(_BaseURL, _NotificationBody, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    NotificationResponse _NotificationResponse = JsonUtility.FromJson<NotificationResponse>(response);
                    // The timestamp is recorded before the status check, so failure replies pass
                    // theirs to SetCurrentTimestamp too.
                    SetCurrentTimestamp(_NotificationResponse.timestamp);
                    if (_NotificationResponse.status.Equals(200))
                    {
                        action(true);

                    }
                    else if (_NotificationResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _NotificationResponse.message, _NotificationResponse.status);
                        action(false);

                    }
                    else if (_NotificationResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _NotificationResponse.message, _NotificationResponse.status, response);
                        action(false);

                    }
                    else
                    {
                        // There is no separate 401 branch here. A 401 falls through to this else,
                        // which still passes the status to CreateAlert and so still leads to
                        // logout.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _NotificationResponse.message, _NotificationResponse.status);
                        action(false);
                    }
                }
                catch (Exception)
                {
                    action(false);
                }
            });
        }
        #endregion

        #region GET ALL UNREAD NOTIFICATION-API
        /// <summary>
        /// Fetches one page of unread notifications for a user. On success the data list is passed
        /// on; on any failure the list is null.
        /// </summary>
        public void GetAllUnreadNotifications(bool isAsync, string userId, int pageNo, Action<bool, List<Notification>> action)
        {
            // Segments are joined to the base with no separator, so remoteNotificationURL must end
            // with '/'. For userId "u7" and pageNo 2 the URL becomes base + "u7/page/2/limit/49",
            // with the page size fixed at 49.
            string _BaseURL = AppConfig.Instance.remoteNotificationURL + userId + "/page/" + pageNo + "/limit/49";

            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    NotificationResponseModel _NotificationResponse = JsonUtility.FromJson<NotificationResponseModel>(response);
                    // Recorded before the status check, as in UpdateNotificationDetails.
                    SetCurrentTimestamp(_NotificationResponse.timestamp);
                    if (_NotificationResponse.status.Equals(200))
                    {
                        action(true, _NotificationResponse.data);
                    }
                    else if (_NotificationResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _NotificationResponse.message, _NotificationResponse.status);
                        action(false, null);
                    }
                    else if (_NotificationResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _NotificationResponse.message, _NotificationResponse.status);
                        action(false, null);
                    }
                    else if (_NotificationResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _NotificationResponse.message, _NotificationResponse.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _NotificationResponse.message, _NotificationResponse.status);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            },String.Empty);
        }
        #endregion

        #region GET ONBOARDING STORE ITEMS-API
        /// <summary>
        /// Requests the store with type=5 and returns its packs and coin bundles while ignoring its
        /// boxes. GetOnboardingCoinBundle calls the same URL and keeps only the coin bundles.
        /// </summary>
        public void GetOnboardingStoreItems(bool isAsync, Action<bool, List<PackDetail>,List<CoinsBundle>> action)
        {

             // The query is part of this string, so the Get below passes an empty query argument.
             string _BaseURL = AppConfig.Instance.remoteConfigURLForStaging +"/v2/store?type=5"; 
            
            

            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    StoreResponse _OnboardingStoreResponse = JsonUtility.FromJson<StoreResponse>(response);
                    SetCurrentTimestamp(_OnboardingStoreResponse.timestamp);
                    if (_OnboardingStoreResponse.status.Equals(200))
                    {
                        // Both lists come from the same data object of one reply.
                        action(true, _OnboardingStoreResponse.data.packs, _OnboardingStoreResponse.data.coin_bundles);
                    }
                    else if (_OnboardingStoreResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnboardingStoreResponse.message, _OnboardingStoreResponse.status);
                        action(false, null, null);
                    }
                     else if (_OnboardingStoreResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnboardingStoreResponse.message, _OnboardingStoreResponse.status,response);
                        action(false, null,null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnboardingStoreResponse.message, _OnboardingStoreResponse.status);
                        action(false, null, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null, null);
                }
            },String.Empty);
        }
        #endregion


        #region GET ONBOARDING STORE COINS LIST-API

        /// <summary>
        /// Same request as GetOnboardingStoreItems, reduced to the coin bundles. A 400 reply falls
        /// to the final else and gets a Warning alert.
        /// </summary>
        public void GetOnboardingCoinBundle(bool isAsync, Action<bool, List<CoinsBundle>> action)
        {
            string _BaseURL = AppConfig.Instance.remoteConfigURLForStaging + "/v2/store?type=5"; 
           
            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    StoreResponse _CoinsBundleResponse = JsonUtility.FromJson<StoreResponse>(response);
                    SetCurrentTimestamp(_CoinsBundleResponse.timestamp);
                    if (_CoinsBundleResponse.status.Equals(200))
                    {
                        action(true, _CoinsBundleResponse.data.coin_bundles);
                    }
                    else if (_CoinsBundleResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _CoinsBundleResponse.message, _CoinsBundleResponse.status);
                        action(false, null);
                    }
                    else if (_CoinsBundleResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _CoinsBundleResponse.message, _CoinsBundleResponse.status, response);
                        action(false, null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _CoinsBundleResponse.message, _CoinsBundleResponse.status);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            },String.Empty);
        }
        #endregion



        #region CREATE BOT TRADE-API
        /// <summary>
        /// Posts an empty body to the onboarding trade URL and returns data as a TradeResponse, or
        /// null on any failure status or exception.
        /// </summary>
        public void CreateBotTrade(bool isAsync, Action<bool,TradeResponse> action)
        {
            string _BaseURL = AppConfig.Instance.remoteConfigURLForOnboardingTrade;
            
            string _ContentType = "application/json";
            // Headers are built for an empty body, matching the string.Empty posted below.
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Post(_BaseURL,string.Empty, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    TradeDetailsResponseModel _TradeDetailsResponseModel = JsonUtility.FromJson<TradeDetailsResponseModel>(response);
                    SetCurrentTimestamp(_TradeDetailsResponseModel.timestamp);
                    if (_TradeDetailsResponseModel.status.Equals(200))
                    {
                        // data is passed through without checks; the caller receives whatever the
                        // reply held.
                        action(true, _TradeDetailsResponseModel.data);
                    }
                    else if (_TradeDetailsResponseModel.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _TradeDetailsResponseModel.message, _TradeDetailsResponseModel.status);
                        action(false, null);
                    }
                    else if (_TradeDetailsResponseModel.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _TradeDetailsResponseModel.message, _TradeDetailsResponseModel.status, response);
                        action(false, null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _TradeDetailsResponseModel.message, _TradeDetailsResponseModel.status);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            });
        }
        #endregion


        #region ACCEPT ONBOARD BID-API
        /// <summary>
        /// Accepts a bid on a trade with a PUT and reports success as a bool. No data is returned
        /// on success.
        /// </summary>
        public void AcceptOnboardBid(string trade_id,string bid_id, bool isAsync, Action<bool> action)
        {
            // remoteConfigURLForTrade is joined straight to "v1/trade/", so it must end with '/'.
            // Trade "t1" and bid "b1" give base + "v1/trade/t1/bid/b1/accept?type=5".
            string _BaseURL = AppConfig.Instance.remoteConfigURLForTrade + "v1/trade/" +trade_id + "/bid/" + bid_id +"/accept?type=5" ;
            

            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);
              nativeAPIHandler.Put(_BaseURL, string.Empty, _ContentType, _Headers, false, (response) =>
                {
                      try
                                  {
                                     // Only the shared status, message and timestamp fields are
                                     // read, because success carries nothing for the caller.
                                     BaseResponse _OnAcceptBidResponseModel = JsonUtility.FromJson<BaseResponse>(response);
                                     SetCurrentTimestamp(_OnAcceptBidResponseModel.timestamp);
                                     if (_OnAcceptBidResponseModel.status.Equals(200))
                                    {
                                          action(true);
                                    }
                    else if (_OnAcceptBidResponseModel.status.Equals(401))
                    {
                                                     CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnAcceptBidResponseModel.message, _OnAcceptBidResponseModel.status);
                        action(false);
                    }
                    else if (_OnAcceptBidResponseModel.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnAcceptBidResponseModel.message, _OnAcceptBidResponseModel.status, response);
                        action(false);

                    }
                    else
                    {
                                                       CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnAcceptBidResponseModel.message, _OnAcceptBidResponseModel.status);
                        action(false);
                    }
                }
                catch (Exception)
                {
                    action(false);
                }
                  });
        }
        #endregion

        #region CREATE ONBOARD BID-API
        /// <summary>
        /// Posts the proposed cards as a bid on an onboarding trade and returns the _id of the
        /// first bid in the reply.
        /// </summary>
        public void CreateOnboardBid(string tradeId, List<Card> proposed_cards, bool isAsync, Action<bool, string> action)
        {
            // Like AcceptOnboardBid, this relies on remoteConfigURLForTrade ending with '/'. For
            // tradeId "t1" it gives base + "v1/onboarding/t1/bid".
            string _BaseURL = AppConfig.Instance.remoteConfigURLForTrade + "v1/onboarding/" + tradeId +"/bid" ; 
            
            string _ContentType = "application/json";
            // The card list is converted by GetCardIds before being wrapped and serialized. The
            // same serialized string feeds both GetHeaders and the body.
            CreateBidBody bidBody = new CreateBidBody(proposed_cards.GetCardIds());
            string _RequestBody = JsonUtility.ToJson(bidBody);
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, _RequestBody);

            nativeAPIHandler.Post(_BaseURL, _RequestBody, _ContentType, _Headers, false, (response) =>
            {
                try
                {
                    OnboardTradeResponse _OnboardTradeResponse = JsonUtility.FromJson<OnboardTradeResponse>(response);
                    SetCurrentTimestamp(_OnboardTradeResponse.timestamp);
                    if (_OnboardTradeResponse.status.Equals(200))
                    {
                        // Takes bids[0], so an empty bids array throws. The catch turns that into
                        // (false, null) with no alert.
                        action(true, _OnboardTradeResponse.data.bids[0]._id);
                    }
                   
                    else if (_OnboardTradeResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnboardTradeResponse.message, _OnboardTradeResponse.status);
                        action(false,null);
                    }
                    else if (_OnboardTradeResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnboardTradeResponse.message, _OnboardTradeResponse.status, response);
                        action(false, null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _OnboardTradeResponse.message, _OnboardTradeResponse.status);
                        action(false, null); ;
                    }
                }
                catch (Exception)
                {
                    action(false, null); ;
                }
            });
        }
        #endregion

        #region GET ALL BRANDS-API
        /// <summary>
        /// Fetches a page of brands and passes the status code back with the data, so callers can
        /// react to the code even when the result is false.
        /// </summary>
        public void GetAllBrands(bool isAsync, string timeStamp,string limit,Action<bool,int,BrandData> action)
        {
            // timeStamp and limit are appended as given, without escaping. timeStamp "0" and limit
            // "20" give base + "/brands?t=0&l=20".
            string _BaseURL = AppConfig.Instance.remoteConfigURLForStoreBrand + "/brands?t=" + timeStamp+"&l=" + limit ;
            
            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
            {
                // The response variable is declared before the try so the catch can still report
                // its status when parsing succeeded.
                BrandResponse _BrandResponse = null;
                try
                {
                    _BrandResponse = JsonUtility.FromJson<BrandResponse>(response);

                    SetCurrentTimestamp(_BrandResponse.timestamp);
                    if (_BrandResponse.status.Equals(200))
                    {
                        action(true, _BrandResponse.status,_BrandResponse.data);
                    }
                    else if (_BrandResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BrandResponse.message, _BrandResponse.status);
                        action(false, _BrandResponse.status, null);
                    }
                    else if (_BrandResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BrandResponse.message, _BrandResponse.status, response);
                        action(false, _BrandResponse.status,null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BrandResponse.message, _BrandResponse.status);
                        action(false, _BrandResponse.status, null);
                    }
                }
                catch (Exception)
                {
                    // For example, a non-JSON reply leaves _BrandResponse null and reports (false,
                    // 0, null). A parsed 200 whose callback throws reports (false, 200, null).
                    action(false, _BrandResponse != null ? _BrandResponse.status : 0, null);
                }
            },String.Empty);
        }
        #endregion

        #region GET PACKS-API
        /// <summary>
        /// Fetches pack metadata for one brand, filtered by the vip flag string. It returns the
        /// status code alongside the list, with 0 in that slot if parsing failed.
        /// </summary>
        public void GetPacks(bool isAsync, string timeStamp,string brandId,string limit, string isVIP, Action<bool,int,List<PackDetail>> action)
        {
            // For timeStamp "0", brandId "b1", limit "10" and isVIP "true", the query is
            // "?t=0&brandId=b1&l=10&vip=true". Values are not escaped.
            string _BaseURL = AppConfig.Instance.remoteConfigURLForStoreBrand + "/packMeta?t=" + timeStamp+"&brandId="+ brandId +"&l=" + limit + "&vip=" + isVIP;
           
            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
            {
                PackResponse _PackResponse = null;
                try
                {
                    _PackResponse = JsonUtility.FromJson<PackResponse>(response);
                    SetCurrentTimestamp(_PackResponse.timestamp);
                    if (_PackResponse.status.Equals(200))
                    {
                        action(true, _PackResponse.status,_PackResponse.data);
                    }
                    else if (_PackResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _PackResponse.message, _PackResponse.status);
                        action(false, _PackResponse.status, null);
                    }
                    else if (_PackResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _PackResponse.message, _PackResponse.status, response);
                        action(false, _PackResponse.status, null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _PackResponse.message, _PackResponse.status);
                        action(false, _PackResponse.status, null);
                    }
                }
                catch (Exception)
                {
                    // Reports 0 when parsing failed, and the parsed status when a later step
                    // threw.
                    action(false, _PackResponse != null ? _PackResponse.status : 0, null);
                }
            },String.Empty);
        }
        #endregion

        #region GET ALL IAP ITEMS-API

        /// <summary>
        /// Fetches the in-app purchase bundle list. Unlike most handlers here, this reply's
        /// timestamp is never passed to SetCurrentTimestamp.
        /// </summary>
        public void GetAllIAPItems(bool isAsync,Action<bool,List<IAPBundle>> action)
        {
            string _BaseURL = AppConfig.Instance.remoteConfigURLForStaging + "/v3/appBundle"; 
           
            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
                         {
                             try
                             {
                                 IAPBundlesResponse _IAPBundleResponse = JsonUtility.FromJson<IAPBundlesResponse>(response);
                                 if (_IAPBundleResponse.status.Equals(200))
                                 {
                                     // The bundle list goes to the caller exactly as parsed.
                                     action(true,_IAPBundleResponse.data);
                                 }
                                 else if (_IAPBundleResponse.status.Equals(401))
                                 {
                                     CreateAlert(LocalizationManager.Instance.GetText("Warning"), _IAPBundleResponse.message, _IAPBundleResponse.status);
                                     action(false,null);
                                 }
                                 else if (_IAPBundleResponse.status.Equals(426))
                                 {
                                     CreateAlert(LocalizationManager.Instance.GetText("Warning"), _IAPBundleResponse.message, _IAPBundleResponse.status, response);
                                     action(false, null);

                                 }
                                 else
                                 {
                                     CreateAlert(LocalizationManager.Instance.GetText("Warning"), _IAPBundleResponse.message, _IAPBundleResponse.status);
                                     action(false, null);
                                 }
                             }
                             catch (Exception)
                             {
                                 action(false, null);
                             }
                         },String.Empty);
        }
        #endregion

        #region GET BOX-API
        /// <summary>
        /// Fetches boxes for one brand with the same query parameters as GetPacks, but from
        /// remoteConfigURLForStaging and without returning the status code.
        /// </summary>
        public void GetBoxList(bool isAsync, string timeStamp,string brandId, string limit, string isVIP, Action<bool, List<BoxData>> action)
        {

            // Parameters are concatenated unescaped in the order t, brandId, l, vip, the same
            // order GetPacks uses.
            string _BaseURL = AppConfig.Instance.remoteConfigURLForStaging + "/v2/box?t=" + timeStamp+"&brandId="+ brandId +"&l=" + limit + "&vip=" + isVIP ;

            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    BoxResponse _BoxResponse = JsonUtility.FromJson<BoxResponse>(response);
                    SetCurrentTimestamp(_BoxResponse.timestamp);
                    if (_BoxResponse.status.Equals(200))
                    {
                        action(true, _BoxResponse.data);
                    }
                    else if (_BoxResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BoxResponse.message, _BoxResponse.status);
                        action(false, null);
                    }
                    else if (_BoxResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BoxResponse.message, _BoxResponse.status, response);
                        action(false, null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BoxResponse.message, _BoxResponse.status);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            },String.Empty);
        }
        #endregion

        #region GET STORE COINS LIST-API

        /// <summary>
        /// Fetches the coin bundle list and returns the status code together with the data.
        /// </summary>
        public void GetStoreCoinsList(bool isAsync, Action<bool,int, List<CoinsBundle>> action)
        {

            string _BaseURL =AppConfig.Instance.remoteConfigURLForStaging + "/v2/coinBundle"; 

            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
            {
                CoinsBundleResponse _CoinsBundleResponse = JsonUtility.FromJson<CoinsBundleResponse>(response);
                try
                {
                   
                    SetCurrentTimestamp(_CoinsBundleResponse.timestamp);
                    if (_CoinsBundleResponse.status.Equals(200))
                    {
                        // The status is 200 on this path, so the second argument is always 200
                        // when the first is true.
                        action(true, _CoinsBundleResponse.status, _CoinsBundleResponse.data);
                    }
                    else if (_CoinsBundleResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _CoinsBundleResponse.message, _CoinsBundleResponse.status);
                        action(false, _CoinsBundleResponse.status, null);
                    }
                    else if (_CoinsBundleResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _CoinsBundleResponse.message, _CoinsBundleResponse.status, response);
                        action(false, _CoinsBundleResponse.status, null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _CoinsBundleResponse.message, _CoinsBundleResponse.status);
                        action(false, _CoinsBundleResponse.status, null);
                    }
                }
                catch (Exception)
                {
                    // Reached when a step after parsing throws, such as the callback itself. The
                    // status reported is the parsed one.
                    action(false, _CoinsBundleResponse.status, null);
                }
            },String.Empty);
        }
        #endregion

        #region GET ALL STORE ITEMS-API
        /// <summary>
        /// Fetches the whole store without a type filter and returns packs, boxes and coin bundles
        /// from one reply. Every failure returns three nulls.
        /// </summary>
        public void GetAllStoreItems(bool isAsync, Action<bool, List<PackDetail>, List<BoxData>,List<CoinsBundle>> action)
        {
            string _BaseURL = AppConfig.Instance.remoteConfigURLForStaging +"/v2/store" ; 

            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(_BaseURL, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    StoreResponse _StoreResponse = JsonUtility.FromJson<StoreResponse>(response);
                    SetCurrentTimestamp(_StoreResponse.timestamp);
                    if (_StoreResponse.status.Equals(200))
                    {
                        // All three lists are read from one data object, so they describe the same
                        // store snapshot.
                        action(true,_StoreResponse.data.packs, _StoreResponse.data.boxes, _StoreResponse.data.coin_bundles);
                    }
                    else if (_StoreResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _StoreResponse.message, _StoreResponse.status);
                        action(false, null,null,null);
                    }
                     else if (_StoreResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _StoreResponse.message, _StoreResponse.status,response);
                        action(false, null,null, null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _StoreResponse.message, _StoreResponse.status);
                        action(false, null, null, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null,null,null);
                }
            },String.Empty);
        }
        #endregion

        #region PURCHASE PACK WITH COINS-API
        /// <summary>
        /// Buys a pack with coins using a JSON body built by the caller. It returns the cards
        /// received, the pack info and the whole parsed reply.
        /// </summary>
        public void PurchasePackWithCoins(bool isAsync, string body, Action<bool,List<Card>,PackDetail, PackPurchaseResponse> action)
        {
            string _BaseURL = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v3/buy/with/coin";

            string _ContentType =  "application/json";
            // The caller's body string goes to GetHeaders and is then posted unchanged, so both
            // use the very same string.
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, body);

            nativeAPIHandler.Post(_BaseURL,body, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    PackPurchaseResponse _PackPurchaseResponse = JsonUtility.FromJson<PackPurchaseResponse>(response);
                    SetCurrentTimestamp(_PackPurchaseResponse.timestamp);
                    if (_PackPurchaseResponse.status.Equals(200))
                    {
                        // On success the caller gets the cards, pack_info and the full reply, so
                        // any other reply fields stay reachable.
                        action(true,_PackPurchaseResponse.data.cards,_PackPurchaseResponse.data.pack_info,_PackPurchaseResponse);
                    }
                    else if (_PackPurchaseResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _PackPurchaseResponse.message, _PackPurchaseResponse.status);
                        // Of the failure statuses, only 400 passes the parsed reply back so the
                        // caller can inspect it. 401, 426, other statuses and exceptions pass
                        // null.
                        action(false, null,null, _PackPurchaseResponse);
                    }
                   
                   else if (_PackPurchaseResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _PackPurchaseResponse.message, _PackPurchaseResponse.status);
                        action(false, null, null, null);
                    }
                    else if (_PackPurchaseResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _PackPurchaseResponse.message, _PackPurchaseResponse.status, response);
                        action(false, null,null,null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _PackPurchaseResponse.message, _PackPurchaseResponse.status);
                        action(false, null, null, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null, null, null);
                }
            });
        }
        #endregion

        #region PURCHASE BOX WITH COINS-API
        /// <summary>
        /// Buys a box with coins at the same endpoint as PurchasePackWithCoins. The two differ only
        /// in the body the caller builds and the shape the reply is read into.
        /// </summary>
        public void PurchaseBoxWithCoins(bool isAsync, string body, Action<bool, List<PackDetail>, BoxPurchaseResponse> action)
        {
            string _BaseURL = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v3/buy/with/coin";
            

            string _ContentType = "application/json";
            Dictionary<string, string> _Headers = GetHeaders(EHeaderType.Generic, body);

            nativeAPIHandler.Post(_BaseURL,body, _ContentType, _Headers, isAsync, (response) =>
            {
                try
                {
                    BoxPurchaseResponse _BoxPurchaseResponse = JsonUtility.FromJson<BoxPurchaseResponse>(response);
                    SetCurrentTimestamp(_BoxPurchaseResponse.timestamp);
                    if (_BoxPurchaseResponse.status.Equals(200))
                    {
                        // On success the reply object itself is not passed on; the caller gets
                        // pack_info and null.
                        action(true, _BoxPurchaseResponse.data.pack_info,null);
                    }

                    else if (_BoxPurchaseResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BoxPurchaseResponse.message, _BoxPurchaseResponse.status);
                        // As with packs, a 400 reply is handed back whole, while the other failure
                        // paths pass null.
                        action(false, null, _BoxPurchaseResponse);
                    }
                    else if (_BoxPurchaseResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BoxPurchaseResponse.message, _BoxPurchaseResponse.status);
                        action(false, null,null);
                    }
                    else if (_BoxPurchaseResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BoxPurchaseResponse.message, _BoxPurchaseResponse.status, response);
                        action(false, null,null);

                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), _BoxPurchaseResponse.message, _BoxPurchaseResponse.status);
                        action(false, null,null);
                    }
                }
                catch (Exception)
                {
                    // A parse failure or an exception from the callback ends here with all results
                    // null and no alert.
                    action(false, null,null);
                }
            });
        }
        #endregion


    }
}
