// The host's part of Unity for a player at a terminal: builds the scene, runs frames in real time
// (so the game's DateTime timers agree) and reads one command a line from standard input:
//   tap NAME [N]   taps the Nth (from 0) active object of that name where it shows on screen
//   wait SECONDS   runs frames for that long
//   key escape     presses the back key for a frame
//   look           prints what the screen shows
// It ends at the end of input or when the game quits. DATA_DIR holds prefs.txt and the screenshot.
// An optional WIDTHxHEIGHT sets the screen size; ALPACA_EEA=1 in the environment plays a player in the EEA.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	static Stopwatch clock = new Stopwatch();
	static long frames;

	public static int Main(string[] args)
	{
		if(args.Length < 1)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- DATA_DIR [WIDTHxHEIGHT]");
			return 2;
		}
		Directory.CreateDirectory(args[0]);
		Application.persistentDataPath = Path.GetFullPath(args[0]);
		if(args.Length > 1)
		{
			string[] size = args[1].Split('x');
			Screen.width = int.Parse(size[0]);
			Screen.height = int.Parse(size[1]);
		}
		WebMediator.eea = Environment.GetEnvironmentVariable("ALPACA_EEA") == "1";
		Scene.Build();
		clock.Start();
		Frame();

		string line;
		while(!Host.quit && (line = Console.ReadLine()) != null)
		{
			string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int n = 0;
			double seconds = 0;
			// Restarting here keeps the game's DateTime timers and the frame pacing in step for
			// each command.
			clock.Restart();
			frames = 0;
			if(word.Length == 0 || word[0].StartsWith("#"))
			{
				continue;
			}
			else if(word[0] == "tap" && word.Length >= 2 && (word.Length == 2 || int.TryParse(word[2], out n)))
			{
				if(!Scene.Tap(word[1], n))
				{
					Console.WriteLine("no active " + word[1]);
				}
			}
			else if(word[0] == "wait" && word.Length == 2 && double.TryParse(word[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out seconds))
			{
				// The fraction is dropped: with Time.deltaTime 0.02, "wait 1.01" runs 50 frames.
				long count = (long)(seconds / Time.deltaTime);
				for(long i = 0; i < count && !Host.quit; i++)
				{
					Frame();
				}
			}
			else if(word[0] == "key" && word.Length == 2 && word[1] == "escape")
			{
				Input.SetKeyUp(KeyCode.Escape);
				Frame();
			}
			else if(word[0] == "look")
			{
				Console.Write(Scene.Look());
			}
			else
			{
				Console.WriteLine("commands: tap NAME [N] | wait SECONDS | key escape | look");
			}
		}
		return 0;
	}

	// one frame, no faster than real time
	static void Frame()
	{
		// The clock and frame count are reset for each command, so this paces frames from the
		// start of the current command; time spent waiting for input is not made up afterwards.
		// For example, with Time.deltaTime 0.02, frame 3 is due at 60 ms; at 45 ms elapsed it
		// sleeps 15 ms. A late frame is never slept for, so the pacing never runs faster than real
		// time.
		Host.Frame();
		frames++;
		long ahead = (long)(frames * Time.deltaTime * 1000) - clock.ElapsedMilliseconds;
		if(ahead > 0)
		{
			System.Threading.Thread.Sleep((int)ahead);
		}
	}
}
