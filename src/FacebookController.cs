/*
 * Static entry points for posting to Facebook, each running the post through
 * ResultLessFacebookPost so that it signs in first when needed. Each call stores its arguments and
 * post type in static fields, so only the latest post can be retried or completed, and a new call
 * replaces the previous completion handler. An error containing "400" on a first attempt logs out
 * and repeats the stored post once. Any other result, or the result of that repeat, goes to the
 * caller's handler, which is then cleared.
 */
using System;
using UnityEngine;
 
public static class FacebookController
{
	private enum _PostType
	{
		Image,
		MessageWithLinkAndLinkToImage
	}
 
	#region Post
 
	private static _PostType _postType;                                                    
	private static Action<string, object> _post_completionHandler;
 
	private static byte[] _post_image;
	private static string _post_message;
	private static Action _post_onAuthenticationFailed;
 
	private static string _post_link;
	private static string _post_linkName;
	private static string _post_linkToImage;
	private static string _post_caption;
	
	/// <summary>
	/// True only while the one repeat after a 400 error is running; any result that is not retried
	/// resets it, so a later 400 can trigger a repeat again.
	/// </summary>
	private static bool _secondAttemptAfterError400=false;
 
	public static void PostImage(byte[] image, string message, Action<string, object> completionHandler, Action onAuthenticationFailed)
	{
		_postType = _PostType.Image;
		_post_completionHandler = completionHandler;
 
		_post_image = image;
		_post_message = message;
		_post_onAuthenticationFailed = onAuthenticationFailed;
		
		// The lambda captures the arguments directly, while a repeat re-reads them from the static
		// fields.
		Action post = () => Facebook.instance.postImage(image, message, _intermediateCompletionHandler);
		new ResultLessFacebookPost(post, onAuthenticationFailed);
	}
 
	public static void PostMessageWithLinkAndLinkToImage(	string message,
															string link,
															string linkName,
															string linkToImage,
															string caption,
															Action<string, object> completionHandler,
															Action onAuthenicationFailed)
	{
		_postType = _PostType.MessageWithLinkAndLinkToImage;
		_post_completionHandler = completionHandler;
		
		_post_message = message;
		_post_link = link;
		_post_linkName = linkName;
		_post_linkToImage = linkToImage;
		_post_caption = caption;
		_post_onAuthenticationFailed = onAuthenicationFailed;
		
		Action post = () => Facebook.instance.postMessageWithLinkAndLinkToImage(message, link, linkName, linkToImage, caption, _intermediateCompletionHandler);
		new ResultLessFacebookPost(post, onAuthenicationFailed);
	}
 
	private static void _intermediateCompletionHandler(string error, object answer)
	{
		// Example: a first result "HTTP 400" with the flag false logs out, sets the flag and
		// reposts; if the repost also returns 400, the flag is true, so it is cleared and the
		// error goes to the caller.
		if (!_secondAttemptAfterError400 && error != null && error.Contains("400"))
		{
			//User might have cancelled without logging out
			FacebookAuthorizerController.Instance.Logout();
			_secondAttemptAfterError400 = true;
			
			switch (_postType)
			{
				case _PostType.Image:
					PostImage(_post_image, _post_message, _post_completionHandler, _post_onAuthenticationFailed);
					break;
				case _PostType.MessageWithLinkAndLinkToImage:
					PostMessageWithLinkAndLinkToImage(_post_message, _post_link, _post_linkName, _post_linkToImage, _post_caption, _post_completionHandler, _post_onAuthenticationFailed);
					break;
			}
 
			return;
		}
		else
		{
			_secondAttemptAfterError400 = false;
		}
 
		if (_post_completionHandler != null)
		{
			_post_completionHandler(error, answer);
			// Cleared after the call, so a later result without a new post reaches no handler.
			_post_completionHandler = null;
		}
	}
 
	#endregion
}
