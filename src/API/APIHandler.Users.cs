/*
 * Builds request URLs for the user, social-graph, block and VIP-role endpoints and sends them
 * through nativeAPIHandler with headers from GetHeaders. Each request gets a response callback
 * that parses the body with JsonUtility, passes its timestamp to SetCurrentTimestamp, and then
 * branches on the status field inside the body, not on any transport status. Status 200 hands
 * parsed data to the caller's action. Every other status shows a localized "Warning" alert with
 * the server message and reports failure; a 426 also passes the raw response text to CreateAlert.
 * Any exception while parsing or branching falls into a catch that reports failure the same way,
 * so each request path ends in a call to action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;

namespace API
{
	public partial class APIHandler : MonoBehaviour
	{
		/// <summary>
		/// Fetches one page of users; timeStamp and limit go into the query as the strings given,
		/// so the caller controls paging by passing back the timestamp it got from the previous
		/// call.
		/// </summary>
		public void GetAllUsers(bool isAsync, string timeStamp, string limit, string searchKey,
			Action<bool, UserCountResponseModel, string, string> action)
		{
			// With timeStamp "0" and limit "20" this yields base + "/v2/users?t=0&l=20"; the
			// values are concatenated as given, with no escaping done in this method.
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/users?" + "t=" + timeStamp + "&l=" + limit;
			// The keyword parameter is added only for a non-null, non-empty searchKey, so an empty
			// search asks for the unfiltered list.
			if (!string.IsNullOrEmpty(searchKey))
				params1 = params1 + "&keyword=" + searchKey;

			string mimeType = "application/json";
			// Generic headers are built without a body argument, unlike the multipart calls below,
			// which pass the serialized user data.
			var headers = GetHeaders(EHeaderType.Generic);

				// The isAsync flag is forwarded unchanged to nativeAPIHandler; the lambda runs
				// whenever that call delivers the response string.
				nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
				{
					try
					{
						// The parsed model carries status, message, timestamp and data; the
						// branches below read only these fields.
						AllUsersResponseModel bookResponse =
							JsonUtility.FromJson<AllUsersResponseModel>(response);
						// The timestamp is recorded before the status is checked, so error
						// responses update it as well.
						SetCurrentTimestamp(bookResponse.timestamp);

						if (bookResponse.status.Equals(200))
						{
							// On success the server timestamp and the original searchKey are
							// echoed back, which lets the caller tell which query a late response
							// belongs to and where the next page starts.
							action(true, bookResponse.data, bookResponse.timestamp,searchKey);
						}
						else if (bookResponse.status.Equals(401))
						{

							// A 401 shows the server's message under a localized "Warning" title
							// along with the status code.
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
								bookResponse.status);
							// Failure always reports timestamp "0" and an empty key, so a caller
							// that stores the returned timestamp falls back to the first page.
							action(false, null, "0", string.Empty);
						}
						else if (bookResponse.status.Equals(426))
						{
							// Upgrade App 
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
								bookResponse.status, response);
							// Unlike the other error branches, the 426 alert also receives the
							// whole raw response text.
							action(false, null, "0", string.Empty);
						}
						else
						{
							// Any status not handled above, such as 400 or 500, ends here with the
							// same warning alert.
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
								bookResponse.status);
							action(false, null, "0", string.Empty);
						}
					}
					catch (Exception e)
					{
						// Reached when parsing throws or when any call in the try block throws; no
						// alert is shown on this path, only the failure callback.
						action(false, null, "0", string.Empty);
					}
				});
		}

		/// <summary>
		/// Fetches a page of blocked users; unlike GetAllUsers there is no search key and the
		/// result is only the list, without a count or timestamp.
		/// </summary>
		public void GetBlockedUsers(bool isAsync, string timeStamp, string limit,string pageNo,
			Action<bool, List<BlockedUserDetails>> action)
		{
			// All three parameters are always present, e.g. "t=0&l=20&p=1", even when a value is
			// empty.
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/blocked-list?" + "t=" + timeStamp + "&l=" + limit +"&p=" + pageNo;	
			
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					BlockedUserResponseModel bookResponse =
						JsonUtility.FromJson<BlockedUserResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						// Only data.list is passed on; if data were null this line would throw and
						// the catch would report failure instead.
						action(true, bookResponse.data.list);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null);
					}
				}
				catch (Exception e)
				{
					
					// Parse errors and exceptions report (false, null) without showing an alert.
					action(false, null);
				}
			});
		}

		/// <summary>
		/// Creates the user profile with a multipart POST: the userData fields and an optional file
		/// go in the form, and fileFormKey names the form field that carries the file.
		/// </summary>
		public void AddUserDetails(Dictionary<string, string> userData, FileInfo fileToUpload, string fileMimeType, string fileFormKey,
			bool isAsync, Action<bool> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser +"/v2/user";
			
			
			// The dictionary is serialized to JSON here only to give GetHeaders a body
			// representation; the multipart request itself receives the dictionary, not this
			// string.
			string jsonRequest = Json.Serialize(userData);
			var headers = GetHeaders(EHeaderType.Generic, jsonRequest);
			
			// Same endpoint as UpdateUserDetails and GetUserDetails; the HTTP verb (POST here)
			// selects the operation.
			nativeAPIHandler.MultipartPost(params1,userData, fileToUpload, fileMimeType, fileFormKey, headers, isAsync,
				response =>
				{
					try
					{
						UserResponseModel userResponse =
							JsonUtility.FromJson<UserResponseModel>(response);
						SetCurrentTimestamp(userResponse.timestamp);

						// Success reports only true; the parsed user data in the response is not
						// passed back.
						if (userResponse.status.Equals(200))
						{
							action(true);
						}
						else if (userResponse.status.Equals(400))
						{
							// Bad access token
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), userResponse.message,
								userResponse.status);
							// Unlike the list fetches, these write calls have a separate 400
							// branch, though it shows the same alert and result as the fallback
							// branch.
							action(false);
						}
						else if (userResponse.status.Equals(401))
						{
							// Invalid Signature
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), userResponse.message,
								userResponse.status);
							action(false);
						}
						else if (userResponse.status.Equals(426))
						{
							// Upgrade App 
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), userResponse.message,
								userResponse.status, response);
							action(false);
						}
						else
						{
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), userResponse.message,
								userResponse.status);
							action(false);
						}
					}
					catch (Exception e)
					{
						action(false);
					}
				});
		}

		/// <summary>
		/// Updates the profile at the same "/v2/user" endpoint as AddUserDetails, but with a
		/// multipart PUT; headers are derived from the same serialized dictionary.
		/// </summary>
		public void UpdateUserDetails(Dictionary<string, string> userData, FileInfo fileToUpload, string fileMimeType, string fileFormKey,
			bool isAsync, Action<bool> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser +"/v2/user";
			
			string jsonRequest = Json.Serialize(userData);
			var headers = GetHeaders(EHeaderType.Generic, jsonRequest);
			
			// The file and form key are forwarded exactly as in AddUserDetails, so the same field
			// names apply to both calls.
			nativeAPIHandler.MultipartPut(params1,userData, fileToUpload, fileMimeType, fileFormKey, headers, isAsync,
				response =>
				{
					try
					{
						// Parsed as BaseResponse because only status, message and timestamp are
						// read here.
						BaseResponse userResponse =
							JsonUtility.FromJson<BaseResponse>(response);
						SetCurrentTimestamp(userResponse.timestamp);

						if (userResponse.status.Equals(200))
						{

							action(true);

						}
						else if (userResponse.status.Equals(400))
						{
							// Bad access token
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), userResponse.message,
								userResponse.status);
							action(false);
						}
						else if (userResponse.status.Equals(401))
						{
							// Invalid Signature
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), userResponse.message,
								userResponse.status);
							action(false);
						}
						else if (userResponse.status.Equals(426))
						{
							// Upgrade App 
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), userResponse.message,
								userResponse.status, response);
							action(false);
						}
						else
						{
							CreateAlert(LocalizationManager.Instance.GetText("Warning"), userResponse.message,
								userResponse.status);
							action(false);
						}
					}
					catch (Exception e)
					{
						action(false);
					}
				});
		}

		/// <summary>
		/// Loads the signed-in user's own profile with a GET on the same path the add and update
		/// calls write to; no user id is sent.
		/// </summary>
		public void GetUserDetails(bool isAsync,Action<bool, UserDetailsResponseModel> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user";	
			
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					UserResponseModel bookResponse =
						JsonUtility.FromJson<UserResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						// Success passes bookResponse.data directly as the caller's
						// UserDetailsResponseModel.
						action(true, bookResponse.data);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null);
					}
				}
				catch (Exception e)
				{
					
					action(false, null);
				}
			});
		}

		/// <summary>
		/// Searches all users and returns the matching list plus the server's total count for
		/// paging; failures return null and a count of 0.
		/// </summary>
		public void SearchForUsers(string _SearchString, bool isAsync,string pageno,string limit,
			Action<bool, List<UserDetailsResponseModel>,int> action)
		{
			// pageno is sent as t, the paging position of GetAllUsers, and keyword is always
			// appended, even when _SearchString is empty, whereas GetAllUsers drops it.
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/users?" + "t=" + pageno + "&l=" + limit + "&keyword=" + _SearchString;	
			
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					AllUsersResponseModel bookResponse =
						JsonUtility.FromJson<AllUsersResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						// data.count is the total reported by the server, not the size of this
						// page, so a caller can work out how many pages remain.
						action(true, bookResponse.data.list,bookResponse.data.count);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null,0);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0);
					}
				}
				catch (Exception e)
				{
					
					action(false, null,0);
				}
			});
		}
		
		/// <summary>
		/// Searches the current user's friends, paged by page number rather than the timestamp used
		/// for the all-users list.
		/// </summary>
		public void SearchForFriends(string _SearchString, bool isAsync,string pageno,string limit,
			Action<bool, List<UserDetailsResponseModel>,int> action)
		{
			// The keyword is always appended, so an empty _SearchString sends "&keyword=" with no
			// value; GetFriendsList drops the parameter in that case.
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/friends?" +"p=" + pageno + "&l=" + limit + "&keyword=" + _SearchString;	
			
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					AllUsersResponseModel bookResponse =
						JsonUtility.FromJson<AllUsersResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						action(true, bookResponse.data.list,bookResponse.data.count);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null,0);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0);
					}
				}
				catch (Exception e)
				{
					
					action(false, null,0);
				}
			});
		}

		/// <summary>
		/// Same request and result handling as SearchForFriends, but against the followers list.
		/// </summary>
		public void SearchForFollowers(string _SearchString, bool isAsync, string pageno, string limit,
			Action<bool, List<UserDetailsResponseModel>,int> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/followers?" +"p=" + pageno + "&l=" + limit + "&keyword=" + _SearchString;	
			
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					AllUsersResponseModel bookResponse =
						JsonUtility.FromJson<AllUsersResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						action(true, bookResponse.data.list,bookResponse.data.count);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null,0);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0);
					}
				}
				catch (Exception e)
				{
					
					action(false, null,0);
				}
			});
		}

		/// <summary>
		/// Same pattern against the "followings" path; the spelling of that path segment is what is
		/// sent to the server.
		/// </summary>
		public void SearchForFollowing(string _SearchString, bool isAsync,string pageno,string limit,
			Action<bool, List<UserDetailsResponseModel>,int> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/followings?" +"p=" + pageno + "&l=" + limit + "&keyword=" + _SearchString;	
			
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					AllUsersResponseModel bookResponse =
						JsonUtility.FromJson<AllUsersResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						action(true, bookResponse.data.list,bookResponse.data.count);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null,0);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0);
					}
				}
				catch (Exception e)
				{
					
					action(false, null,0);
				}
			});
		}

		/// <summary>
		/// Pages through friends with an optional filter; the searchKey is echoed back on success
		/// so the caller can ignore results from an outdated query.
		/// </summary>
		public void GetFriendsList(bool isAsync,string pageno,string limit,string searchKey,
			Action<bool, List<UserDetailsResponseModel>,int,string> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/friends?" +"p=" + pageno + "&l=" + limit;	
			// Here the keyword is added only for a non-empty key, so an empty search lists every
			// friend.
			if (!string.IsNullOrEmpty(searchKey))
				params1 = params1 + "&keyword=" + searchKey;
			
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					AllUsersResponseModel bookResponse =
						JsonUtility.FromJson<AllUsersResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						// Returns the page, the server's total count and the same searchKey that
						// built the request.
						action(true, bookResponse.data.list,bookResponse.data.count,searchKey);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						// Failure results carry zero count and an empty key, which a caller cannot
						// match against a non-empty search it issued.
						action(false, null,0,string.Empty);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null,0,string.Empty);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0,string.Empty);
					}
				}
				catch (Exception e)
				{
					
					action(false, null,0,string.Empty);
				}
			});
		}

		/// <summary>
		/// Followers counterpart of GetFriendsList, with the same optional keyword and echoed
		/// searchKey.
		/// </summary>
		public void GetFollowersList(bool isAsync,string pageno,string limit,string searchKey,
			Action<bool, List<UserDetailsResponseModel>,int,string> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/followers?" +"p=" + pageno + "&l=" + limit;	
			if (!string.IsNullOrEmpty(searchKey))
				params1 = params1 + "&keyword=" + searchKey;

			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					AllUsersResponseModel bookResponse =
						JsonUtility.FromJson<AllUsersResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						action(true, bookResponse.data.list,bookResponse.data.count,searchKey);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0,string.Empty);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null,0,string.Empty);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0,string.Empty);
					}
				}
				catch (Exception e)
				{
					
					action(false, null,0,string.Empty);
				}
			});
		}
		
		/// <summary>
		/// Followings counterpart of GetFriendsList, using the same query layout and result shape.
		/// </summary>
		public void GetFollowingList(bool isAsync,string pageno,string limit,string searchKey,
			Action<bool, List<UserDetailsResponseModel>,int,string> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/followings?" +"p=" + pageno + "&l=" + limit;	
			if (!string.IsNullOrEmpty(searchKey))
				params1 = params1 + "&keyword=" + searchKey;
			
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					AllUsersResponseModel bookResponse =
						JsonUtility.FromJson<AllUsersResponseModel>(response);
					SetCurrentTimestamp(bookResponse.timestamp);
					if (bookResponse.status.Equals(200))
					{
						action(true, bookResponse.data.list,bookResponse.data.count,searchKey);
					}
					else if (bookResponse.status.Equals(401))
					{

						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0,string.Empty);

					}
					else if (bookResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status, response);
						action(false, null,0,string.Empty);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), bookResponse.message,
							bookResponse.status);
						action(false, null,0,string.Empty);
					}
				}
				catch (Exception e)
				{
					
					action(false, null,0,string.Empty);
				}
			});
		}

		/// <summary>
		/// Unfollows the given user by embedding _UserID in the path; success is reported as a bare
		/// true with no data.
		/// </summary>
		public void UnfollowUser(string _UserID,bool isAsync, Action<bool> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/" + _UserID + "/unFollow";
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			// Sent as a PUT with an empty body; the user id in the path is the only input.
			nativeAPIHandler.Put(params1, string.Empty, mimeType, headers, isAsync, response =>
			{
				try
				{
					BaseResponse adBaseResponse =
						JsonUtility.FromJson<BaseResponse>(response);
					SetCurrentTimestamp(adBaseResponse.timestamp);
					if (adBaseResponse.status.Equals(200))
					{
						action(true);
					}
					else if (adBaseResponse.status.Equals(400))
					{
						// Bad access token
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
					else if (adBaseResponse.status.Equals(401))
					{
						// Invalid Signature
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
					else if (adBaseResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status, response);
						action(false);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
				}
				catch (Exception e)
				{
					action(false);
				}
			});
		}

		/// <summary>
		/// Follow uses the v3 path while unfollow uses v2, so the two calls must be changed
		/// separately if the server paths move.
		/// </summary>
		public void FollowUser(string _UserID,bool isAsync, Action<bool> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v3/user/" + _UserID + "/follow";
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			// Sent as a POST with an empty body.
			nativeAPIHandler.Post(params1, string.Empty, mimeType, headers, isAsync, response =>
			{
				try
				{
					BaseResponse adBaseResponse =
						JsonUtility.FromJson<BaseResponse>(response);
					SetCurrentTimestamp(adBaseResponse.timestamp);
					if (adBaseResponse.status.Equals(200))
					{
						action(true);
					}
					else if (adBaseResponse.status.Equals(400))
					{
						// Bad access token
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
					else if (adBaseResponse.status.Equals(401))
					{
						// Invalid Signature
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
					else if (adBaseResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status, response);
						action(false);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
				}
				catch (Exception e)
				{
					action(false);
				}
			});
		}

		/// <summary>
		/// Looks up another user's profile by id; the callback gets the profile or null, since
		/// there is no separate success flag.
		/// </summary>
		public void GetUserForId(string _UserID,bool isAsync, Action<UserDetailsResponseModel> action)
		{
			// The id goes in the query string as "?id=" plus _UserID, unescaped, rather than in
			// the path as the follow and block calls do.
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/details" + "?id=" + _UserID;
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					OtherUserResponseModel adBaseResponse =
						JsonUtility.FromJson<OtherUserResponseModel>(response);
					SetCurrentTimestamp(adBaseResponse.timestamp);
					if (adBaseResponse.status.Equals(200))
					{
						// The response data is an array and only its first element is used; an
						// empty array throws here and the catch delivers null.
						action(adBaseResponse.data[0]);
					}
					else if (adBaseResponse.status.Equals(400))
					{
						// Bad access token
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						// Every failure path, including the catch, reports null, so callers must
						// check for null before using the result.
						action(null);
					}
					else if (adBaseResponse.status.Equals(401))
					{
						// Invalid Signature
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(null);
					}
					else if (adBaseResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status, response);
						action(null);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(null);
					}
				}
				catch (Exception e)
				{
					action(null);
				}
			});
		}
		
		/// <summary>
		/// Blocks a user with an empty-bodied POST to the id-specific block path.
		/// </summary>
		public void BlockUser(string _UserID,bool isAsync, Action<bool> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/" + _UserID + "/block";
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Post(params1, string.Empty, mimeType, headers, isAsync, response =>
			{
				try
				{
					BaseResponse adBaseResponse =
						JsonUtility.FromJson<BaseResponse>(response);
					SetCurrentTimestamp(adBaseResponse.timestamp);
					if (adBaseResponse.status.Equals(200))
					{
						action(true);
					}
					else if (adBaseResponse.status.Equals(400))
					{
						// Bad access token
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
					else if (adBaseResponse.status.Equals(401))
					{
						// Invalid Signature
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
					else if (adBaseResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status, response);
						action(false);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
				}
				catch (Exception e)
				{
					action(false);
				}
			});
		}
		/// <summary>
		/// Unblocks a user with a DELETE, the opposite verb to the POST used by BlockUser on the
		/// sibling path.
		/// </summary>
		public void UnBlockUser(string _UserID,bool isAsync, Action<bool> action)
		{
			string params1 = AppConfig.Instance.remoteConfigURLForUser + "/v2/user/" + _UserID + "/unblock";
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			// The body argument is an empty string, as with the other id-only actions.
			nativeAPIHandler.Delete(params1, string.Empty, mimeType, headers, isAsync, response =>
			{
				try
				{
					BaseResponse adBaseResponse =
						JsonUtility.FromJson<BaseResponse>(response);
					SetCurrentTimestamp(adBaseResponse.timestamp);
					if (adBaseResponse.status.Equals(200))
					{
						// This is the only success branch in this set of methods that shows an
						// alert, using the localized "Success" title and the server message.
						CreateAlert(LocalizationManager.Instance.GetText("Success"), adBaseResponse.message,
							adBaseResponse.status);
						action(true);
					}
					else if (adBaseResponse.status.Equals(400))
					{
						// Bad access token
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
					else if (adBaseResponse.status.Equals(401))
					{
						// Invalid Signature
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
					else if (adBaseResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status, response);
						action(false);
					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), adBaseResponse.message,
							adBaseResponse.status);
						action(false);
					}
				}
				catch (Exception e)
				{
					action(false);
				}
			});
		}

		// Check users VIP status
		public void GetUserVIPStatus(bool isAsync, Action<bool,UserVIPResponseData> action)
		{
			// Uses the purchase-with-coin base URL instead of the user base URL shared by the
			// other methods.
			string params1 = AppConfig.Instance.remoteConfigURLForPurchaseWithCoin + "/user_role";
			string mimeType = "application/json";
			var headers = GetHeaders(EHeaderType.Generic);

			nativeAPIHandler.Get(params1, mimeType, headers, isAsync, response =>
			{
				try
				{
					UserVIPResponseModel userVIPResponse = JsonUtility.FromJson<UserVIPResponseModel>(response);
					
					SetCurrentTimestamp(userVIPResponse.timestamp);
					if (userVIPResponse.status.Equals(200))
					{
						// An empty role list still counts as success and yields a
						// default-constructed UserVIPResponseData, so callers get an object rather
						// than null whenever the first argument is true.
						if (userVIPResponse.data.Count == 0)
						{
							action(true, new UserVIPResponseData());
						}
						else
						{
							// With one or more entries only the first is used; any further entries
							// are ignored.
							action(true, userVIPResponse.data[0]);
						}

					}
					else if (userVIPResponse.status.Equals(400))
					{
						// Bad access token
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), userVIPResponse.message,
							userVIPResponse.status);
						action(false, null);
					}
					else if (userVIPResponse.status.Equals(401))
					{
						// Invalid Signature
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), userVIPResponse.message,
							userVIPResponse.status);
						action(false, null);
					}

					else if (userVIPResponse.status.Equals(426))
					{
						// Upgrade App 
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), userVIPResponse.message,
							userVIPResponse.status, response);
						action(false, null);

					}
					else
					{
						CreateAlert(LocalizationManager.Instance.GetText("Warning"), userVIPResponse.message,
							userVIPResponse.status);
						action(false, null);
					}
				}
				catch (Exception e)
				{
					
					// Parse errors and exceptions, including a null data list reaching the Count
					// check, report (false, null).
					action(false, null);
				}
			});
		}
	}
}
