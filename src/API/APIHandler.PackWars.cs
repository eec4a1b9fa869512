/*
 * Wraps the pack-war server endpoints: creating and updating battles, fetching battle cards,
 * exchanging cards, listing packs in the store and inventory, pending battle info, two
 * leaderboards and claiming a free battle pack. Each method builds a URL from an AppConfig base
 * plus path or query parts, gets headers from GetHeaders, and sends the request through
 * nativeAPIHandler with a lambda that receives the response text. That lambda parses the text with
 * JsonUtility into a typed result. On status 200 it invokes the caller's callback with true and
 * the data; for other statuses it shows a localized warning through CreateAlert and invokes the
 * callback with false. The methods return nothing, so results reach the caller only through these
 * callbacks, and isAsync is forwarded unchanged to the transport.
 */
using System;
using UnityEngine.Networking;
using System.Collections.Generic;
using P31RestKit;
using UnityEngine;

namespace API
{
    public partial class APIHandler : MonoBehaviour
    {
		/// <summary>
		/// Serializes model once and passes that same string to GetHeaders and as the POST body, so
		/// both work from identical text. A 401 and any other non-200 status are handled alike: an
		/// alert with the server message, then the callback with false and null.
		/// </summary>
		public void createbattle(bool isAsync, JSONObject model, System.Action<bool, BattleCreatedInfo> action)
		{
			string url = AppConfig.Instance.createbattle;
			string contentType = "application/json";	
			string modelDataStr = model.ToString();
			var headers = GetHeaders(EHeaderType.Generic, modelDataStr);

            nativeAPIHandler.Post (url, modelDataStr, contentType, headers, isAsync, (response) => {
                // Everything after the response arrives sits in one try block. Malformed JSON, or
                // an exception thrown from inside the callback itself, therefore ends in
                // action(false, null). In the second case the callback runs a second time after
                // its successful call.
                try
                {
                    BattleCreatedInfo data = JsonUtility.FromJson<BattleCreatedInfo>(response);
                    if (data.status.Equals(200))
                    {
                        action(true, data);
                    }
                    else if (data.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                        action(false, null);
                    }
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false, null);
					}
                }
                catch (System.Exception ex)
                {
					action(false, null);
                }
            });
		}

		/// <summary>
		/// The battle id is appended straight onto the configured base with no separator, so the
		/// base must already end where the id belongs. Headers are built from an empty string
		/// because no body is sent.
		/// </summary>
		public void fetchcardsinbattle(bool isAsync, string battleid, Action<bool, BattleCards> action)
        {
			string url = AppConfig.Instance.fetchcardsinbattle+battleid;
			string contentType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get (url, contentType, headers, isAsync, (response) =>
                {
                    try
                    {
                        BattleCards data = JsonUtility.FromJson<BattleCards>(response);
                        if (data.status.Equals(200))
                        {
                            action(true, data);
                        }
                        else if (data.status.Equals(401))
                        {
                            CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                            action(false, null);
                        }
						else
						{
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
							action(false, null);
						}
                    }
                    catch(System.Exception ex)
                    {
						action(false, null);
                    }
                }, string.Empty);
		}

		/// <summary>
		/// Builds the body as an object under the UserRequestKeys.attributes key holding battle_id
		/// and status, then sends it with PUT. Unlike most methods here, every non-200 status (400,
		/// 401, 426 or other) still passes the parsed data to the callback, so the caller can read
		/// its status and message. Null is passed only when the try block throws.
		/// </summary>
		public void updatebattle(bool isAsync, string battleId, string battleStatus, System.Action<bool, BattleUpdate> action)
		{
			string url = AppConfig.Instance.updatebattle;
			var bodyParam = new JSONObject();
			JSONObject attrObj = new JSONObject();
			attrObj.AddField("battle_id", battleId);
			attrObj.AddField("status", battleStatus);
			bodyParam.AddField(UserRequestKeys.attributes, attrObj);

			string modelDataStr = bodyParam.ToString();
			string contentType = "application/json";

			var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Put (url, modelDataStr, contentType, headers, isAsync, (response) => {
				try
				{
					BattleUpdate data = JsonUtility.FromJson<BattleUpdate>(response);
					if (data.status.Equals(200))
					{
						action(true, data);
					}
                    else if (data.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                        action(false, data);
                    }
                    else if (data.status.Equals(401))
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false, data);
					}
                    else if (data.status.Equals(426))
					{
						// For 426 the raw response text is handed to CreateAlert as an extra
						// argument, which the other status branches do not do.
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status, response);
						action(false, data);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false, data);
					}
				}
                catch (System.Exception ex)
				{
					action(false, null);
				}
			});
		}

		public void listingpackwarinstore(bool isAsync, string timeStamp, string limit, string isVIP, System.Action<bool, long, List<PackDetail>> action)
		{
			// Values are inserted as given, so they must already be URL-safe, and type is fixed at
			// 2. For example, timeStamp "0", limit "20" and isVIP "1" give the base followed by
			// ?t=0&l=20&vip=1&type=2.
			string url = AppConfig.Instance.listingpackwarinstore +"?t="+timeStamp+"&l="+limit+"&vip="+isVIP+"&type="+2;
			string contentType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get (url, contentType, headers, isAsync, (response) =>
            {
                try
				{
					PackResponse data = JsonUtility.FromJson<PackResponse>(response);
					if (data.status.Equals(200))
					{
						// On success the callback gets the response's timestamp and pack list;
						// every failure path passes 0 and null in their place.
						action(true,data.timestamp, data.data);
					}
                    else if (data.status.Equals(401))
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false,0,null);
					}
                    else if (data.status.Equals(426))
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status, response);
						action(false,0,null);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false,0,null);
					}
				}
                catch (System.Exception ex)
				{
					action(false,0,null);
				}
			}, string.Empty);

		}

        public void listingpackwarininventory(bool isAsync, string timeStamp, string limit, Action<bool, List<PackDetail>, int> action)
		{
			// The query text starts directly with t=, so any ? or & separator has to be part of
			// the configured base.
			string url = AppConfig.Instance.listingpackwarininventory +"t="+timeStamp+"&l="+limit+"&type="+2;
            string contentType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get (url, contentType, headers, isAsync, (response) =>
            {
                try
                {
					PackResponse data = JsonUtility.FromJson<PackResponse>(response);
                    if (data.status.Equals(200))
                    {
                        // The callback receives the pack list and the response's count field on
                        // 200, or null and 0 on every other path.
                        action(true, data.data, data.count);
                    }
                    else if (data.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                        action(false, null, 0);
                    }
                    else if (data.status.Equals(426))
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status, response);
						action(false, null, 0);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false, null, 0);
					}
                }
                catch (System.Exception ex)
                {
                    action(false, null, 0);
                }
			}, string.Empty);
		}

		/// <summary>
		/// The caller supplies the already-serialized JSON body, which is used unchanged for both
		/// the headers and the PUT; the battle id is appended to the base without a separator. The
		/// callback only learns success or failure, while the server message reaches the user
		/// through the alerts.
		/// </summary>
		public void exchangecards(bool isAsync, string battleid, string body, System.Action<bool> action)
		{
			string url = AppConfig.Instance.exchangecards + battleid;
			string contentType = "application/json";
			string modelDataStr = body;

			var headers = GetHeaders(EHeaderType.Generic, modelDataStr);

            nativeAPIHandler.Put (url, modelDataStr, contentType, headers, isAsync, (response) =>{
                try
                {
					ExchangeResponse data = JsonUtility.FromJson<ExchangeResponse>(response);
                    if (data.status.Equals(200))
                    {
                        action(true);
                    }
                    else if (data.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                        action(false);
                    }
                    else if (data.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                        action(false);
                    }
                    else if (data.status.Equals(426))
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status, response);
						action(false);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false);
					}
                }
                catch (System.Exception ex)
                {
                    action(false);
                }
            });
		}

        public void fetchPendingbattleinfo(bool isAsync, System.Action<bool, InfoBattle> action)
		{
			string url = AppConfig.Instance.fetchPendingbattleinfo;
			string contentType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get (url, contentType, headers, isAsync, (response) =>{
                // A null or empty response is dropped before parsing and the callback is not
                // invoked at all, so callers cannot count on always being called back.
                if (!string.IsNullOrEmpty(response))
                {
                    try
					{
						InfoBattle data = JsonUtility.FromJson<InfoBattle>(response);
						if (data.status.Equals(200))
						{
							action(true, data);
						}
						else if (data.status.Equals(401))
						{
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
							action(false, null);
						}
						else
						{
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
							action(false, null);
						}
					}
                    catch (Exception ex)
					{

					}
                }
            }, string.Empty);
		}

		public void leaderBoardBP(bool isAsync, int start, int end, System.Action<bool, LeaderBoardBP> action)
		{
			// start and end become the p and l query values as given; for example, start 1 and end
			// 50 give ?p=1&l=50.
			string url = AppConfig.Instance.leaderBoardBP + "?p=" + start + "&l=" + end;
			string contentType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic, string.Empty);
            nativeAPIHandler.Get (url, contentType, headers, isAsync, (response) => {
                try
                {
					LeaderBoardBP data = JsonUtility.FromJson<LeaderBoardBP>(response);
                    if (data.status.Equals(200))
                    {
                        action(true, data);
                    }
                    else if (data.status.Equals(401))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                        action(false, null);
                    }
                    else if (data.status.Equals(426))
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status, response);
						action(false, null);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false, null);
					}
                }
                catch (Exception ex)
                {
					action(false, null);
                }
            }, string.Empty);
		}

		/// <summary>
		/// Same request shape as leaderBoardBP against a different base, but only the parse sits
		/// inside try. A parse failure makes one action(false, null) call and returns. Exceptions
		/// raised by CreateAlert or the callback leave the response lambda instead of causing a
		/// second callback.
		/// </summary>
		public void winperLeaderBoard(bool isAsync, int start, int end, System.Action<bool, LeaderBoardBP> action)
		{
			string url = AppConfig.Instance.winperLeaderBoard + "?p=" + start + "&l=" + end;
			string contentType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic, string.Empty);

            nativeAPIHandler.Get (url, contentType, headers, isAsync, (response) =>{
                LeaderBoardBP data = null;
                try
                {
					data = JsonUtility.FromJson<LeaderBoardBP>(response);
                }
                catch (Exception ex)
                {
					action(false, null);
					return;
                }
				if (data.status.Equals(200))
				{
					action(true, data);
				}
                else if (data.status.Equals(401))
                {
                    CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                    action(false, null);
                }
                else if (data.status.Equals(426))
				{
					CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status, response);
					action(false, null);
				}
				else
				{
					CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
					action(false, null);
				}
            }, string.Empty);
		}
        
