using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook;
using Facebook.MiniJSON;
using MyEnums;
using Parse;
using UnityEngine;

/// <summary>
/// The player's sign-in to Facebook and to the game's server, kept across scenes. Listeners hear
/// Authenticating, then LoggedIn or Faulted (LastErrorCode says which sign-in failed).
/// </summary>
public class OnlineServicesManager : MonoBehaviour {

	public delegate void RemoteDataHandler<T>(T data, bool isError);

	public const string LoginScope = "public_profile,user_friends";
	public const string AppStoreUrl = "https://apps.apple.com/app/id0000000000";
	public const string GoogleStoreUrl = "https://play.google.com/store/apps/details?id=example.studio.game";

	private static OnlineServicesManager _instance;

	public static OnlineServicesManager instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("OnlineServicesManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<OnlineServicesManager>();
			}
			return _instance;
		}
	}

	private List<Action<OnlineStatusEvent>> listeners = new List<Action<OnlineStatusEvent>>();
	private Dictionary<ProfileInfo, string> profile = new Dictionary<ProfileInfo, string>();

	/// <summary>
	/// The error of the last Faulted event.
	/// </summary>
	public ErrorCode LastErrorCode { get; private set; }

	void Awake() {
		_instance = this;
		FB.Init(OnInitComplete);
	}

	private void OnInitComplete() {
		DebugUtils.Log("OnlineServicesManager.OnInitComplete(): FB.IsLoggedIn=" + FB.IsLoggedIn);
		// A Facebook session kept from before signs in to the server at once.
		if (FB.IsLoggedIn) {
			RequestProfile();
		}
	}

	/// <summary>
	/// True when signed in to both Facebook and the server.
	/// </summary>
	public static bool IsLoggedIn() {
		return FB.IsLoggedIn && ParseUser.CurrentUser != null;
	}

	public void RegisterEventListener(Action<OnlineStatusEvent> listener) {
		listeners.Add(listener);
	}

	public void UnregisterEventListener(Action<OnlineStatusEvent> listener) {
		listeners.Remove(listener);
	}

	private void Notify(OnlineStatusEvent status) {
		DebugUtils.Log("OnlineServicesManager.Notify(): " + status);
		// A copy, since listeners may unregister while being told.
		foreach (Action<OnlineStatusEvent> listener in new List<Action<OnlineStatusEvent>>(listeners)) {
			// Listeners of a scene that was unloaded are dropped.
			UnityEngine.Object target = listener.Target as UnityEngine.Object;
			if (listener.Target is UnityEngine.Object && target == null) {
				listeners.Remove(listener);
				continue;
			}
			listener(status);
		}
	}

	private void Fault(ErrorCode errorCode) {
		DebugUtils.LogError("OnlineServicesManager: sign-in failed, " + errorCode);
		LastErrorCode = errorCode;
		Notify(OnlineStatusEvent.Faulted);
	}

	public void LoginFacebook() {
		Notify(OnlineStatusEvent.Authenticating);
		FB.Login(LoginScope, OnFacebookLogin);
	}

	private void OnFacebookLogin(FBResult result) {
		if (result.Error != null || !FB.IsLoggedIn) {
			DebugUtils.Log("OnlineServicesManager.OnFacebookLogin(): " + result.Error);
			Fault(ErrorCode.FacebookLogin);
			return;
		}
		RequestProfile();
	}

	private void RequestProfile() {
		FB.API("/me", Facebook.HttpMethod.GET, OnProfile, null);
	}

	private void OnProfile(FBResult result) {
		if (result.Error != null) {
			DebugUtils.Log("OnlineServicesManager.OnProfile(): " + result.Error);
			Fault(ErrorCode.FacebookLogin);
			return;
		}
		Dictionary<string, object> me = (Dictionary<string, object>)Json.Deserialize(result.Text);
		profile.Clear();
		ReadProfileField(me, ProfileInfo.userid, "id");
		ReadProfileField(me, ProfileInfo.username, "name");
		ReadProfileField(me, ProfileInfo.firstName, "first_name");
		ReadProfileField(me, ProfileInfo.lastName, "last_name");
		ReadProfileField(me, ProfileInfo.gender, "gender");
		ReadProfileField(me, ProfileInfo.locale, "locale");
		ReadProfileField(me, ProfileInfo.ageRange, "age_range");

		StartCoroutine(ServerLoginCo());
	}

	private void ReadProfileField(Dictionary<string, object> me, ProfileInfo key, string field) {
		object value;
		if (me.TryGetValue(field, out value) && value != null) {
			// age_range is an object, kept as its JSON
			profile[key] = value as string ?? Json.Serialize(value);
		}
	}

	private IEnumerator ServerLoginCo() {
		Task<ParseUser> loginTask = ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, DateTime.UtcNow.AddDays(60));
		while (!loginTask.IsCompleted) {
			yield return null;
		}
		if (loginTask.IsFaulted || loginTask.IsCanceled) {
			Fault(ErrorCode.ParseLogin);
		}
		else {
			DebugUtils.Log("OnlineServicesManager: signed in, user #" + ParseUser.CurrentUser.ObjectId);
			Notify(OnlineStatusEvent.LoggedIn);
		}
	}

	/// <summary>
	/// A field of the signed-in player's Facebook profile; null when unknown.
	/// </summary>
	public string GetProfileInfo(ProfileInfo key) {
		string value;
		profile.TryGetValue(key, out value);
		return value;
	}

	/// <summary>
	/// The player's Facebook friends; null and isError on a failed request.
	/// </summary>
	public void GetFriendList(RemoteDataHandler<List<FacebookFriend>> handler) {
		FB.API("/me/friends", Facebook.HttpMethod.GET, (FBResult result) => {
			if (result.Error != null) {
				DebugUtils.Log("OnlineServicesManager.GetFriendList(): " + result.Error);
				handler(null, true);
				return;
			}
			Dictionary<string, object> reply = (Dictionary<string, object>)Json.Deserialize(result.Text);
			List<FacebookFriend> friends = new List<FacebookFriend>();
			foreach (object item in (List<object>)reply["data"]) {
				Dictionary<string, object> friend = (Dictionary<string, object>)item;
				friends.Add(new FacebookFriend((string)friend["id"], (string)friend["name"]));
			}
			handler(friends, false);
		}, null);
	}

	/// <summary>
	/// No ad service is attached: the request is logged.
	/// </summary>
	public static void ShowAd(int level) {
		DebugUtils.Log("OnlineServicesManager.ShowAd(): ad requested after level " + level);
	}

	public static void OpenAppStore() {
		Application.OpenURL(AppStoreUrl);
	}

	public static void OpenGoogleStore() {
		Application.OpenURL(GoogleStoreUrl);
	}
}
