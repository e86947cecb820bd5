// Stand-in for the game's analytics server (outside code): a small HTTP server on 127.0.0.1 that answers Haapi's calls, keeps what it got and prints it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class AnalyticsServer
{
	HttpListener listener;
	bool down;

	public readonly List<string> Ghosts = new List<string>();
	public readonly List<string> Deleted = new List<string>();
	// Each event as sent ("code", "date", "data"), with the "game_uid" of its batch added
	public readonly List<JObject> Events = new List<JObject>();
	// Set by the host to print event names
	public Func<int, string> EventName = code => code.ToString();

	public int Port { get; private set; }
	public string Url => "http://127.0.0.1:" + Port + "/";

	// Once stopped, a server started again answers on the port it kept
	public void Start(int port = 0)
	{
		lock (this)
			down = false;
		if (listener != null)
			return;
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		listener = new HttpListener();
		listener.Prefixes.Add(Url);
		try { listener.Start(); }
		catch (HttpListenerException)
		{
			// Another run of the host (another device) serves this port: one server for all devices
			Console.WriteLine("[AnalyticsServer] " + Url + " is served by another run");
			return;
		}
		HttpListener listening = listener;
		Task.Run(() => Serve(listening));
		Console.WriteLine("[AnalyticsServer] listening on " + Url);
	}

	// A stopped server answers 503 to all that reaches it: it keeps its port, as closing the listener
	// would answer an empty 200 to the requests it has not answered yet
	public void Stop()
	{
		lock (this)
			down = true;
	}

	async Task Serve(HttpListener listening)
	{
		while (listening.IsListening)
		{
			HttpListenerContext context;
			try { context = await listening.GetContextAsync(); }
			catch (Exception) { return; }
			try { Answer(context); }
			catch (HttpListenerException) { } // the client left before its answer
		}
	}

	void Answer(HttpListenerContext context)
	{
		string method = context.Request.HttpMethod, path = context.Request.Url.AbsolutePath.TrimEnd('/');
		string body = new StreamReader(context.Request.InputStream).ReadToEnd();
		int status = 200;
		string answer = "{}";
		try
		{
			lock (this)
			{
				if (down)
					status = 503;
				else if (method == "POST" && path == "/ghosts")
				{
					string uid = Guid.NewGuid().ToString("N");
					Ghosts.Add(uid);
					answer = new JObject { ["game_uid"] = uid }.ToString(Formatting.None);
					Console.WriteLine("[AnalyticsServer] ghost account " + uid + " " + body);
				}
				else if (method == "POST" && path == "/events")
				{
					JObject batch = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
					// The id of a deleted ghost is gone; ids from before this server's run are taken as known
					if (Deleted.Contains((string)batch["game_uid"]))
					{
						status = 410;
						answer = "{\"error\":\"unknown game_uid\"}";
						Console.WriteLine("[AnalyticsServer] refused events of deleted game_uid " + batch["game_uid"]);
					}
					else
					{
						foreach (JObject gameEvent in (JArray)batch["events"])
						{
							gameEvent["game_uid"] = batch["game_uid"];
							Events.Add(gameEvent);
							Console.WriteLine("[AnalyticsServer] event " + EventName((int)gameEvent["code"]) + " (" + gameEvent["code"] + ") from " + batch["game_uid"] + " at " + gameEvent["date"] + " " + gameEvent["data"].ToString(Formatting.None));
						}
					}
				}
				else if (method == "DELETE" && path.StartsWith("/ghosts/"))
				{
					Deleted.Add(path.Substring(8));
					Console.WriteLine("[AnalyticsServer] ghost account deleted " + path.Substring(8));
				}
				else
					status = 404;
			}
		}
		catch (Exception e) when (e is JsonException || e is InvalidCastException || e is NullReferenceException)
		{
			status = 400;
			Console.WriteLine("[AnalyticsServer] refused " + method + " " + path + ": " + body);
		}
		byte[] bytes = Encoding.UTF8.GetBytes(answer);
		context.Response.StatusCode = status;
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}
}
