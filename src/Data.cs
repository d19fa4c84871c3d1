/*
 * Holds the game's whole global state as static fields and static methods. Init must run first: it
 * resolves the layer masks, picks the language, sums the experience table into EXP_MAX, loads each
 * saved value from PlayerPrefs and scales the experience rewards by the saved turn count. Most
 * mutators then change a field, write its PlayerPrefs key and call Save at once, so memory and
 * storage stay in step. Evolution runs through UpdateExp, which may call SelectRareAlpaka to roll
 * a rare variant. GameRetry deletes the per-run keys but keeps unlocks and counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class Data
{
	//Debug dialog off
	public const int DEBUG_OFFS = 1;


	public const int YES = 1;
	public const int NO = 0;
	/// <summary>
	/// Besides counting kinds, this value sets the turn thresholds: Init's second doubling starts
	/// at game_turn 3, and the rare unlocks start at game_turn 4 and 5.
	/// </summary>
	public const int LAST_ALPAKA_MAX		= 3;	//ラストアルパカの種類
	public const int LEVEL_MAX				= 11;
	public const int LEVEL_ALL_MAX			= 14;
	/// <summary>
	/// LAST_GOD, LAST_CHAOS and LAST_ALPAKA are the level indices 11, 12 and 13, just past the
	/// normal 0–10 range. That is why LEVEL_ALL_MAX is 14, the length of LEVEL_EXP and the
	/// LEVEL_H/W/CLASS arrays.
	/// </summary>
	public const int LAST_GOD				= LEVEL_MAX;
	public const int LAST_CHAOS				= 12;
	public const int LAST_ALPAKA			= 13;
	public const int TOTAL_ALPAKA_MAX		= 99999;
	/// <summary>
	/// Number of UpdateLevel8Plus steps before level 8 is reached. SelectRareAlpaka also reuses it
	/// as a level bound (level &lt; 6).
	/// </summary>
	public const int LEVEL_8_PLUS_EXP		= 6;
	public const int POWER_MAX				= 60;
	public const int GOD_HP_MAX				= 300;
	public const int TYPE_NORMAL			= 0;
	public const int TYPE_RARE				= 1;

	public const int RARE_MAX				= 10;
	public const int ITEM_MAX				= (LEVEL_MAX -1);	//Ex level 1-10
	public const int ITEM_ALBUM_MAX			= 10;

	public const int COIN_MAX				= 9999;

	//GAME LEVEL
	//	0	level 1
	//	1	level 2
	//	2	level 3
	//	3	level 4
	//	4	level 5
	//	5	level 6
	//	6	level 7
	//	7	level 8 < 8 + >
	//	8	level 9
	//	9	level 10
	//	10	level 11

	public static int LAYER_UI		= 0;
	/// <summary>
	/// These stay 0 until Init resolves the named layers.
	/// </summary>
	public static int LAYER_COIN	= 0;
	public static int MASK_UI		= 0;
	public static int MASK_COIN		= 0;

	public static int level		= 0;
	public static int exp		= 0;	//だいたいの数値なので...
	public static int total_exp	= 0;	//だいたいの数値なので...

	/// <summary>
	/// Entry n is the experience needed to leave level n-1 for level n. Init sums it into EXP_MAX,
	/// which accumulates rather than being assigned: 30+40+100+200+400+600×5+999×3 = 6767.
	/// </summary>
	public static int[] LEVEL_EXP		= {0,30,40,100,200,400,600,600,600,600,600,999,999,999};
	public static int EXP_MAX			= 0;
	/// <summary>
	/// Base rewards; Init multiplies these in place according to game_turn.
	/// </summary>
	public static int ALPAKA_EXP		= 3;
	public static int GOD_EXP			= 15;
	public static int ANGEL_EXP			= 5;

	public static int total_alpaka_count= 0;

	//アルパカの数をカウントするので以下の数値はあくまで総数
	public static int[] LEVEL_H = 
	{1,2,5,8,6,13,12,17,4,20,22,19,24,2};		//0-10 Lv1-11 12 trap 13 final
	public static int[] LEVEL_W = 
	{34,90,141,240,322,521,399,612,210,956,922,672,231,91};	//0-10 Lv1-11 12 trap 13 final
	public static int[] LEVEL_CLASS = 
	{1,2,4,5,5,6,7,7,6,8,8,8,8,3};				//0-10 Lv1-11 12 trap 13 final

	/// <summary>
	/// The rare arrays have RARE_MAX entries, indexed by rare id.
	/// </summary>
	public static int[] LEVEL_H_RARE =
	{2,1,1,1,3,1,1,1,1,4};
	public static int[] LEVEL_W_RARE =
	{989,31,322,78,324,90,32,120,98,412};
	public static int[] LEVEL_CLASS_RARE =
	{4,2,4,3,2,4,1,2,1,3};


	public static int level_8_plus = 0;

	//GOD
	public static int power			= 0;
	public static int POWER_EXP		= 5;
	public static int god_enable	= 0;
	public static int god_hp		= 0;
	public static int GOD_DAMAGE	= 30;

	public static int last_god			= 0;
	public static int last_chaos		= 0;
	public static int last_alpaka		= 0;
	public static int game_turn			= 0;
	public static int alpaka_type		= 0;
	/// <summary>
	/// YES/NO per rare id, persisted as ".RARE_ENABLED_" plus the id. alpaka_type is 0 for normal,
	/// otherwise rare id + 1.
	/// </summary>
	public static int[] rare_enabled	= new int[RARE_MAX];

	/// <summary>
	/// Unlock flag per album slot; item_pos is the next slot that coins will unlock.
	/// </summary>
	public static int[] item_enabled	= new int[ITEM_ALBUM_MAX];
	public static int coin_total_count	= 0;
	public static int coin_count		= 0;
	public static int item_pos			= 0;
	/// <summary>
	/// Coins needed to unlock the slot at the same index as item_pos.
	/// </summary>
	public static int[] NEED_COIN_COUNT	= {10, 10, 10, 20, 20, 30, 30, 30, 40, 40};

	public static int volume_off	= 0;
	/// <summary>
	/// Indexed by the eLANG value: EN, JA, ES in that order, with Japanese using the empty prefix.
	/// </summary>
	private static readonly string[] tLANG_PREFIX =
	{
		"_en",
		"",
		"_es"
	};
	public enum eLANG
	{
		EN		= 0,
		JA,
		ES,
		ALL,
		OPEN
	};
	public static string prefix = "";
	public static int review_no = 0;
	public static bool amazon = false;

	/// <summary>
	/// These pieces are only concatenated by GetTweetStr.
	/// </summary>
	private static string TITLE_JP			= "[アルパカにいさん] ";
	private static string TITLE_EN			= "Alpaca Evolution ";
	private static string TITLE_ES			= "Alpaca Evolution ";
	private static string APP_IOS			= "iPhoneアプリ ";
	private	static string LINK_IOS_JP		= "https://itunes.apple.com/jp/app/idYOUR_APP_STORE_ID";
	private	static string LINK_IOS_EN		= "https://itunes.apple.com/en/app/idYOUR_APP_STORE_ID";
	private	static string LINK_IOS_ES		= "https://itunes.apple.com/es/app/idYOUR_APP_STORE_ID";
	private	static string LINK_IOS_PT		= "https://itunes.apple.com/pt/app/idYOUR_APP_STORE_ID";
	private static string TAG_IOS_JP		= " #alpacaniisan";
	private static string TAG_IOS_EN		= " #alpacaevolution";
	private static string APP_ANDROID		= "Androidアプリ ";
	private	static string LINK_ANDROID_JP	= "https://play.google.com/store/apps/details?id=com.Renlevel.Alpaka&hl=ja";
	private	static string LINK_ANDROID_EN	= "https://play.google.com/store/apps/details?id=com.Renlevel.Alpaka&hl=en";
	private	static string LINK_ANDROID_ES	= "https://play.google.com/store/apps/details?id=com.Renlevel.Alpaka&hl=es";
	private	static string LINK_ANDROID_PT	= "https://play.google.com/store/apps/details?id=com.Renlevel.Alpaka&hl=pt";
	private static string TAG_ANDROID_JP	= " #alpacaniisan";
	private static string TAG_ANDROID_EN	= " #alpacaevolution";

	/*
	 * 初期化
	 */
	public static void Init()
	{
		// Each mask is a single bit shifted by the layer index, for use in raycast or culling
		// masks.
		LAYER_UI	= LayerMask.NameToLayer( "UI" );
		LAYER_COIN	= LayerMask.NameToLayer( "COIN" );
		MASK_UI		= 1 << LAYER_UI;
		MASK_COIN	= 1 << LAYER_COIN;

		// The language is fixed before anything else reads prefix.
		InitLang();

		//ドキドキの監視下で...
		for(int i=0;i < LEVEL_EXP.Length;i++)
		{
			Data.EXP_MAX += LEVEL_EXP[i];
		}

		//セーブデータの読み込み
		level				= PlayerPrefs.GetInt(".ALPAKA_LEVEL");
		exp					= PlayerPrefs.GetInt(".ALPAKA_EXP");
		total_exp			= PlayerPrefs.GetInt(".ALPAKA_TOTAL_EXP");
		total_alpaka_count	= PlayerPrefs.GetInt(".TOTAL_ALPAKA_COUNT");
		level_8_plus		= PlayerPrefs.GetInt(".LEVEL_8_PLUS");
		power				= PlayerPrefs.GetInt(".POWER");
		god_hp				= PlayerPrefs.GetInt(".GOD_HP");
		god_enable			= PlayerPrefs.GetInt(".GOD_ENABLE");
		// Zero hp with god not enabled is treated as a fresh run: hp is refilled to 300 and
		// written back.
		if(god_enable == 0 && god_hp == 0)
		{
			god_hp = GOD_HP_MAX;
			PlayerPrefs.SetInt(".GOD_HP", GOD_HP_MAX);
		}
		last_god			= PlayerPrefs.GetInt(".LAST_GOD");
		last_chaos			= PlayerPrefs.GetInt(".LAST_CHAOS");
		last_alpaka			= PlayerPrefs.GetInt(".LAST_ALPAKA");
		game_turn			= PlayerPrefs.GetInt(".GAME_TURN");
		alpaka_type			= PlayerPrefs.GetInt(".ALPAKA_TYPE");
		for(int i=0;i < RARE_MAX;i++)
		{
			rare_enabled[i]	= PlayerPrefs.GetInt(".RARE_ENABLED_" + i);
		}
		volume_off			= PlayerPrefs.GetInt(".VOLUME_OFF");
		// YES ^ volume_off maps muted (1) to 0 and unmuted (0) to 1.
		GameMain.ChangeVolume(YES ^ volume_off);
		for(int i=0;i < ITEM_ALBUM_MAX;i++)
		{
			// item_pos ends one past the highest unlocked slot below the last. For example, slots
			// 0 and 1 unlocked gives 2, and slot 8 unlocked gives 9.
			item_enabled[i]	= PlayerPrefs.GetInt(".ITEM_ENABLED_" + i);

			//最初から解除するのは1だけだから...
			if(i < (ITEM_ALBUM_MAX - 1) && item_enabled[i] == YES)
			{
				item_pos = i + 1;
			}
		}
		coin_total_count	= PlayerPrefs.GetInt(".COIN_TOTAL_COUNT");
		coin_count			= PlayerPrefs.GetInt(".COIN_COUNT");
		review_no			= PlayerPrefs.GetInt(".REVIEW_NO", NO);

		// Turn 0 keeps the base rewards. Turns 1–2 double them (alpaca 6, god 30, angel 10). Turn
		// 3 and later quadruple those and also double POWER_EXP to 10 and GOD_DAMAGE to 60.
		if(game_turn > 0)
		{
			ALPAKA_EXP *= 2;
			GOD_EXP *= 2;
			ANGEL_EXP *= 2;
		
			if(game_turn > (LAST_ALPAKA_MAX - 1))
			{
				ALPAKA_EXP *= 2;
				ANGEL_EXP *= 2;
				GOD_EXP *= 2;
				POWER_EXP *= 2;
				GOD_DAMAGE *= 2;
			}
		}
	}

	/*
	 * 多国語の初期化
	 */
	private static void InitLang()
	{
		// "none" marks a language that was never saved. Only then is the system language
		// consulted, and the choice is persisted.
		prefix = PlayerPrefs.GetString(".LANG", "none");
		if(prefix == "none")
		{
			if( Application.systemLanguage == SystemLanguage.Spanish ||
				Application.systemLanguage == SystemLanguage.Portuguese )
			{
				// Spanish and Portuguese systems share the "_es" prefix.
				prefix = "_es";
			}
			else if(Application.systemLanguage != SystemLanguage.Japanese)
			{
				//日本語以外
				prefix = "_en";
			}
			else
			{
				//日本語
				prefix = "";
			}

			PlayerPrefs.SetString(".LANG", prefix);
			PlayerPrefs.Save();
		}
	}

	/*
	 * 言語の変更
	 */
	public static void SetLang(Data.eLANG lang)
	{
		// The enum value is cast to an array index into tLANG_PREFIX.
		prefix = tLANG_PREFIX[(int)lang];

		PlayerPrefs.SetString(".LANG", prefix);
		PlayerPrefs.Save();
	}

	/*
	 * レビュー拒否
	 */
	public static void RefuseReview()
	{
		review_no = YES;
		PlayerPrefs.SetInt(".REVIEW_NO", YES);
		PlayerPrefs.Save();
	}

	/* ---------------------------------------------------
		音量の変更
	-----------------------------------------------------*/
	public static bool ChangeVolume()
	{
		// Returns true when the new state is muted, and pushes the inverted flag to GameMain like
		// Init does.
		bool result = true;

		if(volume_off == YES)
		{
			volume_off = NO;
			result = false;		//ON
		}
		else
		{
			volume_off = YES;
			result = true;		//OFF
		}

		PlayerPrefs.SetInt(".VOLUME_OFF", volume_off);
		PlayerPrefs.Save();

		GameMain.ChangeVolume(YES ^ volume_off);

		return result;
	}

	/*
	 * コインを取る
	 */
	public static void GetCoin()
	{
		// Past 9999 total coins nothing is counted, but Save still runs.
		if(coin_total_count < COIN_MAX)
		{
			coin_count++;
			coin_total_count++;
			PlayerPrefs.SetInt(".COIN_COUNT", coin_count);
			PlayerPrefs.SetInt(".COIN_TOTAL_COUNT", coin_total_count);

			//解除ってなる可能性あり
			if(item_enabled[item_pos] != YES && coin_count >= NEED_COIN_COUNT[item_pos])
			{
				//解除
				coin_count = 0;
				item_enabled[item_pos] = YES;

				PlayerPrefs.SetInt(".COIN_COUNT", coin_count);
				PlayerPrefs.SetInt(".ITEM_ENABLED_" + item_pos, YES);

				if(item_pos < (ITEM_ALBUM_MAX - 1))
				{
					item_pos++;
				}
			}
		}

		PlayerPrefs.Save();
	}

	/*
	 * ゲージＭＡＸチェック
	 */
	public static bool CheckGaugeMax(int m)
	{
		//まだ上がる可能性も...
		if(exp + m >= LEVEL_EXP[level + 1])
		{
			// Only compares; nothing changes. For example, level 0 with exp 25 and m 5 reaches 30
			// ≥ LEVEL_EXP[1] and returns true.
			return true;
		}

		return false;
	}

	/*
	 * 進化
	 */
	public static bool UpdateExp(int m)
	{
		bool rare = false;

		// Experience is only gained below level 10 (level + 1 < 11). The method returns true only
		// when the rare roll succeeded.
		if(level + 1 < LEVEL_MAX)
		{
			exp += m;
			// Keeps the pre-reset value for the total_exp update below.
			int exp_tmp = exp;

			//フタムを見ちゃうと虹色の夢が壊れちゃう...
			if(level == 7 && level_8_plus == (LEVEL_8_PLUS_EXP - 1))
			{
				exp = 0;
				level++;

				PlayerPrefs.SetInt(".ALPAKA_LEVEL", level);
			}
			else if(exp >= GetNextExp())
			{
				exp = 0;

				//フタムは秘密の力を秘めている...のです...
				//１＋の時にフタムにならないか可能性チェック
					
				//１＋が出ていなかったらフタムにしない
				if(level == 7 && level_8_plus == 0)
				{
					//Null
				}
				else
				{
					//レア化選抜
					rare = SelectRareAlpaka();
				
					level++;
				}

				PlayerPrefs.SetInt(".ALPAKA_LEVEL", level);
			}

			PlayerPrefs.SetInt(".ALPAKA_EXP", exp);

			// The running exp after the gain, not m, is added, then clamped to EXP_MAX. The
			// Japanese comment calls the value approximate.
			if( (total_exp + exp_tmp) <= EXP_MAX)
			{
				total_exp = total_exp + exp_tmp;
			}
			else
			{
				total_exp = EXP_MAX;
			}
			PlayerPrefs.SetInt(".ALPAKA_TOTAL_EXP", total_exp);

			PlayerPrefs.Save();
		}

		return rare;
	}

	/*
	 * 力がＭＡＸに...
	 */
	public static bool PowerUp()
	{
		bool result = false;

		// With POWER_EXP 5, twelve calls reach 60. The method returns true only on the call that
		// first enables god.
		power += POWER_EXP;
		if(power >= POWER_MAX)
		{
			power = POWER_MAX;

			if(god_enable == NO)
			{
				god_enable = YES;
				PlayerPrefs.SetInt(".GOD_ENABLE", YES);

				Utils.Log("GOD ENABLE");

				result = true;
			}
		}

		PlayerPrefs.SetInt(".POWER", power);
		PlayerPrefs.Save();

		return result;
	}

	/*
	 * 神のＨＰを削る
	 */
	public static bool GodDamage()
	{
		bool result = false;

		// Each hit empties the power gauge. 300 hp at 30 damage takes 10 hits, or 5 hits once turn
		// 3 raises the damage to 60. The method returns true when hp reaches 0.
		power = 0;
		PlayerPrefs.SetInt(".POWER", power);

		god_hp = god_hp - GOD_DAMAGE;
		if(god_hp <= 0)
		{
			god_hp = 0;
			result = true;
		}

		PlayerPrefs.SetInt(".GOD_HP", god_hp);
		PlayerPrefs.Save();

		return result;
	}

	/*
	 * 神になるのは止めた...
	 */
	public static void GodDisable()
	{
			god_enable = 0;
			PlayerPrefs.SetInt(".GOD_ENABLE", 0);

			// exp is set to the table entry for the current level, not to zero.
			exp = LEVEL_EXP[level];
			PlayerPrefs.SetInt(".ALPAKA_EXP", exp);

			PlayerPrefs.Save();
	}

	/*
	 * フタムチェック
	 */
	public static bool UpdateLevel8Plus()
	{
		//まだ上がる可能性も...
		if(level_8_plus < LEVEL_8_PLUS_EXP)
		{
			// Counts up to 6 and returns true exactly on the step that reaches 6. Later calls
			// change nothing and return false.
			level_8_plus++;

			PlayerPrefs.SetInt(".LEVEL_8_PLUS", level_8_plus);
			PlayerPrefs.Save();

			if(level_8_plus == LEVEL_8_PLUS_EXP)
			{
				return true;
			}
		}

		return false;
	}

	/*
	 * ラストの特殊アルパカをＧｅｔ
	 */
	public static void LastLevelUp(int _level)
	{
		if(_level == LAST_GOD)
		{
			PlayerPrefs.SetInt(".LAST_GOD", YES);
			last_god = YES;
		}
		else if(_level == Data.LAST_CHAOS)
		{
			PlayerPrefs.SetInt(".LAST_CHAOS", YES);
			last_chaos = YES;
		}
		else if(_level == Data.LAST_ALPAKA)
		{
			// The rare id 2 roll needs all three final flags already set from earlier runs and
			// game_turn of at least 4. Random.Range with int bounds excludes the maximum, so
			// enable is 0 or 1, a one-in-two chance.
			if(last_god == YES && last_chaos == YES && last_alpaka == YES && game_turn >= (LAST_ALPAKA_MAX + 1))
			{
				int rare_id = 2;
				int max = (rare_enabled[rare_id] == NO ? 2 : 2);
				int enable = Random.Range(0, max);
				Utils.Log("enable=" + enable + " max=" + max);
			
				if(enable == 1)
				{
					rare_enabled[rare_id] = YES;
					// alpaka_type is rare id + 1, so id 2 becomes type 3.
					alpaka_type = rare_id + 1;

					PlayerPrefs.SetInt(".RARE_ENABLED_" + rare_id, YES);
					PlayerPrefs.SetInt(".ALPAKA_TYPE", alpaka_type);
				}
			}

			PlayerPrefs.SetInt(".LAST_ALPAKA", YES);
			last_alpaka = YES;
		}

		// Every branch, including an unmatched _level, stores _level as the new level.
		level = _level;
		PlayerPrefs.SetInt(".ALPAKA_LEVEL", level);

		PlayerPrefs.Save();
	}

	/*
	 * 次に進化するのに必要な経験値
	 */
	public static int GetNextExp()
	{
		int lv = level;

		// At level 10 or higher, the current level's entry is returned. For example, level 3
		// returns LEVEL_EXP[4] = 200.
		if(level + 1 < LEVEL_MAX)
		{
			lv = level + 1;
		}

		return LEVEL_EXP[lv];
	}

	/*
	 * アルパカの数をカウント
	 */
	public static void UpdateAlpakaCount()
	{
		if(total_alpaka_count < TOTAL_ALPAKA_MAX)
		{
			total_alpaka_count++;

			PlayerPrefs.SetInt(".TOTAL_ALPAKA_COUNT", total_alpaka_count);
			PlayerPrefs.Save();
		}
	}

	/*
	 * 継承
	 */
	public static void GameRetry()
	{
		// The turn count is capped at 999. Only per-run keys are deleted; rare unlocks, album,
		// coins, final flags and totals survive. The in-memory fields keep their values until Init
		// reloads them, and then the hp rule refills god_hp to 300.
		if(game_turn < 999)
		{
			game_turn++;
			PlayerPrefs.SetInt(".GAME_TURN", game_turn);
		}

		//引き継ぎ
		PlayerPrefs.DeleteKey(".POWER");
		PlayerPrefs.DeleteKey(".GOD_HP");
		PlayerPrefs.DeleteKey(".GOD_ENABLE");
		PlayerPrefs.DeleteKey(".ALPAKA_LEVEL");
		PlayerPrefs.DeleteKey(".ALPAKA_EXP");
		PlayerPrefs.DeleteKey(".LEVEL_8_PLUS");
		PlayerPrefs.DeleteKey(".ALPAKA_TYPE");
		PlayerPrefs.Save();
	}

	/*
	 * レアアルパカのリスト化を行う
	 */
	static bool SetRareList(int rare_id, List<int> rare_list, List<int> rare_already_list)
	{
		// Sorts one rare id into the not-yet-unlocked list (returning false) or the
		// already-unlocked list (returning true).
		if(rare_enabled[rare_id] == NO)
		{
			rare_list.Add(rare_id);
			return false;
		}

		rare_already_list.Add(rare_id);
		return true;
	}

	/*
	 * レアアルパカの選択
	 */
	public static bool SelectRareAlpaka()
	{
		bool result		= false;
		int rare_type	= 0;

		//最後がアンジェリーナの場合は致し方ない...
		//レアになった後、ストーリーが続行しないのは...
		//最後がイヴ or 虹の陛下の場合はレアが確定している
		//また、多分親父を２回目にすることが出来るかな...
		if(
			alpaka_type == Data.TYPE_NORMAL	&& level < LEVEL_8_PLUS_EXP &&
			last_god == YES					&& last_chaos == YES && last_alpaka == YES)
		{
			//非レアと既レアのリストを作成
			List<int> rare_list = new List<int>();
			List<int> rare_already_list = new List<int>();

			bool all_rare = true;
			// Id 0 is always eligible, 1 and 3 from turn 4, and 4–9 from turn 5. Id 2 falls to the
			// empty branch and is reached only through LastLevelUp. all_rare stays true when every
			// eligible id is already unlocked.
			for(int i=0;i < RARE_MAX;i++)
			{
				if(i == 0)
				{
					//Lv.8+ turn 0~
					if(SetRareList(i, rare_list, rare_already_list) == false)
					{
						all_rare = false;
					}
				}
				else if(i == 1 || i == 3)
				{
					if(game_turn >= (LAST_ALPAKA_MAX + 1))
					{
						if(SetRareList(i, rare_list, rare_already_list) == false)
						{
							all_rare = false;
						}
					}
				}
				else if(i == 4 || i == 5)
				{
					if(game_turn >= (LAST_ALPAKA_MAX + 2))
					{
						if(SetRareList(i, rare_list, rare_already_list) == false)
						{
							all_rare = false;
						}
					}
				}
				else if(i == 6)
				{
					if(game_turn >= (LAST_ALPAKA_MAX + 2))
					{
						if(SetRareList(i, rare_list, rare_already_list) == false)
						{
							all_rare = false;
						}
					}
				}
				else if(i == 7 || i == 8 || i == 9)
				{
					if(game_turn >= (LAST_ALPAKA_MAX + 2))
					{
						if(SetRareList(i, rare_list, rare_already_list) == false)
						{
							all_rare = false;
						}
					}
				}
				else
				{
					//Null
				}
			}

			//非レアのリストがあったら...
			//親父レベルはフタムは無くなったので...
			if(all_rare == true)
			{
				//可能性
				int rare_random = UnityEngine.Random.Range(0, 4);
				if(rare_random == 1)
				{
					//INDEX化
					rare_type = rare_already_list[UnityEngine.Random.Range(0, rare_already_list.Count)];
					result = true;
				}

				string rare_already_list_str = "";
				for(int i=0;i < rare_already_list.Count;i++)
				{
					rare_already_list_str += rare_already_list[i].ToString() + " ";
				}

				//Debug
				if(rare_random == 1)
				{
					Utils.Log("RARE_ALL_ENABLED: Change to RARE = " + rare_type + " rare_already_list.Count=" + rare_already_list.Count + " [" + rare_already_list_str + "]");
				}
				else
				{
					Utils.Log("RARE_ALL_ENABLED: Not to RARE... random=" + rare_random + " rare_already_list.Count=" + rare_already_list.Count + " [" + rare_already_list_str + "]");
				}
			}
			else
			{
				//可能性
				int rare_random = UnityEngine.Random.Range(0, 1 + 1);
				if(rare_random == 1)
				{
					//INDEX化
					rare_type = rare_list[UnityEngine.Random.Range(0, rare_list.Count)];
					result = true;
				}

				string rare_list_str = "";
				for(int i=0;i < rare_list.Count;i++)
				{
					rare_list_str += rare_list[i].ToString() + " ";
				}

				//Debug
				if(rare_random == 1)
				{
					Utils.Log("CHK_RARE_LIST: Change to RARE = " + rare_type + " rare_list.Count=" + rare_list.Count + " [" + rare_list_str + "]");
				}
				else
				{
					Utils.Log("CHK_RARE_LIST: Not to RARE... random=" + rare_random + " rare_list.Count=" + rare_list.Count + " [" + rare_list_str + "]");
				}
			}

			//Cache
			rare_list.Clear();
			rare_already_list.Clear();
		}

		//Result
		if(result == true)
		{
			//中間にレアの種に...とはいえ非レア程度の確率...最後の進化前は必ずレア化するなら...
			//やっぱり少し厳選させる...
			rare_enabled[rare_type] = YES;
			// Adding 1 keeps 0 free to mean normal.
			alpaka_type = rare_type + 1;

			PlayerPrefs.SetInt(".RARE_ENABLED_" + rare_type, YES);
		}
		else
		{
			// Any call that yields no rare, including one skipped by the outer condition, stores
			// type 0.
			rare_type = 0;
			alpaka_type = 0;
		}

		//Save
		PlayerPrefs.SetInt(".ALPAKA_TYPE", alpaka_type);
		PlayerPrefs.Save();

		return result;
	}

	/// <summary>
	/// A variant that draws up to 20 random ids looking for one not yet unlocked. A draw of 2 is
	/// shifted to 3–6, and if all draws fail, the first draw is used. The chance is one in two for
	/// a new id and one in four for an unlocked one. Its turn thresholds are one lower than in
	/// SelectRareAlpaka (3 and 4).
	/// </summary>
	public static bool SelectRareAlpaka_()
	{
		bool result		= false;
		int rare_type	= 0;

		//最後がアンジェリーナの場合は致し方ない...
		//レアになった後、ストーリーが続行しないのは...
		//最後がイヴ or 虹の陛下の場合はレアが確定している
		//また、多分親父を２回目にすることが出来るかな...
		if(alpaka_type == Data.TYPE_NORMAL)
		{
			//未解除のレアを探す
			int first_type = 0;
			int retry = 0;
			for(;retry < 20;retry++)
			{
				rare_type = UnityEngine.Random.Range(0, RARE_MAX);
				if(rare_type == 2)
				{
					rare_type += UnityEngine.Random.Range(1, 5);
				}

				if(retry == 0)
				{
					first_type = rare_type;
				}

				if(rare_enabled[rare_type] == NO)
				{
					break;
				}
			}

			//見つからなかったら最初の候補
			if(retry == 20)
			{
				rare_type = first_type;
			}

			int rare_type_max = (rare_enabled[rare_type] == NO ? 2 : 4);
			int enable = UnityEngine.Random.Range(0, rare_type_max);

			Utils.Log("ENABLE " + enable + " MAX " + rare_type_max + " RARE " + rare_type);

			//可能性
			if(enable == 1 && level < LEVEL_8_PLUS_EXP &&
				last_god == YES && last_chaos == YES && last_alpaka == YES)
			{
				//パターン補正
				if(rare_type == 0)
				{
					result = true;
				}
				else if(rare_type == 1 || rare_type == 3)
				{
					if(game_turn >= LAST_ALPAKA_MAX)
					{
						result = true;
					}
				}
				else if(rare_type == 4 || rare_type == 5)
				{
					if(game_turn >= (LAST_ALPAKA_MAX + 1))
					{
						result = true;
					}
				}
				else if(rare_type == 6)
				{
					if(game_turn >= (LAST_ALPAKA_MAX + 1))
					{
						result = true;
					}
				}
				else if(rare_type == 7 || rare_type == 8 || rare_type == 9)
				{
					if(game_turn >= (LAST_ALPAKA_MAX + 1))
					{
						result = true;
					}
				}
			}
		}

		//Result
		if(result == true)
		{
			//中間にレアの種に...とはいえ非レア程度の確率...最後の進化前は必ずレア化するなら...
			//やっぱり少し厳選させる...
			rare_enabled[rare_type] = YES;
			alpaka_type = rare_type + 1;

			PlayerPrefs.SetInt(".RARE_ENABLED_" + rare_type, YES);
		}
		else
		{
			rare_type = 0;
			alpaka_type = 0;
		}

		//Save
		PlayerPrefs.SetInt(".ALPAKA_TYPE", alpaka_type);
		PlayerPrefs.Save();

		return result;
	}

	/*
	 * Tweetの取得
	 */
	public static string GetTweetStr()
	{
		string str = "";

		// The empty prefix (Japanese) is checked first. After that, a Portuguese system language
		// wins over any saved prefix, including "_en", and gets the Portuguese store link.
		if(prefix == "")
		{
			//JAPANESE
			str = APP_ANDROID + TITLE_JP + LINK_ANDROID_JP + TAG_ANDROID_JP;
		}
		else if(Application.systemLanguage == SystemLanguage.Portuguese)
		{
			//Portuguese
			str = TITLE_ES + LINK_ANDROID_PT + TAG_ANDROID_EN;			
		}
		else if(prefix == "_es")
		{
			//SPANISH
			str = TITLE_ES + LINK_ANDROID_ES + TAG_ANDROID_EN;
		}
		else
		{
			//ENGLISH
			str = TITLE_EN + LINK_ANDROID_EN + TAG_ANDROID_EN;
		}

		Utils.Log(str);

		return str;
	}
}
