/*
 * Holds the renderers of one character object: the body sprite with its collider, plus optional
 * "se", "speech" and "parts" children. Init must run first, and then UpdateSpriteSet or
 * UpdateChaosSpriteSet must load a SpriteSet before any call that reads sprite_set, such as
 * SetSprite, IsValidAction or UpdatePartsSprite. The body's flipX is the only facing state, and
 * the effect text and parts copy or mirror it when they are placed. Scales come from two static
 * tables, so every instance shares them.
 */
using System;
using UnityEngine;

// アルパカの絵 (子オブジェクト "sprite", "se", "speech", "parts") の管理
[Serializable]
public class AlpacaSprite
{
	/// <summary>
	/// Each value indexes SpriteSet.sprite and the second dimension of both scale tables; MAX is
	/// only the count of poses, 14.
	/// </summary>
	public enum eSPRITE
	{
		STAY_1,
		STAY_2,
		WALK_1,
		WALK_2,
		ATTACK_1,
		ATTACK_2,
		DAMAGE_1,
		DAMAGE_2,
		DAMAGE_3,
		MIX_1,
		MIX_2,
		TRANS_1,
		TRANS_2,
		DOWN,
		MAX
	}

	/// <summary>
	/// Each value indexes tSE_POS, and its lower-cased name becomes the end of the effect-text file
	/// name.
	/// </summary>
	public enum eSE
	{
		NONE,
		WALK,
		ATTACK_1,
		ATTACK_2,
		MIX_1,
		MIX_2
	}

	// ポーズ別の大きさ [レベル, ポーズ] / [レア種類-1, ポーズ]
	public static readonly Vector2[,] tSCALE_SET = new Vector2[Data.LEVEL_ALL_MAX, (int)eSPRITE.MAX];
	public static readonly Vector2[,] tSCALE_RARE_SET = new Vector2[Data.RARE_MAX, (int)eSPRITE.MAX];

	// 効果音文字の位置 (左向きの時。右向きは x を反転)
	private static readonly Vector2[] tSE_POS =
	{
		new Vector2(0.0f, 0.0f),	// NONE
		new Vector2(0.8f, 1.0f),	// WALK (後ろ)
		new Vector2(-1.0f, 1.0f),	// ATTACK_1
		new Vector2(-1.0f, 1.0f),	// ATTACK_2
		new Vector2(-0.8f, 1.2f),	// MIX_1
		new Vector2(-0.8f, 1.2f)	// MIX_2
	};

	// パーツの位置 (左向きの時。口の前)
	private static readonly Vector2 PARTS_POS = new Vector2(-0.8f, 0.3f);

	// しゃべるレベル (Data.level 6, 7 = 表示上のレベル7, 8)
	private const int SPEECH_LEVEL_1 = 6;
	private const int SPEECH_LEVEL_2 = 7;

	/// <summary>
	/// Fills every cell of both tables with (1, 1), so every pose draws at unit scale until a table
	/// entry is changed.
	/// </summary>
	static AlpacaSprite()
	{
		for (int i = 0; i < Data.LEVEL_ALL_MAX; i++)
		{
			for (int j = 0; j < (int)eSPRITE.MAX; j++)
			{
				tSCALE_SET[i, j] = new Vector2(1.0f, 1.0f);
			}
		}
		for (int i = 0; i < Data.RARE_MAX; i++)
		{
			for (int j = 0; j < (int)eSPRITE.MAX; j++)
			{
				tSCALE_RARE_SET[i, j] = new Vector2(1.0f, 1.0f);
			}
		}
	}

	// Instantiate で複製されるよう public
	public Alpaka alpaka;
	/// <summary>
	/// Null until LoadSpriteSet runs.
	/// </summary>
	public SpriteSet sprite_set;
	public SpriteRenderer sprite;		// 本体 (タッチ判定も)
	public BoxCollider2D collider;
	public SpriteRenderer se;			// 効果音文字
	public SpriteRenderer speech;		// セリフ
	public SpriteRenderer parts;		// パーツ
	/// <summary>
	/// Kept across sprite-set loads, so a newly loaded set shows the pose that was already in use.
	/// </summary>
	public eSPRITE sprite_type = eSPRITE.STAY_1;
	public eSE se_type = eSE.NONE;

	public void Init(Alpaka alpaka)
	{
		this.alpaka = alpaka;
		// The "sprite" child is required, while se, speech and parts may be missing and leave
		// their fields null; each method that touches those three checks for null first.
		this.sprite = alpaka.transform.Find("sprite").GetComponent<SpriteRenderer>();
		// タッチ判定は "sprite" に、無ければ本体に (メインは本体: レイヤーで判定を切り替える)
		this.collider = this.sprite.GetComponent<BoxCollider2D>();
		if (this.collider == null)
		{
			this.collider = alpaka.GetComponent<BoxCollider2D>();
		}
		this.se = FindRenderer(alpaka.transform, "se");
		this.speech = FindRenderer(alpaka.transform, "speech");
		this.parts = FindRenderer(alpaka.transform, "parts");
	}

