// The host's part of Unity: the game's scene and prefabs, which are not written as engine files here.
// Build() makes the objects the scripts Find or are wired to, as the scene holds them, and adds the
// prefabs (Book, Album, Prompt, gauges, sprite sets) to Resources with just the children the scripts Find.
// The art is missing: every sprite is a blank placeholder named by its path.
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Layer 5 is Unity's built-in UI layer. Button always moves its object onto it, while Sprite
	/// and Text copy their parent's layer, so children made under a root on the UI layer stay on
	/// it.
	/// </summary>
	const int LAYER_UI = 5;
	/// <summary>
	/// Only the coin object is put on this layer.
	/// </summary>
	const int LAYER_COIN = 8;
	/// <summary>
	/// Prompt at UI_Z - 3 and Book and Album at UI_Z - 2 get a smaller z than the icons at UI_Z.
	/// Utils.GetObject takes the smallest z as the frontmost hit, so under the same camera a prompt
	/// button wins over a book button, and both win over an icon.
	/// </summary>
	const float UI_Z = 10;	// the UI in front of its camera

	/// <summary>
	/// Only objects and references are made here. AddComponent leaves Awake to the next frame, so
	/// no game script runs until the host steps Host.Frame, and every field wired below is set
	/// before any Awake reads it.
	/// </summary>
	public static GameMain Build()
	{
		// Manager first: its Awake runs GameMain.Init and Data.Init before any other script
		GameObject manager_object = Obj("Manager", null, 0, 0);
		// Host.Frame wakes behaviours in the order AddComponent listed them, so adding this
		// MonoBehaviour before any other gives its Awake the first turn.
		Manager manager = manager_object.AddComponent<Manager>();
		Audio(manager_object, "se_click");
		manager.side_wall = new GameObject[] { Sprite("side_wall", manager_object.transform, -5, 0).gameObject, Sprite("side_wall", manager_object.transform, 5, 0).gameObject };

		// The UI camera sits at x 100, far from the world at x 0. On a 640×1024 screen its
		// half-width is 6.4 × 640 / 1024 = 4, so it sees x 96 to 104 and never overlaps the main
		// camera's view. Objects under it at z UI_Z end up at world z 0.
		GameObject camera_ui = Obj("CameraUI", null, 100, 0, -10);
		camera_ui.AddComponent<Camera>().orthographicSize = 6.4f;
		string[] icons = { "icon_retry", "icon_volume", "icon_status", "icon_tweet", "icon_review", "icon_giraffe", "icon_album" };
		for(int i = 0; i < icons.Length; i++)
		{
			// Seven icons sit in a row from x -3.3 to 3.3 in steps of 1.1 (i = 6 gives -3.3 + 6.6
			// = 3.3), inside the half-width of 4.
			Button(icons[i], camera_ui.transform, -3.3f + i * 1.1f, 5.6f, UI_Z);
		}
		// Made inactive, so Find and Tap fail on it until the game activates it.
		Button("icon_video", camera_ui.transform, 3.2f, -5.6f, UI_Z).gameObject.SetActive(false);
		// The exp gauge is the only gauge placed in the scene; the power and god gauges exist only
		// as prefabs.
		GaugeObject("gauge_exp", Gauge.eTYPE.EXP, camera_ui.transform, 0, 4.5f);

		GameObject main_camera = Obj("Main Camera", null, 0, 0, -10);
		// Camera.main looks for this tag. CameraUI has none, so Camera.main never returns it.
		main_camera.tag = "MainCamera";
		main_camera.AddComponent<Camera>().orthographicSize = 6.4f;

		// the world root
		GameObject world = Obj("GameMain", null, 0, 0);
		// Set at z 50 and sortingOrder -100 so it lies behind the sprites at z 0. It has no
		// collider, so taps never hit it.
		SpriteRenderer back = Sprite("back", world.transform, 0, 0, 50);
		back.sprite = Resources.Load<Sprite>("img/back");
		back.sortingOrder = -100;

		GameObject am_object = Obj("AlpakaManager", world.transform, 0, 0);
		AlpakaManager am = am_object.AddComponent<AlpakaManager>();
		Audio(am_object, "se_chime");
		// Three empty markers: upper left (-3.5, 2.5), upper right (3.5, 2.5) and bottom (0,
		// -4.5).
		am.area_top_l = Obj("area_top_l", am_object.transform, -3.5f, 2.5f).transform;
		am.area_top_r = Obj("area_top_r", am_object.transform, 3.5f, 2.5f).transform;
		am.area_bottom = Obj("area_bottom", am_object.transform, 0, -4.5f).transform;

		// the main alpaka's touch target is on itself, so that its layer turns it on and off
		AlpakaMain main = AlpakaObject<AlpakaMain>("alpaka_main", Alpaka.eTYPE.MAIN, am_object.transform, 0, -1, am, false);
		main.main = true;
		main.back = back;
		Sprite("se", main.transform, 0, 0);
		Sprite("speech", main.transform, 0, 0);
		Sprite("parts", main.transform, 0, 0);
		// Particle systems carry no renderer, so Look never lists them.
		main.beam = Obj("beam", main.transform, 0, 0).AddComponent<ParticleSystem>();
		main.power_beam = Obj("power_beam", main.transform, 0, 0).AddComponent<ParticleSystem>();
		main.power_up = Obj("power_up", main.transform, 0, 0).AddComponent<ParticleSystem>();
		am.alpaka = main;
		for(int i = 0; i < AlpakaManager.FOOD_MAX; i++)
		{
			// Foods fill rows of five, 1.5 apart, each row 3.5 lower. i = 0 is at (-3, 1.5), i = 4
			// at (3, 1.5), and i = 5 at (-3, -2), since i / 5 is integer division.
			am.foods[i] = AlpakaObject<Alpaka>("alpaka", Alpaka.eTYPE.FOOD, am_object.transform, -3 + (i % 5) * 1.5f, 1.5f - (i / 5) * 3.5f, am);
			am.foods[i].food_id = i;
		}

		GameObject other = Obj("AlpakaOther", world.transform, 0, 0);
		for(int i = 0; i < am.alpaka_god.Length; i++)
		{
			// The first god is placed at x -6 with appear_target_x -2, and every later one at 6
			// with 2. Both places lie outside the main camera's half-width of 4.
			AlpakaGod god = AlpakaObject<AlpakaGod>("alpaka_god", Alpaka.eTYPE.GOD, other.transform, i == 0 ? -6 : 6, 0, am);
			god.god_id = i;
			god.appear_target_x = i == 0 ? -2 : 2;
			god.back = back;
			am.alpaka_god[i] = god;
		}
		for(int i = 0; i < am.alpaka_angel.Length; i++)
		{
			// Angels go in rows of three, 3 apart: i = 0 at (-3, 2), i = 2 at (3, 2), i = 3 at
			// (-3, -1).
			am.alpaka_angel[i] = AlpakaObject<AlpakaAngel>("alpaka_angel", Alpaka.eTYPE.ANGEL, other.transform, -3 + (i % 3) * 3, 2 - (i / 3) * 3, am);
			am.alpaka_angel[i].angel_id = i;
		}
		// the goddess starts before GameMain: her Start reads her scene position
		AlpakaGodness godness = AlpakaObject<AlpakaGodness>("godness", Alpaka.eTYPE.GODNESS, other.transform, 0, 6, am);
		Sprite("parts", godness.transform, 0, 0);
		godness.beam = Obj("beam", godness.transform, 0, 0).AddComponent<ParticleSystem>();
		am.godness = godness;
		for(int i = 0; i < am.human.Length; i++)
		{
			am.human[i] = AlpakaObject<AlpakaHuman>("human", Alpaka.eTYPE.HUMAN, other.transform, -2 + i * 2, -2, am);
			am.human[i].human_id = i;
		}

		GameObject bgm = Obj("bgm", world.transform, 0, 0);
		// With loop set, isPlaying stays true past the one-second clip length until Stop.
		Audio(bgm, "bgm").loop = true;

		GameObject ending_object = Obj("Ending", world.transform, 0, 0);
		Ending ending = ending_object.AddComponent<Ending>();
		Audio(ending_object, "bgm_ending").loop = true;
		Sprite("sprite", ending_object.transform, 0, 0);
		ending.alpaka = main;
		ending.am = am;

		// GameMain goes on the world root only after every object it is given exists. OrderManager
		// and an AudioSource with no clip sit beside it.
		GameMain game_main = world.AddComponent<GameMain>();
		world.AddComponent<OrderManager>();
		world.AddComponent<AudioSource>();
		game_main.alpaka_manager = am;
		game_main.m = manager;
		game_main.bgm = bgm;
		game_main.ending = ending;
		// These two clips are only held by GameMain, not put on an AudioSource here.
		game_main.clip_attack = Clip("se_attack");
		game_main.clip_mix = Clip("se_mix");
		am.game_main = game_main;
		manager.game_main = game_main;

		SpriteRenderer coin_sprite = Sprite("Coin", world.transform, 2.5f, -3.5f);
		coin_sprite.sprite = Resources.Load<Sprite>("img/coin");
		// The coin's 1×1 box collider (the stub's default size) is what a tap on it hits.
		coin_sprite.gameObject.layer = LAYER_COIN;
		coin_sprite.gameObject.AddComponent<BoxCollider2D>();
		Audio(coin_sprite.gameObject, "se_coin");
		coin_sprite.gameObject.AddComponent<Coin>().game_main = game_main;

		AddPrefabs();
		return game_main;
	}

	// the Nth active object of that name, or null
	public static GameObject Find(string name, int n = 0)
	{
		// Host.Objects is a copy in creation order, so objects a script makes or destroys during
		// the walk do not disturb it. n counts down only on active matches: with n = 1, the first
		// match turns n to 0 and is skipped, and the second passes n-- == 0 and is returned.
		foreach(GameObject go in Host.Objects)
		{
			if(go.name == name && go.activeInHierarchy && n-- == 0)
			{
				return go;
			}
		}
		return null;
	}

	// a finger on the object where it shows on screen, through the camera that shows it:
	// down and held for a frame, then up for a frame
	public static bool Tap(string name, int n = 0)
	{
		GameObject go = Find(name, n);
		if(go == null)
		{
			return false;
		}
		Camera camera = Camera.main;
		// The walk does not stop at the first camera, so the highest camera among the ancestors
		// wins. An object under CameraUI is aimed through CameraUI; any other is aimed through the
		// main camera.
		for(Transform t = go.transform; t != null; t = t.parent)
		{
			if(t.GetComponent<Camera>() != null)
			{
				camera = t.GetComponent<Camera>();
			}
		}
		Vector3 pos = go.transform.position;
		BoxCollider2D box = go.GetComponent<BoxCollider2D>();
		if(box != null)
		{
			// Aims at the collider's centre, position plus offset times lossyScale, which is the
			// centre BoxCollider2D.Contains tests.
			pos = new Vector3(pos.x + box.offset.x * go.transform.lossyScale.x, pos.y + box.offset.y * go.transform.lossyScale.y, pos.z);
		}
		// Example: icon_retry lies at world (96.7, 5.6, 0) under CameraUI at (100, 0, -10) with
		// size 6.4. On a 640×1024 screen, x = (-3.3 / 8 + 0.5) × 640 = 56 and y = (5.6 / 12.8 +
		// 0.5) × 1024 = 960.
		Input.mousePosition = camera.WorldToScreenPoint(pos);
		Input.SetMouse(true, true, false);
		// Two frames pass, so each tap moves game time on by two frame steps.
		Host.Frame();
		Input.SetMouse(false, false, true);
		Host.Frame();
		return true;
	}

	// what the screen shows: each active object with an enabled renderer, its sprite or text, and where it is
	public static string Look()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach(GameObject go in Host.Objects)
		{
			Renderer renderer = go.GetComponent<Renderer>();
			if(!go.activeInHierarchy || renderer == null || !renderer.enabled)
			{
				continue;
			}
			// A sprite's name replaces the text when an object has both. An object with no text
			// and no sprite is not listed.
			string what = go.GetComponent<TextMesh>() != null ? "\"" + go.GetComponent<TextMesh>().text + "\"" : null;
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			if(sr != null && sr.sprite != null)
			{
				// Example: a half-faded, mirrored sprite reads as "icon_retry alpha=0.5 flipX".
				// Alpha 1 and no flip add nothing.
				what = sr.sprite.name + (sr.color.a < 1 ? " alpha=" + sr.color.a : "") + (sr.flipX ? " flipX" : "");
			}
			if(what != null)
			{
				// Only the direct parent's name is prefixed, so the two children named num read as
				// turn/num and complete/num.
				string parent = go.transform.parent != null ? go.transform.parent.name + "/" : "";
				sb.AppendLine(parent + go.name + "  " + what + "  " + go.transform.position);
			}
		}
		// Sounds are listed after every picture. A clip made by Clip lasts one second, so a sound
		// that does not loop drops out one second of game time after Play.
		foreach(GameObject go in Host.Objects)
		{
			AudioSource audio = go.GetComponent<AudioSource>();
			if(go.activeInHierarchy && audio != null && audio.isPlaying && audio.clip != null)
			{
				sb.AppendLine("sound " + audio.clip.name);
			}
		}
		// Reported only when it differs from white, the value Host.Reset sets.
		if(RenderSettings.ambientLight != Color.white)
		{
			sb.AppendLine("ambient light " + RenderSettings.ambientLight);
		}
		return sb.ToString();
	}

	static void AddPrefabs()
	{
		// The root's own SpriteRenderer receives the message picture in Prompt.Create.
		GameObject prompt = Obj("Prompt", null, 0, 0, UI_Z - 3, LAYER_UI);
		prompt.AddComponent<SpriteRenderer>();
		prompt.AddComponent<Prompt>();
		Button("yes", prompt.transform, -1.2f, -1);
		Button("no", prompt.transform, 1.2f, -1);
		Button("query", prompt.transform, 0, -2.2f);
		Button("denial", prompt.transform, 0, -3.4f);
		Resources.Add("prefab/Prompt", prompt);

		Resources.Add("prefab/gauge_power", GaugeObject("gauge_power", Gauge.eTYPE.POWER, null, 0, 3.8f));
		Resources.Add("prefab/gauge_god", GaugeObject("gauge_god", Gauge.eTYPE.GOD, null, 0, 3.1f));

		GameObject book = Obj("Book", null, 0, 0, UI_Z - 2, LAYER_UI);
		book.AddComponent<Book>();
		Sprite("view", book.transform, 0, 0.5f);
		// Two children share the name num, one under turn and one under complete, so they can only
		// be told apart through their parent.
		Text("num", Sprite("turn", book.transform, -2.5f, 4.5f).transform, 0, 0);
		Sprite("alpaca", book.transform, 1.4f, 0);
		Text("num", Sprite("complete", book.transform, 2.5f, 4.5f).transform, 0, 0);
		Sprite("rare_mark", book.transform, -2.5f, 3.5f);
		string[] texts = { "level", "rank", "weight", "height" };
		for(int i = 0; i < texts.Length; i++)
		{
			// Four text lines at y 2, 1.4, 0.8 and 0.2.
			Text(texts[i], book.transform, -2, 2 - i * 0.6f);
		}
		Sprite("current_mark", book.transform, -2.5f, 2.5f);
		Sprite("final_mark", book.transform, 2.5f, 2.5f);
		Sprite("desc_title", book.transform, 0, -1.5f);
		Sprite("desc", book.transform, 0, -2.5f);
		Button("b_info", book.transform, 3.2f, -5.6f);
		Button("b_optout", book.transform, 2, -5.6f);
		Button("b_game", book.transform, 0.8f, -5.6f);
		// Given the UI layer explicitly because Obj defaults to layer 0.
		GameObject lang = Obj("lang", book.transform, 0, 5.5f, 0, LAYER_UI);
		lang.AddComponent<Animation>();
		Button("b_eng", lang.transform, -1.2f, 0);
		Button("b_jpa", lang.transform, 0, 0);
		Button("b_spa", lang.transform, 1.2f, 0);
		Button("b_back", book.transform, -3.2f, -5.6f);
		Button("b_prev", book.transform, -2, -4.4f);
		Button("b_change", book.transform, 0, -4.4f);
		Button("b_next", book.transform, 2, -4.4f);
		Resources.Add("prefab/Book", book);

		GameObject album = Obj("Album", null, 0, 0, UI_Z - 2, LAYER_UI);
		album.AddComponent<Album>();
		for(int i = 0; i < Data.ITEM_ALBUM_MAX; i++)
		{
			// Items are numbered from 1 in rows of five, 1.2 apart, each row 2.4 lower: item_1 at
			// (-2.4, 2), item_5 at (2.4, 2), item_6 at (-2.4, -0.4).
			GameObject item = Obj("item_" + (i + 1), album.transform, -2.4f + (i % 5) * 1.2f, 2 - (i / 5) * 2.4f, 0, LAYER_UI);
			Sprite("img", item.transform, 0, 0);
			Button("b_detail", item.transform, 0, -0.6f);
			Text("num", Sprite("need_coin", item.transform, 0, 0.6f).transform, 0, 0);
		}
		Sprite("album", album.transform, 0, 0.83f);
		GameObject detail = Obj("detail", album.transform, 0, 0, 0, LAYER_UI);
		detail.AddComponent<Animation>();
		Sprite("alpaca", detail.transform, -1, 0);
		Sprite("item", detail.transform, 1, 0);
		Sprite("desc", detail.transform, 0, -2);
		Button("b_back", album.transform, -3.2f, -5.6f);
		Text("coin_num", album.transform, -1, 4.5f);
		Text("coin_total_num", album.transform, 1, 4.5f);
		Resources.Add("prefab/Album", album);

		// The level and rare sets include their upper bound. The other-type sets run from 1 to one
		// below eTYPE.MAX, so eTYPE value 0 gets none.
		for(int i = 1; i <= Data.LEVEL_ALL_MAX; i++)
		{
			SpriteSetPrefab("alpaca_" + i);
		}
		for(int i = 1; i <= Data.RARE_MAX; i++)
		{
			SpriteSetPrefab("alpaca_rare_" + i);
		}
		for(int i = 1; i < (int)Alpaka.eTYPE.MAX; i++)
		{
			SpriteSetPrefab("alpaca_oth_" + i);
		}
	}

	static void SpriteSetPrefab(string name)
	{
		GameObject set = Obj(name, null, 0, 0);
		SpriteSet sprite_set = set.AddComponent<SpriteSet>();
		sprite_set.sprite = new Sprite[(int)AlpacaSprite.eSPRITE.MAX];
		for(int i = 0; i < sprite_set.sprite.Length; i++)
		{
			// Each slot's path is the set's name, a slash and the eSPRITE member name.
			sprite_set.sprite[i] = Resources.Load<Sprite>(name + "/" + (AlpacaSprite.eSPRITE)i);
		}
		Resources.Add("prefab/" + name, set);
	}

	/// <summary>
	/// Puts the touch collider on the child named sprite, or on the object itself when
	/// touch_on_sprite is false. type and am are set before the first frame runs the alpaka's
	/// Awake.
	/// </summary>
	static T AlpakaObject<T>(string name, Alpaka.eTYPE type, Transform parent, float x, float y, AlpakaManager am, bool touch_on_sprite = true) where T : Alpaka
	{
		GameObject go = Obj(name, parent, x, y);
		GameObject sprite = Sprite("sprite", go.transform, 0, 0).gameObject;
		(touch_on_sprite ? sprite : go).AddComponent<BoxCollider2D>();
		T alpaka = go.AddComponent<T>();
		alpaka.type = type;
		alpaka.am = am;
		return alpaka;
	}

	static GameObject GaugeObject(string name, Gauge.eTYPE type, Transform parent, float x, float y)
	{
		GameObject go = Obj(name, parent, x, y, UI_Z, LAYER_UI);
		go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("img/" + name);
		go.AddComponent<Animation>();
		go.AddComponent<Gauge>().type = type;
		Text("str", go.transform, 0, 0);
		return go;
	}

	static GameObject Obj(string name, Transform parent, float x, float y, float z = 0, int layer = 0)
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		if(parent != null)
		{
			// Parented with worldPositionStays false before the position is set, so x, y and z are
			// local to the parent.
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static SpriteRenderer Sprite(string name, Transform parent, float x, float y, float z = 0)
	{
		return Obj(name, parent, x, y, z, parent == null ? 0 : parent.gameObject.layer).AddComponent<SpriteRenderer>();
	}

	static SpriteRenderer Button(string name, Transform parent, float x, float y, float z = 0)
	{
		SpriteRenderer sr = Sprite(name, parent, x, y, z);
		sr.sprite = Resources.Load<Sprite>("img/" + name);
		// Moved to the UI layer whatever the parent's layer is, and given a box collider so
		// Utils.GetObject and Tap can hit it.
		sr.gameObject.layer = LAYER_UI;
		sr.gameObject.AddComponent<BoxCollider2D>();
		return sr;
	}

	static TextMesh Text(string name, Transform parent, float x, float y)
	{
		// Needs a parent, whose layer it copies; a null parent throws here.
		GameObject go = Obj(name, parent, x, y, 0, parent.gameObject.layer);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	static AudioSource Audio(GameObject go, string clip)
	{
		AudioSource audio = go.AddComponent<AudioSource>();
		audio.clip = Clip(clip);
		return audio;
	}

	static AudioClip Clip(string name)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		// One second, so a non-looping AudioSource with this clip reports isPlaying for one second
		// of game time after Play.
		clip.length = 1;
		return clip;
	}
}
