// The game's APIHandler calls for achievements and for the arena's power-ups and combos: the
// achievements list and its claims, the power-up counts, the combo store, the energy bars applied
// to cards and the cards whose energy went down.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace API
{
    public partial class APIHandler : MonoBehaviour
    {
        #region Achievements

        /// <summary>
        /// The user's achievements with their tiers. The callback gets null on any failure, so the
        /// callers replace it with an empty list.
        /// </summary>
        public void GetAchievementsList(bool isAsync, Action<List<AchievementCellData>> action)
        {
            // Each call reads its endpoint from the config singleton when the call is made, so a
            // changed config takes effect on the next request.
            string endPoint = AppConfig.Instance.GetAchievementsList;
            string contentType = WebRequestContentType.JSON;
            // A GET sends no body, so the signature is computed over the empty string. The Generic
            // type adds the bearer access token: the saved token file's token when one exists,
            // otherwise the in-memory authToken.
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, string.Empty);

            // The trailing string.Empty queryParam appends nothing to the endpoint. When isAsync
            // is false, this callback runs before Get returns. Otherwise it runs on a later frame.
            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                // When the transport got no reply, it hands on an empty string. Parsing that
                // string or reading its timestamp then throws, and control ends in the catch
                // below.
                try
                {
                    AchievementResponseModel responseData = JsonUtility.FromJson<AchievementResponseModel>(response);
                    // The server clock is updated before the status is checked, so error replies
                    // also move currentTimestamp.
                    SetCurrentTimestamp(responseData.timestamp);
                    // status is an int field. Equals against the int constant therefore compares
                    // values, for example 200 against 200.
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        action(responseData.data);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        // Only the 426 branch passes the raw reply text to CreateAlert. The
                        // headers send x-app-version, and the server answers 426 to an old app
                        // version.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
                        action(null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(null);
                    }
                }
                catch (Exception)
                {
                    // Any parse or read failure reaches the caller as null, the same value the
                    // error statuses give.
                    action(null);
                }
            }, string.Empty);
        }

        /// <summary>
        /// Claims the tier of count for the activity: {"attributes":{"count":..,"activity_key":..}}.
        /// </summary>
        public void UpdateAchivementClaimDetails(bool isAsync, int count, string activity_key, Action<bool> action)
        {
            string endPoint = AppConfig.Instance.UpdateAchivementClaim;
            string contentType = WebRequestContentType.JSON;
            // The count and activity key are written into the body's nested attributes before
            // serialization, so they appear under "attributes" in the JSON.
            AchivementClaimBody claimBody = new AchivementClaimBody();
            claimBody.attributes.count = count;
            claimBody.attributes.activity_key = activity_key;
            // The body is serialized once. The same string is both signed in the headers and
            // posted. Re-serializing it between the two steps could change the text and break the
            // SHA-256 signature, which is a 64-character hex digest.
            string body = JsonUtility.ToJson(claimBody);
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, body);

            // Post takes no queryParam, so the endpoint is used exactly as configured.
            nativeAPIHandler.Post(endPoint, body, contentType, headers, isAsync, response =>
            {
                try
                {
                    AchievementClaimedResponseModel responseData = JsonUtility.FromJson<AchievementClaimedResponseModel>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        action(true);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false);
                    }
                }
                catch (Exception)
                {
                    // A claim counts as done only on a 200 reply. Every other path, including an
                    // unreadable reply, gives false.
                    action(false);
                }
            });
        }

        #endregion

        #region Power-ups and combos

        /// <summary>
        /// The user's power-up counts (bars, juices, boosts), the hours each takes off a card's
        /// energy time, and the pack and cover counts. The reply is passed only on success.
        /// </summary>
        public void getPOwerUpBoosts(bool isAsync, Action<bool, powerUpsResponse> action)
        {
            // The power-up endpoints come from the arena config rather than AppConfig.
            string endPoint = Arena_confic.Instance.GET_ALL_POWER_UPS;
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    powerUpsResponse responseData = JsonUtility.FromJson<powerUpsResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // On success, the whole reply is handed on, not just its data. This lets
                        // the caller read the counts and the hours per power-up from one object.
                        action(true, responseData);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
                        // On failure, the reply is dropped, so callers must check the bool before
                        // touching the object.
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            }, string.Empty);
        }

        /// <summary>
        /// One page of the combo store. The values go into the query as given, without escaping:
        /// "?t=0&amp;brandId=&amp;l=100&amp;vip=false&amp;powerups=true&amp;covers=false".
        /// </summary>
        public void Getcombolist(bool isAsync, string timeStamp, string brandId, string limit, string isVIP, bool powerUpsOnly, bool coversOnly, Action<bool, List<PowerData>> action)
        {
            // The bools are written as literal "true" or "false" because bool.ToString gives
            // "True". isVIP is already a string and goes in unchanged. A brandId containing '&' or
            // '=' would split into extra query fields, since nothing is escaped.
            string endPoint = Arena_confic.Instance.GETCOMBOLIST + "?t=" + timeStamp + "&brandId=" + brandId + "&l=" + limit + "&vip=" + isVIP
                + "&powerups=" + (powerUpsOnly ? "true" : "false") + "&covers=" + (coversOnly ? "true" : "false");
            string contentType = WebRequestContentType.JSON;
            // The query lives in the URL, not the body, so the signature is still computed over
            // the empty string.
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    comboResponse responseData = JsonUtility.FromJson<comboResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // An empty store is an empty list, which the store view reports as such.
                        if (responseData.data == null)
                        {
                            responseData.data = new List<PowerData>();
                        }
                        // After the null check, a successful call always hands on a non-null list.
                        action(true, responseData.data);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
                        // Error statuses give a null list, which is different from the empty list
                        // a successful but empty store gives.
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    // An unreadable reply also yields false with a null list.
                    action(false, null);
                }
            }, string.Empty);
        }

        /// <summary>
        /// Applies power-ups to cards. body is the caller's serialized ComboSelectedCards:
        /// {"attributes":[{"c_id":..,"bars":..,"jucs":..,"boost":..}]}.
        /// </summary>
        public void Applybartocard(bool isAsync, string body, Action<bool> action)
        {
            // The caller builds and serializes the body. This method sends that body and signs it
            // without changing it.
            string endPoint = Arena_confic.Instance.APPLY_BAR_TO_CARDS;
            string contentType = WebRequestContentType.JSON;
            // The signature is computed over exactly the string that is posted. A caller must not
            // alter the body after this point.
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, body);

            nativeAPIHandler.Post(endPoint, body, contentType, headers, isAsync, response =>
            {
                try
                {
                    BaseResponse responseData = JsonUtility.FromJson<BaseResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // The BaseResponse reply carries only the status, message and timestamp.
                        // Success is reported as a bool with no card data.
                        action(true);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false);
                    }
                }
                catch (Exception)
                {
                    action(false);
                }
            });
        }

        /// <summary>
        /// The user's cards whose energy went down in battle. A reply with another status than 200
        /// is still handed on, with false, so the caller can read its status; null means no reply
        /// could be read.
        /// </summary>
        public void Getslistofcardswhoseenergygotreduced(bool isAsync, string timeStamp, string limit, string isVIP, Action<bool, plRes> action)
        {
            // timeStamp, limit and isVIP are concatenated unescaped, in the order t, l, vip.
            // Unlike the combo store query, there is no brandId here.
            string endPoint = Arena_confic.Instance.GET_LESS_ENEGRY_CARDS + "?t=" + timeStamp + "&l=" + limit + "&vip=" + isVIP;
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get(endPoint, contentType, headers, isAsync, response =>
            {
                try
                {
                    plRes responseData = JsonUtility.FromJson<plRes>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // Only a 200 reply gets an empty list in place of missing data, so a
                        // successful caller can iterate data without a null check.
                        if (responseData.data == null)
                        {
                            responseData.data = new List<Card>();
                        }
                        action(true, responseData);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
                        // On failure the parsed reply is still handed on so its status and message
                        // can be read. Its data may be null here, because the empty-list
                        // substitution ran only for 200.
                        action(false, responseData);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, responseData);
                    }
                }
                catch (Exception)
                {
                    // null, rather than a reply object, marks that the text could not be parsed or
                    // read at all.
                    action(false, null);
                }
            }, string.Empty);
        }

        #endregion
    }
}
