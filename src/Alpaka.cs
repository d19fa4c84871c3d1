/*
 * Drives one wandering sprite character through a per-frame state machine: Awake hides it via
 * Stop, Run makes it visible and picks a first target, and Update then dispatches on state each
 * frame. Walking uses OnMove until the target is within 0.5 units, then ChangeTarget parks it in
 * STAY and a coroutine starts the next leg after 3 or 4 seconds. Damage knocks it sideways away
 * from the manager's alpaka, and OnDamage switches it to DOWN as it gets near that point. Sprite
 * choice and facing all go through the shared alpaca_sprite, mostly from ChangeAlpaka, and
 * subclasses override the virtual hooks.
 */
using System;
using System.Collections;
using UnityEngine;

public class Alpaka : MonoBehaviour
{
	public enum eTYPE
	{
		MAIN,
		FOOD,
		GODNESS,
		GOD,
		ANGEL,
		HUMAN,
		MAX
	}

	public enum SCALE
	{
		STAY,
		WALK,
		ATTACK,
		DAMAGE,
		MIX,
		TRANS,
		DOWN,
		MAX
	}

	public enum STATE
	{
		NONE,
		STAY,
		MOVE,
		ATTACK,
		DAMAGE,
		MIX,
		TRANS,
		DOWN,
		LEVEL_UP,
		MAX
	}

	public Alpaka.eTYPE type = Alpaka.eTYPE.FOOD;

	public AlpakaManager am;

	public int level;

	public Alpaka.STATE state;

	/// <summary>
	/// Indexed by level in OnMove, so level must stay within 0..13 or the lookup throws. The entry
	/// is scaled by 0.5 per second, so level 0 moves 0.5 units per second.
	/// </summary>
	public static readonly int[] WALK_SPEED = new int[]
	{
		1,
		2,
		3,
		8,
		2,
		3,
		2,
		3,
		1,
		8,
		8,
		1,
		3,
		2
	};

	public const int MIN_TIME = 3;

	public const int MAX_TIME = 5;

	public Vector2 target;

	public AlpacaSprite alpaca_sprite = new AlpacaSprite();

	public static AlpakaMain alpaka_main;

	public int walk_count;

	public int stay_count;

	public bool running;

	public int food_id;

	/// <summary>
	/// A MAIN instance publishes itself as the static alpaka_main, but only the object named
	/// "alpaka_main" sets up its sprite. Every instance then starts stopped and hidden until Run.
	/// </summary>
	private void Awake()
	{
		if (this.type == Alpaka.eTYPE.MAIN)
		{
			Alpaka.alpaka_main = base.GetComponent<AlpakaMain>();
			if (base.gameObject.name == "alpaka_main")
			{
				this.alpaca_sprite.Init(this);
				this.alpaca_sprite.UpdateSpriteSet(0);
			}
		}
		else
		{
			this.alpaca_sprite.Init(this);
			this.alpaca_sprite.UpdateSpriteSet(0);
		}
		this.Stop();
	}

	public virtual void Run()
	{
		this.running = true;
		this.alpaca_sprite.SetEnabled(true);
		// Layer 0 is Unity's Default layer; Stop puts the object on layer 2, the built-in Ignore
		// Raycast layer, so it is only hit by raycasts while running.
		base.gameObject.layer = 0;
		// Forced, so the first target is picked at once instead of after the 3–4 second pause.
		this.ChangeTarget(true);
	}

	public void Stop()
	{
		this.running = false;
		this.alpaca_sprite.SetEnabled(false);
		base.gameObject.layer = 2;
		this.SetState(Alpaka.STATE.NONE);
	}

	/// <summary>
	/// Nothing happens unless running is set. NONE and LEVEL_UP fall through with no per-frame
	/// work.
	/// </summary>
	public void Update()
	{
		if (this.running)
		{
			if (this.state == Alpaka.STATE.STAY)
			{
				this.OnStay();
			}
			else if (this.state == Alpaka.STATE.MOVE)
			{
				this.OnMove();
			}
			else if (this.state == Alpaka.STATE.DAMAGE)
			{
				this.OnDamage();
			}
			else if (this.state == Alpaka.STATE.ATTACK)
			{
				this.OnAttack();
			}
			else if (this.state == Alpaka.STATE.TRANS)
			{
				this.OnTrans();
			}
			else if (this.state == Alpaka.STATE.MIX)
			{
				this.OnMix();
			}
			else if (this.state == Alpaka.STATE.DOWN)
			{
				this.OnDown();
			}
			else if (this.state == Alpaka.STATE.LEVEL_UP)
			{
			}
		}
	}

	/// <summary>
	/// Only levels 5, 6 and 7 animate while standing, with flip intervals of 3, 1 and 3 frames.
	/// Other levels keep the pose ChangeAlpaka chose.
	/// </summary>
	public virtual void OnStay()
	{
		this.MoveSpeech(10, false);
		if (this.level == 5)
		{
			this.GetStayTexture(base.transform, 3);
		}
		else if (this.level == 6)
		{
			this.GetStayTexture(base.transform, 1);
		}
		else if (this.level == 7)
		{
			this.GetStayTexture(base.transform, 3);
		}
	}

