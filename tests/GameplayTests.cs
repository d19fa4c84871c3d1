/*
 * Plays the game through the built scene, using taps and stepped frames. Each test writes a save
 * with Game.Start, runs frames, and checks scene objects, Data statics and prefs.txt. A
 * FOOD_CHARGE_TIME entry of "1" with a limit of "0" makes a food ready from the first frame.
 * Helpers put the mouse over a food before tapping it, then wait out its attack and eat states.
 * StartIn on the same folder acts as a restart from that save.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game played from start to ending and retry, through the example's scene with taps and frames.
public class GameplayTests
{
	/// <summary>
	/// Holds the charge start of food 0. Tests pair it with a zero limit, so food 0 starts ready.
	/// </summary>
	const string FOOD_0_OUT = ".FOOD_CHARGE_TIME_0";

	static string Text(string name)
	{
		return Scene.Find(name).GetComponent<TextMesh>().text;
	}

	static string SpriteOf(string name, int n = 0)
	{
		// Each alpaca's picture sits on a child named "sprite". Its sprite name begins with the
		// sprite set, such as "alpaca_3/".
		return Scene.Find(name, n).transform.Find("sprite").GetComponent<SpriteRenderer>().sprite.name;
	}

	static Prompt ShownPrompt()
	{
		GameObject go = Scene.Find("Prompt(Clone)");
		return go == null ? null : go.GetComponent<Prompt>();
	}

	// taps a food once nothing walks in front of it where the tap lands (the front one takes the tap)
	static void TapInFront(string name, int n, Alpaka food)
	{
		Assert.True(Game.RunUntil(() =>
		{
			Input.mousePosition = Camera.main.WorldToScreenPoint(food.transform.position);
			GameObject obj = Utils.GetObject(Camera.main, 1);
			return obj != null && obj.transform.parent == food.transform;
		}, 60));
		Game.Tap(name, n);
	}

	// taps a food (attack) and waits for it to go down and the alpaca to be done with the attack
	static void Attack(string name, int n, Alpaka food)
	{
		TapInFront(name, n, food);
		// The food lies down after the hit, but the next tap only counts once the main alpaca has
		// left ATTACK.
		Assert.True(Game.RunUntil(() => food.state == Alpaka.STATE.DOWN && Game.Am.alpaka.state != Alpaka.STATE.ATTACK, 5));
	}

	// then taps it again (eat) and waits for the mix
	static void AttackAndEat(string name, int n, Alpaka food)
	{
		Attack(name, n, food);
		TapInFront(name, n, food);
		Assert.True(Game.RunUntil(() => food.state == Alpaka.STATE.NONE, 5));
	}

	[Fact]
	public void Start_reads_the_save_and_resumes_it_after_a_restart()
	{
		// Level 2 with 17 EXP. Food 0 is ready, and food 1 has no save entry.
		Game.Start(".ALPAKA_LEVEL", 2, ".ALPAKA_EXP", 17, FOOD_0_OUT, "1", ".FOOD_CHARGE_LIMIT_0", "0");
		Game.Run(1);
		Assert.Contains("EXP", Text("str"));
		Assert.EndsWith(" 17/100", Text("str"));
		Vector3 from = Game.Am.alpaka.transform.position;
		// Six seconds is enough for the main alpaca to walk away from where it started.
		Game.Run(6);
		Assert.NotEqual(from, Game.Am.alpaka.transform.position);
		// Sprite sets are numbered one above the level, so level 2 draws alpaca_3.
		Assert.StartsWith("alpaca_3/", SpriteOf("alpaka_main"));
		Assert.True(Game.main.bgm.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(AlpakaManager.FOOD_STATE.ENABLE, Game.Am.food_state[0]);
		Assert.True(Game.Am.foods[0].running);
		Assert.Equal(AlpakaManager.FOOD_STATE.CHARGE, Game.Am.food_state[1]);

		// Rebuilds the scene from the same folder. Level and EXP come back from prefs.txt.
		Game.StartIn(Game.dir);
		Assert.Equal(2, Data.level);
		Assert.EndsWith(" 17/100", Text("str"));
	}

	[Fact]
	public void The_first_start_shows_the_description_once()
	{
		// An empty folder has no .GAME_FIRST entry, which Save() would have written, so the
		// description prompt shows.
		string dir = Game.NewDir();
		Game.StartIn(dir);
		Assert.Equal(Prompt.eTYPE.GAME_DESC, ShownPrompt().type);
		Game.Tap("yes");
		Game.Run(1);
		Assert.Null(ShownPrompt());
		// After the first answer, a restart on that folder shows no prompt.
		Game.StartIn(dir);
		Game.Run(1);
		Assert.Null(ShownPrompt());

		Game.StartIn(Game.NewDir());
		Game.Tap("no");
		Assert.Null(ShownPrompt());
	}

	[Fact]
	public void Attack_then_eat_a_food_which_charges_and_comes_back()
	{
		Game.Start(FOOD_0_OUT, "1", ".FOOD_CHARGE_LIMIT_0", "0");
		Game.Run(0.5f);
		Alpaka food = Game.Am.foods[0];
		// The first tap on the food sets the main alpaca to ATTACK.
		Game.Tap("alpaka", 0);
		Assert.Equal(Alpaka.STATE.ATTACK, Game.Am.alpaka.state);
		Attack("alpaka", 0, food);
		Assert.Equal(AlpakaManager.FOOD_STATE.DOWN, Game.Am.food_state[0]);
		// The attack sound is the clip last set on GameMain's AudioSource.
		Assert.Same(Game.main.clip_attack, Game.main.GetComponent<AudioSource>().clip);

		Game.Tap("alpaka", 0);
		// The first eat at level 0 adds ALPAKA_EXP, 3, to a 30 gauge, giving " 3/30".
		Assert.True(Game.RunUntil(() => Data.exp == Data.ALPAKA_EXP, 5));
		Assert.EndsWith(" 3/30", Text("str"));
		Assert.True(Game.RunUntil(() => Game.Am.food_state[0] == AlpakaManager.FOOD_STATE.CHARGE, 5));
		Assert.False(food.running);
		Assert.Contains(".ALPAKA_EXP\tint\t3", Game.Prefs());

		// its charge time passes
		Game.Am.food_time[0] -= Game.Am.food_limit[0];
		Game.Run(0.1f);
		Assert.True(food.running);
	}

	[Fact]
	public void A_full_gauge_evolves_to_the_next_level()
	{
		// 27 plus the 3 EXP from one eat fills the 30 gauge.
		Game.Start(".ALPAKA_EXP", 27, FOOD_0_OUT, "1", ".FOOD_CHARGE_LIMIT_0", "0");
		Game.Run(0.5f);
		AttackAndEat("alpaka", 0, Game.Am.foods[0]);
		Assert.Equal(1, Data.level);
		// Data.level changes at once, and the alpaca's own level follows after the LEVEL_UP
		// animation.
		Assert.Equal(Alpaka.STATE.LEVEL_UP, Game.Am.alpaka.state);
		Assert.True(Game.RunUntil(() => Game.Am.alpaka.level == 1, 10));
		Assert.StartsWith("alpaca_2/", SpriteOf("alpaka_main"));
		Game.Run(3);
		Assert.EndsWith(" 0/40", Text("str"));
		Assert.Contains(".ALPAKA_LEVEL\tint\t1", Game.Prefs());
	}

	[Fact]
	public void A_rare_type_is_chosen_when_every_ending_is_done()
	{
		Game.Start(".ALPAKA_EXP", 27, FOOD_0_OUT, "1", ".FOOD_CHARGE_LIMIT_0", "0", ".LAST_GOD", 1, ".LAST_CHAOS", 1, ".LAST_ALPAKA", 1);
		// Reseeds just before play so the rare pick is the same every run; seed 1 gives type 1.
		UnityEngine.Random.InitState(1);
		Game.Run(0.5f);
		AttackAndEat("alpaka", 0, Game.Am.foods[0]);
		Assert.Equal(1, Data.alpaka_type);
		Assert.True(Game.RunUntil(() => Game.Am.alpaka.level == 1, 10));
		Assert.StartsWith("alpaca_rare_1/", SpriteOf("alpaka_main"));
		// Type 1 is saved at index 0.
		Assert.Contains(".RARE_ENABLED_0\tint\t1", Game.Prefs());
	}

	[Fact]
	public void The_level_7_shadow_is_hit_by_the_gods_and_evolves()
	{
		// 597 plus 3 fills level 7's gauge and starts the hit counter at 1, without a level-up.
		Game.Start(".ALPAKA_LEVEL", 7, ".ALPAKA_EXP", 597, FOOD_0_OUT, "1", ".FOOD_CHARGE_LIMIT_0", "0");
		Game.Run(0.5f);
		AttackAndEat("alpaka", 0, Game.Am.foods[0]);
		Assert.Equal(1, Data.level_8_plus);
		Assert.Equal(7, Data.level);
		Assert.True(Game.RunUntil(() => RenderSettings.ambientLight == Color.black, 5));
		Assert.True(Game.RunUntil(() => Game.Am.GetComponent<AudioSource>().isPlaying, 5));
		Assert.True(Game.RunUntil(() => Game.Am.alpaka_god[0].appear && Game.Am.alpaka_god[1].appear, 30));
		Assert.True(Game.RunUntil(() => Game.Am.alpaka_god[0].touch_enable && Game.Am.alpaka_god[1].touch_enable, 15));
		Assert.True(Game.Am.alpaka_god[0].chime);
		// While the gods hit the shadow, the main alpaca is on layer 0.
		Assert.Equal(0, Game.Am.alpaka.gameObject.layer);

		// Each tap on the shadow leads to one more god hit. Before each tap, the loop waits for
		// the last hit's DAMAGE to end and for both gods to let go of their food.
		for(int hit = 2; hit <= Data.LEVEL_8_PLUS_EXP - 1; hit++)
		{
			Assert.True(Game.RunUntil(() => Game.Am.alpaka.state != Alpaka.STATE.DAMAGE && Game.Am.alpaka_god[0].current_food == null && Game.Am.alpaka_god[1].current_food == null, 5));
			Game.Tap("alpaka_main");
			Assert.True(Game.RunUntil(() => Data.level_8_plus == hit, 5), "hit " + hit);
		}
		// The counter's last step takes the level to 8, drawn as alpaca_9.
		Assert.True(Game.RunUntil(() => Data.level == 8 && Game.Am.alpaka.level == 8, 15));
		Assert.StartsWith("alpaca_9/", SpriteOf("alpaka_main"));
		Assert.Contains(".ALPAKA_LEVEL\tint\t8", Game.Prefs());
	}

	[Fact]
	public void At_level_8_the_gods_are_eaten()
	{
		// God 0 starts ready. At level 8 a tap on it eats it for GOD_EXP.
		Game.Start(".ALPAKA_LEVEL", 8, ".GOD_CHARGE_TIME_0", "1", ".GOD_CHARGE_LIMIT_0", "0");
		Game.Run(0.5f);
		Assert.True(Game.Am.alpaka_god[0].running);
		Game.Tap("alpaka_god", 0);
		Assert.True(Game.RunUntil(() => Data.exp == Data.GOD_EXP, 5));
		Assert.True(Game.RunUntil(() => Game.Am.god_state[0] == AlpakaManager.FOOD_STATE.CHARGE, 5));
		Assert.False(Game.Am.alpaka_god[0].running);

		// a god coming back leaves a downed food's count to its restore as it was
		Game.Start(".ALPAKA_LEVEL", 8, FOOD_0_OUT, "1", ".FOOD_CHARGE_LIMIT_0", "0", ".GOD_CHARGE_TIME_0", System.DateTime.Now.Ticks.ToString(), ".GOD_CHARGE_LIMIT_0", "600000000");
		Game.Run(0.5f);
		Attack("alpaka", 0, Game.Am.foods[0]);
		Game.Run(12);
		Game.Am.FullAlpaca();		// the video reward: the charging god's time is up
		Assert.True(Game.RunUntil(() => Game.Am.alpaka_god[0].running, 1));
		// The reward makes the god run again within a second, and the downed food still gets back
		// to ENABLE on its own count.
		Assert.True(Game.RunUntil(() => Game.Am.food_state[0] == AlpakaManager.FOOD_STATE.ENABLE, 5));
	}

	[Fact]
	public void Angels_come_at_level_9_push_the_alpaca_and_are_eaten()
	{
		// Eating the ready god gives enough EXP to go from level 8 with 585 EXP up to level 9.
		Game.Start(".ALPAKA_LEVEL", 8, ".ALPAKA_EXP", 585, ".GOD_CHARGE_TIME_0", "1", ".GOD_CHARGE_LIMIT_0", "0", FOOD_0_OUT, "1", ".FOOD_CHARGE_LIMIT_0", "0");
		Game.Run(0.5f);
		Game.Tap("alpaka_god", 0);
		Assert.True(Game.RunUntil(() => Game.Am.alpaka.level == 9, 15));
		Game.Run(3);
		Assert.All(Game.Am.alpaka_angel, angel => Assert.True(angel.gameObject.activeSelf));
		// From level 9 on, all angels are active. Food 2 is not running and angel 0 is charging.
		Assert.False(Game.Am.foods[2].running);
		Assert.Equal(AlpakaManager.FOOD_STATE.CHARGE, Game.Am.angel_state[0]);

		Game.Start(".ALPAKA_LEVEL", 9, ".ANGEL_CHARGE_TIME_0", "1", ".ANGEL_CHARGE_LIMIT_0", "0");
		// A ready angel fires its beam at the main alpaca, which goes into DAMAGE.
		Assert.True(Game.RunUntil(() => Game.Am.alpaka.beam.isPlaying, 30));
		Assert.Equal(Alpaka.STATE.DAMAGE, Game.Am.alpaka.state);
		Game.Run(3);
		AttackAndEat("alpaka_angel", 0, Game.Am.alpaka_angel[0]);
		Assert.True(Game.RunUntil(() => Data.exp == Data.ANGEL_EXP, 5));
	}

	[Fact]
	public void Full_power_brings_the_goddess_and_her_beam_damage_downs_her()
	{
		// Power 55 plus one angel eaten reaches POWER_MAX, and with it god_enable becomes 1.
		Game.Start(".ALPAKA_LEVEL", 10, ".POWER", 55, ".GOD_HP", 30, ".ANGEL_CHARGE_TIME_0", "1", ".ANGEL_CHARGE_LIMIT_0", "0");
		Game.Run(0.5f);
		Assert.NotNull(Gauge.power);
		AttackAndEat("alpaka_angel", 0, Game.Am.alpaka_angel[0]);
		Assert.Equal(Data.POWER_MAX, Data.power);
		Assert.Equal(1, Data.god_enable);
		AlpakaGodness godness = Game.Am.godness;
		Assert.True(godness.appear);
		// The goddess first plays her entrance, then runs once appear ends.
		Assert.True(Game.RunUntil(() => !godness.appear && godness.running, 15));

		Game.Tap("godness");
		// The beam uses up all the power. With HP 30, one hit takes her to 0 and she goes DOWN.
		Assert.True(Game.RunUntil(() => Data.god_hp == 0, 5));
		Assert.Equal(0, Data.power);
		Assert.True(Game.RunUntil(() => godness.state == Alpaka.STATE.DOWN, 10));
		// When she is down, angels go away, humans come, and the humans start in CHARGE.
		Assert.All(Game.Am.alpaka_angel, angel => Assert.False(angel.gameObject.activeSelf));
		Assert.All(Game.Am.human, human => Assert.True(human.gameObject.activeSelf));
		Assert.Equal(AlpakaManager.FOOD_STATE.CHARGE, Game.Am.human_state[0]);
	}

	static void StartGoddessDown(params object[] prefs)
	{
		// Level 10 with the goddess already enabled and down. Extra prefs are added after these.
		List<object> all = new List<object> { ".ALPAKA_LEVEL", 10, ".GOD_ENABLE", 1, ".GOD_HP", 0, ".POWER", 0 };
		all.AddRange(prefs);
		Game.Start(all.ToArray());
		Game.Run(0.5f);
	}

	// downs a food, taps it: the last choice's prompt; yes: the last evolution to that level
	static void ChooseLast(string name, int n, Alpaka food, Prompt.eTYPE type, int level)
	{
		Attack(name, n, food);
		TapInFront(name, n, food);
		Assert.Equal(type, ShownPrompt().type);
		Game.Tap("yes");
		// Answering yes runs the last evolution, so the test waits for Data.level to become the
		// level of that ending.
		Assert.True(Game.RunUntil(() => Data.level == level, 15));
	}

	[Fact]
	public void The_final_choice_asks_then_evolves_to_the_last_alpaca()
	{
		StartGoddessDown();
		Game.Tap("godness");
		// Tapping the downed goddess asks about the LAST_GOD ending, and "no" just closes the
		// prompt.
		Assert.Equal(Prompt.eTYPE.LAST_GOD, ShownPrompt().type);
		Game.Tap("no");
		Assert.Null(ShownPrompt());
		Game.Tap("godness");
		Game.Tap("yes");
		Assert.True(Game.RunUntil(() => Data.level == Data.LAST_GOD, 10));
		Assert.Equal(1, Data.last_god);

		StartGoddessDown(FOOD_0_OUT, "1", ".FOOD_CHARGE_LIMIT_0", "0");
		ChooseLast("alpaka", 0, Game.Am.foods[0], Prompt.eTYPE.LAST_ALPACA, Data.LAST_ALPAKA);
		Assert.Equal(1, Data.last_alpaka);
	}

	[Fact]
	public void Eating_a_human_ends_in_chaos()
	{
		StartGoddessDown();
		// the humans come on the real clock, within a minute
		Assert.True(Game.RunUntil(() => Game.Am.human[0].running || Game.Am.human[1].running || Game.Am.human[2].running, 1e6f));
		int id = Game.Am.human[0].running ? 0 : Game.Am.human[1].running ? 1 : 2;
		ChooseLast("human", id, Game.Am.human[id], Prompt.eTYPE.LAST_CHAOS, Data.LAST_CHAOS);
		Assert.Equal(1, Data.last_chaos);
	}

	[Fact]
	public void The_ending_shows_every_level_then_quits_and_the_next_start_resumes_it()
	{
		StartGoddessDown();
		Game.Tap("godness");
		Game.Tap("yes");
		List<string> shown = new List<string>();
		SpriteRenderer ending = Scene.Find("Ending").transform.Find("sprite").GetComponent<SpriteRenderer>();
		bool bgm = false;
		// Records each sprite set of the main alpaca when it changes, each new ending image, and
		// whether ending music played, until the game quits or 400 seconds of game time pass.
		while(!Host.quit && Time.time < 400)
		{
			Host.Frame();
			string sprite = SpriteOf("alpaka_main");
			string set = sprite.Substring(0, sprite.IndexOf('/'));
			if(shown.Count == 0 || shown[shown.Count - 1] != set)
			{
				shown.Add(set);
			}
			if(ending.sprite != null && !shown.Contains(ending.sprite.name))
			{
				shown.Add(ending.sprite.name);
			}
			bgm |= Scene.Find("Ending").GetComponent<AudioSource>().isPlaying;
		}
		Assert.True(Host.quit);
		Assert.True(bgm);
		Assert.Contains("img/a_ending_en/ending_god", shown);
		// Each later set, alpaca_2 to alpaca_12, has to be found strictly after the one before it,
		// so the ending shows the levels in order.
		int at = shown.IndexOf("alpaca_1");
		for(int level = 1; level <= 11; level++)
		{
			int next = shown.IndexOf("alpaca_" + (level + 1), at);
			Assert.True(next > at, "level " + level + ": " + string.Join(" ", shown));
			at = next;
		}

		// The save after the ending restarts at the LAST_GOD level with the retry icon shown.
		Game.StartIn(Game.dir);
		Assert.Equal(Data.LAST_GOD, Data.level);
		Assert.True(GameMain.icon_retry.activeSelf);
	}

	[Fact]
	public void The_chaos_level_fills_the_field_with_up_to_100_alpacas()
	{
		Game.Start(".ALPAKA_LEVEL", 12, ".LAST_CHAOS", 1);
		Game.Run(60);
		// StartIn clears chaos_list, so only this game's field alpacas are counted.
		Assert.Equal(AlpakaMain.LAST_CHAOS_MAX, AlpakaMain.chaos_list.FindAll(chaos => chaos.running && chaos.chaos_sub).Count);
	}

	[Fact]
	public void Retry_starts_the_next_turn_at_level_0_with_double_exp()
	{
		Game.Start(".ALPAKA_LEVEL", 11, ".LAST_GOD", 1);
		Game.Tap("icon_retry");
		Assert.Equal(Prompt.eTYPE.RETRY, ShownPrompt().type);
		Game.Tap("no");
		Assert.Null(ShownPrompt());

		string dir = Game.Save(".ALPAKA_LEVEL", 11, ".ALPAKA_EXP", 0, ".LAST_GOD", 1);
		// a mistyped number is answered with the commands, and the game goes on
		string output = Game.Play(dir, "wait 0.5\ntap icon_retry x\nwait soon\ntap icon_retry\nwait 0.5\ntap yes\nwait 2\n");
		Assert.Equal(2, output.Split("commands: tap NAME").Length - 1);
		Assert.Contains("Application.Quit", output);
		string prefs = File.ReadAllText(Path.Combine(dir, "prefs.txt"));
		Assert.Contains(".GAME_TURN\tint\t1", prefs);
		Assert.DoesNotContain(".ALPAKA_LEVEL", prefs);

		File.AppendAllText(Path.Combine(dir, "prefs.txt"), FOOD_0_OUT + "\tstring\t1\n.FOOD_CHARGE_LIMIT_0\tstring\t0\n");
		// Two taps on food 0, for attack and eat, give 6 EXP in turn 1 against the 3 from turn 0.
		output = Game.Play(dir, "wait 0.5\ntap alpaka 0\nwait 2\ntap alpaka 0\nwait 3\nlook\n");
		Assert.Contains("\"EXP       6/30\"", output);
	}
}
