#if UNITY_ANDROID
/// <summary>
/// The plug-in sign-in of an Android build, through the plug-in's Android binding.
/// FacebookAuthorizerController finds this class by its name.
/// </summary>
public class AndroidFacebookAuthorizer : FacebookAuthorizer
{
	protected override void Init()
	{
		FacebookAndroid.init();
	}
 
	protected override void Login(string urlSchemeSuffix, string[] readPermissions)
	{
		FacebookAndroid.loginWithReadPermissions(readPermissions);
	}
 
	protected override void Logout()
	{
		FacebookAndroid.logout();
	}
 
	protected override void ReauthorizeWithPublish(string[] publishPermissions, FacebookSessionDefaultAudience audience)
	{
		FacebookAndroid.reauthorizeWithPublishPermissions(publishPermissions, audience);
	}
 
	protected override string GetAccessToken()
	{
		return FacebookAndroid.getAccessToken();
	}
 
	public override bool IsValidSession()
	{
		return FacebookAndroid.isSessionValid();
	}
 
	protected override FacebookSessionDefaultAudience GetSessionAudience()
	{
		return FacebookAndroid.getSessionAudience();
	}
 
	protected override string[] GetGrantedPermissions()
	{
		return FacebookAndroid.getSessionPermissions();
	}
}
#endif
