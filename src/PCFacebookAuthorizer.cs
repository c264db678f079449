/*
 * Signs in through a web interface and the system browser, as a state machine advanced by Update
 * and OnApplicationFocus. Authorize requests the interface URL, whose JSON reply gives an
 * authorize URL, opened in the browser, and a get URL. When the app regains focus more than a
 * second later, it requests the get URL. A reply with access_token stores it on Facebook.instance
 * and succeeds if it is not null, a reply with error fails, and any other reply returns to waiting
 * for the next focus. Exceptions in Update and focus handling end in errorUnknown with the failure
 * event.
 */
using System;
using System.Diagnostics;
using System.Collections;
using UnityEngine;
 
public class PCFacebookAuthorizer : IFacebookAuthorizer
{
	private const string json_Authorize = "authorize";
	private const string json_Get = "get";
	private const string json_AccessToken = "access_token";
	private const string json_Error = "error";
 
	#region IFacebookAuthorizer
 
	public FacebookAuthorizerState state
	{
		get 
		{
			// Maps the internal steps onto the shared states; none falls to default and reads as
			// notAuthorized.
			switch (_state)
			{
			case AuthorizationState.retrievingAccessUrls:
			case AuthorizationState.waitingForAuthorizationConfirm:
			case AuthorizationState.retrievingAccessToken:
				return FacebookAuthorizerState.pendingAuthorize;
				
			case AuthorizationState.success:
				return FacebookAuthorizerState.authorized;
				
			case AuthorizationState.error:
				return FacebookAuthorizerState.errorAuthorize;
				
			case AuthorizationState.errorUnknown:
				return FacebookAuthorizerState.errorUnkown;
				
			default:
				return FacebookAuthorizerState.notAuthorized;
			}
		}
	}
	
	public event EventHandler AuthorizationSucceeded;
	public event EventHandler AuthorizationFailed;
 
	public void Authorize (string applicationId, string[] readPermissions, string[] publishPermissions, string urlSchemeSuffix)
	{
		// Only the first call on an instance does anything; the controller builds a new instance
		// for each request.
		if (_state != AuthorizationState.none)
			return;
		
		try {
			// If creating the request throws, the error is only logged and the state stays none,
			// so no event is raised and a later call can try again.
			_www = new WWW(_urlInterface);
			_state = AuthorizationState.retrievingAccessUrls;
		} catch (Exception e) {
			UnityEngine.Debug.LogError("Facebook: " + e.ToString());
		}
	}
 
	public void Update()
	{
		try
		{
			switch (_state)
			{
				case AuthorizationState.retrievingAccessUrls:
				{
				    // Polled each frame until the download finishes; a reply that is not a JSON
				    // object makes the cast throw, and the outer catch fails the sign-in.
				    if (_www.isDone)
				    { 
				        Hashtable jsonObject = (Hashtable) MiniJSON.jsonDecode(_www.text);
				        string url = (string) jsonObject[json_Authorize];
				        _urlGet = (string) jsonObject[json_Get];
				        _www = null;
						_state = AuthorizationState.waitingForAuthorizationConfirm;
						
						// State is set before the browser opens; the stopwatch then times from the
						// opening, which OnApplicationFocus compares against.
						Application.OpenURL(url);
						
						_stopwatch.Reset();
						_stopwatch.Start();
				    }
					break;
				}
				
			    case AuthorizationState.retrievingAccessToken:
			    {
			        if (_www.isDone)
			        {
						try
						{						        	
							Hashtable jsonObject = (Hashtable) MiniJSON.jsonDecode(_www.text);
							if (jsonObject.ContainsKey(json_AccessToken)) {
								UnityEngine.Debug.Log ("retrievingAccessToken: json_AccessToken");
								
								string token = (string)jsonObject[json_AccessToken];
								// Stored even when null, before the null check below.
								Facebook.instance.accessToken = token;
								if (token != null)
								{
									_state = AuthorizationState.success;
									_www = null;
									if (AuthorizationSucceeded != null)
										AuthorizationSucceeded(this, EventArgs.Empty);
									
								}
								else
								{
									_state = AuthorizationState.errorUnknown;
									_www = null;
									FireFailedEvent();
								}
							} else if (jsonObject.ContainsKey(json_Error)) {
								UnityEngine.Debug.Log ("retrievingAccessToken: json_Error");
								_state = AuthorizationState.error;
								_www = null;
								FireFailedEvent();
							} else {
								UnityEngine.Debug.Log ("retrievingAccessToken: waitingForAuthorizationConfirm");
								// Neither key means no confirmation yet; the next focus gained
								// more than a second after this request was sent asks again.
								_state = AuthorizationState.waitingForAuthorizationConfirm;
								_www = null;
							}
						}						
						catch (Exception)
						{
							// Covers a reply that is not JSON or whose values have the wrong type.
							UnityEngine.Debug.Log ("retrievingAccessToken: errorUnknown ");
							_state = AuthorizationState.errorUnknown;
							_www = null;
							FireFailedEvent();
						}
				    }
					break;
				}
			}
		}
		catch (Exception e)
		{
			_state = AuthorizationState.errorUnknown;
			UnityEngine.Debug.LogError("Facebook: " + e.ToString());
			FireFailedEvent();
		}
	}
	
	private void FireFailedEvent()
	{
		if (AuthorizationFailed != null)
			AuthorizationFailed(this, EventArgs.Empty);
	}
 
	/// <summary>
	/// Empty, so the token stored on Facebook.instance stays set and IsValidSession keeps reporting
	/// it.
	/// </summary>
	public void Reset ()
	{
	}
 
	/// <summary>
	/// Reads the shared Facebook.instance token, so any stored token counts, not only one this
	/// instance fetched.
	/// </summary>
	public bool IsValidSession ()
	{
		return !String.IsNullOrEmpty(Facebook.instance.accessToken);
	}
 
	#endregion
 
	private enum AuthorizationState
	{
		none,
		retrievingAccessUrls,
		waitingForAuthorizationConfirm,
		retrievingAccessToken,
		success,
		error,
		errorUnknown
	}
	
    private WWW _www;
	private string _urlGet;
	private string _urlInterface;
	private AuthorizationState _state = AuthorizationState.none;
	/// <summary>
	/// Measures time since the browser opened or since the last token request.
	/// </summary>
	private Stopwatch _stopwatch = new Stopwatch();
	
	public PCFacebookAuthorizer(string urlInterface)
	{
		this._urlInterface = urlInterface;
	}
	
	public void OnApplicationFocus(bool hasFocus)
	{
	    try
		{
			// Focus loss, and focus in any other state, is ignored.
			if (hasFocus && _state == AuthorizationState.waitingForAuthorizationConfirm)
			{
				// Focus gained one second or less after the browser opened, or after the last
				// request for the token, is ignored.
				if (_stopwatch.Elapsed.TotalSeconds > 1)
				{
					_www = new WWW(_urlGet);
					_state = AuthorizationState.retrievingAccessToken;
					_stopwatch.Restart();
				}
			}
	    }
		catch (Exception e)
		{
			_state = AuthorizationState.errorUnknown;
			UnityEngine.Debug.LogError("Facebook: " + e.ToString());
			FireFailedEvent();
		}
	}
}
