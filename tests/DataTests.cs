/*
 * Checks the static Data rules directly, without a scene: EXP steps and level-ups, the level 7 hit
 * counter, the goddess power and HP, coin unlocks, retry, and which rare types get picked. Data
 * keeps its state in statics, so the constructor puts back each field a test leans on and points
 * saving at a new empty folder. Each test then reads prefs.txt to see what was saved.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The rules of Data that the jobs rest on: the EXP steps, the 8+ path, the goddess fight, coins, retry, rare types.
public class DataTests
{
	public DataTests()
	{
		// Data is static and shared by every test in the process, so each run begins from level 0,
		// zero EXP, no endings and no rare types found.
		Host.Reset();
		Application.persistentDataPath = Game.NewDir();
		Data.level = 0;
		Data.exp = 0;
		Data.level_8_plus = 0;
		Data.alpaka_type = 0;
		Data.last_god = Data.last_chaos = Data.last_alpaka = 0;
		Data.game_turn = 0;
		Data.rare_enabled = new int[Data.RARE_MAX];
	}

	/// <summary>
	/// Saved lines read "key TAB type TAB value", which lets tests look for one exact entry.
	/// </summary>
	static string Prefs()
	{
		return File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.txt"));
	}

	[Fact]
	public void The_gauge_is_full_at_the_next_levels_exp_and_evolves_up_to_level_10_only()
	{
		// 27 EXP plus 2 still falls short of the level 0 gauge, while plus 3 reaches 30 and fills
		// it.
		Data.exp = 27;
		Assert.False(Data.CheckGaugeMax(2));
		Assert.True(Data.CheckGaugeMax(3));
		// The gauge fills, so level 0 becomes 1 and EXP goes back to 0, even though the call
		// returns false. The new level is saved at once.
		Assert.False(Data.UpdateExp(3));
		Assert.Equal(1, Data.level);
		Assert.Equal(0, Data.exp);
		Assert.Contains(".ALPAKA_LEVEL\tint\t1", Prefs());
		// Level 1's gauge is 40, so 39 EXP stays in place without a level-up.
		Data.UpdateExp(39);
		Assert.Equal(1, Data.level);
		Assert.Equal(39, Data.exp);

		// At the level just below LEVEL_MAX a full gauge only empties EXP, and the level never
		// reaches LEVEL_MAX this way.
		Data.level = Data.LEVEL_MAX - 1;
		Data.exp = 0;
		Data.UpdateExp(Data.LEVEL_EXP[Data.LEVEL_MAX]);
		Assert.Equal(Data.LEVEL_MAX - 1, Data.level);
		Assert.Equal(0, Data.exp);
	}

	[Fact]
	public void Level_7_evolves_only_through_the_shadow_and_its_hits()
	{
		Data.level = 7;
		Data.exp = 597;
		// 597 plus 3 fills level 7's gauge but does not raise the level, because level 7 only
		// moves on through the level_8_plus counter.
		Data.UpdateExp(3);
		Assert.Equal(7, Data.level);
		Assert.Equal(0, Data.exp);

		for(int i = 1; i < Data.LEVEL_8_PLUS_EXP; i++)
		{
			Assert.False(Data.UpdateLevel8Plus());
		}
		Assert.Equal(Data.LEVEL_8_PLUS_EXP - 1, Data.level_8_plus);
		// With the counter one short of LEVEL_8_PLUS_EXP, the EXP path lifts the level to 8. The
		// next counter step returns true once, and after that the counter stays capped.
		Data.UpdateExp(Data.ALPAKA_EXP);
		Assert.Equal(8, Data.level);
		Assert.True(Data.UpdateLevel8Plus());
		Assert.False(Data.UpdateLevel8Plus());
		Assert.Equal(Data.LEVEL_8_PLUS_EXP, Data.level_8_plus);
	}

	[Fact]
	public void Full_power_enables_the_goddess_once_and_each_beam_takes_her_hp_down_to_0()
	{
		Data.god_enable = 0;
		Data.power = Data.POWER_MAX - Data.POWER_EXP;
		Data.god_hp = 2 * Data.GOD_DAMAGE;
		Assert.True(Data.PowerUp());
		Assert.Equal(Data.POWER_MAX, Data.power);
		Assert.False(Data.PowerUp());
		Assert.Equal(Data.POWER_MAX, Data.power);

		// Each beam uses up all the power and takes GOD_DAMAGE off her HP, so 2×GOD_DAMAGE drops
		// to GOD_DAMAGE and the call returns false.
		Assert.False(Data.GodDamage());
		Assert.Equal(0, Data.power);
		Assert.Equal(Data.GOD_DAMAGE, Data.god_hp);
		Data.god_hp = 1;
		// One HP left with a full GOD_DAMAGE hit goes to 0, not below. The call returns true and
		// the 0 is saved.
		Assert.True(Data.GodDamage());
		Assert.Equal(0, Data.god_hp);
		Assert.Contains(".GOD_HP\tint\t0", Prefs());
	}

	[Fact]
	public void Coins_unlock_the_items_in_turn_and_stop_at_the_max()
	{
		Data.item_enabled = new int[Data.ITEM_ALBUM_MAX];
		Data.item_pos = 0;
		Data.coin_count = Data.NEED_COIN_COUNT[0] - 1;
		Data.coin_total_count = 0;
		// One coin short of NEED_COIN_COUNT[0]: this coin unlocks item 0, empties the count and
		// moves item_pos to 1.
		Data.GetCoin();
		Assert.Equal(1, Data.item_enabled[0]);
		Assert.Equal(0, Data.coin_count);
		Assert.Equal(1, Data.item_pos);
		Data.GetCoin();
		Assert.Equal(0, Data.item_enabled[1]);
		Assert.Equal(1, Data.coin_count);

		// Once the last item (item 9) is unlocked, more coins no longer move item_pos.
		Data.item_enabled[9] = 1;
		Data.item_pos = 9;
		Data.coin_count = 50;
		Data.GetCoin();
		Assert.Equal(9, Data.item_pos);
		// At COIN_MAX the total stops growing, while coin_count still goes up (50 to 51).
		Data.coin_total_count = Data.COIN_MAX;
		Data.GetCoin();
		Assert.Equal(Data.COIN_MAX, Data.coin_total_count);
		Assert.Equal(51, Data.coin_count);
	}

	[Fact]
	public void Retry_counts_the_turn_and_forgets_the_run_but_not_the_endings()
	{
		PlayerPrefs.SetInt(".ALPAKA_LEVEL", 11);
		PlayerPrefs.SetInt(".ALPAKA_TYPE", 3);
		PlayerPrefs.SetInt(".LAST_GOD", 1);
		// game_turn was 0, so the saved turn becomes 1. Ending flags survive the reset, and the
		// level and type keys are removed from the save.
		Data.GameRetry();
		string prefs = Prefs();
		Assert.Contains(".GAME_TURN\tint\t1", prefs);
		Assert.Contains(".LAST_GOD\tint\t1", prefs);
		Assert.DoesNotContain(".ALPAKA_LEVEL", prefs);
		Assert.DoesNotContain(".ALPAKA_TYPE", prefs);
	}

	// the rare types SelectRareAlpaka picks over many tries
	static HashSet<int> Picks()
	{
		// Runs 200 seeds. After each pick it puts rare_enabled and alpaka_type back, so every seed
		// picks from the same starting state, and it checks that the return value agrees with a
		// nonzero type.
		HashSet<int> types = new HashSet<int>();
		for(int seed = 0; seed < 200; seed++)
		{
			UnityEngine.Random.InitState(seed);
			List<int> enabled = new List<int>(Data.rare_enabled);
			bool rare = Data.SelectRareAlpaka();
			Assert.Equal(rare, Data.alpaka_type != 0);
			types.Add(Data.alpaka_type);
			Data.rare_enabled = enabled.ToArray();
			Data.alpaka_type = 0;
		}
		return types;
	}

	[Fact]
	public void A_rare_type_needs_every_ending_and_a_low_level_and_widens_with_the_turns()
	{
		// With no endings seen, every pick is 0, the normal type.
		Assert.Equal(new HashSet<int> { 0 }, Picks());
		Data.last_god = Data.last_chaos = Data.last_alpaka = 1;
		// All endings are seen but the level is high, so still no rare type is picked.
		Data.level = Data.LEVEL_8_PLUS_EXP;
		Assert.Equal(new HashSet<int> { 0 }, Picks());

		Data.level = 0;
		Assert.Equal(new HashSet<int> { 0, 1 }, Picks());
		Data.game_turn = Data.LAST_ALPAKA_MAX + 1;
		// Each turn past LAST_ALPAKA_MAX widens the pool: one turn past adds types 2 and 4, two
		// turns past adds 5 to 10.
		Assert.Equal(new HashSet<int> { 0, 1, 2, 4 }, Picks());
		Data.game_turn = Data.LAST_ALPAKA_MAX + 2;
		Assert.Equal(new HashSet<int> { 0, 1, 2, 4, 5, 6, 7, 8, 9, 10 }, Picks());

		// the ones not found yet first; once all are found, one of those again
		Data.game_turn = Data.LAST_ALPAKA_MAX + 1;
		// rare_enabled is indexed by type minus 1, so index 0 is type 1, which is now left out of
		// the picks.
		Data.rare_enabled[0] = 1;
		Assert.Equal(new HashSet<int> { 0, 2, 4 }, Picks());
		// Types 1, 2 and 4 are now all found, so type 1 can be picked again.
		Data.rare_enabled[1] = Data.rare_enabled[3] = 1;
		Assert.Equal(new HashSet<int> { 0, 1, 2, 4 }, Picks());
	}
}
