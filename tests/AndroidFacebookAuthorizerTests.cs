#if UNITY_ANDROID
using System.Collections;
using Xunit;
 
/// <summary>
/// The Android build: the plug-in sign-in through AndroidFacebookAuthorizer.
/// </summary>
public class AndroidFacebookAuthorizerTests
{
	private readonly Game game = new Game();
	private int succeeded;
 
	public AndroidFacebookAuthorizerTests()
	{
		FacebookAndroid.playerCancels = false;
		FacebookAndroid.logout();
		game.controller.authorizationSucceeded += (sender, e) => succeeded++;
		game.controller.authorizationFailed += (sender, e) => game.authenticationFailed = true;
	}
 
	[Fact]
	public void PostImageLogsInReauthorizesForPublishingThenPosts()
	{
		game.PostImage();
		game.Frames(() => game.completions == 1);
 
		Assert.Null(game.error);
		Assert.NotNull(((Hashtable) game.answer)["id"]);
		Assert.Equal(new[] { "email", "publish_actions" }, FacebookAndroid.getSessionPermissions());
		Assert.Equal(FacebookAuthorizerState.authorized, game.controller.authorizeState);
	}
 
	#region Rules of FacebookAuthorizer
 
	[Fact]
	public void GrantedPublishPermissionsInAnyCaseSkipTheReauthorizationAndNoneGrantedAsksForThem()
	{
		game.controller.readPermissions = new[] { "email", "PUBLISH_ACTIONS" };
		game.controller.Authorize();
		game.Frames(() => succeeded == 1);
 
		Assert.DoesNotContain("publish_actions", FacebookAndroid.getSessionPermissions());
 
		FacebookAndroid.logout();
		game.controller.readPermissions = new string[0];
		game.controller.Authorize();
		game.Frames(() => succeeded == 2);
		Assert.Equal(new[] { "publish_actions" }, FacebookAndroid.getSessionPermissions());
	}
 
	[Fact]
	public void ValidSessionSkipsTheLogin()
	{
		game.controller.Authorize();
		game.Frames(() => succeeded == 1);
		string token = FacebookAndroid.getAccessToken();
 
		game.controller.Authorize();
		game.Frames(() => succeeded == 2);
		Assert.Equal(token, FacebookAndroid.getAccessToken());
	}
 
	[Fact]
	public void CancelledSignInFailsAndResetLogsOutOnlyAnAuthorizedSession()
	{
		FacebookAndroid.playerCancels = true;
		game.PostImage();
		game.Frames(() => game.authenticationFailed);
		Assert.Equal(FacebookAuthorizerState.errorAuthorize, game.controller.authorizeState);
		Assert.Equal("", FacebookAndroid.getAccessToken());
 
		FacebookAndroid.playerCancels = false;
		game.controller.publishPermissions = new string[0];
		game.controller.Authorize();
		game.Frames(() => succeeded == 1);
		FacebookAndroid.playerCancels = true;
		game.controller.publishPermissions = new[] { "publish_actions" };
		game.authenticationFailed = false;
		game.controller.Authorize();
		game.Frames(() => game.authenticationFailed);
		Assert.Equal(FacebookAuthorizerState.errorAuthorize, game.controller.authorizeState);
		game.controller.Logout();
		Assert.NotEqual("", FacebookAndroid.getAccessToken());
 
		FacebookAndroid.playerCancels = false;
		game.controller.Authorize();
		game.Frames(() => succeeded == 2);
		game.controller.Logout();
		Assert.Equal("", FacebookAndroid.getAccessToken());
	}
 
	#endregion
 
	#region Rules of FacebookAuthorizerController
 
	[Fact]
	public void DroppedPendingSignInReportsNothing()
	{
		game.controller.Authorize();
		game.Frames(1);
		game.controller.Logout();
		game.Frames(4);
		Assert.Equal(0, succeeded);
 
		game.controller.Authorize();
		game.Frames(1);
		game.controller.Authorize();
		game.Frames(() => succeeded == 1);
		game.Frames(4);
		Assert.Equal(1, succeeded);
	}
 
	#endregion
}
#endif
