using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's scene in this process, frames stepped without real-time pacing,
// or the example itself in its own process (for a game whose Data must start fresh).
public static class Game
{
	public static string dir;
	public static GameMain main;
	public static StringWriter output;

	// a save: pairs of key and value (int or string), as prefs.txt holds them; English, no first-run prompt
	public static string Save(params object[] prefs)
	{
		string text = ".GAME_FIRST\tint\t9999\n.LANG\tstring\t_en\n";
		for(int i = 0; i < prefs.Length; i += 2)
		{
			// An int value is written as int and anything else as string, so "1" stays a string.
			// An odd number of arguments throws at prefs[i + 1].
			text += prefs[i] + "\t" + (prefs[i + 1] is int ? "int" : "string") + "\t" + prefs[i + 1] + "\n";
		}
		dir = NewDir();
		File.WriteAllText(Path.Combine(dir, "prefs.txt"), text);
		return dir;
	}

	public static GameMain Start(params object[] prefs)
	{
		return StartIn(Save(prefs));
	}

	public static string NewDir()
	{
		string new_dir = Path.Combine(Path.GetTempPath(), "alpaca-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(new_dir);
		return new_dir;
	}

	public static GameMain StartIn(string data_dir)
	{
		Host.Reset();
		AlpakaMain.last_chaos_count = 0;	// the game's statics, as a new process has them
		AlpakaMain.chaos_list.Clear();
		Data.item_pos = 0;
		Data.EXP_MAX = 0;
		UnityEngine.Random.InitState(1);
		dir = data_dir;
		Application.persistentDataPath = dir;
		output = new StringWriter();
		// Console output goes to output from here on and is not put back.
		Console.SetOut(output);
		main = Scene.Build();
		// One frame runs, so the scene has started before the test acts.
		Host.Frame();
		return main;
	}

	public static void Run(float seconds)
	{
		// Sixty frames per second of game time: 0.5 runs 30 frames, fewer if the game quits.
		for(int i = 0; i < seconds * 60 && !Host.quit; i++)
		{
			Host.Frame();
		}
	}

	// runs frames until the condition holds (at most the seconds given); false when it never did
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for(int i = 0; i < seconds * 60; i++)
		{
			if(condition())
			{
				return true;
			}
			Host.Frame();
		}
		return condition();
	}

	public static void Tap(string name, int n = 0)
	{
		Assert.True(Scene.Tap(name, n), "no active " + name + " " + n);
	}

	public static AlpakaManager Am
	{
		get { return main.alpaka_manager; }
	}

	public static string Prefs()
	{
		return File.ReadAllText(Path.Combine(dir, "prefs.txt"));
	}

	// the example, started as a player starts it, fed these commands; what it printed
	public static string Play(string data_dir, string commands)
	{
		string example = Path.Combine(AppContext.BaseDirectory, "example.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + example + "\" \"" + data_dir + "\"");
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.UseShellExecute = false;
		Process process = Process.Start(info);
		process.StandardInput.Write(commands);
		// Closing input gives the example end of input. Output is read fully before WaitForExit,
		// so a full pipe cannot stall both processes.
		process.StandardInput.Close();
		string text = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return text;
	}
}
