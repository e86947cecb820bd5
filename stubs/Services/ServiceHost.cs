// Stand-in for the hidden helper object the platform SDKs keep in the scene (outside code): it answers their calls on a later frame and holds this run's service state.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;

internal sealed class ServiceHost : MonoBehaviour
{
	private static ServiceHost current;
	private readonly List<(int tick, float at, Action action)> queue = new List<(int, float, Action)>();
	private int tick;

	internal ISocialPlatform social;
	internal GooglePlayGames.PlayGamesPlatform playGames;
	internal Action<SA.Common.Models.Result> gameCenterAuth, cloudInit;
	internal Action<GK_AchievementProgressResult> gameCenterProgress;
	internal Action<iCloudData> cloudData;
	internal RemoteSettings.UpdatedEventHandler remoteUpdated;
	internal Dictionary<string, Newtonsoft.Json.Linq.JToken> remote;
	internal bool adShowing;

	internal static ServiceHost I
	{
		get
		{
			if (current == null)
			{
				var go = new GameObject("ServiceHost");
				DontDestroyOnLoad(go);
				current = go.AddComponent<ServiceHost>();
			}
			return current;
		}
	}

	// Runs the action on a later frame, once `delay` seconds of unscaled time have passed.
	internal static void Later(Action action, float delay = 0) => I.queue.Add((I.tick, Time.unscaledTime + delay, action));

	private void Update()
	{
		tick++;
		foreach (var entry in queue.FindAll(e => e.tick < tick && e.at <= Time.unscaledTime))
		{
			queue.Remove(entry);
			entry.action();
		}
	}

	internal static string CloudPath(string file)
	{
		string dir = Environment.GetEnvironmentVariable("KT_CLOUD_DIR");
		if (string.IsNullOrEmpty(dir))
			dir = Path.Combine(Path.GetTempPath(), "kt-cloud");
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, file);
	}
}
