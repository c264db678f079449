/*
 * Unity component that owns one IFacebookAuthorizer at a time and relays its outcome through its
 * own two events. Authorize only marks a request under a lock. The next Update then builds the
 * authorizer (the Android type when a class of that name exists in this assembly, otherwise the PC
 * web flow), subscribes to it and starts it. Each outcome handler unsubscribes, so each authorizer
 * reports here once. Logout and every Authorize drop the current authorizer, so each request gets
 * a fresh one. When disabled, Authorize, Logout, Update and focus calls return early and Start
 * switches the component off.
 */
using System;
using System.Reflection;
using UnityEngine;
 
[RequireComponent(typeof(MonoHttpsWorkaround))]
[AddComponentMenu("TordeRel/FacebookController")]
public class FacebookAuthorizerController : SingletonMonoBehaviour<FacebookAuthorizerController>
{
	/// <summary>
	/// Handed to the PC authorizer as the URL it first requests to get the sign-in URLs.
	/// </summary>
	public string urlWebInterface;
	public string[] readPermissions;
	public string[] publishPermissions;
	public string applicationId;
	public string urlSchemeSuffix;
	
	public bool disabled = false;
 
	private IFacebookAuthorizer _authorize;
	private bool _shouldAuthorize = false;
 
	public string previousAccessToken = null;
 
	public string postImageUrl;
	
	/// <summary>
	/// Guards _authorize and _shouldAuthorize between Authorize and Update.
	/// </summary>
	private object _lock = new object();
	
	#region IFacebookAuthorizer
 
	public FacebookAuthorizerState authorizeState
	{
		// With no authorizer the state reads as notAuthorized, which makes IsAuthorizationRequired
		// return true.
		get	{ return _authorize != null ? _authorize.state : FacebookAuthorizerState.notAuthorized; }
	}
 
	public event EventHandler authorizationSucceeded;
	public event EventHandler authorizationFailed;
 
	#endregion
 
	#region Unity Messages
	
	void Start()
	{
		if (disabled)
			enabled = false;
	}
 
	private IFacebookAuthorizer GetAuthorizer()
	{
		if (disabled)
			return null;
		
		// GetType returns null when no class of that name exists in this assembly, and the PC
		// authorizer is used instead; CreateInstance needs a public parameterless constructor.
		Type androidFacebookAuthorizerType = Assembly.GetAssembly(GetType()).GetType("AndroidFacebookAuthorizer");
		if (androidFacebookAuthorizerType != null)
		{
			return (IFacebookAuthorizer) Activator.CreateInstance(androidFacebookAuthorizerType);
		}
		return new PCFacebookAuthorizer(urlWebInterface);
	}
 
	void Update()
	{
		if (disabled)
			return;
		
		lock(_lock)
		{
			if (_shouldAuthorize)
			{
				if (_authorize == null)
				{
					// Handlers are added only when an authorizer is built; Authorize and Logout
					// clear _authorize, so each new one is subscribed again.
					_authorize = GetAuthorizer();		
					RegisterAuthorizationEvents();
				}
				_authorize.Authorize(applicationId, readPermissions, publishPermissions, urlSchemeSuffix);
				// Cleared after starting, so one request starts one sign-in.
				_shouldAuthorize = false;
			}
		}
		
		// Called every frame whether or not a request ran; the PC authorizer advances its web
		// requests here.
		if (_authorize != null)
			_authorize.Update();
	}
 
	#endregion 
 
	#region Event Handling
 
	private void OnAuthorizationSucceeded(object sender, EventArgs e)
	{
		DeregisterAuthorizationEvents();
	
		if (authorizationSucceeded != null)
			authorizationSucceeded(this, EventArgs.Empty);
	}
 
	private void OnAuthorizationFailed(object sender, EventArgs e)
	{
		DeregisterAuthorizationEvents();
		if (authorizationFailed != null)
			authorizationFailed(this, EventArgs.Empty);
	}
 
	private void RegisterAuthorizationEvents()
	{
		_authorize.AuthorizationSucceeded += OnAuthorizationSucceeded;
		_authorize.AuthorizationFailed += OnAuthorizationFailed;
	}
 
	/// <summary>
	/// Needs a non-null _authorize; callers check it, or check for a pending state, which only an
	/// existing authorizer reports.
	/// </summary>
	private void DeregisterAuthorizationEvents()
	{
		_authorize.AuthorizationSucceeded -= OnAuthorizationSucceeded;
		_authorize.AuthorizationFailed -= OnAuthorizationFailed;
	}
 
	#endregion
 
	#region IFacebookAuthorizer Delegates
 
	public void OnApplicationFocus(bool hasFocus)
	{
		if (disabled)
			return;
		
		if (_authorize != null)
			_authorize.OnApplicationFocus(hasFocus);
	}
	
	/// <summary>
	/// Only an authorized session is logged out by Reset. The authorizer is dropped either way, no
	/// longer reporting here, and the next Authorize builds a new one.
	/// </summary>
	public void Logout()
	{
		if (disabled)
			return;
		
		if (_authorize != null)
		{
			DeregisterAuthorizationEvents();
			_authorize.Reset();
		}
		_authorize = null;
	}
 
	public bool IsAuthorizationRequired()
	{
		// Pending counts as not required, so a caller proceeds without starting a second sign-in.
		if (authorizeState == FacebookAuthorizerState.pendingAuthorize)
			return false;
		
		// An authorized state needs a new sign-in once its session is no longer valid; error and
		// notAuthorized states always need one.
		return (authorizeState == FacebookAuthorizerState.authorized)
			? !_authorize.IsValidSession()
			: true;
	}
 
	public void Authorize()
	{
		if (disabled)
			return;
	
		lock(_lock)
		{
			// A pending authorizer is dropped without logging out, and no longer reports here.
			// Update builds a new authorizer and starts it on the next frame.
			if (authorizeState == FacebookAuthorizerState.pendingAuthorize)
			{
				DeregisterAuthorizationEvents();
				_authorize.Reset();
			}
			_authorize = null;
			_shouldAuthorize = true;
		}
	}
 
	#endregion
}
