/*
 * Drives the book, album, coin, volume, share, review, video, back key and screen fit through the
 * scene, using taps and frames. Look() returns a dump of the scene, one "path  value" line per
 * object, and tests search it for text and sprite names. Ad and link calls show up only as lines
 * printed to Game.output, so tests search that output.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The book, album, coin and the icons, played through the scene with taps and frames.
public class MenuTests
{
	// a save of a player who has seen all three endings, in Japanese (the album and the coin need both)
	static readonly object[] ALL_ENDINGS = { ".LANG", "", ".LAST_GOD", 1, ".LAST_CHAOS", 1, ".LAST_ALPAKA", 1, ".ITEM_ENABLED_0", 1 };

	static object[] With(object[] a, params object[] b)
	{
		object[] all = new object[a.Length + b.Length];
		a.CopyTo(all, 0);
		b.CopyTo(all, a.Length);
		return all;
	}

	static string Look()
	{
		return Scene.Look();
	}

	static int Count(string text, string what)
	{
		// Escapes the text so it is matched literally and not as a pattern.
		return Regex.Matches(text, Regex.Escape(what)).Count;
	}

	[Fact]
	public void Book_opens_on_the_current_page_and_turns_within_reached_pages()
	{
		// Level 3 with 10 EXP. The book shows levels counted from 1, so it opens on "4".
		GameMain main = Game.Start(".ALPAKA_LEVEL", 3, ".ALPAKA_EXP", 10);
		Game.Tap("icon_status");
		string look = Look();
		Assert.False(main.running);
		Assert.Contains("Book(Clone)/level  \"4\"", look);
		Assert.Contains("Book(Clone)/rank  \"B\"", look);
		Assert.Contains("Book(Clone)/height  \"8\"", look);
		Assert.Contains("Book(Clone)/weight  \"240\"", look);
		Assert.Contains("turn/num  \"1\"", look);
		Assert.Contains("complete/num  \"16\"", look);
		// On the last page reached, b_next is dimmed to alpha 0.2.
		Assert.Contains("Book(Clone)/b_next  img/a_button/next alpha=0.2", look);

		Game.Tap("b_prev");
		Assert.Contains("Book(Clone)/level  \"3\"", Look());
		Game.Tap("b_next");
		Assert.Contains("Book(Clone)/level  \"4\"", Look());
		// the last reached page: b_next's collider is off, the tap changes nothing
		Game.Tap("b_next");
		Assert.Contains("Book(Clone)/level  \"4\"", Look());
		// page counts from 0, so page 3 shows level "4".
		Assert.Equal(3, main.book.page);

		Game.Tap("b_back");
		Assert.Null(Scene.Find("Book(Clone)"));
		Assert.True(main.running);
		// Closing the book also shows an interstitial ad.
		Assert.Contains("[AD] interstitial shown", Game.output.ToString());

		// after the chaos ending: page 13, back past the god page not reached, the rare book and back
		Game.Start(".ALPAKA_LEVEL", 12, ".LAST_CHAOS", 1);
		Game.Tap("icon_status");
		Assert.Contains("Book(Clone)/level  \"13\"", Look());
		Assert.Contains("Book(Clone)/final_mark", Look());
		Game.Tap("b_prev");
		// From page 13 back, the page "12" is skipped because it was never reached.
		Assert.Contains("Book(Clone)/level  \"11\"", Look());
		Game.Tap("b_change");
		look = Look();
		Assert.Contains("Book(Clone)/rare_mark", look);
		Assert.Contains("Book(Clone)/alpaca  alpaca_rare_1/STAY_1 alpha=0.3", look);
		// A rare type not yet found is shown faded, with no level.
		Assert.Contains("Book(Clone)/level  \"-\"", look);
		Game.Tap("b_change");		// back to the page viewed
		Assert.Contains("Book(Clone)/level  \"11\"", Look());
	}

	[Fact]
	public void Book_language_is_saved_and_used_everywhere()
	{
		Game.Start(".ALPAKA_LEVEL", 10);
		Game.Tap("icon_status");
		// The first tap opens the list and the second picks the entry under it, so the language
		// saved is an empty string.
		Game.Tap("b_jpa");		// opens the language list
		Game.Tap("b_jpa");		// picks Japanese
		Assert.Contains(".LANG\tstring\t\n", Game.Prefs());
		Assert.Contains("Book(Clone)/view  img/a_book/book_back", Look());
		Assert.Contains("gauge_god(Clone)/str  \"GOD\"", Look());
		// Japanese assets have no language suffix, so the video icon uses img/bt_reward.
		Assert.Equal("img/bt_reward", GameMain.icon_video.sprite.name);
		Game.Tap("b_back");
		// The main alpaca's speech image after closing the book also follows the new language.
		Assert.True(Game.RunUntil(() => Look().Contains("alpaka_main/se  img/a_se/se_11_"), 5));
	}

	[Fact]
	public void Book_links_open_the_info_page_and_the_consent_form_in_the_EEA()
	{
		Game.Start();
		Game.Tap("icon_status");
		// Outside the EEA the book has no opt-out button.
		Assert.Null(Scene.Find("b_optout"));
		Game.Tap("b_info");
		Assert.Contains("OpenURL https://studio.example/", Game.output.ToString());

		// eea is a shared static, so finally puts it back even if an assert fails.
		WebMediator.eea = true;
		try
		{
			Game.Start();
			Game.Tap("icon_status");
			Game.Tap("b_optout");
			Assert.Contains("[AD] consent form shown", Game.output.ToString());
			Assert.DoesNotContain("[AD] banner shown", Game.output.ToString());
			// The banner only shows about 2 seconds after the consent answer.
			Game.Run(2.1f);
			Assert.Contains("[AD] banner shown", Game.output.ToString());
		}
		finally
		{
			WebMediator.eea = false;
		}
	}

	[Fact]
	public void Album_lists_items_shows_an_unlocked_one_and_closes()
	{
		GameMain main = Game.Start(With(ALL_ENDINGS, ".ALPAKA_LEVEL", 2, ".COIN_COUNT", 4, ".COIN_TOTAL_COUNT", 14));
		Game.Tap("icon_album");
		string look = Look();
		// The list shows ten item images. Only item 1 is unlocked, so it shows its small image.
		Assert.Equal(10, Count(look, "/img  img/a_album/"));
		Assert.Contains("item_1/img  img/a_album/items/item_1_s", look);
		// 4 of the 10 coins needed toward the next item.
		Assert.Contains("need_coin/num  \"4/10\"", look);
		Assert.Contains("Album(Clone)/coin_num  \"4\"", look);
		Assert.Contains("Album(Clone)/coin_total_num  \"14\"", look);
		Assert.Null(Scene.Find("b_detail", 1));		// only the unlocked item has a detail button

		Game.Tap("b_detail");
		look = Look();
		Assert.Contains("detail/item  img/a_album/items/item_1_l", look);
		// The detail view shows the large image in place of the list.
		Assert.Equal(0, Count(look, "/img  img/a_album/"));

		Game.Tap("b_back");
		Assert.Equal(10, Count(Look(), "/img  img/a_album/"));
		Game.Tap("b_back");
		Assert.Null(Scene.Find("Album(Clone)"));
		Assert.True(main.running);
		// Closing the album puts back white ambient light and running play.
		Assert.Equal(Color.white, RenderSettings.ambientLight);
	}

	[Fact]
	public void Coin_is_counted_and_unlocks_the_next_item()
	{
		// Nine coins plus this one makes 10, the need for the next item. The coin starts ready.
		Game.Start(With(ALL_ENDINGS, ".COIN_COUNT", 9, ".COIN_TOTAL_COUNT", 19, ".COIN_CHARGE_TIME", "1", ".COIN_CHARGE_LIMIT", "0"));
		Game.Run(0.1f);
		Assert.Contains("GameMain/Coin  img/coin", Look());
		Game.Tap("Coin");
		string prefs = Game.Prefs();
		// The count goes back to 0, the total goes from 19 to 20, and item 1 is unlocked.
		Assert.Contains(".COIN_COUNT\tint\t0\n", prefs);
		Assert.Contains(".COIN_TOTAL_COUNT\tint\t20\n", prefs);
		Assert.Contains(".ITEM_ENABLED_1\tint\t1\n", prefs);
		Assert.DoesNotContain("GameMain/Coin", Look());		// charging again
		Assert.Contains("sound se_coin", Look());
	}

	[Fact]
	public void Volume_icon_turns_sounds_off_and_on()
	{
		GameMain main = Game.Start(".ALPAKA_LEVEL", 1, ".FOOD_CHARGE_TIME_0", "1", ".FOOD_CHARGE_LIMIT_0", "0");
		Game.Run(0.5f);
		Assert.Contains("sound bgm", Look());
		Game.Tap("icon_volume");
		// The off state is saved as 1, and turning it back on saves 0.
		Assert.Contains(".VOLUME_OFF\tint\t1\n", Game.Prefs());
		Assert.Contains("CameraUI/icon_volume  img/icon_vol_off", Look());
		Assert.DoesNotContain("sound bgm", Look());

		// the main alpaca hits a food in silence
		Game.Tap("alpaka");
		Assert.True(Game.RunUntil(() => Game.Am.food_state[0] == AlpakaManager.FOOD_STATE.DOWN, 10));
		Assert.DoesNotContain("sound se_attack", Look());

		Game.Tap("icon_volume");
		Game.Run(0.1f);
		Assert.Contains(".VOLUME_OFF\tint\t0\n", Game.Prefs());
		Assert.Contains("CameraUI/icon_volume  img/icon_vol_on", Look());
		Assert.Contains("sound bgm", Look());
	}

	[Fact]
	public void Share_saves_a_screenshot_and_opens_the_chooser_in_the_language()
	{
		// The chooser's text and link use the save's language, _es.
		Game.Start(".LANG", "_es");
		Game.Tap("icon_tweet");
		Game.Run(0.5f);
		string path = Path.Combine(Game.dir, "screenshot.png");
		Assert.True(File.Exists(path));
		Assert.Contains("[SHARE] chooser: Alpaca Evolution https://play.google.com/store/apps/details?id=com.Renlevel.Alpaka&hl=es #alpacaevolution image=" + path, Game.output.ToString());
	}

	[Fact]
	public void Review_prompt_links_closes_and_is_refused_for_good()
	{
		// The UI culture is set to Spanish while the save stays English, so the prompt image is
		// _en but the store link follows the culture. finally puts the culture back for later
		// tests.
		CultureInfo culture = CultureInfo.CurrentUICulture;
		CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
		try
		{
			Game.Start(".ALPAKA_LEVEL", 2);
			Game.Tap("icon_review");
			Assert.Contains("Prompt(Clone)  img/a_prompt_en/prompt_review", Look());
			Game.Tap("no");
			Assert.Null(Scene.Find("Prompt(Clone)"));
			Game.Tap("icon_review");
			Game.Tap("yes");
			Assert.Contains("OpenURL market://details?id=com.Renlevel.Alpaka&hl=es", Game.output.ToString());
			Assert.Null(Scene.Find("Prompt(Clone)"));
			Game.Tap("icon_review");
			// "denial" hides the review icon for good, and REVIEW_NO keeps it hidden after a
			// restart.
			Game.Tap("denial");
			Assert.Null(Scene.Find("icon_review"));
			Assert.Contains(".REVIEW_NO\tint\t1\n", Game.Prefs());

			Game.StartIn(Game.dir);
			Assert.Null(Scene.Find("icon_review"));
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
		}
	}

	[Fact]
	public void Video_reward_brings_every_charging_food_back()
	{
		Game.Start(".ALPAKA_LEVEL", 2);
		// The video icon only shows after some frames.
		Assert.True(Game.RunUntil(() => Scene.Find("icon_video") != null, 2));

		Game.Tap("icon_video");
		Assert.Contains("Prompt(Clone)  img/a_prompt_en/prompt_video", Look());
		Game.Tap("no");
		Assert.Null(Scene.Find("Prompt(Clone)"));
		// Saying no makes the game check for a video again, so loads are counted twice.
		Assert.Equal(2, Count(Game.output.ToString(), "videoAdLoaded"));		// checked again

		Game.Tap("icon_video");
		Game.Tap("yes");
		Assert.Contains("[AD] video played", Game.output.ToString());
		// The reward brings all FOOD_MAX foods onto the field within a second, and the icon goes
		// away.
		Assert.True(Game.RunUntil(() => Count(Look(), "alpaka/sprite") == AlpakaManager.FOOD_MAX, 1));
		Assert.Null(Scene.Find("icon_video"));
	}

	[Fact]
	public void Back_key_quits_the_game()
	{
		Game.Start();
		// One released Escape key and one frame are enough to quit.
		Input.SetKeyUp(KeyCode.Escape);
		Host.Frame();
		Assert.True(Host.quit);
		Assert.Contains("Application.Quit", Game.output.ToString());
	}

	[Fact]
	public void Narrow_screen_is_fitted_and_alpacas_are_drawn_by_y()
	{
		GameMain main = Game.Start(".ALPAKA_LEVEL", 1, ".FOOD_CHARGE_TIME_0", "1", ".FOOD_CHARGE_LIMIT_0", "0", ".FOOD_CHARGE_TIME_7", "1", ".FOOD_CHARGE_LIMIT_7", "0");
		// A 480-pixel-wide screen scales the UI camera and the game root to 0.75.
		Screen.width = 480;
		Game.Run(1);
		Assert.Equal(new Vector3(0.75f, 0.75f, 1), GameMain.camera_ui.transform.localScale);
		Assert.Equal(new Vector3(0.75f, 0.75f, 1), main.transform.localScale);
		Assert.Contains("scale=(0.75, 0.75, 1.00)", Game.output.ToString());

		// the one lower on screen is drawn in front (sorted every 10 frames, so apart by a margin)
		Alpaka[] alpacas = { Game.Am.alpaka, Game.Am.foods[0], Game.Am.foods[7] };
		// The alpacas are re-sorted only every 10 frames, so only pairs more than 0.3 apart in y
		// are compared. The lower one must have the higher sorting order, and at least one pair
		// has to be checked.
		int pairs = 0;
		foreach(Alpaka a in alpacas)
		{
			foreach(Alpaka b in alpacas)
			{
				if(a.transform.position.y < b.transform.position.y - 0.3f)
				{
					pairs++;
					Assert.True(Order(a) > Order(b));
				}
			}
		}
		Assert.True(pairs > 0);
	}

	static int Order(Alpaka a)
	{
		return a.transform.Find("sprite").GetComponent<SpriteRenderer>().sortingOrder;
	}
}
