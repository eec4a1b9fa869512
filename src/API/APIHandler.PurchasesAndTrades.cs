/*
 * Wraps the remote calls for in-app purchases, pack status, store packs and covers, team data,
 * trades, bids and card lookups. Each public method builds a URI from an AppConfig base URL plus a
 * path and query, serializes a request body where one is needed, gets headers from GetHeaders
 * (given the exact body text that is sent), and hands everything to nativeAPIHandler's Get, Post,
 * Put or Delete along with the caller's isAsync flag. The response callback parses the JSON into a
 * typed response model, usually records its timestamp with SetCurrentTimestamp, and branches on
 * status. OK hands the data to the caller's action with true; other statuses raise a CreateAlert
 * with the localized "Warning" text and report false. Any exception inside the callback reports
 * false with null or zero values. The two GetFilterBody overloads build the FilterBody that
 * GetTradesList and GetNeedCards serialize as their request bodies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace API
{
    public partial class APIHandler : MonoBehaviour
    {
        /// <summary>
        /// Posts the caller's body unchanged to the IAP purchase endpoint. On OK the action gets
        /// the raw response string rather than a parsed data field, so the caller does its own
        /// parsing of the success payload. Every failure path, including exceptions, calls the
        /// action with (false, null).
        /// </summary>
        public void PurchaseWithIAP(bool isAsync, string body, Action<bool, string> action)
        {
            // The base URL gets "/purchase" appended with a leading slash, so the configured base
            // is expected to have no trailing slash.
            string uri = AppConfig.Instance.remoteConfigURLForIAPPurchase + "/purchase";
            string contentType = WebRequestContentType.JSON;
            // The headers are computed from the same body string that Post sends. If the body
            // changes after this line, the headers and the payload will no longer match.
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, body);

            // The lambda runs when nativeAPIHandler delivers the response text. Whether that
            // happens before Post returns depends on isAsync, which is passed straight through.
            nativeAPIHandler.Post(uri, body, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    // Only the status, message and timestamp fields of BaseResponse are read here.
                    // Any other content in the reply is left to the caller through the raw string.
                    BaseResponse responseData = JsonUtility.FromJson<BaseResponse>(response);
                    // The server timestamp is stored before the status is checked, so failing
                    // replies update it as well as successful ones.
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // An exception thrown by the caller's action inside this branch is caught
                        // below. The same action is then called a second time, with (false, null).
                        action(true, response);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.BAD_REQUEST))
                    {
                        // For BAD_REQUEST, the server's own message is shown under the localized
                        // "Warning" text, and the caller is told only that the call failed.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        // UPGRADE_REQUIRED is the only status whose CreateAlert call also receives
                        // the full raw response as a fourth argument.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
                        action(false, null);
                    }
                    else
                    {
                        // Any status not matched above is alerted the same way as BAD_REQUEST and
                        // UNAUTHORIZED.
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    // This is reached when parsing fails, when a field read above throws, or when
                    // an alert or the action throws. No alert is raised on this path.
                    action(false, null);
                }
            });
        }

        /// <summary>
        /// Marks a set of packs with an opened state through a PUT and returns the cards from the
        /// reply. The body is built by hand with JSONObject. For example, opened 1 and packIds
        /// ["a","b"] give attributes {"is_opened":1,"pack_ids":["a","b"]}, nested under the key
        /// held in UserRequestKeys.attributes.
        /// </summary>
        public void UpdatePackStatusForPackId(bool isAsync, int opened, List<string> packIds, Action<bool, List<Card>> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/v3/user/packs";
            string contentType = WebRequestContentType.JSON;

            // Three JSON objects are built here: the outer body, the attributes object inside it,
            // and the array of pack ids.
            JSONObject postBody = new JSONObject();
            JSONObject attributes = new JSONObject();
            JSONObject packIDList = new JSONObject();
            // Ids are copied in list order. A null packIds throws here, outside the try, before
            // any request is sent.
            for (int i = 0; i < packIds.Count; i++)
            {
                packIDList.Add(packIds[i]);
            }
            // The opened value is written exactly as the caller passed it. This method does not
            // check its range.
            attributes.AddField("is_opened", opened);
            attributes.AddField("pack_ids", packIDList);
            postBody.AddField(UserRequestKeys.attributes, attributes);

            // postBody.ToString() is called twice, once here and once for the Put below. The
            // object does not change between the two calls, so the header input and the sent body
            // are the same text.
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, postBody.ToString());

            // This goes out as a PUT to the purchase-with-coin base with "/v3/user/packs"
            // appended.
            nativeAPIHandler.Put(uri, postBody.ToString(), contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    // UpdatePackResponse carries the same status, message and timestamp fields as
                    // BaseResponse, plus a list of cards in data.
                    UpdatePackResponse responseData = JsonUtility.FromJson<UpdatePackResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // The card list is passed on exactly as parsed. A reply with no data field
                        // reaches the caller as whatever JsonUtility leaves in that field.
                        action(true, responseData.data);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.BAD_REQUEST))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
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
            });
        }

        /// <summary>
        /// Fetches pack metadata with a GET, in one of two query shapes chosen by isChaseCard. All
        /// string arguments are appended as given, with no encoding.
        /// </summary>
        public void GetChaseCardPacks(bool isAsync, string timeStamp, string collectionId, string limit, string isVIP, bool isChaseCard, Action<bool, List<PackDetail>> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForStoreBrand + "/packMeta?t=" + timeStamp;
            // Example with timeStamp "0", limit "10", isVIP "1": when isChaseCard is true and
            // collectionId is "c1", the URI ends "/packMeta?t=0&col_id=c1&l=10&vip=1". When it is
            // false, it ends "/packMeta?t=0&type=contest&l=10&vip=1" and collectionId is ignored.
            if (isChaseCard)
                uri = uri + "&col_id=" + collectionId + "&l=" + limit + "&vip=" + isVIP;
            else
                uri = uri + "&type=contest" + "&l=" + limit + "&vip=" + isVIP;
            string contentType = WebRequestContentType.JSON;
            // A GET has no body, so the headers are computed over an empty string.
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);

            nativeAPIHandler.Get(uri, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    PackResponse responseData = JsonUtility.FromJson<PackResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    // This method has no BAD_REQUEST branch. A 400 reply falls through to the
                    // final else, which alerts and fails in the same way.
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // The OK reply's data field is handed over as the list of PackDetail.
                        action(true, responseData.data);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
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
            }, String.Empty);
        }

        /// <summary>
        /// Fetches the covers store listing with a GET. Only timeStamp goes into the query: "2"
        /// produces storeUrl + "?p=2&amp;l=5&amp;type=covers". The page size is fixed at 5.
        /// </summary>
        public void GetStoreForCovers(bool isAsync, string timeStamp, string brandId, string limit, string isVIP, Action<bool, int, int, List<PackDetail>> action)
        {
            string uri = AppConfig.Instance.storeUrl + "?p=" + timeStamp + "&l=5&type=covers";
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);
            // Unlike most methods here, this callback neither records the timestamp nor raises
            // alerts. Any non-OK status or exception just reports (false, 0, 0, null).
            nativeAPIHandler.Get(uri, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    // The timestamp in this response model is passed to the action as an int, not
                    // stored through SetCurrentTimestamp.
                    CoversResponseWithTimer responseData = JsonUtility.FromJson<CoversResponseWithTimer>(response);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // On OK the action receives three separate values: the reply's timestamp,
                        // the freeTime inside data, and the combo list inside data. A missing data
                        // object throws here and ends in the catch.
                        action(true, responseData.timestamp, responseData.data.freeTime, responseData.data.combo);
                    }
                    else
                    {
                        action(false, 0, 0, null);
                    }
                }
                catch (Exception)
                {
                    action(false, 0, 0, null);
                }
            }, String.Empty);
        }

        /// <summary>
        /// Fetches the team list with a GET to the teams base URL plus "/mobile/teams". The parsed
        /// TeamsZipModel is passed to the action.
        /// </summary>
        public void GetTeamsList(bool isAsync,Action<bool,TeamsZipModel> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForTeamsList + "/mobile/teams";
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = new Dictionary<string, string>();
            requestHeader.Add("Authorization ", "Bearer YOUR_API_TOKEN");

            // The headers argument given to Get is null, so this request carries none of the
            // headers that GetHeaders would produce.
            nativeAPIHandler.Get(uri, contentType, null, isAsync, (string response) =>
            {
                try
                {
                    TeamsZipResponseModel responseData = JsonUtility.FromJson<TeamsZipResponseModel>(response);
                    // The timestamp is recorded before the status is checked, as in the other
                    // calls.
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // On OK, the data object is passed on as a TeamsZipModel. On every other
                        // path, including exceptions, the action gets (false, null).
                        action(true, responseData.data);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.BAD_REQUEST))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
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
            },String.Empty);
        }

        /// <summary>
        /// Fetches a single team with a GET. The teamId is appended as a query value, so "42" gives
        /// the teams base + "/teams?teamId=42".
        /// </summary>
        public void GetTeamDetails(string teamId,bool isAsync, Action<bool,TeamDetailsModel> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForTeamsList + "/teams?teamId=" + teamId;
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = new Dictionary<string, string>();
            requestHeader.Add("Authorization ", "Bearer YOUR_API_TOKEN");

            // As in GetTeamsList, the headers argument to Get is null here.
            nativeAPIHandler.Get(uri, contentType, null, isAsync, (string response) =>
            {
                try
                {
                    TeamResponseModel responseData = JsonUtility.FromJson<TeamResponseModel>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // The TeamDetailsModel from the reply's data is handed over. Every failure
                        // path passes null instead.
                        action(true, responseData.data);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.BAD_REQUEST))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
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
        /// Fetches a page of trades. The endpoint and query depend on tradesType and subTabType,
        /// and the request is sent as a PUT whose body is the caller's filter with the keyword
        /// filled in. The subTabType goes back to the action unchanged on every path, along with
        /// the reply's timestamp string.
        /// </summary>
        public void GetTradesList(TradeCell.ETradeCellType tradesType, int timestamp, int limit, string keyword, FilterBody tradeBody, TradeCell.ETradeSubTabType subTabType, bool isAsync, Action<bool, List<TradeResponse>, TradeCell.ETradeSubTabType, string> action)
        {
            // The trade base URL is joined with no slash added, unlike the other bases in this
            // file. Its configured value must therefore end with "/" for the path to be formed
            // correctly.
            string uri = AppConfig.Instance.remoteConfigURLForTrade + "v1/trade";
            // Example with timestamp 0 and limit 20: remainingURI starts as "?t=0&l=20".
            string remainingURI = "?t=" + timestamp.ToString() + "&l=" + limit.ToString();
            // Alerts with the Available sub-tab use "v1/new_trade" and add "&type=alert". Alerts
            // with any other sub-tab use "v2/myTrades" and keep only t and l.
            if (tradesType == TradeCell.ETradeCellType.Alerts)
            {
                if (subTabType == TradeCell.ETradeSubTabType.Available)
                {
                    uri = AppConfig.Instance.remoteConfigURLForTrade + "v1/new_trade";
                    remainingURI += "&type=alert";
                }
                else
                {
                    uri = AppConfig.Instance.remoteConfigURLForTrade + "v2/myTrades";
                }
            }
            else
            {
                // Every other trade type keeps the "v1/trade" path and adds "&type=all". Featured
                // then adds "&featured=true", giving "v1/trade?t=0&l=20&type=all&featured=true" in
                // the example above.
                remainingURI += "&type=all";
                if (tradesType == TradeCell.ETradeCellType.Featured)
                {
                    remainingURI += "&featured=true";
                }
            }
            // The query is attached last, because the path may have been replaced in the branches
            // above.
            uri += remainingURI;

            string contentType = WebRequestContentType.JSON;
            // This writes into the caller's own FilterBody, so the object still holds this keyword
            // after the call. A null tradeBody or attributes throws here, before any request is
            // sent.
            tradeBody.attributes.keyword = keyword;
            // Serialization happens after the keyword is set, so the keyword is part of both the
            // sent body and the header input.
            string requestBody = JsonUtility.ToJson(tradeBody);
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, requestBody);
            nativeAPIHandler.Put(uri, requestBody, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    TradesListResponseModel responseData = JsonUtility.FromJson<TradesListResponseModel>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // A null data list is replaced with an empty one, so successful callers
                        // always get a non-null list.
                        if (responseData.data == null)
                        {
                            responseData.data = new List<TradeResponse>();
                        }
                        action(true, responseData.data,subTabType, responseData.timestamp);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status);
                        // For UNAUTHORIZED and UPGRADE_REQUIRED, the action receives a null list.
                        action(false, null,subTabType, responseData.timestamp);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status, response);
                        action(false, null, subTabType, responseData.timestamp);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status);
                        // Any other failing status passes an empty list rather than null, so
                        // callers must handle both null and empty lists on failure.
                        action(false, new List<TradeResponse>(), subTabType, responseData.timestamp);
                    }
                }
                catch (Exception)
                {
                    // After an exception no parsed timestamp may exist, so the literal string "0"
                    // is passed instead.
                    action(false, null, subTabType, "0");
                }
            });
        }

        /// <summary>
        /// Fetches the caller's rejected trades with a GET. Timestamp 5 and limit 10 give the trade
        /// base + "v2/myTrades/rejected?t=5&amp;l=10". The result handling is the same as in
        /// GetTradesList, including the echoed subTabType.
        /// </summary>
        public void GetMyTrades(bool isAsync,TradeCell.ETradeSubTabType subTabType, int timestamp, int limit, Action<bool, List<TradeResponse>, TradeCell.ETradeSubTabType, string> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForTrade + "v2/myTrades/rejected?t=" + timestamp.ToString()+"&l="+limit.ToString();
            string contentType = WebRequestContentType.JSON;
            // The headers are computed over an empty body because this is a GET.
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);

            nativeAPIHandler.Get(uri, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    TradesListResponseModel responseData = JsonUtility.FromJson<TradesListResponseModel>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // As in GetTradesList, a successful reply with no data reaches the caller
                        // as an empty list, never null.
                        if (responseData.data == null)
                        {
                            responseData.data = new List<TradeResponse>();
                        }
                        action(true, responseData.data, subTabType, responseData.timestamp);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status);
                        action(false, null, subTabType, responseData.timestamp);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status, response);
                        action(false, null, subTabType, responseData.timestamp);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status);
                        // Unmatched failing statuses pass an empty list, while UNAUTHORIZED and
                        // UPGRADE_REQUIRED pass null.
                        action(false, new List<TradeResponse>(),subTabType, responseData.timestamp);
                    }
                }
                catch (Exception)
                {
                    // On exception the timestamp argument falls back to the string "0".
                    action(false, null, subTabType, "0");
                }
            }, String.Empty);
        }

        /// <summary>
        /// Creates a trade with a POST to the trade base + "v1/trade". The body shape depends on
        /// whether the model names a friend, and the created TradeResponse is returned to the
        /// caller on OK.
        /// </summary>
        public void CreateTrade(DirectTradeCreateModel tradeModel, bool isAsync, Action<bool, TradeResponse> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForTrade + "v1/trade";
            string contentType = WebRequestContentType.JSON;
            // The initial empty value is always replaced, because both branches below assign
            // requestBody.
            string requestBody = string.Empty;
            // Only a null friend_id selects the open-trade body. An empty string counts as a
            // friend id and takes the direct-trade branch.
            if (tradeModel.friend_id == null)
            {
                // OpenTradeCreateAttributesBody and DirectTradeCreateAttributesBody are both built
                // from the same tradeModel. Which fields each one carries into the JSON is decided
                // by its own constructor.
                OpenTradeCreateAttributesBody tradeCreateModel = new OpenTradeCreateAttributesBody(tradeModel);
                requestBody = JsonUtility.ToJson(tradeCreateModel);
            }
            else
            {
                DirectTradeCreateAttributesBody tradeCreateModel = new DirectTradeCreateAttributesBody(tradeModel);
                requestBody = JsonUtility.ToJson(tradeCreateModel);
            }
            // The headers are computed after the body is chosen, so they match whichever shape is
            // sent.
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, requestBody);

            nativeAPIHandler.Post(uri, requestBody, contentType, requestHeader, isAsync, (string response) =>
                {
                    try
                    {
                        TradeCreateResponseModel responseData = JsonUtility.FromJson<TradeCreateResponseModel>(response);
                        SetCurrentTimestamp(responseData.timestamp);
                        if (responseData.status.Equals(HTTPResponseCodes.OK))
                        {
                            // The created trade arrives in the reply's data field and is passed on
                            // as a TradeResponse.
                            action(true, responseData.data);
                        }
                        else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status);
                            action(false, null);
                        }
                        else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status, response);
                            action(false, null);
                        }
                        else
                        {
                            CreateAlert(LocalizationManager.Instance.GetText(LocalizationManager.Instance.GetText("Warning")), responseData.message, responseData.status);
                            action(false, null);
                        }
                    }
                    catch (Exception)
                    {
                        action(false, null);
                    }
                }
            );
        }

        /// <summary>
        /// Fetches one trade's details with a GET. A successful trade is looked up under
        /// "v1/new_trade", any other state under "v1/trade". The action also receives the reply's
        /// timestamp string.
        /// </summary>
        public void GetTradeDetails(string tradeId,ETradeState tradeState, bool isAsync, Action<bool, TradeResponse,string> action)
        {
            string uri = string.Empty;
            if (tradeState != ETradeState.successful)
            {
                uri = AppConfig.Instance.remoteConfigURLForTrade + "v1/trade";
            }
            else
            {
                uri = AppConfig.Instance.remoteConfigURLForTrade + "v1/new_trade";
            }
            // Both paths end with "/" + tradeId + "?type=alert". For example, "t7" in the
            // successful state gives the trade base + "v1/new_trade/t7?type=alert".
            uri = uri + "/" + tradeId + "?type=alert";
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);

            nativeAPIHandler.Get(uri, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    TradeDetailsResponseModel responseData = JsonUtility.FromJson<TradeDetailsResponseModel>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // The parsed timestamp is passed to the action on every status branch, not
                        // only on OK.
                        action(true, responseData.data, responseData.timestamp);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null, responseData.timestamp);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status, response);
                        action(false, null, responseData.timestamp);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false, null, responseData.timestamp);
                    }
                }
                catch (Exception)
                {
                    // After an exception, the timestamp argument falls back to the literal string
                    // "0".
                    action(false, null, "0");
                }
            },String.Empty);
        }

        /// <summary>
        /// Rejects a trade by sending a DELETE to the trade base + "v1/trade/{trade_id}/delete"
        /// with an empty body. The caller only learns whether it succeeded.
        /// </summary>
        public void RejectTrade(string trade_id,bool isAsync,Action<bool> action)
        {
            // trade_id is concatenated into the path as given, with no encoding.
            string uri = AppConfig.Instance.remoteConfigURLForTrade + "v1/trade/" + trade_id + "/delete";
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);
            nativeAPIHandler.Delete(uri, String.Empty, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    BaseResponse responseData = JsonUtility.FromJson<BaseResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // The action takes only a bool, so no reply data reaches the caller even
                        // on success.
                        action(true);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false);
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
        /// Places a bid on a trade with a POST to "v1/new_trade/{tradeId}/bid". The body wraps only
        /// the ids that proposed_cards.GetCardIds() returns, not the full card objects.
        /// </summary>
        public void CreateBid(string tradeId,List<Card> proposed_cards, bool isAsync, Action<bool> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForTrade + "v1/new_trade/" + tradeId + "/bid";
            string contentType = WebRequestContentType.JSON;
            // The card objects are reduced to ids before serialization, so no other card fields
            // are sent.
            CreateBidBody postBody = new CreateBidBody(proposed_cards.GetCardIds());
            string requestBody = JsonUtility.ToJson(postBody);
            // The headers are computed over the serialized bid body, which is the same string that
            // is posted.
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, requestBody);
            nativeAPIHandler.Post(uri, requestBody, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    BaseResponse responseData = JsonUtility.FromJson<BaseResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // Success is reported without any bid data. A caller that needs the new
                        // bid has to fetch the trade again.
                        action(true);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false);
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
        /// Accepts a bid on a trade with a PUT that has an empty body. For trade "t1" and bid "b2",
        /// the URI is the trade base + "v2/new_trade/t1/bid/b2/accept".
        /// </summary>
        public void AcceptBid(string trade_id,string bid_id, bool isAsync, Action<bool> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForTrade + "v2/new_trade/" + trade_id + "/bid/" + bid_id + "/accept";
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);
            // All the information is carried in the path, so the body and the header input are
            // both empty.
            nativeAPIHandler.Put(uri, String.Empty, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    BaseResponse responseData = JsonUtility.FromJson<BaseResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        // As with the other bid calls, the outcome is reported as a bool only.
                        action(true);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false);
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
        /// Rejects a bid with a PUT to the same path as AcceptBid, except that it ends in
        /// "/reject". The body is empty and the result is a bool.
        /// </summary>
        public void RejectBid(string trade_id, string bid_id, bool isAsync, Action<bool> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForTrade + "v2/new_trade/" + trade_id + "/bid/" + bid_id + "/reject";
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);
            // The request shape matches AcceptBid exactly. Only the last path segment differs.
            nativeAPIHandler.Put(uri, String.Empty, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    BaseResponse responseData = JsonUtility.FromJson<BaseResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        action(true);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false);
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
        /// Deletes a bid with a DELETE to the trade base +
        /// "v1/trade/{trade_id}/bid/{bid_id}/delete". It uses the v1 trade path, while AcceptBid
        /// and RejectBid use the v2 new_trade path.
        /// </summary>
        public void DeleteBid(string trade_id, string bid_id, bool isAsync, Action<bool> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForTrade + "v1/trade/" + trade_id + "/bid/" + bid_id + "/delete";
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);
            // The body argument here is null, while the headers are still computed over an empty
            // string.
            nativeAPIHandler.Delete(uri, null, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    BaseResponse responseData = JsonUtility.FromJson<BaseResponse>(response);
                    SetCurrentTimestamp(responseData.timestamp);
                    if (responseData.status.Equals(HTTPResponseCodes.OK))
                    {
                        action(true);
                    }
                    else if (responseData.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), responseData.message, responseData.status);
                        action(false);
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
        /// Fetches the latest insert cards with a GET to remoteLatestInsertCardsURL, used as
        /// configured with nothing appended.
        /// </summary>
        public void GetLatestInsertCards(bool isAsync, Action<bool, List<HomeInsertCardModel>> action)
        {
            string uri = AppConfig.Instance.remoteLatestInsertCardsURL;
            string contentType = WebRequestContentType.JSON;
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, String.Empty);
            nativeAPIHandler.Get(uri, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    HomeInsertCardResponce chaseCardsResponce = JsonUtility.FromJson<HomeInsertCardResponce>(response);
                    SetCurrentTimestamp(chaseCardsResponce.timestamp);
                    if (chaseCardsResponce.status.Equals(HTTPResponseCodes.OK))
                    {
                        // The list of HomeInsertCardModel in data is passed on. Failures and
                        // exceptions pass null.
                        action(true, chaseCardsResponce.data);
                    }
                    else if (chaseCardsResponce.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), chaseCardsResponce.message, chaseCardsResponce.status);
                        action(false, null);
                    }
                    else if (chaseCardsResponce.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), chaseCardsResponce.message, chaseCardsResponce.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), chaseCardsResponce.message, chaseCardsResponce.status);
                        action(false, null);
                    }
                }
                catch (Exception)
                {
                    action(false, null);
                }
            },String.Empty);
        }

        /// <summary>
        /// Searches collection cards with a POST whose body is the serialized filter. Page "1" and
        /// limit "30" give the store base + "/collection/cards?p=1&amp;l=30".
        /// </summary>
        public void GetNeedCards(bool isAsync,string page,string limit,FilterBody filterBody, Action<bool, List<Card>> action)
        {
            string uri = AppConfig.Instance.remoteConfigURLForStoreBrand + "/collection/cards?p=" + page + "&l="+limit;
            string contentType = WebRequestContentType.JSON;
            // Unlike GetTradesList, this method does not change the filter before serializing it,
            // so the caller's FilterBody is sent as it is.
            string requestBody = JsonUtility.ToJson(filterBody);
            Dictionary<string, string> requestHeader = GetHeaders(EHeaderType.Generic, requestBody);
            nativeAPIHandler.Post(uri, requestBody, contentType, requestHeader, isAsync, (string response) =>
            {
                try
                {
                    // This callback does not call SetCurrentTimestamp, so a reply here never
                    // updates the stored server time.
                    FilterTradeCardResponse needCardsResponce = JsonUtility.FromJson<FilterTradeCardResponse>(response);
                    if (needCardsResponce.status.Equals(HTTPResponseCodes.OK))
                    {
                        // The parsed card list in data is passed on exactly as it arrives.
                        action(true, needCardsResponce.data);
                    }
                    else if (needCardsResponce.status.Equals(HTTPResponseCodes.UNAUTHORIZED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), needCardsResponce.message, needCardsResponce.status);
                        action(false, null);
                    }
                    else if (needCardsResponce.status.Equals(HTTPResponseCodes.UPGRADE_REQUIRED))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), needCardsResponce.message, needCardsResponce.status, response);
                        action(false, null);
                    }
                    else
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), needCardsResponce.message, needCardsResponce.status);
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
        /// Builds a full filter for trade and card searches by copying each argument into a new
        /// FilterBody's attributes. It assumes new FilterBody() already creates a non-null
        /// attributes object. The lists are stored as references, not copies.
        /// </summary>
        public FilterBody GetFilterBody(List<string> teamIds,string collectionIds, List<string> groupIds, List<string> positions, int level, int sortBy, int sortOrder, List<string> lockType,bool isFeatured = false,TradeCell.ETradeSubTabType filter_Card_Type = TradeCell.ETradeSubTabType.All)
        {
            FilterBody filterBody = new FilterBody();
            filterBody.attributes.collections = collectionIds;
            filterBody.attributes.groups = groupIds;
            filterBody.attributes.teams = teamIds;
            filterBody.attributes.level = level;
            filterBody.attributes.positions = positions;
            filterBody.attributes.sortBy = sortBy;
            filterBody.attributes.sortOrder = sortOrder;
            filterBody.attributes.lock_type = lockType;
            filterBody.attributes.is_featured = isFeatured;
            filterBody.attributes.filter_card_type = filter_Card_Type;
            // is_L_N is derived from lockType: ["x"] gives false and an empty list gives true. A
            // null lockType throws here.
            if (lockType.Count > 0)
            {
                filterBody.attributes.is_L_N = false;
            }
            else
            {
                filterBody.attributes.is_L_N = true;
            }
            // The optional arguments default to not featured and the All sub-tab, so callers can
            // leave them out.
            return filterBody;
        }
        
        /// <summary>
        /// Builds a minimal filter that sets only level, is_featured and filter_card_type. Every
        /// other attribute, including is_L_N, keeps whatever new FilterBody() gives it.
        /// </summary>
        public FilterBody GetFilterBody(int level, bool isFeatured = false, TradeCell.ETradeSubTabType filter_Card_Type = TradeCell.ETradeSubTabType.All)
        {
            FilterBody filterBody = new FilterBody();
            filterBody.attributes.level = level;
            filterBody.attributes.is_featured = isFeatured;
            filterBody.attributes.filter_card_type = filter_Card_Type;
            return filterBody;
        }
    }
}
