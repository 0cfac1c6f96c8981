/*
 * Test helpers for the game's scenes. Start gives each test an empty temp persistent data folder
 * and can seed prefs, coins, diamonds, boosts and missions as a returning player. It then sends
 * console output to a fresh Log and starts the scene. The other helpers send commands to the host
 * or read state, so Start must come first. All of this is shared static state, so the assembly
 * turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the host's scene for a new player (or one past the first game) and keeps what the game logs.
static class Play
{
	/// <summary>
	/// Null until the first Start; each Start replaces it, so it holds only output since the latest
	/// start.
	/// </summary>
	public static StringWriter Log;

	// Hand-drawn strokes in screen pixels, y up, one for each gesture class.
	public static readonly Dictionary<string, string> Strokes = new Dictionary<string, string>
	{
		["vertical line"] = "540,1400 545,1300 540,1200 538,1100 540,1000",
		["horizontal line"] = "300,1000 400,1005 500,1000 600,998 700,1000",
		["triangle up"] = "300,900 400,1100 500,1300 600,1100 700,900",
		["triangle down"] = "300,1300 400,1100 500,900 600,1100 700,1300",
		["flash"] = "600,1500 350,1150 650,1150 400,800",
		["coin"] = "700,1300 400,1150 700,1000",
		["time divider"] = "300,1300 700,1310 310,900 700,890 300,1290",
		["coin doubler"] = "350,1250 420,1310 550,1320 640,1250 620,1170 320,900 680,900",
		["full live"] = "500,900 330,1060 300,1180 360,1260 440,1250 500,1180 560,1250 640,1260 700,1180 670,1060 500,900",
		["shield"] = "540,1300 680,1240 740,1100 690,960 540,900 400,950 340,1100 390,1250 540,1300",
		["magnet"] = "350,1300 350,1100 400,980 540,940 680,980 730,1100 730,1300",
	};

	public static void Start(string scene = "Main", bool veteran = false, int coins = 0, int diamonds = 0)
	{
		// A new empty folder per start keeps files one test saves under the persistent data path
		// away from the next test.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		if (veteran)
		{
			PlayerPrefs.SetInt("is first game", 0);
			PlayerPrefs.SetInt("coins", coins);
			PlayerPrefs.SetInt("diamonds", diamonds);
			new Missions().SetMissionsList();
			new Boosts().SetBoostsList();
			// The pool needs at least ten entries: three go to the on-going list, and GetRange(3,
			// 7) takes indices 3 to 9, throwing if fewer exist.
			List<Missions> pool = new Missions().GetMissionsList("missions list");
			new Missions().SaveMissionsList(pool.GetRange(0, 3), "on going missions list");
			new Missions().SaveMissionsList(pool.GetRange(3, 7), "missions list");
		}
		// Redirected before the scene starts, so anything logged while it loads lands in Log.
		Console.SetOut(Log = new StringWriter());
		Host.Start(scene);
	}

	public static void Do(params string[] commands) => Array.ForEach(commands, Host.Execute);

	/// <summary>
	/// A gesture name missing from Strokes throws KeyNotFoundException before anything is sent.
	/// </summary>
	public static void Draw(string gesture) => Host.Execute("draw " + Strokes[gesture]);

	public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	public static string Text(Transform t) => t.GetComponent<Text>().text;

	public static int Pref(string key) => PlayerPrefs.GetInt(key);
}
