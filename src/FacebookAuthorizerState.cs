public enum FacebookAuthorizerState
{
	notAuthorized,
	pendingAuthorize,
	authorized,
	errorAuthorize,
	errorUnkown
}
