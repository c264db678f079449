#if !UNITY_ANDROID
using System.Collections;
using Xunit;
 
/// <summary>
/// The desktop build: sign-in through the browser against the stand-in server.
/// </summary>
public class FacebookControllerTests
{
	private readonly Game game = new Game();
 
	#region Jobs
 
	[Fact]
	public void PostImageSignsInThroughTheBrowserThenPosts()
	{
		game.PostImage();
		game.SignIn();
		Assert.Equal(FacebookAuthorizerState.pendingAuthorize, game.controller.authorizeState);
		Assert.False(game.controller.IsAuthorizationRequired());
		game.Frames(() => game.completions == 1);
 
		Assert.Null(game.error);
		Assert.NotNull(((Hashtable) game.answer)["id"]);
		Assert.Equal(FacebookAuthorizerState.authorized, game.controller.authorizeState);
	}
 
	[Fact]
	public void PostMessageWithLinkSignsInThenReusesTheSession()
	{
		game.PostLink();
		game.SignIn();
		game.Frames(() => game.completions == 1);
		Assert.Null(game.error);
 
		game.PostLink();
		game.Frames(() => game.completions == 2);
		Assert.Null(game.error);
		Assert.NotNull(((Hashtable) game.answer)["id"]);
	}
 
	[Fact]
	public void RejectedSessionSignsInAgainAndResendsThePostOnce()
	{
		game.PostImage();
		game.SignIn();
		game.Frames(() => game.completions == 1);
 
		Game.Revoke();
		game.PostImage();
		game.SignIn();
		game.Frames(() => game.completions == 2);
 
		Assert.Null(game.error);
		game.Frames(20);
		Assert.Equal(2, game.completions);
	}
 
	[Fact]
	public void CancelledSignInReachesAuthenticationFailed()
	{
		game.PostImage();
		game.SignIn("?error=access_denied");
		game.Frames(() => game.authenticationFailed);
 
		Assert.Equal(FacebookAuthorizerState.errorAuthorize, game.controller.authorizeState);
		Assert.True(game.controller.IsAuthorizationRequired());
		Assert.Equal(0, game.completions);
	}
 
	[Fact]
	public void LogoutAndAnInvalidSessionRequireSigningInAgain()
	{
		game.PostImage();
		game.SignIn();
		game.Frames(() => game.completions == 1);
		Assert.False(game.controller.IsAuthorizationRequired());
 
		string token = Facebook.instance.accessToken;
		Facebook.instance.accessToken = "";
		Assert.True(game.controller.IsAuthorizationRequired());
		Facebook.instance.accessToken = token;
 
		game.controller.Logout();
		Assert.True(game.controller.IsAuthorizationRequired());
		game.PostImage();
		Assert.NotNull(game.OpenedUrl());
	}
 
	[Fact]
	public void DisabledControllerSwitchesOffAndStartsNoSignIn()
	{
		game.controller.disabled = true;
		game.PostImage();
		game.Frames(20);
 
		Assert.False(game.controller.enabled);
		Assert.Equal(FacebookAuthorizerState.notAuthorized, game.controller.authorizeState);
		Assert.Equal(0, game.completions);
		Assert.False(game.authenticationFailed);
	}
 
	#endregion
 
	#region Rules
 
	[Fact]
	public void SecondRejectionReachesTheCaller()
	{
		game.PostImage();
		game.SignIn();
		Game.Revoke();
		game.SignIn();
		Game.Revoke();
		game.Frames(() => game.completions == 1);
 
		Assert.StartsWith("400", game.error);
		Assert.Null(game.answer);
	}
 
	[Fact]
	public void UnreachableWebInterfaceFailsWithErrorUnknown()
	{
		game.controller.urlWebInterface = "http://localhost:1/interface";
		game.PostImage();
		game.Frames(() => game.authenticationFailed);
 
		Assert.Equal(FacebookAuthorizerState.errorUnkown, game.controller.authorizeState);
		Assert.True(game.controller.IsAuthorizationRequired());
	}
 
	[Fact]
	public void TokenIsFetchedOnFocusMoreThanASecondAfterTheLastRequest()
	{
		game.PostImage();
		string url = game.OpenedUrl();
		game.ComeBack();
		// The web interface answers nothing yet: the sign-in waits.
		game.Frames(20);
		Assert.Equal(FacebookAuthorizerState.pendingAuthorize, game.controller.authorizeState);
 
		Game.Browse(url);
		game.controller.SendMessage("OnApplicationFocus", true);
		game.Frames(20);
		Assert.Equal(0, game.completions);
 
		game.ComeBack();
		game.Frames(() => game.completions == 1);
		Assert.Null(game.error);
	}
 
	[Fact]
	public void RequestThatCannotBeCreatedLeavesTheStateAndFiresNoEvent()
	{
		game.controller.urlWebInterface = "not a url";
		game.PostImage();
		game.Frames(20);
 
		Assert.Equal(FacebookAuthorizerState.notAuthorized, game.controller.authorizeState);
		Assert.True(game.controller.IsAuthorizationRequired());
		Assert.False(game.authenticationFailed);
	}
 
	#endregion
}
#endif
