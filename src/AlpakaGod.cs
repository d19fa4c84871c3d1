/*
 * Adds an entrance walk and a hunting attack on top of AlpakaMain for this character. Appear makes
 * it visible and sets appear, and Update then walks it horizontally toward appear_target_x until
 * Run hands control to the normal state loop. Resume can also dim alpaka_main's background and
 * start a chime that repeats every 4 seconds. Attacks are gated by touch_enable and run as a timed
 * coroutine that hits the captured food.
 */
using System.Collections;
using UnityEngine;

public class AlpakaGod : AlpakaMain
{
	public int god_id;

	public bool appear;

	public Transform appear_target;

	public float appear_target_x;

	public bool chime;

	public bool touch_enable;

	private void Update()
	{
		if (this.appear)
		{
			// The entrance walk moves at 0.5 units per second and replaces the normal state
			// dispatch until arrival within 0.1 units.
			Vector2 tmp = Vector2.MoveTowards(base.transform.position, this.target, 1f * Time.deltaTime * 0.5f);
			base.transform.position = new Vector3(tmp.x, tmp.y, base.transform.position.z);
			this.GetWalkTexture(base.transform);
			if (Vector2.Distance(base.transform.position, this.target) < 0.1f)
			{
				this.Run();
			}
		}
		else
		{
			base.Update();
		}
	}

	public void Resume(bool chime)
	{
		this.Appear();
		if (chime)
		{
			Alpaka.alpaka_main.back.color = new Color(0.4f, 0.4f, 0.4f, 1f);
			this.ChimeRing();
		}
	}

	public override void OnAttack()
	{
		// The charge moves at 5 units per second, without the 0.5 factor used elsewhere.
		Vector2 tmp = Vector2.MoveTowards(base.transform.position, this.target, 5f * Time.deltaTime);
		base.transform.position = new Vector3(tmp.x, tmp.y, base.transform.position.z);
		float dist = Vector2.Distance(base.transform.position, this.target);
		if (dist < 1f)
		{
			// Strikes only food that is not already being damaged, then lets AlpakaMain choose the
			// next food.
			if (this.current_food != null && this.current_food.state != Alpaka.STATE.DAMAGE)
			{
				this.DoDamage();
				this.SetNextAttackFood();
			}
		}
		else
		{
			this.GetWalkTexture(base.transform);
			this.alpaca_sprite.ChangeDir(this.target, AlpacaSprite.eSE.NONE);
		}
	}

	public override void DoDamage()
	{
		// While an attack sprite is showing, a strike is already running, so a second coroutine is
		// not started.
		if (!this.alpaca_sprite.IsThisSprite(AlpacaSprite.eSPRITE.ATTACK_1) && !this.alpaca_sprite.IsThisSprite(AlpacaSprite.eSPRITE.ATTACK_2))
		{
			base.StartCoroutine(this.doDamage());
		}
	}

	private IEnumerator doDamage()
	{
		// The food is captured here because SetNextAttackFood runs right after this coroutine
		// starts and can change current_food. The hit lands on the originally targeted food after
		// the 0.5 s wind-up.
		Alpaka food = this.current_food;
		this.alpaca_sprite.ChangeDir(this.current_food.transform.position, AlpacaSprite.eSE.NONE);
		this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.ATTACK_2);
		this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.ATTACK_2, -1);
		yield return new WaitForSeconds(0.5f);
		this.am.game_main.PlayAttack();
		this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.ATTACK_1);
		this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.ATTACK_1, -1);
		food.Damage();
		yield return new WaitForSeconds(1f);
		// After a 1 s recovery, wandering resumes at once only if no next food was assigned.
		if (this.current_food == null)
		{
			this.ChangeTarget(true);
		}
		yield break;
	}

	public override void GetWalkTexture(Transform t)
	{
		this.walk_count++;
		int interval = 8;
		if (this.walk_count / interval % 2 == 0)
		{
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.WALK_1, -1);
		}
		else
		{
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_2);
			this.alpaca_sprite.SetScale(this.level, AlpacaSprite.eSPRITE.WALK_2, -1);
		}
	}

	public void Appear()
	{
		this.alpaca_sprite.SetEnabled(true);
		base.gameObject.layer = 0;
		this.target = new Vector2(this.appear_target_x, base.transform.position.y);
		this.alpaca_sprite.ChangeDir(this.target, AlpacaSprite.eSE.NONE);
		this.appear = true;
	}

	public override void OnMove()
	{
		this.GetWalkTexture(base.transform);
		Vector2 tmp = Vector2.MoveTowards(base.transform.position, this.target, Alpaka.WALK_SPEED[this.level] * Time.deltaTime * 0.5f);
		base.transform.position = new Vector3(tmp.x, tmp.y, base.transform.position.z);
		if (0.5f > Vector2.Distance(base.transform.position, this.target))
		{
			this.ChangeTarget(false);
		}
		this.MoveSpeech(1, false);
	}

	public override void Run()
	{
		this.appear = false;
		this.touch_enable = true;
		base.Run();
		// Level is reset after base.Run, so later walks use WALK_SPEED[0] and level-0 sprite
		// scaling.
		this.level = 0;
		if (Data.level == 8)
		{
			// When Data.level is 8, the character snaps to the entrance point instead of relying
			// on the walk having reached it.
			base.transform.position = new Vector2(this.appear_target_x, base.transform.position.y);
		}
		base.gameObject.layer = 0;
	}

	public override bool Attack(Alpaka food)
	{
		return this.touch_enable && this.state != Alpaka.STATE.ATTACK && base.Attack(food);
	}

	public void ChimeRing()
	{
		base.StartCoroutine(this.chimeRing());
	}

	private IEnumerator chimeRing()
	{
		this.chime = true;
		// The flag is checked only after each 4 s wait, so clearing it stops the loop within 4
		// seconds. Sound plays only while Data.volume_off is 0.
		while (this.chime)
		{
			if (Data.volume_off == 0)
			{
				this.am.GetComponent<AudioSource>().Play();
			}
			yield return new WaitForSeconds(4f);
		}
		yield break;
	}
}
