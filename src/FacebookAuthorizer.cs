/*
 * Drives a platform Facebook sign-in through abstract hooks that a subclass supplies, in two
 * stages: a login with read permissions, then, if the granted permissions lack any requested
 * publish permission, a reauthorization that asks for them. Authorize resets, copies the request,
 * subscribes to the static FacebookManager login events and calls Init. A non-empty token with a
 * valid session skips straight to the login-success path. Each stage subscribes to its
 * FacebookManager events before the call that can raise them and unsubscribes in its own handler,
 * so one registration handles one outcome. The state property and the two public events report the
 * final result to the owner.
 */
using System;
using System.Linq;
using UnityEngine;
 
public abstract class FacebookAuthorizer : IFacebookAuthorizer
{
	/// <summary>
	/// Protected so subclasses can read the id passed to the latest Authorize.
	/// </summary>
	protected string applicationId;
	
	#region IFacebookAuthorizer
	
	/// <summary>
	/// Only this class changes it: pendingAuthorize during sign-in, authorized or errorAuthorize at
	/// the end, and notAuthorized after Reset logs out.
	/// </summary>
	public FacebookAuthorizerState state { get; private set; }
	
	public event EventHandler AuthorizationSucceeded;
	public event EventHandler AuthorizationFailed;
	
	public FacebookAuthorizer()
	{
		state = FacebookAuthorizerState.notAuthorized;
	}
	
	/// <summary>
	/// Copies taken in Authorize, so later changes to the caller's arrays do not alter what is
	/// requested or checked.
	/// </summary>
	private string[] readPermissionsRequested;
	private string[] publishPermissionsRequested;
	
	public void Authorize(string applicationId, string[] readPermissions, string[] publishPermissions, string urlSchemeSuffix)
	{
		// Reset first drops handlers left from an earlier attempt and logs out an authorized
		// session, so a repeated call starts clean.
		Reset();
		
		state = FacebookAuthorizerState.pendingAuthorize;
		this.applicationId = applicationId;
		
		// ToArray throws on a null array, so both permission lists must be given, though either
		// may be empty.
		readPermissionsRequested = readPermissions.ToArray();
		publishPermissionsRequested = publishPermissions.ToArray();
		
		// Subscribed before Init and Login so that a result raised during those calls is caught.
		RegisterLoginEvents();
		
		Debug.Log("Facebook: Initializing plugin");
		Init();
		
		// IsValidSession is asked only when a token exists; a null or empty token always leads to
		// Login.
		string accessToken = GetAccessToken();
		bool validSession = false;
		if (!String.IsNullOrEmpty(accessToken))
			validSession = IsValidSession();
		
		Debug.Log("Facebook: Pre-Login AccessToken: " + accessToken + " validSession: " + validSession);
		
		if (!validSession)
		{
			// wait for callback on Login()
			Debug.Log("Facebook:  Logging in");
			Login(urlSchemeSuffix, readPermissionsRequested);
		}
		else
		{
			Debug.Log("Facebook: Is already logged in");
			// Reuses the success handler, so an existing session still goes through the
			// publish-permission check.
			OnLoginSucceeded();
		}
	}
 
	#endregion
	
	#region Login
	
	private bool _loginEventsRegistered;
	
	/// <summary>
	/// The flag keeps a second call from adding the handlers twice, which would run each outcome
	/// twice.
	/// </summary>
	private void RegisterLoginEvents()
	{
		if (!_loginEventsRegistered)
		{
			_loginEventsRegistered = true;
			FacebookManager.sessionOpenedEvent += OnLoginSucceeded;
			FacebookManager.loginFailedEvent += OnLoginFailed;
		}
	}
	
	private void DeregisterLoginEvents()
	{
		if (_loginEventsRegistered)
		{
			_loginEventsRegistered = false;
			FacebookManager.sessionOpenedEvent -= OnLoginSucceeded;
			FacebookManager.loginFailedEvent -= OnLoginFailed;
		}
	}
	
	/// <summary>
	/// Login handlers are removed first, so a later session-opened event does not rerun this path.
	/// </summary>
	private void OnLoginSucceeded()
	{
		DeregisterLoginEvents();
		
		if (!HasPublishingRights())
		{
			RegisterReauthorizationEvents();
			
			Debug.Log("Facebook: ReauthorizeWithPublish");
			// Reauthorization handlers are subscribed before the request so its result is caught;
			// the session's current audience is passed along unchanged.
			ReauthorizeWithPublish(publishPermissionsRequested, GetSessionAudience());
		}
		else
		{
			Debug.Log("Facebook: Already has publishing rights");
			_OnAuthorizationComplete();
		}
	}
	
