// The host's part (the engine's player loop) and the calls a game makes. The argument is the web
// interface's URL. Commands come from standard input, one a line, fields split by '|':
//   image|<file>|<message>
//   link|<message>|<link>|<link name>|<picture URL>|<caption>
//   logout
//   an empty line: the player comes back to the game.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
 
UnitySynchronizationContext mainThread = new UnitySynchronizationContext();
SynchronizationContext.SetSynchronizationContext(mainThread);
 
FacebookAuthorizerController controller = FacebookAuthorizerController.Instance;
controller.urlWebInterface = args.Length > 0 ? args[0] : "http://localhost:8031/interface";
controller.applicationId = "example";
controller.readPermissions = new[] { "email" };
controller.publishPermissions = new[] { "publish_actions" };
controller.SendMessage("Start");
 
Action<string, object> completed = (error, answer) =>
	Console.WriteLine("Completed: error " + (error ?? "none") + ", answer " + JsonSerializer.Serialize(answer));
Action authenticationFailed = () => Console.WriteLine("Authentication failed");
 
BlockingCollection<string> input = new BlockingCollection<string>();
_ = Task.Run(() =>
{
	for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
		input.Add(line);
	input.CompleteAdding();
});
 
while (!input.IsCompleted)
{
	string line;
	while (input.TryTake(out line))
	{
		string[] fields = line.Split('|');
		switch (fields[0])
		{
			case "image":
				FacebookController.PostImage(File.ReadAllBytes(fields[1]), fields[2], completed, authenticationFailed);
				break;
			case "link":
				FacebookController.PostMessageWithLinkAndLinkToImage(fields[1], fields[2], fields[3], fields[4], fields[5], completed, authenticationFailed);
				break;
			case "logout":
				controller.Logout();
				break;
			case "":
				controller.SendMessage("OnApplicationFocus", true);
				break;
		}
	}
	mainThread.Exec();
	controller.SendMessage("Update");
	Thread.Sleep(30);
}
