// Stand-in for the game's web interface (the desktop sign-in) and for Facebook's Graph API (the
// posts), on the URL prefix given as the argument, http://<host>:<port>/ (default
// http://localhost:8031/). One sign-in at a time: GET interface starts it, GET authorize is the
// player signing in in the browser (?error=access_denied cancels), GET get answers the outcome.
// POST me/photos and me/feed take a token that is not empty and not revoked; GET revoke revokes
// every token seen so far.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
 
public static class FacebookServer
{
	private static readonly object _lock = new object();
	private static readonly HashSet<string> _seen = new HashSet<string>();
	private static readonly HashSet<string> _revoked = new HashSet<string>();
	private static Dictionary<string, string> _signIn = new Dictionary<string, string>();
	private static int _posts;
 
	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "http://localhost:8031/").WaitForShutdown();
	}
 
	public static WebApplication Start(string prefix)
	{
		WebApplicationBuilder builder = WebApplication.CreateBuilder();
		builder.Logging.ClearProviders();
		WebApplication app = builder.Build();
		app.Urls.Add(prefix);
 
		app.MapGet("/interface", () =>
		{
			lock (_lock)
				_signIn = new Dictionary<string, string>();
			return Results.Json(new Dictionary<string, string> { { "authorize", prefix + "authorize" }, { "get", prefix + "get" } });
		});
		app.MapGet("/authorize", (string error) =>
		{
			lock (_lock)
			{
				if (error != null)
				{
					_signIn = new Dictionary<string, string> { { "error", error } };
					return "Sign-in cancelled. Go back to the game.";
				}
				string token = Guid.NewGuid().ToString("N");
				_seen.Add(token);
				_signIn = new Dictionary<string, string> { { "access_token", token } };
				return "Signed in. Go back to the game.";
			}
		});
		app.MapGet("/get", () =>
		{
			lock (_lock)
				return Results.Json(_signIn);
		});
		app.MapGet("/revoke", () =>
		{
			lock (_lock)
				_revoked.UnionWith(_seen);
			return "Revoked every token seen so far.";
		});
		app.MapPost("/me/photos", Post);
		app.MapPost("/me/feed", Post);
 
		app.Start();
		Console.WriteLine("FacebookServer listening on " + prefix);
		return app;
	}
 
	private static async Task<IResult> Post(HttpRequest request)
	{
		string token = request.Query["access_token"];
		IFormCollection form = await request.ReadFormAsync();
		lock (_lock)
		{
			if (String.IsNullOrEmpty(token) || _revoked.Contains(token))
			{
				Console.WriteLine("Rejected a post to " + request.Path + ": invalid access token");
				return Results.Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, statusCode: 400);
			}
			_seen.Add(token);
			string id = (++_posts).ToString();
			IEnumerable<string> fields = form.Select(field => field.Key + ": " + field.Value)
				.Concat(form.Files.Select(file => file.Name + ": " + file.Length + " bytes"));
			Console.WriteLine("Post " + id + " to " + request.Path + " (" + String.Join(", ", fields) + ")");
			return Results.Json(new Dictionary<string, string> { { "id", id } });
		}
	}
}
