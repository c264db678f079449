// Stand-in for the Facebook plug-in's Android binding and the device's Facebook app behind it:
// one session, opened by login with a new token and the read permissions asked for. It answers
// through FacebookManager's events in a later frame, as the device does. The player grants what
// is asked, unless a test sets playerCancels. A session with no permission gives no list.
#if UNITY_ANDROID
using System;
using System.Linq;
using System.Threading.Tasks;
 
public static class FacebookAndroid
{
	/// <summary>
	/// Set only by a test: the player cancels each login and reauthorization.
	/// </summary>
	public static bool playerCancels;
 
	private static string _accessToken = "";
	private static string[] _permissions = new string[0];
	private static FacebookSessionDefaultAudience _audience = FacebookSessionDefaultAudience.OnlyMe;
 
	/// <summary>
	/// The device needs no set-up.
	/// </summary>
	public static void init()
	{}
 
	public static void loginWithReadPermissions(string[] permissions)
	{
		if (playerCancels)
		{
			Answer(() => FacebookManager.loginFailed("The player cancelled the login"));
			return;
		}
		_accessToken = Guid.NewGuid().ToString("N");
		_permissions = permissions.ToArray();
		Facebook.instance.accessToken = _accessToken;
		Answer(FacebookManager.sessionOpened);
	}
 
	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience)
	{
		if (playerCancels)
		{
			Answer(() => FacebookManager.reauthorizationFailed("The player cancelled the reauthorization"));
			return;
		}
		_permissions = _permissions.Union(permissions).ToArray();
		_audience = audience;
		Answer(FacebookManager.reauthorizationSucceeded);
	}
 
	public static void logout()
	{
		_accessToken = "";
		_permissions = new string[0];
		Facebook.instance.accessToken = _accessToken;
	}
 
	public static string getAccessToken()
	{
		return _accessToken;
	}
 
	public static bool isSessionValid()
	{
		return _accessToken != "";
	}
 
	public static FacebookSessionDefaultAudience getSessionAudience()
	{
		return _audience;
	}
 
	public static string[] getSessionPermissions()
	{
		return _permissions.Length > 0 ? _permissions : null;
	}
 
	private static async void Answer(Action answer)
	{
		await Task.Yield();
		answer();
	}
}
#endif