	private static SpriteRenderer FindRenderer(Transform t, string name)
	{
		Transform child = t.Find(name);
		if (child == null)
		{
			return null;
		}
		return child.GetComponent<SpriteRenderer>();
	}

	// 本体 -------------------------------------------------------
	public void UpdateSpriteSet(int level)
	{
		// For example, level 0 with Data.alpaka_type 0 loads "prefab/alpaca_1", and a non-main
		// type with value 3 loads "prefab/alpaca_oth_3".
		if (this.alpaka.type == Alpaka.eTYPE.MAIN)
		{
			if (Data.alpaka_type != 0)
			{
				LoadSpriteSet("prefab/alpaca_rare_" + Data.alpaka_type);
			}
			else
			{
				LoadSpriteSet("prefab/alpaca_" + (level + 1));
			}
		}
		else
		{
			LoadSpriteSet("prefab/alpaca_oth_" + (int)this.alpaka.type);
		}
	}

	// カオスの分身は、どれかのレベルの絵になる
	public void UpdateChaosSpriteSet()
	{
		// The int overload of Range excludes its maximum, so the number is from 1 to
		// LEVEL_ALL_MAX, the same numbering UpdateSpriteSet gets from level + 1.
		LoadSpriteSet("prefab/alpaca_" + UnityEngine.Random.Range(1, Data.LEVEL_ALL_MAX + 1));
	}

	private void LoadSpriteSet(string path)
	{
		this.sprite_set = Resources.Load<GameObject>(path).GetComponent<SpriteSet>();
		this.sprite.sprite = this.sprite_set.sprite[(int)this.sprite_type];
	}

	public void SetSprite(eSPRITE type)
	{
		this.sprite_type = type;
		// A pose the set lacks gives a null sprite; IsValidAction tells this beforehand.
		this.sprite.sprite = this.sprite_set.sprite[(int)type];
	}

	public bool IsThisSprite(eSPRITE type)
	{
		return this.sprite_type == type;
	}

	public bool IsValidAction(eSPRITE type)
	{
		return this.sprite_set.sprite[(int)type] != null;
	}

	// rare: レベルアップ演出中に渡される進化前の alpaka_type (-1 なら Data.alpaka_type)
	public void SetScale(int level, eSPRITE type, int rare = -1)
	{
		Vector2 scale = GetScale(level, type, rare);
		this.sprite.transform.localScale = new Vector3(scale.x, scale.y, 1.0f);
	}

	private Vector2 GetScale(int level, eSPRITE type, int rare)
	{
		// With rare -1 and Data.alpaka_type 2, a main character reads row 1 of the rare table; any
		// other type always reads the row of its level.
		int alpaka_type = (rare >= 0) ? rare : Data.alpaka_type;
		if (this.alpaka.type == Alpaka.eTYPE.MAIN && alpaka_type != 0)
		{
			return tSCALE_RARE_SET[alpaka_type - 1, (int)type];
		}
		return tSCALE_SET[level, (int)type];
	}

	// 絵は左向き。target が右にあれば反転 (同じ x なら向きはそのまま)
	public void ChangeDir(Vector3 target, eSE se = eSE.NONE)
	{
		float x = this.alpaka.transform.position.x;
		if (target.x > x)
		{
			this.sprite.flipX = true;
		}
		else if (target.x < x)
		{
			this.sprite.flipX = false;
		}
		// Placing the effect text after the flip makes its mirrored x follow the new facing.
		if (se != eSE.NONE)
		{
			SetSePos(se);
		}
	}

	public bool GetFlipX()
	{
		return this.sprite.flipX;
	}

	// 消す時は効果音文字・セリフ・パーツも消す
	public void SetEnabled(bool enabled)
	{
		this.sprite.enabled = enabled;
		// The collider goes with the sprite, so a hidden body also stops taking taps. Enabling
		// does not bring back the effect text, speech or parts; they must be enabled again one by
		// one.
		this.collider.enabled = enabled;
		if (!enabled)
		{
			SetSeEnabled(false);
			SetSpeechEnabled(false);
			SetPartsEnabled(false);
		}
	}

	public void SetAlpha(float alpha)
	{
		Color c = this.sprite.color;
		this.sprite.color = new Color(c.r, c.g, c.b, alpha);
	}

	public void SetColor(Color color)
	{
		this.sprite.color = color;
	}