	private bool HasPublishingRights()
	{
		return DoGrantedPermissionsContain(publishPermissionsRequested);
	}
	
	/// <summary>
	/// True only if every requested permission is among the granted ones, ignoring case; for
	/// example, requesting publish_actions with Publish_Actions granted counts as found. An empty
	/// request list returns true, and a null granted list fails any non-empty request.
	/// </summary>
	private bool DoGrantedPermissionsContain(string[] perms)
	{
		string[] granted = GetGrantedPermissions();
		// Logs each granted permission; a null list logs nothing.
		foreach (string perm in granted ?? new string[0])
		{
			Debug.Log("Facebook: granted permission: " + perm);
		}
		
		foreach (string perm in perms)
		{
			bool found = false;
			if (granted != null)
			{
				foreach (string grantedPerm in granted)
				{
					if (String.Compare(perm, grantedPerm, true) == 0) {
						found = true;
						break;
					}
				}
			}
			
			if (!found)
				return false;
		}
		return true;
	}
	
	private void OnLoginFailed(string error)
	{
		DeregisterLoginEvents();
		Debug.Log("Facebook: OnLoginFailed");
		
		// Reset leaves errorAuthorize in place; the next Authorize overwrites it with
		// pendingAuthorize.
		state = FacebookAuthorizerState.errorAuthorize;
		FireFailedEvent();
	}
	
	private void FireFailedEvent()
	{
		if (AuthorizationFailed != null)
			AuthorizationFailed(this, EventArgs.Empty);
	}
	
	#endregion
	
	#region Reauthorization
	
	private bool _reauthorizationEventsRegistered;
	
	private void RegisterReauthorizationEvents()
	{
		if (!_reauthorizationEventsRegistered)
		{
			_reauthorizationEventsRegistered = true;
			FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSucceeded;
			FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailed;
		}
	}
	
	private void DeregisterReauthorizationEvents()
	{
		if (_reauthorizationEventsRegistered)
		{
			_reauthorizationEventsRegistered = false;
			FacebookManager.reauthorizationSucceededEvent -= OnReauthorizationSucceeded;
			FacebookManager.reauthorizationFailedEvent -= OnReauthorizationFailed;
		}
	}
	
	private void OnReauthorizationSucceeded()
	{
		DeregisterReauthorizationEvents();
		Debug.Log("Facebook: OnReauthorizationSucceeded");
		
		_OnAuthorizationComplete();
	}
	
	protected abstract void Init();
	
	protected abstract void Login(string urlSchemeSuffix, string[] readPermissions);
	
	protected abstract void Logout();
	
	protected abstract void ReauthorizeWithPublish(string[] publishPermissions, FacebookSessionDefaultAudience audience);
	
	protected abstract string GetAccessToken();
	
	/// <summary>
	/// Public because the controller also calls it to decide whether a new sign-in is needed.
	/// </summary>
	public abstract bool IsValidSession();
	
	protected abstract FacebookSessionDefaultAudience GetSessionAudience();
	
	protected abstract string[] GetGrantedPermissions();

	/// <summary>
	/// Shared end of both success paths; state is set before the event is raised, so handlers
	/// already see authorized.
	/// </summary>
	private void _OnAuthorizationComplete() {
		state = FacebookAuthorizerState.authorized;
		if (AuthorizationSucceeded != null)
			AuthorizationSucceeded(this, EventArgs.Empty);
	}
	
	private void OnReauthorizationFailed(string error)
	{
		DeregisterReauthorizationEvents();
		Debug.Log("Facebook: OnReauthorizationFailed");
		
		state = FacebookAuthorizerState.errorAuthorize;
		FireFailedEvent();
	}
	
	#endregion
	
	#region Logout
	
	/// <summary>
	/// Stops listening to the plugin first, so a dropped pending sign-in reacts to no later session.
	/// Only the authorized state is logged out. Pending and error states are left unchanged.
	/// </summary>
	public void Reset()
	{
		DeregisterLoginEvents();
		DeregisterReauthorizationEvents();
		
		if (state == FacebookAuthorizerState.authorized)
		{
			Logout();
			state = FacebookAuthorizerState.notAuthorized;
		}
	}
	
	/// <summary>
	/// Read from the subclass on every access, not cached.
	/// </summary>
	public string accessToken { get { return GetAccessToken(); } }
	
	#endregion
	
	/// <summary>
	/// Empty: this authorizer reacts to plugin events, so the controller's per-frame and focus
	/// calls have nothing to do here.
	/// </summary>
	public void Update()
	{}
	
	public void OnApplicationFocus(bool hasFocus)
	{}
}