	public virtual void OnMove()
	{
		// The object named "alpaka_main" stays frozen in place under this combination of global
		// Data values.
		if (Data.level == 7 && Data.level_8_plus > 1 && base.gameObject.name == "alpaka_main")
		{
			return;
		}
		this.GetWalkTexture(base.transform);
		Vector2 tmp = Vector2.MoveTowards(base.transform.position, this.target, Alpaka.WALK_SPEED[this.level] * Time.deltaTime * 0.5f);
		base.transform.position = new Vector3(tmp.x, tmp.y, base.transform.position.z);
		// Reaching within 0.5 units counts as arrival and starts the stay pause through
		// ChangeTarget(false).
		if (0.5f > Vector2.Distance(base.transform.position, this.target))
		{
			this.ChangeTarget(false);
		}
		this.MoveSpeech(1, false);
	}

	public virtual void OnDamage()
	{
		Vector2 tmp = Vector2.MoveTowards(base.transform.position, this.target, 2f * Time.deltaTime * 0.5f);
		base.transform.position = new Vector3(tmp.x, tmp.y, base.transform.position.z);
		// Damage sets a target 1.2 units away, so after about 0.2 units of sliding at 1 unit per
		// second (0.2 s) the character enters DOWN and OnDamage is no longer called.
		if (1f > Vector2.Distance(base.transform.position, this.target))
		{
			if (this.state != Alpaka.STATE.DOWN)
			{
				this.SetState(Alpaka.STATE.DOWN);
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.DOWN, -1);
				this.alpaca_sprite.ChangeDir(this.target, AlpacaSprite.eSE.NONE);
			}
		}
		else if (Vector2.Distance(base.transform.position, this.target) < 0.1f && this.state != Alpaka.STATE.DOWN)
		{
			this.SetState(Alpaka.STATE.DOWN);
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.DOWN, -1);
			this.alpaca_sprite.ChangeDir(this.target, AlpacaSprite.eSE.NONE);
		}
	}

	public virtual void OnDown()
	{
	}

	public virtual void OnAttack()
	{
	}

	public virtual void OnMix()
	{
	}

	public virtual void OnTrans()
	{
	}

	public virtual void GetWalkTexture(Transform t)
	{
		// The frame counter is incremented before dividing, so with interval 5 counts 1–4 show
		// frame 1, 5–9 frame 2, 10–14 frame 1 again. Level 6 flips every 3 frames and level 12
		// every 20.
		this.walk_count++;
		int interval = 5;
		if (this.level == 6)
		{
			interval = 3;
		}
		if (this.level == 12)
		{
			interval = 20;
		}
		if (this.walk_count / interval % 2 == 0)
		{
			if (this.food_id == -1)
			{
				if (this.level == 7 || this.level == 8)
				{
					this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
					this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_1, -1);
				}
				else
				{
					this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
					this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.WALK_1, -1);
				}
			}
			else
			{
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.WALK_1, -1);
			}
		}
		else if (this.food_id == -1)
		{
			if (this.level == 7 || this.level == 8)
			{
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_2);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_2, -1);
			}
			else
			{
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_2);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.WALK_2, -1);
			}
		}
		else
		{
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_2);
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.WALK_2, -1);
		}
	}

	public virtual void GetStayTexture(Transform t, int interval)
	{
		// While stay_count is under 50 the two stay frames alternate every interval frames. After
		// that STAY_1 is held, and each frame has a 1-in-100 chance (Range(0,100) yields 0..99) of
		// resetting the count to restart the alternation.
		this.stay_count++;
		if (this.alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.STAY_2))
		{
			if (this.stay_count < 50 || (this.level == 7 && this.stay_count < 30))
			{
				if (this.stay_count / interval % 2 == 0)
				{
					this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
					this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_1, -1);
				}
				else
				{
					this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_2);
					this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_2, -1);
				}
			}
			else
			{
				if (UnityEngine.Random.Range(0, 100) == 10)
				{
					this.stay_count = 0;
				}
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_1, -1);
			}
		}
		else
		{
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_1, -1);
		}
	}

	public virtual void MoveSpeech(int speed, bool force)
	{
	}

	/// <summary>
	/// Always drops to STAY first, which is what lets SetTarget's state check pass. If the
	/// character is not running, only the state changes.
	/// </summary>
	public void ChangeTarget(bool force = false)
	{
		this.SetState(Alpaka.STATE.STAY);
		if (this.running)
		{
			this.ChangeAlpaka(this.state, base.transform.position);
			if (this.alpaca_sprite.IsThereSpeech())
			{
				this.alpaca_sprite.UpdateSpeechSprite(this.state);
			}
			if (force)
			{
				this.SetTarget();
			}
			else
			{
				base.StartCoroutine(this.SetTargetDelay());
			}
		}
	}

	private void SetTarget()
	{
		// Refuses to move from any action state. A delayed call that arrives after Damage or Stop
		// therefore does nothing, because Stop leaves running false and state NONE.
		if (this.running && this.state != Alpaka.STATE.DOWN && this.state != Alpaka.STATE.ATTACK && this.state != Alpaka.STATE.LEVEL_UP && this.state != Alpaka.STATE.DAMAGE && this.state != Alpaka.STATE.MIX && this.state != Alpaka.STATE.TRANS)
		{
			this.target = this.GetNextTarget();
			this.SetState(Alpaka.STATE.MOVE);
			this.ChangeAlpaka(this.state, this.target);
			if (this.alpaca_sprite.IsThereSpeech())
			{
				this.alpaca_sprite.UpdateSpeechSprite(this.state);
			}
		}
	}

	private IEnumerator SetTargetDelay()
	{
		// The int overload of Random.Range excludes its upper bound, so the wait is 3 or 4 whole
		// seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(MIN_TIME, MAX_TIME));
		this.SetTarget();
		yield break;
	}

	/// <summary>
	/// Picks the sprite and scale for the new state, then faces t. STAY and DAMAGE are called with
	/// the current position and MOVE with the new target. MOVE only turns; ATTACK, MIX and TRANS
	/// change scale but keep the current sprite.
	/// </summary>
	public virtual void ChangeAlpaka(Alpaka.STATE s, Vector3 t)
	{
		if (s == Alpaka.STATE.MOVE)
		{
		}
		else if (s == Alpaka.STATE.STAY)
		{
			if (this.food_id == -1 && base.gameObject.name == "alpaka_god")
			{
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.WALK_1, -1);
			}
			else if (this.food_id == -1 && Data.level == 9)
			{
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.WALK_1, -1);
			}
			else if (this.food_id == -1 && this.alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.STAY_1))
			{
				if (this.alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.STAY_2) && Data.alpaka_type == 0)
				{
					// Range(0, 2) yields 0 or 1, giving an even choice between the two stay poses.
					int pose = UnityEngine.Random.Range(0, 2);
					if (pose == 0)
					{
						this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
						this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_1, -1);
					}
					else if (pose == 1)
					{
						this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_2);
						this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_2, -1);
					}
				}
				else
				{
					this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
					this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_1, -1);
				}
			}
			else if (this.food_id >= 0 && this.alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.STAY_1))
			{
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.STAY_1, -1);
			}
		}
		else if (s == Alpaka.STATE.ATTACK)
		{
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.ATTACK_1, -1);
		}
		else if (s == Alpaka.STATE.DAMAGE)
		{
			if (this.food_id == -1 && Data.level == 9)
			{
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DAMAGE_1);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.DAMAGE_1, -1);
			}
			else
			{
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DAMAGE_1);
				this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.DAMAGE_1, -1);
			}
		}
		else if (s == Alpaka.STATE.MIX)
		{
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.MIX_1, -1);
		}
		else if (s == Alpaka.STATE.DOWN)
		{
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.DOWN, -1);
		}
		else if (s == Alpaka.STATE.TRANS)
		{
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.TRANS_1, -1);
		}
		this.alpaca_sprite.ChangeDir(t, AlpacaSprite.eSE.NONE);
	}

	public void Enable(bool enable)
	{
		this.alpaca_sprite.SetEnabled(enable);
		if (this.alpaca_sprite.IsThereSpeech())
		{
		}
	}

	/// <summary>
	/// Picks a random point within 4 units on each axis, clamped to the manager's area. For
	/// example, at x = -3 with area_top_l.x = -5 the x range becomes -5..1. The z of the current
	/// position is kept.
	/// </summary>
	public virtual Vector3 GetNextTarget()
	{
		float range = 4f;
		float min = base.transform.position.x - range;
		if (min < this.am.area_top_l.position.x)
		{
			min = this.am.area_top_l.position.x;
		}
		float max = base.transform.position.x + range;
		if (max > this.am.area_top_r.position.x)
		{
			max = this.am.area_top_r.position.x;
		}
		float x = UnityEngine.Random.Range(min, max);
		min = base.transform.position.y - range;
		if (min < this.am.area_bottom.position.y)
		{
			min = this.am.area_bottom.position.y;
		}
		max = base.transform.position.y + range;
		if (max > this.am.area_top_l.position.y)
		{
			max = this.am.area_top_l.position.y;
		}
		float y = UnityEngine.Random.Range(min, max);
		return new Vector3(x, y, base.transform.position.z);
	}

	/// <summary>
	/// The knockback target is 1.2 units horizontally on the side away from the manager's alpaka.
	/// The manager is told through Down with this food_id.
	/// </summary>
	public virtual void Damage()
	{
		this.SetState(Alpaka.STATE.DAMAGE);
		this.ChangeAlpaka(this.state, base.transform.position);
		if (this.am.alpaka.transform.position.x > base.transform.position.x)
		{
			this.target = new Vector3(base.transform.position.x - 1.2f, base.transform.position.y, base.transform.position.z);
		}
		else
		{
			this.target = new Vector3(base.transform.position.x + 1.2f, base.transform.position.y, base.transform.position.z);
		}
		this.alpaca_sprite.ChangeDir(this.target, AlpacaSprite.eSE.NONE);
		this.am.Down(this.food_id);
	}

	public void SetState(Alpaka.STATE new_state)
	{
		this.state = new_state;
	}
}