	public void SetOrderInLayer(int order)
	{
		// Order 10 puts se at 11, parts at 12 and speech at 13, so speech draws over parts, parts
		// over effect text, and effect text over the body.
		this.sprite.sortingOrder = order;
		if (this.se != null)
		{
			this.se.sortingOrder = order + 1;
		}
		if (this.parts != null)
		{
			this.parts.sortingOrder = order + 2;
		}
		if (this.speech != null)
		{
			this.speech.sortingOrder = order + 3;
		}
	}

	// セリフ -----------------------------------------------------
	public bool IsThereSpeech()
	{
		return this.speech != null;
	}

	// force なし: しゃべるレベル (level 6, 7) の時だけ表示できる / force あり: レベルに関係なく表示・非表示 (エンディングの最後のセリフ)
	public void SetSpeechEnabled(bool enabled, bool force = false)
	{
		if (this.speech == null)
		{
			return;
		}
		// At level 5 with force false, the speech stays hidden even when enabled is true. Passing
		// enabled false always hides it.
		bool talk = (this.alpaka.level == SPEECH_LEVEL_1 || this.alpaka.level == SPEECH_LEVEL_2);
		this.speech.enabled = enabled && (force || talk);
	}

	public void UpdateSpeechSprite(Alpaka.STATE state)
	{
		if (this.speech == null)
		{
			return;
		}
		this.speech.sprite = Resources.Load<Sprite>("img/a_speech" + Data.prefix + "/speech_" + state.ToString().ToLower());
	}

	// pos へ speed (秒速) で近づける。force か speed 0 なら即座に
	public void SetSpeechPos(Vector3 pos, int speed, bool force)
	{
		if (this.speech == null)
		{
			return;
		}
		if (force || speed == 0)
		{
			this.speech.transform.position = pos;
		}
		else
		{
			// Moves at most speed * Time.deltaTime per call in x and y, while z jumps to the
			// target's z at once.
			Vector2 p = Vector2.MoveTowards(this.speech.transform.position, pos, speed * Time.deltaTime);
			this.speech.transform.position = new Vector3(p.x, p.y, pos.z);
		}
	}

	// 効果音文字 -------------------------------------------------
	public void SetSeEnabled(bool enabled)
	{
		if (this.se == null)
		{
			return;
		}
		this.se.enabled = enabled;
	}

	public void SetSePos(eSE type)
	{
		if (this.se == null)
		{
			return;
		}
		Vector2 pos = tSE_POS[(int)type];
		// ATTACK_1 sits at (-1, 1) when facing left and at (1, 1) when flipped.
		float x = this.sprite.flipX ? -pos.x : pos.x;
		this.se.transform.localPosition = new Vector3(x, pos.y, 0.0f);
	}

	// NONE なら消す
	public void UpdateSeSprite(int level, eSE type)
	{
		if (this.se == null)
		{
			return;
		}
		// Remembered so that UpdateSeSpriteSet can load the same effect again.
		this.se_type = type;
		if (type == eSE.NONE)
		{
			this.se.sprite = null;
		}
		else
		{
			// Level 2 with ATTACK_1 loads "img/a_se" + Data.prefix + "/se_3_attack_1".
			this.se.sprite = Resources.Load<Sprite>("img/a_se" + Data.prefix + "/se_" + (level + 1) + "_" + type.ToString().ToLower());
		}
	}

	// 言語を変えた後、今の効果音文字を読み直す
	public void UpdateSeSpriteSet(int level)
	{
		UpdateSeSprite(level, this.se_type);
	}

	// パーツ -----------------------------------------------------
	public void SetPartsEnabled(bool enabled)
	{
		if (this.parts == null)
		{
			return;
		}
		this.parts.enabled = enabled;
	}

	public bool IsEnabledParts()
	{
		return this.parts != null && this.parts.enabled;
	}

	public void UpdatePartsSprite(eSPRITE type)
	{
		if (this.parts == null)
		{
			return;
		}
		// Parts take a pose from the body's own sprite set, so a set must already be loaded.
		this.parts.sprite = this.sprite_set.sprite[(int)type];
	}

	public void SetPartsScale(eSPRITE type)
	{
		if (this.parts == null)
		{
			return;
		}
		// Uses the character's current level and Data.alpaka_type, never a pre-evolution override
		// like the one SetScale accepts.
		Vector2 scale = GetScale(this.alpaka.level, type, -1);
		this.parts.transform.localScale = new Vector3(scale.x, scale.y, 1.0f);
	}

	public void SetPartsPos()
	{
		if (this.parts == null)
		{
			return;
		}
		// Copies the body's facing and then mirrors PARTS_POS: x is -0.8 when facing left and 0.8
		// when flipped, so call this after ChangeDir.
		this.parts.flipX = this.sprite.flipX;
		float x = this.sprite.flipX ? -PARTS_POS.x : PARTS_POS.x;
		this.parts.transform.localPosition = new Vector3(x, PARTS_POS.y, 0.0f);
	}
}
