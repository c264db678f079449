// Stand-in for the Facebook plug-in: Facebook.instance posts to the Graph API at the address of the
// setting FACEBOOK_GRAPH_URL (default: the stand-in server, stubs/FacebookServer, on localhost);
// FacebookManager carries the plug-in's sign-in events; MiniJSON decodes through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
 
public enum FacebookSessionDefaultAudience
{
	OnlyMe,
	Friends,
	Everyone
}
 
public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<string> reauthorizationFailedEvent;
 
	#region Raised by the platform binding
 
	public static void sessionOpened()
	{
		sessionOpenedEvent?.Invoke();
	}
 
	public static void loginFailed(string error)
	{
		loginFailedEvent?.Invoke(error);
	}
 
	public static void reauthorizationSucceeded()
	{
		reauthorizationSucceededEvent?.Invoke();
	}
 
	public static void reauthorizationFailed(string error)
	{
		reauthorizationFailedEvent?.Invoke(error);
	}
 
	#endregion
}
 
public class Facebook
{
	public static readonly Facebook instance = new Facebook();
	private static readonly HttpClient _client = new HttpClient();
 
	public string accessToken;
 
	public void postImage(byte[] image, string message, Action<string, object> completionHandler)
	{
		MultipartFormDataContent content = new MultipartFormDataContent();
		content.Add(new StringContent(message ?? ""), "message");
		content.Add(new ByteArrayContent(image), "source", "image");
		post("me/photos", content, completionHandler);
	}
 
	public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
	{
		post("me/feed", new FormUrlEncodedContent(new Dictionary<string, string>
		{
			{ "message", message }, { "link", link }, { "name", linkName }, { "picture", linkToImage }, { "caption", caption }
		}), completionHandler);
	}
 
	/// <summary>
	/// The answer reaches the handler from the network, never from inside the call: on the main
	/// thread in a later frame where the host runs one. It is (null, the decoded answer), or an
	/// error that starts with the HTTP status and null.
	/// </summary>
	private async void post(string path, HttpContent content, Action<string, object> completionHandler)
	{
		string graph = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH_URL") ?? "http://localhost:8031/";
		string url = graph + path + "?access_token=" + Uri.EscapeDataString(accessToken ?? "");
		string error = null;
		object answer = null;
		await Task.Yield();
		try
		{
			HttpResponseMessage response = await _client.PostAsync(url, content);
			string text = await response.Content.ReadAsStringAsync();
			if (response.IsSuccessStatusCode)
				answer = MiniJSON.jsonDecode(text);
			else
				error = (int) response.StatusCode + " " + response.ReasonPhrase + ": " + text;
		}
		catch (Exception e)
		{
			error = e.Message;
		}
		completionHandler(error, answer);
	}
}
 
public static class MiniJSON
{
	/// <summary>
	/// Objects come back as Hashtable, arrays as ArrayList, numbers as double, and anything
	/// unreadable as null.
	/// </summary>
	public static object jsonDecode(string json)
	{
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
				return decode(document.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}
 
	private static object decode(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
					table[property.Name] = decode(property.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(decode(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
