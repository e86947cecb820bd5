using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestRun
{
	static string runDir;

	// Each test run keeps its prefs and cloud files to itself (removed when it ends), and plays the same random draws.
	[ModuleInitializer]
	internal static void Isolate()
	{
		runDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "kt-tests-" + Guid.NewGuid().ToString("N"))).FullName;
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(runDir, true);
		NewDevice();
		Environment.SetEnvironmentVariable("KT_SEED", "1");
	}

	// A fresh device: its own PlayerPrefs file and (empty) cloud folder, in the folder returned
	internal static string NewDevice()
	{
		string dir = Directory.CreateDirectory(Path.Combine(runDir, Guid.NewGuid().ToString("N"))).FullName;
		Environment.SetEnvironmentVariable("KT_PREFS", Path.Combine(dir, "prefs.json"));
		Environment.SetEnvironmentVariable("KT_CLOUD_DIR", Directory.CreateDirectory(Path.Combine(dir, "cloud")).FullName);
		return dir;
	}

	// A new run of the game: Save's instance is made again, from the PlayerPrefs file
	internal static void DropSave() => typeof(Save).GetField("s_intance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

	// Frames until done holds, for at most that many seconds of game time; eachFrame runs before each frame
	internal static bool RunUntil(Func<bool> done, float seconds, Action eachFrame = null)
	{
		for (int i = 0; i < seconds * 60; i++)
		{
			eachFrame?.Invoke();
			if (done())
				return true;
			Engine.Step();
		}
		return done();
	}
}
