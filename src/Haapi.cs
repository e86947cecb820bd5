using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using BestHTTP.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The game's client for its analytics server: events are queued, kept in PlayerPrefs between runs,
// and sent in order as JSON when no level is being played.
public static class Haapi
{
	private const string QUEUE_KEY = "haapiQueue";

	// Each event as a JSON object: its code, its date, its data
	private static List<string> queue = new List<string>();
	private static bool paused;
	private static bool needSerialize;
	// The request in flight (ghost account or events): one at a time keeps the events in order
	private static HTTPRequest pending;

	private static bool enabled => Settings.HaapiEnabled && !string.IsNullOrEmpty(Settings.HaapiUrl);

	public static void Init()
	{
		queue = PlayerPrefs.HasKey(QUEUE_KEY) ? JsonConvert.DeserializeObject<List<string>>(PlayerPrefs.GetString(QUEUE_KEY)) : new List<string>();
		paused = false;
		needSerialize = false;
		pending = null;
		Flush();
	}

	public static void SendEvent(GameEvent gameEvent, string data = null, DateTime? date = null)
	{
		queue.Add("{\"code\":" + (int)gameEvent + ",\"date\":\"" + (date ?? DateTime.Now).ToHaapiString() + "\",\"data\":{" + data + "}}");
		needSerialize = true;
		Flush();
	}

	public static void Pause()
	{
		paused = true;
	}

	public static void Unpause()
	{
		paused = false;
		Flush();
	}

	public static void LazySerialize()
	{
		if (!needSerialize)
			return;
		PlayerPrefs.SetString(QUEUE_KEY, JsonConvert.SerializeObject(queue));
		PlayerPrefs.Save();
		needSerialize = false;
	}

	public static void DeleteGhost(string gameUid)
	{
		if (!enabled)
			return;
		new HTTPRequest(Url("ghosts/" + Uri.EscapeDataString(gameUid)), HTTPMethods.Delete, (request, response) =>
			Debug.Log("Haapi: ghost " + gameUid + (Succeeded(request, response) ? " deleted" : " not deleted"))
		).Send();
	}

	private static Uri Url(string path) => new Uri(Settings.HaapiUrl.TrimEnd('/') + "/" + path);

	private static bool Succeeded(HTTPRequest request, HTTPResponse response) => request.State == HTTPRequestStates.Finished && response.IsSuccess;

	// Sends what is queued, after getting a ghost account if the game has none; a failure keeps
	// the events, and the next event, Unpause or Init tries again.
	private static void Flush()
	{
		if (paused || pending != null || !enabled)
			return;
		if (!Save.instance.HasGameUid())
		{
			pending = new HTTPRequest(Url("ghosts"), HTTPMethods.Post, OnGhostCreated);
			pending.FormUsage = HTTPFormUsage.RawJSon;
			pending.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
			pending.AddField("platform", Application.platform.ToString());
			pending.Send();
			return;
		}
		if (queue.Count == 0)
			return;
		int count = queue.Count;
		string gameUid = Save.instance.GetGameUid();
		string body = "{\"game_uid\":" + JsonConvert.ToString(gameUid) + ",\"events\":[" + string.Join(",", queue) + "]}";
		pending = new HTTPRequest(Url("events"), HTTPMethods.Post, (request, response) => OnEventsSent(request, response, count, gameUid));
		pending.FormUsage = HTTPFormUsage.RawJSon;
		pending.RawData = Encoding.UTF8.GetBytes(body);
		pending.Send();
	}

	private static void OnGhostCreated(HTTPRequest request, HTTPResponse response)
	{
		if (request != pending)
			return;
		pending = null;
		if (!Succeeded(request, response))
		{
			Debug.Log("Haapi: no ghost account: " + (response != null ? response.StatusCode.ToString() : request.Exception?.Message));
			return;
		}
		Save.instance.SetGameUid((string)JObject.Parse(response.DataAsText)["game_uid"]);
		// The cloud's id, if it came first, replaces the ghost (deleted); else the cloud gets this id
		Save.instance.SynchronizeICloudGameUid();
		Flush();
	}

	private static void OnEventsSent(HTTPRequest request, HTTPResponse response, int count, string gameUid)
	{
		if (request != pending)
			return;
		pending = null;
		// A refused batch (400) would be refused again: it is dropped, anything else is kept
		if (Succeeded(request, response) || request.State == HTTPRequestStates.Finished && response.StatusCode == 400)
		{
			if (!response.IsSuccess)
				Debug.Log("Haapi: events refused: " + string.Join(",", queue.GetRange(0, count)));
			queue.RemoveRange(0, count);
			needSerialize = true;
			Flush();
		}
		// The server no longer knows the game id (a deleted ghost): the events go again with a new ghost's
		else if (request.State == HTTPRequestStates.Finished && response.StatusCode == 410)
		{
			Debug.Log("Haapi: game id refused: " + gameUid);
			if (gameUid == Save.instance.GetGameUid())
				Save.instance.DeleteGameUid();
			Flush();
		}
		else
			Debug.Log("Haapi: events kept for later: " + (response != null ? response.StatusCode.ToString() : request.Exception?.Message));
	}
}
