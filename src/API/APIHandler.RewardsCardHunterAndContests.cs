/*
 * Wraps the backend calls for daily rewards, level data, a TapJoy claim, covers, card hunter
 * venues, contests and leaderboards, logout, avatar pictures and battles, and declares the JSON
 * models their replies are parsed into. Each public method builds an endpoint from a base URL on
 * AppConfig.Instance, gets generic headers from GetHeaders, and sends the request through
 * nativeAPIHandler.Get or Post with a response lambda. The lambda parses the reply with
 * JsonUtility and branches on the status field inside the JSON body, not on the transport result.
 * A 200 hands a payload to the caller's action, while other codes mostly raise CreateAlert with a
 * localized title and report failure. Many methods also pass the body's timestamp to
 * SetCurrentTimestamp, which is the one piece of shared state they touch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Mobile.Contests;

namespace API
{
    public partial class APIHandler : MonoBehaviour
    {
        /// <summary>
        /// Gets the Remaining time for Daily Rewards
        /// </summary>
        public void GetDailyRewardsRemainingTime(bool isAsync, Action<bool, RemainingHours, int, string> action)
        {
            // Reads the reward state with a GET. On 200 the callback receives a RemainingHours
            // derived from data.sts, the reward amount rwrd and the typ string. Every status
            // branch and the catch invoke action, so any failure ends as (false, null, 0,
            // string.Empty).
            string endPoint = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v2/user/rewards";
            string contentType = "application/json";

            // A GET carries no body, so the headers are built over string.Empty.
            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {                    
                    // A body that lacks a status key leaves status at the int default 0. That
                    // reply falls through to the final else branch and raises a generic alert.
                    DailyRewardsResponseModel commonResponse = JsonUtility.FromJson<DailyRewardsResponseModel>(response);
                    // The timestamp is recorded before the status is checked, so error replies
                    // update it too. The raw string is passed as it arrived.
                    SetCurrentTimestamp(commonResponse.timestamp);
                    if (commonResponse.status.Equals(200))
                    {
                        // int.Parse runs before action is called. A missing, non-numeric or
                        // out-of-range timestamp throws, and so does a null data object; the catch
                        // then reports failure instead. For example "42" parses, while "42.5"
                        // throws FormatException.
                        action.Invoke(true, commonResponse.data.RemainingTime(int.Parse(commonResponse.timestamp)), commonResponse.data.rwrd, commonResponse.data.typ);
                    }
                    else if (commonResponse.status.Equals(400))
                    {
                        // The alert title is the localized text for the "Warning" key and the
                        // message is the server's own. The null fourth argument is what separates
                        // this branch from the 426 one.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                        action.Invoke(false, null, 0, string.Empty);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);                        
                        action.Invoke(false, null, 0, string.Empty);
                    }
                    else if (commonResponse.status.Equals(426))
                    {                        
                        // Only the 426 branch forwards the raw response string as the last
                        // CreateAlert argument; the other branches pass null.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);
                        action.Invoke(false, null, 0, string.Empty);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, null, 0, string.Empty);
                    }
                }
                catch (Exception)
                {                    
                    // Parse failures, null data and any exception thrown by CreateAlert or by the
                    // success callback all land here. The exception is dropped and the caller gets
                    // the failure tuple.
                    action.Invoke(false, null, 0, string.Empty);
                }
            }, string.Empty);
        }

        /// <summary>
        /// POSTs the device's current UTC offset to the rewards path without the /v2 prefix.
        /// Success yields RemainingHours and rwrd but not typ, and every failure yields (false,
        /// null, 0).
        /// </summary>
        public void UpdateDailyRewards(bool isAsync, Action<bool, RemainingHours, int> action)
        {
            string endPoint = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/user/rewards";
            string contentType = "application/json";

            // GetUtcOffset(DateTime.Now) gives the local zone's offset at this moment, so daylight
            // saving is included. TimeSpan.ToString renders it as [-]hh:mm:ss: UTC+5:30 gives
            // "05:30:00" and UTC-4 gives "-04:00:00", which makes the body
            // {"timezone":"05:30:00"}.
            DailyRewardsBody dailyRewardsBody = new DailyRewardsBody(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString());
            string body = JsonUtility.ToJson(dailyRewardsBody);
            // GetHeaders receives the same body string that Post sends. Finish the body before
            // this line so that both calls see identical text.
            var headers = GetHeaders(EHeaderType.Generic, body);
            
            // Unlike the GET calls, Post takes no trailing string argument.
            nativeAPIHandler.Post(endPoint, body, contentType, headers, isAsync, response =>
            {
                try
                {
                    DailyRewardsResponseModel commonResponse = JsonUtility.FromJson<DailyRewardsResponseModel>(response);
                    SetCurrentTimestamp(commonResponse.timestamp);
                    if (commonResponse.status.Equals(200))
                    {
                        // This has the same int.Parse and null-data caveat as the GET variant; a
                        // throw here becomes (false, null, 0) in the catch.
                        action.Invoke(true, commonResponse.data.RemainingTime(int.Parse(commonResponse.timestamp)), commonResponse.data.rwrd);
                    }
                    else if (commonResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        
                        action.Invoke(false, null, 0);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, null, 0);                        
                    }
                    else if (commonResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);                        
                        action.Invoke(false, null, 0);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, null, 0);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false, null, 0);
                }
            });
        }

        /// <summary>
        /// for level information
        /// </summary>
        public void GetLevelsInfo(bool isAsync, Action<bool, List<LevelsDetail>> action)
        {
            // Levels are read from the staging base URL, not from the coin-purchase base used by
            // the reward calls.
            string endPoint = AppConfig.Instance.remoteConfigURLForStaging + "/v2/levels";
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, String.Empty);

            // The Get call passes true rather than isAsync, so the caller's flag does not reach
            // this request.
            nativeAPIHandler.Get(endPoint, contentType, headers, true, response =>
            {
                // All response handling is handed to UnityMainThreadDispatcher.Instance().Enqueue.
                // Parsing, alerts and the callback therefore run when the dispatcher executes the
                // queued action, not directly inside the network callback.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    try
                    {
                        LevelsDetailResponse commonResponse = JsonUtility.FromJson<LevelsDetailResponse>(response);
                        SetCurrentTimestamp(commonResponse.timestamp);
                        if (commonResponse.status.Equals(200))
                        {
                            // The parsed level list goes to the caller as it came from the body.
                            action.Invoke(true, commonResponse.data);
                        }
                        else if (commonResponse.status.Equals(400))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                            action.Invoke(false, null);
                        }
                        else if (commonResponse.status.Equals(401))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                            action.Invoke(false, null);
                        }
                        else if (commonResponse.status.Equals(426))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);
                            action.Invoke(false, null);
                        }
                        else
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                            action.Invoke(false, null);
                        }
                    }
                    catch (Exception)
                    {
                        action.Invoke(false, null);
                    }
                });
            }, string.Empty);
        }

        #region TapJoy

        /// <summary>
        /// Claims TapJoy currency with a GET to a complete URL from config, with no path appended.
        /// Like GetLevelsInfo it sends with true regardless of isAsync and defers handling to the
        /// main-thread dispatcher.
        /// </summary>
        public void ClaimTapJoyCurrency(bool isAsync, Action<bool, Score> action)
        {
            string endPoint = AppConfig.Instance.remoteConfigURLForTapjoyClaim;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, true, response =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    try
                    {
                        TapJoyClaimModel commonResponse = JsonUtility.FromJson<TapJoyClaimModel>(response);
                        SetCurrentTimestamp(commonResponse.timestamp);
                        if (commonResponse.status.Equals(200))
                        {
                            // Only data.score is passed on. A reply without data throws a
                            // NullReferenceException here, and the catch turns it into (false,
                            // null).
                            action.Invoke(true, commonResponse.data.score);
                        }
                        else if (commonResponse.status.Equals(400))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                            action.Invoke(false, null);
                        }
                        else if (commonResponse.status.Equals(401))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                            action.Invoke(false, null);
                        }
                        else if (commonResponse.status.Equals(426))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);
                            action.Invoke(false, null);
                        }
                        else
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                            action.Invoke(false, null);
                        }
                    }
                    catch (Exception)
                    {
                        action.Invoke(false, null);
                    }
                });
            }, string.Empty);
        }

        #endregion

        #region Covers
        /// <summary>
        /// Fetches the user's covers. This lambda has no try/catch, so a parse exception or a
        /// missing field escapes the response lambda and action is not invoked. A 400 has no branch
        /// of its own and alerts through the else.
        /// </summary>
        public void GetUserCovers(bool isAsync, Action<bool, CoversDetails> action)
        {
            string endPoint = AppConfig.Instance.GetUserCovers;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                // An empty or malformed response throws straight out of the callback, because
                // nothing catches it here.
                CoversResponse commonResponse = JsonUtility.FromJson<CoversResponse>(response);
                SetCurrentTimestamp(commonResponse.timestamp);
                if (commonResponse.status.Equals(200))
                {
                    action.Invoke(true, commonResponse.data);
                }
                else if (commonResponse.status.Equals(401))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                    action.Invoke(false, null);
                }
                else if (commonResponse.status.Equals(426))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);
                    action.Invoke(false, null);
                }
                else
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                    action.Invoke(false, null);
                }
            }, string.Empty);
        }
        /// <summary>
        /// The whole parsed CardhunterSettings object is the payload, since the type serves as both
        /// envelope and settings. Non-200 replies report failure without any alert, and only an
        /// exception is logged.
        /// </summary>
        public void GetCardHunterSettings(bool isAsync, Action<bool, CardhunterSettings> action)
        {
            string endPoint = AppConfig.Instance.CardHunterSettings;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    CardhunterSettings commonResponse = JsonUtility.FromJson<CardhunterSettings>(response);
                    SetCurrentTimestamp(commonResponse.timestamp);
                    // Uses == instead of Equals; for an int status the result is the same.
                    if (commonResponse.status == 200)
                    {
                        action.Invoke(true, commonResponse);
                    }
                    else
                    {
                        action.Invoke(false, null);
                    }
                }
                catch (Exception)
                {
                    // Logs a fixed message and discards the exception details before reporting
                    // failure.
                    Debug.LogError(" settings error");
                    action.Invoke(false, null);
                }
            }, string.Empty);
        }
        /// <summary>
        /// Parses the reply as UserRemainingCovers and passes only data.combo to the caller. There
        /// is no try/catch, so a reply without data throws out of the lambda with action uninvoked.
        /// </summary>
        public void GetUserDetails(bool isAsync, Action<bool, Combo> action)
        {
            string endPoint = AppConfig.Instance.GetUserDetails;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                UserRemainingCovers commonResponse = JsonUtility.FromJson<UserRemainingCovers>(response);
                SetCurrentTimestamp(commonResponse.timestamp);
                if (commonResponse.status.Equals(200))
                {
                    action.Invoke(true, commonResponse.data.combo);
                }
                else if (commonResponse.status.Equals(401))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                    action.Invoke(false, null);
                }
                else if (commonResponse.status.Equals(426))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);
                    action.Invoke(false, null);
                }
                else
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                    action.Invoke(false, null);
                }
            }, string.Empty);
        }
        /// <summary>
        /// The claim is made with a bodyless GET, and on 200 the caller receives the
        /// ClaimCoverResponseData. As in the other cover calls, parse errors are not caught here.
        /// </summary>
        public void ClaimCovers(bool isAsync, Action<bool, ClaimCoverResponseData> action)
        {
            string endPoint = AppConfig.Instance.ClaimCovers;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                ClaimCoverResponse commonResponse = JsonUtility.FromJson<ClaimCoverResponse>(response);
                SetCurrentTimestamp(commonResponse.timestamp);
                if (commonResponse.status.Equals(200))
                {
                    action.Invoke(true, commonResponse.data);
                }
                else if (commonResponse.status.Equals(401))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                    action.Invoke(false, null);
                }
                else if (commonResponse.status.Equals(426))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);
                    action.Invoke(false, null);
                }
                else
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                    action.Invoke(false, null);
                }
            }, string.Empty);
        }
        /// <summary>
        /// POSTs a CoverBody with exactly one counter set to 1. The whole PackResponse is returned
        /// on success.
        /// </summary>
        public void ReduceCoversToUser(bool isAsync, int coverType, Action<bool, PackResponse> action)
        {
            string endPoint = AppConfig.Instance.ReduceCoversToUser;
            string contentType = "application/json";
            CoverBody addCoverbody = new CoverBody();
            // Only 0 selects b_cvrs; every other value, including negatives, selects i_cvrs. For
            // example coverType 2 sets i_cvrs = 1, and b_cvrs keeps its default value.
            if (coverType == 0)
            {
                addCoverbody.attributes = new CoverAttributes();
                addCoverbody.attributes.b_cvrs = 1;
            }
            else
            {
                addCoverbody.attributes = new CoverAttributes();
                addCoverbody.attributes.i_cvrs = 1;
            }

            // Serialized once and reused for the headers and for the posted body.
            string body = JsonUtility.ToJson(addCoverbody);
         
            var headers = GetHeaders(EHeaderType.Generic, body);

            nativeAPIHandler.Post(endPoint, body, contentType, headers, isAsync, response =>
            {
                PackResponse commonResponse = JsonUtility.FromJson<PackResponse>(response);
                SetCurrentTimestamp(commonResponse.timestamp);
                if (commonResponse.status.Equals(200))
                {
                    action.Invoke(true, commonResponse);
                }
                else if (commonResponse.status.Equals(401))
                {                   
                    // This method titles its alerts with the localized "Information" text, where
                    // its neighbours use "Warning".
                    CreateAlert(LocalizationManager.Instance.GetText("Information"), commonResponse.message, commonResponse.status, null);

                    action.Invoke(false, null);
                }
                else if (commonResponse.status.Equals(426))
                {                  
                    CreateAlert(LocalizationManager.Instance.GetText("Information"), commonResponse.message, commonResponse.status, response);
                    action.Invoke(false, null);
                }
                else
                {                    
                    CreateAlert(LocalizationManager.Instance.GetText("Information"), commonResponse.message, commonResponse.status, null);
                    action.Invoke(false, null);
                }
            });
        }
        /// <summary>
        /// Args and Quantity are packed into a PurchaseCoverBody and POSTed. The full
        /// CoverPurchaseResponse reaches the caller on 200; there is no try/catch around parsing.
        /// </summary>
        public void PurchaseCover(bool isAsync, string Args, int Quantity, Action<bool, CoverPurchaseResponse> action)
        {
            string endPoint = AppConfig.Instance.purchaseCover;
            string contentType = "application/json";

            PurchaseCoverBody purchaseCoverBody = new PurchaseCoverBody(Args, Quantity);

            string body = JsonUtility.ToJson(purchaseCoverBody);

            var headers = GetHeaders(EHeaderType.Generic, body);

            nativeAPIHandler.Post(endPoint, body, contentType, headers, isAsync, response =>
            {
                CoverPurchaseResponse commonResponse = JsonUtility.FromJson<CoverPurchaseResponse>(response);
                SetCurrentTimestamp(commonResponse.timestamp);
                if (commonResponse.status.Equals(200))
                {
                    action.Invoke(true, commonResponse);
                }
                else if (commonResponse.status.Equals(401))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                    action.Invoke(false, null);
                }
                else if (commonResponse.status.Equals(426))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);
                    action.Invoke(false, null);
                }
                else
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                    action.Invoke(false, null);
                }
            });
        }
        #endregion

        #region Card Hunter
        /// <summary>
        /// Builds base + Venue + "/card/" + Card + "/capture" with no separator added before Venue.
        /// For example Venue "v1" and Card "c9" give base + "v1/card/c9/capture". The POST body is
        /// empty and the send flag is always true.
        /// </summary>
        public void CaptureCard(string Venue, string Card, Action<bool> action)
        {
            string endPoint = AppConfig.Instance.CaptureCard + Venue + "/card/" + Card + "/capture";
            string contentType = "application/json";

            // The headers are computed over an empty string, which matches the empty body posted
            // below.
            var headers = GetHeaders(EHeaderType.Generic, string.Empty);
            string body = string.Empty;
            nativeAPIHandler.Post(endPoint, body, contentType, headers, true, response =>
            {
                try
                {
                    // If parsing throws, the empty catch below swallows it and action is never
                    // invoked. The timestamp is not recorded here.
                    CardCaptureResponce commonResponse = JsonUtility.FromJson<CardCaptureResponce>(response);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true);
                    }
                    else
                    {
                        // Every non-200 status reports false silently, with no alert.
                        action.Invoke(false);
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// Callback arguments are (success, genericFailure, points). Coordinates are appended with
        /// float-to-string conversion, so pos (12.5, 3) gives base + "12.5/3". The timestamp is not
        /// recorded.
        /// </summary>
        public void GetFeaturePoints(bool isAsync, Vector2 pos, Action<bool, bool, List<CardHunterPoints>> action)
        {
            string endPoint = AppConfig.Instance.GetFeaturePoints + pos.x + "/" + pos.y;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);
            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    CardHunterResponseModel commonResponse = JsonUtility.FromJson<CardHunterResponseModel>(response);
                    if (commonResponse.status.Equals(200))
                    {
                        // On success the middle flag is false, so callers can tell this apart from
                        // the generic-failure case.
                        action.Invoke(true, false, commonResponse.data);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, false, null);
                    }
                    else if (commonResponse.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, response);
                        action.Invoke(false, false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        // The middle flag is true only here, for statuses other than 200, 401 and
                        // 426. The caller can use it to separate an unexpected server status from
                        // auth or version replies.
                        action.Invoke(false, true, null);
                    }
                }
                catch (Exception)
                {
                    // A parse exception raises a fixed, unlocalized alert with code 111, and
                    // action is not invoked on this path.
                    CreateAlert("Warning", "Under Maintenance", 111, null);
                }
            }, string.Empty);
        }

        /// <summary>
        /// GETs base + VenueId + "/card" and returns the whole LockedCardResponseModel on 200. Any
        /// other status raises an alert with the literal title "Information" and reports failure.
        /// </summary>
        public void LockCard(bool isAsync, string VenueId, Action<bool, LockedCardResponseModel> action)
        {
            string endPoint = AppConfig.Instance.LockCard + VenueId + "/card";
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);
            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    LockedCardResponseModel commonResponse = JsonUtility.FromJson<LockedCardResponseModel>(response);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true, commonResponse);
                    }
                    else
                    {
                        CreateAlert("Information", commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, null);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false, null);
                }
            }, string.Empty);
        }
        #endregion

        #region Contests

        /// <summary>
        /// POSTs the filter as JSON to a URL whose query is concatenated from the arguments as
        /// given. For example position "GK", contest "7" and page "2" give
        /// "?team_position=GK&amp;contest_id=7&amp;page=2". There is no 426 branch and no timestamp
        /// update.
        /// </summary>
        public void getAllEligibleCardsNew(FilterBody filterBody, bool isAsync, string player_position, string page, string contest_id, Action<bool, List<Card>> action)
        {
            string endPoint = AppConfig.Instance.remoteContestseligibleTeamCardsURL + "?team_position=" + player_position + "&contest_id=" + contest_id + "&page=" + page;

            string contentType = "application/json";
            string body = JsonUtility.ToJson(filterBody);
            var headers = GetHeaders(EHeaderType.Generic, body);
            nativeAPIHandler.Post(endPoint, body, contentType, headers, isAsync, response =>
            {
                
                try
                {
                    contestCardsResponse commonResponse = JsonUtility.FromJson<contestCardsResponse>(response);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true, commonResponse.data);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, null);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false, null);
                }
            });
        }
        public void getScheduledMatches(bool isAsync, Action<bool, MobileContent, double> action)
        {
            // Fetches the contest list, caches the parsed reply on disk, then dispatches on
            // status.
            string endPoint = AppConfig.Instance.remoteContestsDataURL + "/contests/list";
            string contentType = "application/json";
            var headers = GetHeaders(EHeaderType.Generic, string.Empty);
            // The cache path is read on the calling thread before the request, so the callback
            // writes wherever the path pointed at call time.
            var schedulesPath = AppConfig.Instance.SchedulesInfoPath;
            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                // A null or empty response skips everything, and action is never invoked for it.
                if (!string.IsNullOrEmpty(response))
                {

                    try
                    {
                        ContestResponse commonResponse = JsonUtility.FromJson<ContestResponse>(response);
                        // The reply is re-serialized and written before the status is checked, so
                        // error replies also replace the cached file. If the write throws, the
                        // catch reports (false, null, 0) even for a 200 reply.
                        File.WriteAllText(schedulesPath, JsonUtility.ToJson(commonResponse));
                        if (commonResponse.status.Equals(200))
                        {
                            // The double timestamp from the body goes to the caller as the third
                            // argument and is not passed to SetCurrentTimestamp.
                            action.Invoke(true, commonResponse.data, commonResponse.timestamp);
                        }
                        else if (commonResponse.status.Equals(401))
                        {
                            // Non-200 replies raise an alert but never invoke action. Callers hear
                            // back only on 200 or on an exception.
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        }
                        else
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        }
                            
                    }
                    catch (Exception)
                    {
                        action.Invoke(false, null, 0);
                    }
                }
            }, string.Empty);
        }
        
        /// <summary>
        /// The body is the JSONObject's ToString output. The POST is always sent with false,
        /// whatever isAsync holds.
        /// </summary>
        public void createTeam(JSONObject model, bool isAsync, Action<bool, createTeamID> action)
        {            
            string endPoint = AppConfig.Instance.remoteContestsDataURL + "/team";            
            string body = model.ToString();
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, body);
            
            nativeAPIHandler.Post(endPoint, body, contentType, headers, false, response =>
            {
                try
                {
                    createTeamResponse commonResponse = JsonUtility.FromJson<createTeamResponse>(response);
                    if (commonResponse.status.Equals(200))
                    {                        
                        // The callback runs before the success alert is raised, so anything the
                        // callback shows comes first.
                        action.Invoke(true, commonResponse.data);
                        CreateAlert(LocalizationManager.Instance.GetText("Success"), commonResponse.message, commonResponse.status, null);
                    }
                    else if (commonResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                    }
                    // Every non-OK status gets its failure callback here, after the matching alert
                    // branch above. The alert branches themselves do not invoke action.
                    if (!commonResponse.status.Equals(HTTPResponseCodes.OK))
                        action.Invoke(false, null);
                }
                catch (Exception)
                {
                    action.Invoke(false, null);
                }
            });
        }
        public void getcreatedTeam(bool isAsync, string contest_Id, Action<bool, ContestTeam> action)
        {
            // The contest_Id argument is overwritten by the stored "contest_id" preference, so the
            // value the caller passes has no effect. When nothing is stored, PlayerPrefs.GetString
            // returns an empty string, the length check fails, and the method returns with no
            // request and no callback.
            contest_Id = PlayerPrefs.GetString("contest_id");
            if (contest_Id != null && contest_Id.Length > 0)
            {
                string endPoint = AppConfig.Instance.remoteContestsDataURL + "/team?contest_id=" + contest_Id;
                string contentType = "application/json";
                var headers = GetHeaders(EHeaderType.Generic, string.Empty);

                nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
                {
                    try
                    {
                        ContestTeamResponse commonResponse = JsonUtility.FromJson<ContestTeamResponse>(response);
                        // Every non-200 status reports failure silently; no alert is raised on any
                        // path.
                        if (commonResponse.status.Equals(200))
                        {
                            action.Invoke(true, commonResponse.data);
                        }
                        else if (commonResponse.status.Equals(401))
                        {
                            action.Invoke(false, null);
                        }
                        else
                        {
                            action.Invoke(false, null);
                        }
                    }
                    catch (Exception)
                    {
                        action.Invoke(false, null);
                    }
                }, string.Empty);
            }
        }
        public void getLeaderboadContesuserwiseponits(bool isAsync, int fromRank, int toRank, bool Season, string contest_ID, Action<bool, LeaderBoardData> action)
        {
            // Season picks the path segment. For example Season true, contest "5", user 42 and
            // ranks 1 to 20 give "/leaderboard/season/5?user_id=42&range_from=1&range_to=20".
            string sea = "contest";
            if (Season)
            {
                sea = "season";
            }
            // The current user id is looked up on the calling thread before the request is sent,
            // and is inserted as the user_id query value.
            string UserID = GameManager.getInstance().dataHandler.GetLatestUserDetails().user_id.ToString();
            string endPoint = AppConfig.Instance.remoteContestsDataURL + "/leaderboard/"+ sea+"/" + contest_ID + "?user_id="+UserID+"&range_from="+ fromRank+"&range_to="+toRank;
            string contentType = "application/json";
            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    LeaderBoardResponse commonResponse = JsonUtility.FromJson<LeaderBoardResponse>(response);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true, commonResponse.data);
                    }
                    else if (commonResponse.status.Equals(400))
                    {
                        action.Invoke(false, null);
                    }
                    else
                    {
                        action.Invoke(false, null);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false, null);
                }
                // Placed after the try/catch, so the spinner is stopped after success, failure and
                // exceptions alike.
                GameManager.getInstance().stopLoadingSpinner();
            }, string.Empty);
        }

        /// <summary>
        /// Per-card leaderboard with the path segment fixed to "contest" and the user id supplied
        /// by the caller. For example contest "5", user "42" and ranks 0 to 10 give
        /// "/leaderboard/contest/5/cards?user_id=42&amp;range_from=0&amp;range_to=10".
        /// </summary>
        public void getCardWiseWeeklyPoints(bool isAsync, int fromRank, int toRank, string userId, bool Season, string contest_ID, Action<bool, usersData> action)
        {
            string sea = "contest";
            string UserID = userId;
            string endPoint = AppConfig.Instance.remoteContestsDataURL + "/leaderboard/" + sea + "/" + contest_ID + "/cards?user_id=" + UserID + "&range_from="+ fromRank
                +"&range_to="+ toRank;
            string contentType = "application/json";
            
            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    cardWiseResponse commonResponse = JsonUtility.FromJson<cardWiseResponse>(response);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true, commonResponse.data);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        action.Invoke(false, null);
                    }
                    else
                    {
                        action.Invoke(false, null);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false, null);
                }
                // Stops the spinner after every outcome, in the same way as the user-wise
                // leaderboard call.
                GameManager.getInstance().stopLoadingSpinner();
            }, string.Empty);
        }
        /// <summary>
        /// Same request as the weekly variant, but with the segment fixed to "season". This one
        /// does not call stopLoadingSpinner after the response.
        /// </summary>
        public void getCardWiseWSeasonPoints(bool isAsync, int fromRank, int toRank, string userId, bool Season, string contest_ID, Action<bool, usersData> action)
        {
            string sea = "season";
            
            string UserID = userId;
            string endPoint = AppConfig.Instance.remoteContestsDataURL + "/leaderboard/" + sea + "/" + contest_ID + "/cards?user_id=" + UserID + "&range_from=" + fromRank
                + "&range_to=" + toRank;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    cardWiseResponse commonResponse = JsonUtility.FromJson<cardWiseResponse>(response);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true, commonResponse.data);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        action.Invoke(false, null);
                    }
                    else
                    {
                        action.Invoke(false, null);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false, null);
                }
            }, string.Empty);
        }
        #endregion

        #region AppControls

        /// <summary>
        /// Logs out with an empty-body POST. Every branch and the catch invoke action with a single
        /// success flag.
        /// </summary>
        public void UpdateLogOutDetails(bool isAsync, Action<bool> action)
        {      
            string endPoint = AppConfig.Instance.remoteConfigURLForLogOut;
            string contentType = "application/json";            
            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Post(endPoint, string.Empty, contentType, headers, isAsync, response =>
            {
                try
                {
                    LogOutResponseModel commonResponse = JsonUtility.FromJson<LogOutResponseModel>(response);
                    // The logout reply's timestamp is still recorded before the status check.
                    SetCurrentTimestamp(commonResponse.timestamp);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true);
                    }
                    else if(commonResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                        action.Invoke(false);
                    }
                    else if (commonResponse.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                        action.Invoke(false);
                    }
                    else if (commonResponse.status.Equals(426))
                    {
                        // Here the 426 alert passes null rather than the raw response, unlike the
                        // other 426 branches.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                        action.Invoke(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false);
                }
            });
        }
        #endregion

        #region AvatarImage

        /// <summary>
        /// Fetches avatar picture data and returns the data field on 200. Every other status, 426
        /// included, alerts through the else branch.
        /// </summary>
        public void GetProfilePics(bool isAsync, Action<bool, AvatarDataResponseModel> action)
        {
            string endPoint = AppConfig.Instance.remoteConfigURLForAvatarPics;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    AvatarResponseModel commonResponse = JsonUtility.FromJson<AvatarResponseModel>(response);
                    SetCurrentTimestamp(commonResponse.timestamp);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true, commonResponse.data);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                        action.Invoke(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, null);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false, null);
                }
            }, string.Empty);
        }
        #endregion

        #region Battles
        /// <summary>
        /// Returns the whole BattleHistory envelope on 200, and the caller reads data from it. The
        /// timestamp is not recorded.
        /// </summary>
        public void userbattlesHistory(bool isAsync, Action<bool, BattleHistory> action)
        {
            string endPoint = AppConfig.Instance.userbattlesHistory;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    BattleHistory commonResponse = JsonUtility.FromJson<BattleHistory>(response);
                    if (commonResponse.status.Equals(200))
                    {
                        action.Invoke(true, commonResponse);
                    }
                    else if (commonResponse.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                        action.Invoke(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                        action.Invoke(false, null);
                    }
                }
                catch (Exception)
                {
                    action.Invoke(false, null);
                }
            }, string.Empty);
        }
        public void BattleSummary(bool isAsync, string battleid, Action<bool, InfoBattle> action)
        {
            // battleid is appended directly to the base path with no separator or encoding.
            string endPoint = AppConfig.Instance.battleSummary+battleid;
            string contentType = "application/json";

            var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                // An empty reply skips parsing, and action is never invoked for it.
                if (!string.IsNullOrEmpty(response))
                {
                    try
                    {
                        InfoBattle commonResponse = JsonUtility.FromJson<InfoBattle>(response);
                        if (commonResponse.status.Equals(200))
                        {
                            action.Invoke(true, commonResponse);
                        }
                        else if (commonResponse.status.Equals(401))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);

                            action.Invoke(false, null);
                        }
                        else
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), commonResponse.message, commonResponse.status, null);
                            action.Invoke(false, null);
                        }
                    }
                    catch (Exception)
                    {
                        action.Invoke(false, null);
                    }
                }
            }, string.Empty);
        }
        #endregion Battles

    }
    #region DailyRewards

    /// <summary>
    /// Envelope for both reward calls. The timestamp is a string because the callers pass it to
    /// SetCurrentTimestamp and int.Parse it.
    /// </summary>
    [Serializable]
    public class DailyRewardsResponseModel
    {
        public int status;
        public string message;
        public DailyRewardsDataModel data;
        public string timestamp;
        public DailyRewardsResponseModel() { }
    }
    /// <summary>
    /// [Serializable] is what lets JsonUtility fill this class when it is nested as the envelope's
    /// data field.
    /// </summary>
    [Serializable]
    public class DailyRewardsDataModel
    {
        /// <summary>
        /// The reward amount handed to callers as the third argument. JsonUtility matches JSON keys
        /// to field names exactly, so the key must be "rwrd".
        /// </summary>
        public int rwrd;
        /// <summary>
        /// type and typ are separate JSON keys; only typ is forwarded by
        /// GetDailyRewardsRemainingTime.
        /// </summary>
        public string type;
        /// <summary>
        /// The claim status string that RemainingTime compares against.
        /// </summary>
        public string sts;
        public string msg;
        public string typ;
        public DailyRewardsDataModel(
            int coin,
            string type,
            string sts,
            string msg,
            string typ)
        {
            // The coin argument is stored into rwrd.
            this.rwrd = coin;
            this.type = type;
            this.sts = sts;
            this.msg = msg;
            this.typ = typ;
        }
        /// <summary>
        /// Returns one of two fixed results. Only an sts that is exactly "CAN_CLAIM" gives (true,
        /// true, false); the comparison is ordinal and case-sensitive. Any other value gives
        /// (false, false, true), and a null sts throws, which the calling lambdas catch as failure.
        /// </summary>
        public RemainingHours RemainingTime(int timestamp)
        {
            if (sts.Equals("CAN_CLAIM"))
            {
                return new RemainingHours(true, true, false);
            }
            else
            {
                return new RemainingHours(false, false, true);
            }
        }
    }
    /// <summary>
    /// Request body for UpdateDailyRewards, with the field name becoming the JSON key.
    /// </summary>
    public class DailyRewardsBody
    {
        public string timezone;

        public DailyRewardsBody(string timezone)
        {
            this.timezone
                = timezone;
        }
    }
    #endregion

    #region CardHunter

    /// <summary>
    /// Envelope for GetFeaturePoints, which reads status, message and the data list.
    /// </summary>
    [Serializable]
    public class CardHunterResponseModel
    {
        public int status;
        public string message;
        public List<CardHunterPoints> data;
        public string timestamp;

        public CardHunterResponseModel() { }
    }
    [Serializable]
    public partial class CardHunterPoints
    {
        /// <summary>
        /// The per-point fields are nested under this one key.
        /// </summary>
        public FeatureAttributes attrbts;
    }
    [Serializable]
    public class FeatureAttributes
    {
        public string venue_id;
        public double ltd;
        public double lng;
        /// <summary>
        /// A nested object, parsed from the pro key.
        /// </summary>
        public FeatureLocationProperties pro;
    }

    [Serializable]
    public class FeatureLocationProperties
    {
        public string ctgry;
        /// <summary>
        /// JsonUtility fills List&lt;string&gt; fields directly from JSON arrays.
        /// </summary>
        public List<string> tgs;
        public string nme;
        public string base64_photo;
        public string icon;
    }
    #endregion CardHunter

    #region Contests
    /// <summary>
    /// There is no timestamp field; JsonUtility ignores JSON keys that have no matching field, so
    /// any timestamp in this reply is dropped.
    /// </summary>
    public class contestCardsResponse
    {
        public int status;
        public string message;
        public List<Card> data;

        public contestCardsResponse() { }

    }
    /// <summary>
    /// This whole object, message included, is what getScheduledMatches writes to the schedules
    /// cache file.
    /// </summary>
    public class ContestResponse
    {
        public int status;
        public string message;
        public MobileContent data;
        /// <summary>
        /// A double here, unlike the string timestamps of the reward and cover envelopes, and it is
        /// passed straight to the caller.
        /// </summary>
        public double timestamp;

        public ContestResponse() { }
    }
    /// <summary>
    /// Envelope for createTeam; only status, message and data are read.
    /// </summary>
    public class createTeamResponse
    {
        public int status;
        public string message;
        public createTeamID data;
        public double timestamp;

        public createTeamResponse() { }
    }
    /// <summary>
    /// Envelope for getcreatedTeam; only status and data are read.
    /// </summary>
    public class ContestTeamResponse
    {
        public int status;
        public string message;
        public ContestTeam data;
        public double timestamp;

        public ContestTeamResponse() { }
    }

    #endregion

    #region AvatarImage
    /// <summary>
    /// Envelope for GetProfilePics; its string timestamp goes to SetCurrentTimestamp.
    /// </summary>
    public class AvatarResponseModel
    {
        public int status;
        public string message;
        public AvatarDataResponseModel data;
        public string timestamp;
        public AvatarResponseModel() { }
    }
    #endregion

    #region LevelInfo
    /// <summary>
    /// Envelope for GetLevelsInfo; data is the list handed to the caller.
    /// </summary>
    public class LevelsDetailResponse
    {
        public int status;
        public string message;
        public List<LevelsDetail> data;
        public string timestamp;
        public LevelsDetailResponse() { }
    }

    #endregion

    #region TapJoy

    /// <summary>
    /// Envelope for ClaimTapJoyCurrency; only data.score leaves the method.
    /// </summary>
    public class TapJoyClaimModel
    {
        public int status;
        public string message;
        public TapJoyClaimResponseData data;
        public string timestamp;
        public TapJoyClaimModel() { }
    }

    /// <summary>
    /// Wraps the score object that ClaimTapJoyCurrency returns.
    /// </summary>
    public class TapJoyClaimResponseData
    {
        public Score score;
        public TapJoyClaimResponseData() { }
    }
    #endregion

    #region Covers
    /// <summary>
    /// Envelope for GetUserCovers; data is the payload returned on 200.
    /// </summary>
    [Serializable]
    public class CoversResponse
    {
        public int status;
        public string message;
        public CoversDetails data;
        public string timestamp;
        public CoversResponse() { }
    }
    /// <summary>
    /// Envelope for ClaimCovers. It declares no constructor, so the implicit parameterless one
    /// applies.
    /// </summary>
    [Serializable]
    public class ClaimCoverResponse
    {
        public int status;
        public string message;
        public ClaimCoverResponseData data;
        public string timestamp;
    }
    /// <summary>
    /// Envelope that GetUserDetails parses, even though only data.combo is returned.
    /// </summary>
    [Serializable]
    public class UserRemainingCovers
    {
        public int status;
        public string message;
        public UserRemainingCoversData data;
        public string timestamp;
    }
    #endregion Covers

    #region AppController
    public partial class LogOutResponseModel
    {
        /// <summary>
        /// Read by UpdateLogOutDetails, which uses status, message and timestamp.
        /// </summary>
        public int status;
        public string message;
        public Data1 data;
        public string timestamp;
        public LogOutResponseModel() { }
    }

    public partial class Data1
    {
        /// <summary>
        /// Holds the nested attributes object of the logout reply.
        /// </summary>
        public Attributes attributes;

        public Data1() { }
    }

    public partial class Attributes
    {
        public string sess_start;
        public Attributes() { }

    }
    #endregion

    #region Battles
    /// <summary>
    /// Used both as the parsed envelope and as the payload that userbattlesHistory returns.
    /// </summary>
    [Serializable]
    public class BattleHistory
    {
        public int status;
        public string message;
        public BattleAttribute data;
        public double timestamp;
    }
    [Serializable]
    public class InfoBattle
    {
        public int status;
        public string message;
        /// <summary>
        /// A top-level count next to data; it reaches callers inside the InfoBattle object that
        /// BattleSummary returns.
        /// </summary>
        public int count;
        public InfoAttribute data;
        public double timestamp;
    }
    #endregion Battles

}
