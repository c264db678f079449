using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
 
[assembly: CollectionBehavior(DisableTestParallelization = true)]
 
/// <summary>
/// The engine's and the player's part in a test: a new controller on the stand-in server, frames
/// run on the test's thread, and the browser that opens the printed sign-in URL.
/// </summary>
public class Game
{
	public static readonly string server = StartServer();
	private static readonly HttpClient _browser = new HttpClient();
 
	public readonly FacebookAuthorizerController controller;
	public int completions;
	public string error;
	public object answer;
	public bool authenticationFailed;
 
	private readonly UnitySynchronizationContext _mainThread = new UnitySynchronizationContext();
	private readonly StringWriter _console = new StringWriter();
	private bool _started;
 
	public Game()
	{
		Console.SetOut(_console);
		controller = new GameObject("Facebook").AddComponent<FacebookAuthorizerController>();
		controller.urlWebInterface = server + "interface";
		controller.readPermissions = new[] { "email" };
		controller.publishPermissions = new[] { "publish_actions" };
	}
 
	private static string StartServer()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		string prefix = "http://127.0.0.1:" + ((IPEndPoint) free.LocalEndpoint).Port + "/";
		free.Stop();
		FacebookServer.Start(prefix);
		Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", prefix);
		return prefix;
	}
 
	public static void Revoke()
	{
		_browser.GetStringAsync(server + "revoke").Wait();
	}
 
	#region Posts
 
	public void PostImage()
	{
		MainThread();
		FacebookController.PostImage(new byte[] { 1, 2, 3 }, "image", Completed, () => authenticationFailed = true);
	}
 
	public void PostLink()
	{
		MainThread();
		FacebookController.PostMessageWithLinkAndLinkToImage("message", "http://example.org/", "name", "http://example.org/p.png", "caption", Completed, () => authenticationFailed = true);
	}
 
	private void Completed(string error, object answer)
	{
		completions++;
		this.error = error;
		this.answer = answer;
	}
 
	#endregion
 
	#region Frames and the player
 
	/// <summary>
	/// The test's thread is the engine's main thread. xunit sets its own context before each test
	/// method, so this is set again before each call that may await.
	/// </summary>
	private void MainThread()
	{
		SynchronizationContext.SetSynchronizationContext(_mainThread);
	}
 
	/// <summary>
	/// Runs frames as the engine does, Start before the first, until done says so.
	/// </summary>
	public void Frames(Func<bool> done)
	{
		MainThread();
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
			if (!_started)
				controller.SendMessage("Start");
			_started = true;
			_mainThread.Exec();
			controller.SendMessage("Update");
			Thread.Sleep(10);
		}
	}
 
	public void Frames(int count)
	{
		Frames(() => count-- == 0);
	}
 
	/// <summary>
	/// Runs frames until the sign-in URL is printed, and returns it.
	/// </summary>
	public string OpenedUrl()
	{
		const string open = "Open in the browser: ";
		string url = null;
		Frames(() =>
		{
			string printed = _console.ToString();
			int at = printed.IndexOf(open);
			if (at >= 0)
				url = printed.Substring(at + open.Length).Split('\n')[0].Trim();
			return url != null;
		});
		_console.GetStringBuilder().Clear();
		return url;
	}
 
	public static void Browse(string url)
	{
		_browser.GetStringAsync(url).Wait();
	}
 
	/// <summary>
	/// The player comes back to the game more than a second after the last request.
	/// </summary>
	public void ComeBack()
	{
		Thread.Sleep(1100);
		controller.SendMessage("OnApplicationFocus", true);
	}
 
	public void SignIn(string query = "")
	{
		Browse(OpenedUrl() + query);
		ComeBack();
	}
 
	#endregion
}