/// <summary>
/// Posts the caller's pre-serialized body and, on 200, unpacks data.data into its cards and
/// pack_info for the callback, alongside the whole parsed response.
/// </summary>
public void freeBattlePack(bool isAsync, string body, System.Action<bool, List<Card>, PackDetail, PackPurchaseResponse> action)
		{
			string url = AppConfig.Instance.freeBattlePack;
            string contentType = "application/json";	
			string modelDataStr = body;
			var headers = GetHeaders(EHeaderType.Generic, modelDataStr);
            nativeAPIHandler.Post (url, modelDataStr, contentType, headers, isAsync, (response) => {
                try
                {
					PackPurchaseResponse data = JsonUtility.FromJson<PackPurchaseResponse>(response);
					// The server timestamp is stored for every successfully parsed response before
					// the status is checked, so failing statuses update it too.
					SetCurrentTimestamp(data.timestamp);
                    if (data.status.Equals(200))
                    {
                        action(true, data.data.cards, data.data.pack_info, data);
                    }
                    else if (data.status.Equals(400))
                    {
                        CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                        // Only the 400 case passes the parsed response as the fourth argument;
                        // 401, 426 and other statuses pass null for everything.
                        action(false, null, null, data);
                    }
                    else if (data.status.Equals(401))
                    {
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
                        action(false, null, null, null);
                    }
                    else if (data.status.Equals(426))
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status, response);
						action(false, null, null, null);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), data.message, data.status);
						action(false, null, null, null);
					}
                }
                catch (System.Exception ex)
                {
                    action(false, null, null, null);
                }
            });

		}

    }
}
