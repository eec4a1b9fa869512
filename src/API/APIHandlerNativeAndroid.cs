// The game's HTTP transport under APIHandler: each asynchronous call is a UnityWebRequest run on this
// component's coroutines, a call with isAsync false is waited for, and the callback gets the reply's
// text (empty when no reply came) on the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The content types the API calls send.
/// </summary>
public static class WebRequestContentType
{
	public const string JSON = "application/json";
}

/// <summary>
/// The status codes that the replies carry in their "status" field. They are ints, so that
/// status.Equals(HTTPResponseCodes.OK) compares equal values.
/// </summary>
public static class HTTPResponseCodes
{
	public const int OK = 200;
	public const int BAD_REQUEST = 400;
	public const int UNAUTHORIZED = 401;
	public const int UPGRADE_REQUIRED = 426;
}

/// <summary>
/// Sends the API handler's requests. An asynchronous call answers on a later frame, through a
/// coroutine of this component; one with isAsync false answers before it returns. An HTTP error status still hands on the reply's body (the server's JSON status and
/// message); a request that got no reply hands on an empty string, which the callers' parsing
/// treats as a failure.
/// </summary>
public class APIHandlerNativeAndroid : MonoBehaviour
{
	/// <summary>
	/// A non-empty queryParam is escaped and appended to the url, which then ends in "?q=" or the
	/// like.
	/// </summary>
	public void Get (string url, string contentType, Dictionary<string, string> headers, bool isAsync, Action<string> onSuccess, string queryParam = "")
	{
		if (!string.IsNullOrEmpty (queryParam)) {
			url += Uri.EscapeDataString (queryParam);
		}
		Send (UnityWebRequest.kHttpVerbGET, url, null, contentType, headers, isAsync, onSuccess);
	}

	public void Post (string url, string body, string contentType, Dictionary<string, string> headers, bool isAsync, Action<string> onSuccess)
	{
		Send (UnityWebRequest.kHttpVerbPOST, url, Encoding.UTF8.GetBytes (body ?? string.Empty), contentType, headers, isAsync, onSuccess);
	}

	public void Put (string url, string body, string contentType, Dictionary<string, string> headers, bool isAsync, Action<string> onSuccess)
	{
		Send (UnityWebRequest.kHttpVerbPUT, url, Encoding.UTF8.GetBytes (body ?? string.Empty), contentType, headers, isAsync, onSuccess);
	}

	/// <summary>
	/// A DELETE carries a body only when one is given.
	/// </summary>
	public void Delete (string url, string body, string contentType, Dictionary<string, string> headers, bool isAsync, Action<string> onSuccess)
	{
		byte[] data = string.IsNullOrEmpty (body) ? null : Encoding.UTF8.GetBytes (body);
		Send (UnityWebRequest.kHttpVerbDELETE, url, data, contentType, headers, isAsync, onSuccess);
	}

	/// <summary>
	/// Sends the fields as a multipart form, with the file (when given and present) under
	/// fileFormKey.
	/// </summary>
	public void MultipartPost (string url, Dictionary<string, string> fields, FileInfo file, string fileMimeType, string fileFormKey,
		Dictionary<string, string> headers, bool isAsync, Action<string> onSuccess)
	{
		SendForm (UnityWebRequest.kHttpVerbPOST, url, fields, file, fileMimeType, fileFormKey, headers, onSuccess);
	}

	public void MultipartPut (string url, Dictionary<string, string> fields, FileInfo file, string fileMimeType, string fileFormKey,
		Dictionary<string, string> headers, bool isAsync, Action<string> onSuccess)
	{
		SendForm (UnityWebRequest.kHttpVerbPUT, url, fields, file, fileMimeType, fileFormKey, headers, onSuccess);
	}

	void SendForm (string method, string url, Dictionary<string, string> fields, FileInfo file, string fileMimeType, string fileFormKey,
		Dictionary<string, string> headers, Action<string> onSuccess)
	{
		WWWForm form = new WWWForm ();
		if (fields != null) {
			foreach (KeyValuePair<string, string> field in fields) {
				form.AddField (field.Key, field.Value);
			}
		}
		if (file != null && file.Exists) {
			string key = string.IsNullOrEmpty (fileFormKey) ? "file" : fileFormKey;
			string mimeType = string.IsNullOrEmpty (fileMimeType) ? null : fileMimeType;
			form.AddBinaryData (key, File.ReadAllBytes (file.FullName), file.Name, mimeType);
		}
		Send (method, url, form.data, form.headers ["Content-Type"], headers, true, onSuccess);
	}

	void Send (string method, string url, byte[] body, string contentType, Dictionary<string, string> headers, bool isAsync, Action<string> onSuccess)
	{
		if (!isAsync) {
			string reply = SendNow (method, url, body, contentType, headers);
			if (onSuccess != null) {
				onSuccess (reply);
			}
			return;
		}
		UploadHandler upload = body == null ? null : new UploadHandlerRaw (body);
		UnityWebRequest request = new UnityWebRequest (url, method, new DownloadHandlerBuffer (), upload);
		if (body != null && !string.IsNullOrEmpty (contentType)) {
			request.SetRequestHeader ("Content-Type", contentType);
		}
		if (headers != null) {
			foreach (KeyValuePair<string, string> header in headers) {
				request.SetRequestHeader (header.Key, header.Value);
			}
		}
		StartCoroutine (Run (request, onSuccess));
	}

	static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient ();

	/// <summary>
	/// A call that is not asynchronous blocks until its reply has come, and its callback runs before
	/// the call returns: the callers read what it set right after the call.
	/// </summary>
	static string SendNow (string method, string url, byte[] body, string contentType, Dictionary<string, string> headers)
	{
		try {
			var message = new System.Net.Http.HttpRequestMessage (new System.Net.Http.HttpMethod (method), url);
			message.Content = new System.Net.Http.ByteArrayContent (body ?? new byte[0]);
			if (body != null && !string.IsNullOrEmpty (contentType)) {
				message.Content.Headers.TryAddWithoutValidation ("Content-Type", contentType);
			}
			if (headers != null) {
				foreach (KeyValuePair<string, string> header in headers) {
					if (!message.Headers.TryAddWithoutValidation (header.Key, header.Value)) {
						message.Content.Headers.Remove (header.Key);
						message.Content.Headers.TryAddWithoutValidation (header.Key, header.Value);
					}
				}
			}
			using (var response = client.Send (message)) {
				return new StreamReader (response.Content.ReadAsStream ()).ReadToEnd ();
			}
		} catch (Exception e) when (e is System.Net.Http.HttpRequestException || e is InvalidOperationException || e is UriFormatException || e is OperationCanceledException) {
			Debug.LogWarning (method + " " + url + ": " + e.Message);
			return string.Empty;
		}
	}

	IEnumerator Run (UnityWebRequest request, Action<string> onSuccess)
	{
		yield return request.SendWebRequest ();

		string response = string.Empty;
		if (request.isNetworkError) {
			Debug.LogWarning (request.method + " " + request.url + ": " + request.error);
		} else {
			response = request.downloadHandler.text;
		}
		request.Dispose ();

		if (onSuccess != null) {
			onSuccess (response);
		}
	}
}
