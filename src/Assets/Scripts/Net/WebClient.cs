/*
 * Wraps the game's HTTP API as a lazily created singleton component that builds endpoint URLs from
 * a base address plus the stored device id and token, sends them with Unity's WWW, and reports
 * results through success and error callbacks. Initialize loads the id and token from PlayerPrefs.
 * Register writes new ones there and into the fields that every later URL reads, while
 * TransferData writes them to PlayerPrefs only. Each request runs as a coroutine through
 * HttpRequest, which turns a failed response into one error string via HandleWebError. Separately,
 * Send keeps a list of WebRequest objects and starts queued ones in turn as earlier ones succeed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Oblarel.Triangle.Data.Json;
using Oblarel.Triangle.Models;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Net
{
	/// <summary>
	/// Derives from MonoBehaviour so that StartCoroutine is available to run the HTTP coroutines;
	/// Instance creates the host GameObject on first use.
	/// </summary>
	public class WebClient : MonoBehaviour
	{
		public enum Status
		{
			Unauthenticated,
			Authenticated
		}
		
		/// <summary>
		/// Backing field for Instance; assigned on the first access and reused by every access
		/// after that.
		/// </summary>
		private static WebClient _instance;

		/// <summary>
		/// Initialize sets this to Unauthenticated, and only a successful Login sets it to
		/// Authenticated.
		/// </summary>
		public Status status;

		[SerializeField]
		private string _uniqueId;

		
		public bool IsAuthenticated
		{
			get { return this.status == Status.Authenticated; }
		}

		public static string UniqueId
		{
			get { return Instance._uniqueId; }
		}

		[SerializeField]
		private string _token;

		public static string Token
		{
			get { return Instance._token; }
		}

		[SerializeField]
		private List<WebRequest> _requests;

		/// <summary>
		/// Compares both the id and the token against string.Empty; either one being empty counts
		/// as not registered, which is the state Initialize leaves when PlayerPrefs holds no saved
		/// values.
		/// </summary>
		public bool IsRegistered
		{
			get {
				if (string.Equals(_uniqueId, string.Empty))
					return false;
				if (string.Equals(_token, string.Empty))
					return false;
				
				return true;
			}
		}
		
		
		[SerializeField]
		private string _subdomain = "https://game-api.example/";
		
		public static string Subdomain {
			get { return Instance._subdomain; }
		}

		/// <summary>
		/// Send treats a request whose status is Continue as queued and not yet started.
		/// </summary>
		public static bool HasRequest
		{
			get { return Instance._requests.Exists(r => r.statusCode == WebRequest.StatusCode.Continue); }
		}

		/// <summary>
		/// Send treats a request whose status is Accepted as in flight, and starts nothing new
		/// while one exists.
		/// </summary>
		public static bool IsBusy
		{
			get { return Instance._requests.Exists(r => r.statusCode == WebRequest.StatusCode.Accepted); }
		}
		
		/// <summary>
		/// Queues a request and runs queued requests one at a time. For example, A is sent while
		/// idle and begins; B is sent while A is Accepted and waits as Continue; when A succeeds it
		/// is closed and removed, and the first Continue request found, here B, begins.
		/// </summary>
		public static void Send(WebRequest request)
		{
			Debug.LogFormat("[WebClient] Send {0}.", request.name);
			// Uses += so any success handlers the caller attached still run; closing first removes
			// this request from the list before the next one is looked up.
			request.onSucceed += () =>
			{
				request.Close();

				if (HasRequest)
					Instance._requests.Find(r => r.statusCode == WebRequest.StatusCode.Continue).Begin();
			};
			
			Instance._requests.Add(request);

			// Uses plain assignment, so this replaces any onClosed handler already set on the
			// request.
			request.onClosed = () =>
			{
				Instance._requests.Remove(request);
			};

			// Starts the first queued request in list order, which is not necessarily the one just
			// added.
			if (!IsBusy)
				Instance._requests.Find(r => r.statusCode == WebRequest.StatusCode.Continue).Begin();
		}
		
		/// <summary>
		/// AddComponent runs Awake on the new component, so _requests already exists when the
		/// instance is returned.
		/// </summary>
		public static WebClient Instance
		{
			get {
				if (_instance == null)
				{
					GameObject go = new GameObject("WebClient (Singleton)");
					_instance = go.AddComponent<WebClient>();
				}

				return _instance;
			} 
		}

		/// <summary>
		/// Replaces any serialized list with an empty one, so the queue always starts empty.
		/// </summary>
		private void Awake()
		{
			_requests = new List<WebRequest>();
		}

		/// <summary>
		/// Must run before the calls that build URLs from the id and token; otherwise those use
		/// whatever values were serialized on the component.
		/// </summary>
		public void Initialize()
		{
			Debug.Log("[WebClient] Initialized.");

			status = Status.Unauthenticated;
			
			_uniqueId = PlayerPrefs.GetString("UniqueID", string.Empty);
			_token = PlayerPrefs.GetString("Token", string.Empty);
		}
		
		/// <summary>
		/// Fetches the device record using the stored id and token. On success it marks the client
		/// Authenticated and fills a new UserData from the response. On error the status is left as
		/// it was.
		/// </summary>
		public void Login(Action<UserData> onSuccess, Action<string> onError)
		{
			Debug.LogFormat("Login: {0} (UniqueID)", _uniqueId);
		
			string url = _subdomain;
			url += string.Format("api/devices/{0}?token={1}", _uniqueId, _token);
			
			WWW www = new WWW(url);
			StartCoroutine(HttpRequest(www, (string json) => {
				Debug.Log(json);
				status = Status.Authenticated;
				
				UserData userData = new UserData();
				userData.FromJsonOverwrite(json);
				
				if (onSuccess != null)
					onSuccess.Invoke(userData);
			}, (string error) => {
				if (onError != null)
					onError.Invoke(error);
			}));
		}

		#region Daily Reward

		/// <summary>
		/// Passes the raw response JSON to the caller without parsing it. The logged URL leaves out
		/// the token.
		/// </summary>
		public void GetDailyReward(Action<string> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			url += string.Format("api/devices/{0}/listdailyreward?token={1}", _uniqueId, _token);

			WWW www = new WWW(url);
			Debug.Log(_subdomain + string.Format("api/devices/{0}/listdailyreward", _uniqueId));
			StartCoroutine(HttpRequest(www, (string _json)=>
			{
				Debug.Log(_json);
				if (_onSuccess != null)
					_onSuccess.Invoke(_json);
			}, (string _error) =>
			{
				if (_onError != null)
				{
					Debug.LogWarning(_error);
					_onError.Invoke(_error);
				}
			}));
		}

		#endregion

		#region Theme

		/// <summary>
		/// Needs no device credentials. The response is parsed only when a success callback is
		/// supplied.
		/// </summary>
		public void GetThemes(Action<JsonArray<Theme>> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			url += string.Format("api/themes");

			WWW www = new WWW(url);
			StartCoroutine(HttpRequest(www, (string _json) =>
			{
				if (_onSuccess != null)
				{
					JsonArray<Theme> themes = JsonUtility.FromJson<JsonArray<Theme>>(_json);
					_onSuccess.Invoke(themes);
				}
					
			}, (string _error) =>
			{
				if (_onError != null)
				{
					Debug.LogWarning(_error);
					_onError.Invoke(_error);
				}
			}));
		}

		/// <summary>
		/// Sends the token and device id in the form body, which makes WWW issue a POST. Both
		/// callbacks are called without a null check, so callers pass non-null delegates.
		/// </summary>
		public void BuyTheme(string _themeId, Action<UserData> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			url += string.Format("api/themes/{0}", _themeId);
			WWWForm form = new WWWForm();
			form.AddField("token", _token);
			form.AddField("deviceId", _uniqueId);
			WWW www = new WWW(url, form);
			
			StartCoroutine(HttpRequest(www, (string _json) =>
			{
				Debug.Log(_json);
				
				UserData _userData = new UserData();
				_userData.FromJsonOverwrite(_json);
				_onSuccess.Invoke(_userData);
			}, (string _error) =>
			{
				_onError.Invoke(_error);
			}));
		}

		/// <summary>
		/// Same purchase flow as BuyTheme, but for a single theme component id.
		/// </summary>
		public void BuyComponent(string _componentId, Action<UserData> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			url += string.Format("api/theme_components/{0}", _componentId);
			WWWForm form = new WWWForm();
			form.AddField("token", _token);
			form.AddField("deviceId", _uniqueId);
			WWW www = new WWW(url, form);
			
			StartCoroutine(HttpRequest(www, (string _json) =>
			{
				Debug.Log(_json);
				
				UserData _userData = new UserData();
				_userData.FromJsonOverwrite(_json);
				_onSuccess.Invoke(_userData);
			}, (string _error) =>
			{
				_onError.Invoke(_error);
			}));
		}
		#endregion

		#region Data Transfer

		/// <summary>
		/// Parses the response into a TransferPassword only when a success callback is given.
		/// </summary>
		public void GetTransferPassword(Action<TransferPassword> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			url += string.Format("api/devices/{0}/password?token={1}", _uniqueId, _token);
			
			WWW www = new WWW(url);
			StartCoroutine(HttpRequest(www, (string _json) => {
				if (_onSuccess != null)
				{
					TransferPassword password = JsonUtility.FromJson<TransferPassword>(_json);
					_onSuccess.Invoke(password);
				}
			}, (string _error) => {
				if (_onError != null)
				{
					Debug.LogWarning(_error);
					_onError.Invoke(_error);
				}
			}));
		}

		/// <summary>
		/// Posts the account number and password of another account. On success the returned id and
		/// token are saved to PlayerPrefs but not to _uniqueId and _token, so later calls keep
		/// using the old pair until Initialize reloads them. The save sits inside the _onSuccess
		/// null check, so passing null skips it.
		/// </summary>
		public void TransferData(string _accountNumber,string _password, Action _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			url += string.Format("api/devices/{0}/transfer?token={1}", _uniqueId, _token);
			WWWForm form = new WWWForm();
			form.AddField("accountNo", _accountNumber);
			form.AddField("password", _password);
			
			WWW www = new WWW(url, form);
			StartCoroutine(HttpRequest(www, (string _json) =>
			{
				if (_onSuccess != null)
				{
					Debug.Log(_json);
					UserData userData = new UserData();
					userData.FromJsonOverwrite(_json);
					
					PlayerPrefs.SetString("UniqueID", userData.uniqueId);
					PlayerPrefs.SetString("Token", userData.token);
					_onSuccess.Invoke();
				}
			}, (string _error) =>
			{
				if (_onError != null)
				{
					_onError.Invoke(_error);
				}
			}));
		}
		
		
		#endregion
		

		/// <summary>
		/// Registers this device with its hardware id, device type and platform, and always sends
		/// the username "GUEST". On success the returned id and token go into both PlayerPrefs and
		/// the fields, so the next call can use them without calling Initialize again. The status
		/// is not changed.
		/// </summary>
		public void Register(Action<UserData> _onSuccess, Action<string> _onError)
		{
			string deviceId = SystemInfo.deviceUniqueIdentifier;
			string deviceType = SystemInfo.deviceType.ToString();
			string deviceOS = Application.platform.ToString();
			string username = "GUEST";

			string message = "Register: " + deviceId + " (DeviceID) | " + deviceType + " (DeviceType) | " + deviceOS + " (DeviceOS) | " + username + " (Username)";
			Debug.Log(message);
	
			string url = _subdomain;
			url += "api/devices";
			
			WWWForm form = new WWWForm();
			form.AddField("deviceId", deviceId);
			form.AddField("deviceType", deviceType);
			form.AddField("deviceOS", deviceOS);
			form.AddField("username", username);
			
			WWW www = new WWW(url, form);
			StartCoroutine(HttpRequest(www, (string _json) => {
				UserData userData = new UserData();
				userData.FromJsonOverwrite(_json);
				PlayerPrefs.SetString("UniqueID", userData.uniqueId);
				PlayerPrefs.SetString("Token", userData.token);
				this._uniqueId = userData.uniqueId;
				this._token = userData.token;
				if (_onSuccess != null)
					_onSuccess.Invoke(userData);
			}, (string _error) => {
				if (_onError != null)
					_onError.Invoke(_error);
			}));
		}

		/// <summary>
		/// Weekly and Daily choose their own endpoints, and every other period falls through to the
		/// all-time list. The response is read as a SimpleJSON array and each element fills a new
		/// UserData; for example, a three-element array gives a result array of length 3.
		/// </summary>
		public void GetTopUsers(Period _period, Action<UserData[]> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			switch (_period)
			{
				case Period.Weekly:
					url += "api/devices/weeklytop50";
					break;
				case Period.Daily:
					url += "api/devices/dailytop50";
					break;
				default:
					url += "api/devices/top50";
					break;
			}

			WWW www = new WWW(url);
			StartCoroutine(HttpRequest(www, (string _json) => {
				Debug.Log(_json);
				JSONArray jsonArray = JSON.Parse(_json).AsArray;
				UserData[] users = new UserData[jsonArray.Count];
				for (int index = 0; index < jsonArray.Count; index++)
				{
					UserData userData = new UserData();
					userData.FromJsonOverwrite(jsonArray[index]);
					users[index] = userData;
				}
				if (_onSuccess != null)
					_onSuccess.Invoke(users);
			}, (string _error) => {
				if (_onError != null)
					_onError.Invoke(_error);
			}));
		}

		/// <summary>
		/// Same parsing as GetTopUsers, but the endpoints are per device and carry the token,
		/// returning the ranks around this player.
		/// </summary>
		public void GetNearbyUsers(Period _period, Action<UserData[]> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			switch (_period)
			{
				case Period.Weekly:
					url += string.Format("api/devices/{0}/weeklyrank?token={1}", _uniqueId, _token);
					break;
				case Period.Daily:
					url += string.Format("api/devices/{0}/dailyrank?token={1}", _uniqueId, _token);
					break;
				default:
					url += string.Format("api/devices/{0}/rank?token={1}", _uniqueId, _token);
					break;
			}
			
			WWW www = new WWW(url);
			StartCoroutine(HttpRequest(www, (string _json) => {
				JSONArray jsonArray = JSON.Parse(_json).AsArray;
				UserData[] users = new UserData[jsonArray.Count];
				for (int index = 0; index < jsonArray.Count; index++)
				{
					UserData userData = new UserData();
					userData.FromJsonOverwrite(jsonArray[index]);
					users[index] = userData;
				}
				if (_onSuccess != null)
					_onSuccess.Invoke(users);
			}, (string _error) => {
				if (_onError != null)
					_onError.Invoke(_error);
			}));
		}

		/// <summary>
		/// Only Monthly is told apart here; every other period, Weekly and Daily included, requests
		/// the all-time ranking.
		/// </summary>
		public void GetTopVisualComponents(Period _period, Action<CustomComponent[]> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;

			switch (_period)
			{
				case Period.Monthly:
					url += string.Format("api/theme_components/visual/rank/monthly");
					break;
				default:
					url += string.Format("api/theme_components/visual/rank/allTime");
					break;
			}

			WWW www = new WWW(url);
			StartCoroutine(HttpRequest(www, (string _json) => {
				Debug.LogWarning(_json);
				// JsonUtility reads objects rather than bare arrays, so the response goes into the
				// JsonArray wrapper and is unwrapped with ToArray.
				JsonArray<CustomComponent> components = JsonUtility.FromJson<JsonArray<CustomComponent>>(_json);
				
				if (_onSuccess != null)
					_onSuccess.Invoke(components.ToArray());
				
			}, (string _error) => {
				if (_onError != null)
					_onError.Invoke(_error);
			}));
		}
		
		/// <summary>
		/// Audio counterpart of GetTopVisualComponents, with the same rule that only Monthly
		/// differs from all-time.
		/// </summary>
		public void GetTopAuditoryComponents(Period _period, Action<CustomComponent[]> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;

			switch (_period)
			{
				case Period.Monthly:
					url += string.Format("api/theme_components/audio/rank/monthly");
					break;
				default:
					url += string.Format("api/theme_components/audio/rank/allTime");
					break;
			}

			WWW www = new WWW(url);
			StartCoroutine(HttpRequest(www, (string _json) => {
				Debug.LogWarning(_json);
				JsonArray<CustomComponent> components = JsonUtility.FromJson<JsonArray<CustomComponent>>(_json);
				
				if (_onSuccess != null)
					_onSuccess.Invoke(components.ToArray());
				
			}, (string _error) => {
				if (_onError != null)
					_onError.Invoke(_error);
			}));
		}

		/// <summary>
		/// WWW with a body sends a POST, so the X-HTTP-Method-Override header marks the request as
		/// a PUT. The bytes are sent as they are, so callers supply JSON that matches the
		/// Content-Type.
		/// </summary>
		public void UpdateAccount(byte[] _postData, Action<UserData> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			url += string.Format("api/devices/{0}?token={1}", _uniqueId, _token);
			
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/json");
			headers.Add("X-HTTP-Method-Override", "PUT");

			WWW www = new WWW(url, _postData, headers);
			StartCoroutine(HttpRequest(www, (string _json) => {
				UserData userData = new UserData();
				userData.FromJsonOverwrite(_json);
				if (_onSuccess != null)
					_onSuccess.Invoke(userData);
			}, (string _error) => {
				if (_onError != null)
					_onError.Invoke(_error);
			}));
		}
		
		/// <summary>
		/// Serializes the given UserData as UTF-8 JSON. On success it overwrites that same instance
		/// with the server's response and passes it back, so the caller's object is updated in
		/// place.
		/// </summary>
		public void UpdateAccount(UserData _userData, Action<UserData> _onSuccess, Action<string> _onError)
		{
			string url = _subdomain;
			url += string.Format("api/devices/{0}?token={1}", _uniqueId, _token);
			Debug.Log(_userData.ToJson());
			byte[] postData = Encoding.UTF8.GetBytes(_userData.ToJson());
			
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/json");
			headers.Add("X-HTTP-Method-Override", "PUT");

			WWW www = new WWW(url, postData, headers);
			StartCoroutine(HttpRequest(www, (string _json) => {
				Debug.Log(_json);
				_userData.FromJsonOverwrite(_json);
				if (_onSuccess != null)
					_onSuccess.Invoke(_userData);
			}, (string _error) => {
				if (_onError != null)
					_onError.Invoke(_error);
			}));
		}

		/// <summary>
		/// Maps a request type to its endpoint. The top lists ask for 50 entries and the nearby
		/// lists for 20, and Achievement_Scores reads the full device record.
		/// </summary>
		public void GET(WebRequest.Type type, Action<string> onSuccess, Action<string> onError)
		{
			string url = _subdomain;

			switch (type)
			{
				case WebRequest.Type.Achievement_Overview:
					url += "api/achievements";
					break;
				case WebRequest.Type.Achievement_Scores:
					url += string.Format("api/devices/{0}?token={1}", _uniqueId, _token);
					break;
				case WebRequest.Type.Leaderboard_TimeAttack_Top_All:
					url += "api/leaderboard/top/all/50";
					break;
				case WebRequest.Type.Leaderboard_TimeAttack_Top_Weekly:
					url += "api/leaderboard/top/weekly/50";
					break;
				case WebRequest.Type.Leaderboard_TimeAttack_Top_Daily:
					url += "api/leaderboard/top/daily/50";
					break;
				case WebRequest.Type.Leaderboard_TimeAttack_Nearby_All:
					url += string.Format("api/leaderboard/{0}/nearby/all/20", _uniqueId);
					break;
				case WebRequest.Type.Leaderboard_TimeAttack_Nearby_Weekly:
					url += string.Format("api/leaderboard/{0}/nearby/weekly/20", _uniqueId);
					break;
				case WebRequest.Type.Leaderboard_TimeAttack_Nearby_Daily:
					url += string.Format("api/leaderboard/{0}/nearby/daily/20", _uniqueId);
					break;
				case WebRequest.Type.Leaderboard_TimeAttack_Self_All:
					url += string.Format("api/leaderboard/{0}/rank/all", _uniqueId);
					break;
				// Unlisted types return without sending anything and without calling either
				// callback.
				default:
					return;
			}
			
			WWW www = new WWW(url);
			StartCoroutine(HttpRequest(www, (response) => {
				if (onSuccess != null)
					onSuccess.Invoke(response);
			}, (error) => {
				if (onError != null)
					onError.Invoke(error);
			}));
		}

		/// <summary>
		/// Only Achievement_Scores is handled. The JSON string is not sent as the body but as the
		/// form field "value", next to a fixed "action" field.
		/// </summary>
		public void POST(WebRequest.Type type, string json, Action<string> onSuccess, Action<string> onError)
		{
			string url = _subdomain;

			switch (type)
			{
				case WebRequest.Type.Achievement_Scores:
					url += string.Format("api/devices/{0}/achievement?token={1}", _uniqueId, _token);
					break;
				default:
					return;
			}

			WWWForm form = new WWWForm();

			// Repeats the type test from the URL switch, so a new type has to be added to both
			// switches or the call returns silently.
			switch (type)
			{
				case WebRequest.Type.Achievement_Scores:
					form.AddField("action", "achievement_scores");
					form.AddField("value", json);
					break;
				default:
					return;
			}
			
			WWW www = new WWW(url, form);
			StartCoroutine(HttpRequest(www, (response) => {
				if (onSuccess != null)
					onSuccess.Invoke(response);
			}, (error) => {
				if (onError != null)
					onError.Invoke(error);
			}));
		}

		/// <summary>
		/// Hands the callbacks to HttpRequest unchanged, which calls them without null checks, so
		/// both must be non-null.
		/// </summary>
		public void GET(string _url, Action<string> _onSuccess, Action<string> _onError)
		{
			WWW www = new WWW(_url);
			StartCoroutine(HttpRequest(www, _onSuccess, _onError));
		}
		
		/// <summary>
		/// Raw POST with a caller-built form; the same non-null callback rule as the raw GET
		/// applies.
		/// </summary>
		public void POST(string _url, WWWForm _postData, Action<string> _onSuccess, Action<string> _onError)
		{
			WWW www = new WWW(_url, _postData);
			StartCoroutine(HttpRequest(www, _onSuccess, _onError));
		}

		/// <summary>
		/// Sends the bytes as a POST marked as a PUT by the override header, like UpdateAccount;
		/// the callbacks must be non-null.
		/// </summary>
		public void PUT(string _url, byte[] _postData, Action<string> _onSuccess, Action<string> _onError)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/json");
			headers.Add("X-HTTP-Method-Override", "PUT");

			WWW www = new WWW(_url, _postData, headers);
			StartCoroutine(HttpRequest(www, _onSuccess, _onError));
		}

		/// <summary>
		/// Single-callback variant: a failure is only logged and no error callback runs.
		/// </summary>
		private System.Collections.IEnumerator HttpRequest(WWW www, Action<string> onSuccess)
		{
			// Suspends the coroutine until WWW has finished downloading.
			yield return www;
			
			if (www.error == null)
			{
				onSuccess.Invoke(www.text);
			}
			else
			{
				Debug.Log(www.error);
			}
			www.Dispose();
		}

		/// <summary>
		/// On success it passes the response body on. On failure it prefers a server-provided
		/// message when the body is non-empty and otherwise passes the transport error text. The
		/// WWW is disposed on both paths, after the callbacks return.
		/// </summary>
		private System.Collections.IEnumerator HttpRequest(WWW www, Action<string> onSuccess, Action<string> onError)
		{
			yield return www;
			
			if (www.error == null)
			{
				onSuccess.Invoke(www.text);

			}
			else
			{
				if (!string.IsNullOrEmpty(www.text))
				{
					HandleWebError(www.text, www.error, onError);
				}
				else
				{
					Debug.LogError(www.error);
					onError.Invoke(www.error);
				}
			}
			www.Dispose();
		}

		/// <summary>
		/// Tries to read the body as an ErrorMessage and reports its error field when that is set.
		/// For example, a body of {"error":"Invalid token"} yields "Invalid token", while a body
		/// with no error field, or one that fails to parse such as an HTML page, falls back to the
		/// WWW error text.
		/// </summary>
		private void HandleWebError(string _errorText, string _error, Action<string> _callback)
		{
			try
			{
				ErrorMessage message = JsonUtility.FromJson<ErrorMessage>(_errorText);
				
				if (message.error != null)
				{
					_callback.Invoke(message.error);
				}
				else
				{
					_callback.Invoke(_error);
				}
			}
			catch (Exception)
			{
				_callback.Invoke(_error);
			}
		}
	}
}
