/*
 * Runs one post action, first starting a sign-in through the controller when one is required, and
 * calls the failure action if that sign-in fails. The controller's event handlers keep the
 * instance reachable after the constructor returns, and either outcome unsubscribes both. No
 * result of the post itself passes through here.
 */
using System;
using UnityEngine;
 
public class ResultLessFacebookPost
{	
	private readonly Action post;
	private readonly Action onAuthenicationFailed;
	
	public ResultLessFacebookPost(Action post, Action onAuthenicationFailed)
	{
		this.post = post;
		this.onAuthenicationFailed = onAuthenicationFailed;
 
		FacebookAuthorizerController authorizer = FacebookAuthorizerController.Instance;
		if (authorizer.IsAuthorizationRequired())
		{
			// Subscribed before Authorize so the outcome is caught.
			RegisterAuthorizationEvents();
			authorizer.Authorize();
		}
		else
			Post();
	}
 
	private void Post()
	{	post(); }
 
	#region Events
 
	private void RegisterAuthorizationEvents()
	{
		FacebookAuthorizerController authorizer = FacebookAuthorizerController.Instance;
		authorizer.authorizationSucceeded += OnAuthorizationSucceeded;
		authorizer.authorizationFailed += OnAuthorizationFailed;
	}
 
	private void DeregisterAuthorizationEvents()
	{
		FacebookAuthorizerController authorizer = FacebookAuthorizerController.Instance;
		authorizer.authorizationSucceeded -= OnAuthorizationSucceeded;
		authorizer.authorizationFailed -= OnAuthorizationFailed;
	}
 
	private void OnAuthorizationSucceeded(object sender, EventArgs e)
	{
		DeregisterAuthorizationEvents();
		
		Post();
	}
 
	private void OnAuthorizationFailed(object sender, EventArgs e)
	{
		DeregisterAuthorizationEvents();
		
		// Invoked without a null check, so a failure action must be supplied whenever a sign-in
		// can be needed.
		onAuthenicationFailed();
	}
 
	#endregion
}
