/*
 * Wraps the card, pack, case-break event, payment, support-ticket, login and registration
 * endpoints of APIHandler behind callback methods. Each method joins a base address from AppConfig
 * with a path and query, builds headers with GetHeaders from the same body string it sends, and
 * hands the request to nativeAPIHandler. The response callback parses the text with JsonUtility
 * and branches on the status field of the parsed body. Most failures raise CreateAlert, and the
 * caller always receives a success flag plus a payload or null. Several reads first pass the
 * body's timestamp to SetCurrentTimestamp, whatever its status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace API
{
    public partial class APIHandler : MonoBehaviour
    {
        /// <summary>
        /// Asks for one page of the current user's cards by posting the serialized filter.
        /// timestamp and limit are concatenated unescaped into the p and l query parameters, so
        /// they must already be URL-safe. On status 200 the caller gets true and model.data; every
        /// other outcome gives false and null, after an alert.
        /// </summary>
        public void GetAllUserCards(FilterBody filterBody, bool isAsync, string timestamp, string limit, Action<bool, List<Card>> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v5/user/cards?p=" + timestamp + "&l=" + limit;
            string contentType = "application/json";
            // This one serialized string feeds both GetHeaders and the POST body, so the headers
            // are computed from exactly the payload that is sent.
            string bodyJSon = JsonUtility.ToJson(filterBody);
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, bodyJSon);
            nativeAPIHandler.Post(url, bodyJSon, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    // A response that cannot be parsed, or whose status cannot be read, throws
                    // into the catch below. The caller's action also runs inside this try, so an
                    // exception thrown by the action itself is caught as well, and the action is
                    // then called a second time with false.
                    UserCardResponse model = JsonUtility.FromJson<UserCardResponse>(response);
                    // The branch depends on the status field inside the parsed JSON body, not on
                    // anything else the transport layer might report.
                    if (model.status.Equals(200))
                    {
                        action(true, model.data);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else if (model.status.Equals(426))
                    {
                        // Only the 426 branch passes the raw response text as CreateAlert's fourth
                        // argument; the other branches in this method pass null.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    // The caller is notified before the alert is raised. The alert's text and the
                    // status 111 are fixed values here; nothing in them comes from the response.
                    action(false, null);
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111, null);
                }
            });
        }

        /// <summary>
        /// Reads one page of a friend's wishlist by GET. The friend id is a path segment, and
        /// paging uses t and l rather than the p and l of the POST card queries. Every GET in this
        /// class passes an empty string as the last argument of Get.
        /// </summary>
        public void GetFriendAllWishlistCards(bool isAsync, string friend_id, string timestamp, string limit, Action<bool, List<Card>> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/wishList/" + friend_id + "?t=" + timestamp + "&l=" + limit;
            string contentType = "application/json";

            // There is no body, so the headers are built from the empty string.
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    UserCardResponse model = JsonUtility.FromJson<UserCardResponse>(response);
                    // The timestamp is stored before the status is checked, so error responses
                    // that carry one update it too.
                    SetCurrentTimestamp(model.timestamp);
                    if (model.status.Equals(200))
                    {
                        action(true, model.data);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else if (model.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111, null);
                }
            }, "");
        }

        /// <summary>
        /// Uses the same endpoint and body as GetAllUserCards, with the friend's id added as u_id
        /// before the paging values. For example, friend_id 42, timestamp 0 and limit 20 give
        /// /v5/user/cards?u_id=42&amp;p=0&amp;l=20 on the coin base address.
        /// </summary>
        public void GetFriendAllCards(bool isAsync, FilterBody filterBody, string friend_id, string timestamp, string limit, Action<bool, List<Card>> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v5/user/cards?u_id=" + friend_id + "&p=" + timestamp + "&l=" + limit;
            string contentType = "application/json";
            string bodyJSon = JsonUtility.ToJson(filterBody);
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, bodyJSon);
            nativeAPIHandler.Post(url, bodyJSon, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    UserCardResponse model = JsonUtility.FromJson<UserCardResponse>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model.data);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else if (model.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111, null);
                }
            });
        }

        /// <summary>
        /// Lists the pack details of a collection from the staging base address, paged by t and l.
        /// Its catch reports false without raising an alert, unlike the card queries above.
        /// </summary>
        public void ChaseCard(bool isAsync, string collectionId, string timeStamp, string limit, Action<bool, List<PackDetail>> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForStaging + "/v2/chase/card/" + collectionId + "?t=" + timeStamp + "&l=" + limit;
            string contentType = "application/json";

            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
             {
                 try
                 {
                     // GetUserPacks parses this same PackResponse model, but here only data is
                     // passed on and count is dropped.
                     PackResponse model = JsonUtility.FromJson<PackResponse>(response);
                     SetCurrentTimestamp(model.timestamp);
                     if (model.status.Equals(200))
                     {
                         action(true, model.data);
                     }
                     else if (model.status.Equals(401))
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                         action(false, null);
                     }
                     else if (model.status.Equals(426))
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                         action(false, null);
                     }
                     else
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                         action(false, null);
                     }
                 }
                 catch (Exception)
                 {
                     action(false, null);
                 }
             }, "");
        }

        /// <summary>
        /// Fetches the card-back details of one card id from the card-back base address. Statuses
        /// 401 and 426 raise an alert. Any other non-200 status, and any exception, return false
        /// silently.
        /// </summary>
        public void GetCardBackDetail(bool isAsync, string card_meta_id, Action<bool, CardBackDetail> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForCardBack + "/api/cardback/details?cardId=" + card_meta_id;
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
             {
                 try
                 {
                     CardBackDetailResponse model = JsonUtility.FromJson<CardBackDetailResponse>(response);
                     // The timestamp is stored before the status branch, as in the other GET reads
                     // that parse a timestamp.
                     SetCurrentTimestamp(model.timestamp);
                     if (model.status.Equals(200))
                     {
                         action(true, model.data);
                     }
                     else if (model.status.Equals(401))
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                         action(false, null);
                     }
                     else if (model.status.Equals(426))
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                         action(false, null);
                     }
                     else
                     {
                         // No alert is raised for other statuses, so the caller has to react to
                         // the false result on its own.
                         action(false, null);
                     }
                 }
                 catch (Exception)
                 {
                     action(false, null);
                 }
             }, "");
        }

        /// <summary>
        /// Lists case-break events in one of two request shapes, chosen by brandName. A non-empty
        /// brand sends a POST with a JSON filter; a null or empty brand sends a GET with eventState
        /// as the status query. In the POST shape eventState plays no part and the status filter is
        /// fixed. On success the whole model, not only its data, reaches the caller.
        /// </summary>
        public void GetCaseBreakerData(bool isAsync, string eventState, string brandName, string pageNo, string limit, Action<bool, CaseBreakerResponseModel> action)
        {
            string url;
            // This empty dictionary is replaced in both branches before any request is sent.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            string contentType = "application/json";
            if (!string.IsNullOrEmpty(brandName))
            {
                // The body holds status set to ACTIVE and brand_name set to the given brand. Page
                // and size still travel in the query string.
                JSONObject bodyJsonObj = new JSONObject();
                bodyJsonObj.AddField("status", "ACTIVE");
                bodyJsonObj.AddField("brand_name", brandName);
                url = AppConfig.Instance.remoteCaseBreakerURL + "/list?page=" + pageNo + "&size=" + limit;
                // ToString is called once for the headers and again for the body. Both calls
                // serialize the same unchanged object, so the two strings match.
                headers = GetHeaders(EHeaderType.Generic, bodyJsonObj.ToString());
                nativeAPIHandler.Post(url, bodyJsonObj.ToString(), contentType, headers, isAsync, (response) =>
                {
                    try
                    {
                        // Statuses 401 and other non-200 values both alert with the server's
                        // message; in this method only exceptions stay silent.
                        CaseBreakerResponseModel model = JsonUtility.FromJson<CaseBreakerResponseModel>(response);
                        if (model.status.Equals(200))
                        {
                            action(true, model);
                        }
                        else if (model.status.Equals(401))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                            action(false, null);
                        }
                        else
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                            action(false, null);
                        }
                    }
                    catch (Exception)
                    {
                        action(false, null);
                    }
                });
            }
            else
            {
                // For example, eventState open, pageNo 0 and limit 10 give
                // /list?status=open&page=0&size=10. The values are not escaped.
                url = AppConfig.Instance.remoteCaseBreakerURL + "/list?status=" + eventState + "&page=" + pageNo + "&size=" + limit;
                headers = GetHeaders(EHeaderType.Generic, "");
                nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
                {
                    try
                    {
                        CaseBreakerResponseModel model = JsonUtility.FromJson<CaseBreakerResponseModel>(response);
                        if (model.status.Equals(200))
                        {
                            action(true, model);
                        }
                        else if (model.status.Equals(401))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                            action(false, null);
                        }
                        else
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                            action(false, null);
                        }
                    }
                    catch (Exception)
                    {
                        // This catch gives only false, with no alert, as in the POST branch.
                        action(false, null);
                    }
                }, "");
            }
        }

        /// <summary>
        /// Fetches a page of the brand list filtered by eventState.
        /// </summary>
        public void GetBrandsData(bool isAsync, string eventState, string pageNo, string limit, Action<bool, BrandResponseModel> action)
        {
            // Paging uses page and size, as in GetCaseBreakerData. eventState goes unescaped into
            // the status query.
            string url = AppConfig.Instance.remoteCaseBreakerURL + "/brands/list?status=" + eventState + "&page=" + pageNo + "&size=" + limit;
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    BrandResponseModel model = JsonUtility.FromJson<BrandResponseModel>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            }, "");
        }

        /// <summary>
        /// Reads an event's slots and parses them into the non-tier shape. GetTierSlot below calls
        /// the same /{eventId}/slots address and differs only in the model type, so the shape used
        /// depends on which method the caller invokes.
        /// </summary>
        public void GetNonTierSlot(bool isAsync, string eventId, Action<bool, NonTierSlotResponce> action)
        {
            string url = AppConfig.Instance.remoteCaseBreakerURL + "/" + eventId + "/slots";
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    NonTierSlotResponce model = JsonUtility.FromJson<NonTierSlotResponce>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            }, "");
        }

        /// <summary>
        /// Sends the same request as GetNonTierSlot but parses the text into TierSlotResponce.
        /// JsonUtility fills only the fields that this type declares and ignores the rest.
        /// </summary>
        public void GetTierSlot(bool isAsync, string eventId, Action<bool, TierSlotResponce> action)
        {
            string url = AppConfig.Instance.remoteCaseBreakerURL + "/" + eventId + "/slots";
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    TierSlotResponce model = JsonUtility.FromJson<TierSlotResponce>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            }, "");
        }

        /// <summary>
        /// Sends the caller-built JSON string unchanged by PUT to reserve-slots. Any event or slot
        /// selection must therefore already be inside jsonObject, and the string is not checked
        /// here.
        /// </summary>
        public void Reserve(string jsonObject, bool isAsyc, string eventId, Action<bool, ReserverResponce> action)
        {
            string url = AppConfig.Instance.remoteCaseBreakerURL + "/reserve-slots";
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, jsonObject);
            nativeAPIHandler.Put(url, jsonObject, contentType, headers, isAsyc, (response) =>
            {
                try
                {
                    ReserverResponce model = JsonUtility.FromJson<ReserverResponce>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model);
                    }
                    else if (model.status.Equals(400))
                    {
                        // Status 400 raises an alert under the Alert title. Every other non-200
                        // status, 401 included, falls through to the Warning alert.
                        CreateAlert(LocalizationManager.Instance.GetText("Alert"), model.message, model.status, null);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            });
        }

        /// <summary>
        /// Releases the reserved slots of an event by DELETE, with the event id in the path and an
        /// empty body. The headers are built from that same empty body.
        /// </summary>
        public void UnReserve(string eventId, bool isAsyc, Action<bool, ReserverResponce> action)
        {
            string url = AppConfig.Instance.remoteCaseBreakerURL + "/unreserve-slots/" + eventId;
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Delete(url, "", contentType, headers, isAsyc, (response) =>
             {
                 try
                 {
                     ReserverResponce model = JsonUtility.FromJson<ReserverResponce>(response);
                     if (model.status.Equals(200))
                     {
                         action(true, model);
                     }
                     else if (model.status.Equals(400))
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                         action(false, null);
                     }
                     else
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                         action(false, null);
                     }
                 }
                 catch (Exception)
                 {
                     action(false, null);
                 }
             });
        }

        /// <summary>
        /// Sends the caller's payment JSON by PUT. isIap true selects /payment/iap; false selects
        /// /payment on the same base address.
        /// </summary>
        public void Payment(string jsonObject, bool isAsyc, bool isIap, Action<bool, PaymentResponse> action)
        {
            string url = string.Empty;
            if (isIap)
            {
                url = AppConfig.Instance.remoteCaseBreakerURL + "/payment/iap";
            }
            else
            {
                url = AppConfig.Instance.remoteCaseBreakerURL + "/payment";
            }
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, jsonObject);
            // The caller's string serves both as the header input and as the body, so it must be
            // complete before this call.
            nativeAPIHandler.Put(url, jsonObject, contentType, headers, isAsyc, (response) =>
            {
                try
                {
                    PaymentResponse model = JsonUtility.FromJson<PaymentResponse>(response);
                    if (model.status.Equals(200))
                    {
                        // A 200 still counts as failure when data is null and a message is
                        // present. For example, status 200 with null data and a non-empty message
                        // alerts and returns false. Status 200 with null data and an empty message
                        // returns true with that model.
                        if (model.data == null && !string.IsNullOrEmpty(model.message))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                            action(false, null);
                        }
                        else
                        {
                            action(true, model);
                        }
                    }
                    else if (model.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            });
        }

        /// <summary>
        /// Requests only page 0, with size 32, of an event's summary; this method never asks for
        /// another page.
        /// </summary>
        public void GetSummaryResponse(bool isAsync, string event_id, Action<bool, SummaryResponseModel> action)
        {
            string url = AppConfig.Instance.remoteCaseBreakerURL + "/" + event_id + "/summary?page=0&size=32";
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    SummaryResponseModel model = JsonUtility.FromJson<SummaryResponseModel>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            }, "");
        }

        /// <summary>
        /// Reads the live view of an event, with the same status handling and the same silent catch
        /// as the summary request.
        /// </summary>
        public void GetLiveView(bool isAsync, string event_id, Action<bool, LiveEventResponse> action)
        {
            string url = AppConfig.Instance.remoteCaseBreakerURL + "/" + event_id + "/live";
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    LiveEventResponse model = JsonUtility.FromJson<LiveEventResponse>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            }, "");
        }

        /// <summary>
        /// Posts a support message to the contact address. The four fields go into an inner object,
        /// and that object is placed under the UserRequestKeys.attributes key, so the body has one
        /// top-level key. Statuses 400, 401 and other failures alert; 426 also passes the raw
        /// response on.
        /// </summary>
        public void UpdateContactDetails(bool isAsync, string emailId, string issueType, string number, string description, Action<bool> action)
        {
            string url = AppConfig.Instance.contactEmailURL;
            string contentType = "application/json";
            JSONObject bodyJSon = new JSONObject();
            bodyJSon.AddField(ContactUsBody.email, emailId);
            bodyJSon.AddField(ContactUsBody.issue_type, issueType);
            bodyJSon.AddField(ContactUsBody.number, number);
            bodyJSon.AddField(ContactUsBody.description, description);
            JSONObject jsonObj = new JSONObject();
            jsonObj.AddField(UserRequestKeys.attributes, bodyJSon);
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, jsonObj.ToString());
            nativeAPIHandler.Post(url, jsonObj.ToString(), contentType, headers, isAsync, (response) =>
            {
                try
                {
                    // A parsing failure or an exception from the action lands in the catch, which
                    // returns false without an alert.
                    ContactUsResponseModel model = JsonUtility.FromJson<ContactUsResponseModel>(response);
                    if (model.status.Equals(200))
                    {
                        action(true);
                    }
                    else if (model.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false);
                    }
                    else if (model.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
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
        /// Posts a ticket to the ticket address. The user, device and app details travel both as
        /// separate fields and again as lines at the top of the message text.
        /// </summary>
        public void UpdateContactTokenDetails(bool isAsync, string userId, string userName, string nickname, int level, string emailId, string issueType, string number, string description, Action<bool> action)
        {
            string url = AppConfig.Instance.remoteTicketURL;
            string contentType = "application/json";
            string newLine = "/n";
            string appVersion = "app_version";
            string deviceOS = "device_os";
            string deviceType = "device_type";
            JSONObject bodyJSon = new JSONObject();
            bodyJSon.AddField(ContactUsBody.userid, userId);
            bodyJSon.AddField(ContactUsBody.name, userName);
            bodyJSon.AddField(ContactUsBody.email, emailId);
            bodyJSon.AddField(ContactUsBody.topicId, issueType);
            // level is added as its string form, not as a number.
            bodyJSon.AddField(ScoreKeys.level, level.ToString());
            bodyJSon.AddField(ContactUsBody.phone, number);
            bodyJSon.AddField(ContactUsBody.nickname, nickname);
            bodyJSon.AddField(appVersion, Application.version);
            // Keeps only the text before the first '(' of the OS description, without trimming.
            // For example, 'Android OS 13 (API-33)' becomes 'Android OS 13 ' with a trailing
            // space. If there is no '(', the whole string is kept.
            bodyJSon.AddField(deviceOS, SystemInfo.operatingSystem.Split('(')[0]);
            bodyJSon.AddField(deviceType, WWW.EscapeURL(SystemInfo.deviceModel));
            // Builds one key: value line per detail, each ending in a <br/> tag, in a fixed order
            // that starts with the user id and ends with the device type.
            string userDetails = ContactUsBody.userid + ": " + userId + "<br/>"
                + ContactUsBody.name + ": " + userName + "<br/>"
                + ContactUsBody.email + ": " + emailId + "<br/>"
                + ContactUsBody.phone + ": " + number + "<br/>"
                + ContactUsBody.nickname + ": " + nickname + "<br/>"
                + ScoreKeys.level + ": " + level.ToString() + "<br/>"
                + appVersion + ": " + Application.version + "<br/>"
                + deviceOS + ": " + SystemInfo.operatingSystem.Split('(')[0] + "<br/>"
                + deviceType + ": " + WWW.EscapeURL(SystemInfo.deviceModel) + "<br/>";

            // The parameter is reassigned: the details block, then an extra <br/>, then the user's
            // own text. A description of 'Help' therefore makes the message end with
            // '<br/><br/>Help'.
            description = userDetails + "<br/>" + description;
            bodyJSon.AddField(ContactUsBody.message, description);
            // The headers are built only after message has been added, so they cover the finished
            // body.
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, bodyJSon.ToString());
            nativeAPIHandler.Post(url, bodyJSon.ToString(), contentType, headers, isAsync, (response) =>
            {
                try
                {
                    ContactUsResponseModel model = new ContactUsResponseModel();
                    // Success here depends only on a non-empty response; the response text is
                    // never parsed, and model is a freshly constructed instance.
                    if (!string.IsNullOrEmpty(response))
                    {
                        action(true);
                    }
                    else if (model.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false);
                    }
                    else if (model.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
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
        /// Reads a page of the user's packs. On success the caller also receives the count field of
        /// the response; every failure path passes 0 for it.
        /// </summary>
        public void GetUserPacks(bool isAsync, string timeStamp, string limit, Action<bool, List<PackDetail>, int> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v2/user/packs?t=" + timeStamp + "&l=" + limit;
            string contentType = "application/json";

            Dictionary<string, string> headers = GetHeaders(EHeaderType.Generic, "");
            nativeAPIHandler.Get(url, contentType, headers, isAsync, (response) =>
             {
                 try
                 {
                     PackResponse model = JsonUtility.FromJson<PackResponse>(response);
                     SetCurrentTimestamp(model.timestamp);
                     if (model.status.Equals(200))
                     {
                         action(true, model.data, model.count);
                     }
                     else if (model.status.Equals(401))
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                         action(false, null, 0);
                     }
                     else if (model.status.Equals(426))
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                         action(false, null, 0);
                     }
                     else
                     {
                         CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                         action(false, null, 0);
                     }
                 }
                 catch (Exception)
                 {
                     action(false, null, 0);
                     // After the caller has been notified, the alert is raised with fixed text and
                     // status 111, as in the card queries.
                     CreateAlert(LocalizationManager.Instance.GetText("Warning"), "Under Maintenance", 111, null);
                 }
             }, "");
        }

        ///<summary>
        /// Api for login with token
        /// </summary>
        public void UserLogin(ELoginType _LoginType, object loginModel, Action<bool, TokenModel> action)
        {
            // This overload always sends synchronously, because false is passed where the other
            // overload forwards isAsync. The login model is serialized by JsonUtility, and the
            // headers use the Login type instead of Generic.
            string url = AppConfig.Instance.remoteConfigURLForLogin + "/login";
            string loginJsonObj = JsonUtility.ToJson(loginModel);
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Login, loginJsonObj);
            nativeAPIHandler.Post(url, loginJsonObj, contentType, headers, false, (response) =>
            {
                try
                {
                    // On 200 the caller receives the token model from data. Statuses 400, 401, 426
                    // and any other value alert and return null. Exceptions return null without an
                    // alert.
                    LogInResponseModel model = JsonUtility.FromJson<LogInResponseModel>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model.data);
                    }
                    else if (model.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);

                        action(false, null);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else if (model.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            });
        }

        /// <summary>
        /// Uses the same request and response handling as the overload above, but lets the caller
        /// choose whether the Post runs asynchronously.
        /// </summary>
        public void UserLogin(ELoginType _LoginType, object loginModel, bool isAsync, Action<bool, TokenModel> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForLogin + "/login";
            string loginJsonObj = JsonUtility.ToJson(loginModel);
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Login, loginJsonObj);
            nativeAPIHandler.Post(url, loginJsonObj, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    LogInResponseModel model = JsonUtility.FromJson<LogInResponseModel>(response);
                    if (model.status.Equals(200))
                    {
                        action(true, model.data);
                    }
                    else if (model.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else if (model.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                    else if (model.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), model.message, model.status, null);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            });
        }

        /// <summary>
        /// Registers a new account at /register with Login-type headers. Unlike the other calls
        /// here, success also raises an alert, titled Success and carrying the server's message,
        /// before the callback reports true.
        /// </summary>
        public void RegisterUser(RegisterModel model, bool isAsync, Action<bool> action)
        {
            string url = AppConfig.Instance.remoteConfigURLForLogin + "/register";
            string loginJsonObj = JsonUtility.ToJson(model);
            string contentType = "application/json";
            Dictionary<string, string> headers = GetHeaders(EHeaderType.Login, loginJsonObj);
            nativeAPIHandler.Post(url, loginJsonObj, contentType, headers, isAsync, (response) =>
            {
                try
                {
                    // A response that cannot be parsed, or an exception thrown by the action,
                    // falls to the catch, which returns false without an alert.
                    RegisterResponseModel responceModel = JsonUtility.FromJson<RegisterResponseModel>(response);
                    if (responceModel.status.Equals(200))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Success"), responceModel.message, responceModel.status, null);
                        action(true);
                    }
                    else if (responceModel.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responceModel.message, responceModel.status, null);
                        action(false);
                    }
                    else if (responceModel.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responceModel.message, responceModel.status, null);
                        action(false);
                    }
                    else if (responceModel.status.Equals(426))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responceModel.message, responceModel.status, response);
                        action(false);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responceModel.message, responceModel.status, null);
                        action(false);
                    }
                }
                catch (Exception)
                {
                    action(false);
                }
            });
        }
    }
}
