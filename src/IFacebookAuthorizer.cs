using System;
 
/// <summary>
/// A sign-in that FacebookAuthorizerController drives: the desktop browser sign-in
/// (PCFacebookAuthorizer) or the plug-in sign-in (FacebookAuthorizer).
/// </summary>
public interface IFacebookAuthorizer
{
	FacebookAuthorizerState state { get; }
 
	event EventHandler AuthorizationSucceeded;
	event EventHandler AuthorizationFailed;
 
	void Authorize(string applicationId, string[] readPermissions, string[] publishPermissions, string urlSchemeSuffix);
 
	void Update();
 
	void OnApplicationFocus(bool hasFocus);
 
	void Reset();
 
	bool IsValidSession();
}
