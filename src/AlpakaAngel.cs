/*
 * Gives the angel variant its own damage and sprite behaviour on top of the base wandering loop.
 * Its sprite scale uses level 0 for stay, damage and down poses, and its walk cycle ignores
 * food_id and the level 7, 8 and 12 cases. Damage reports through DownAngel with angel_id instead
 * of Down.
 */
using UnityEngine;

public class AlpakaAngel : Alpaka
{
	public int angel_id;

	public Vector3 scale_default;

	public Vector3 scale_damage;

	public Vector3 scale_down;

	public override void Run()
	{
		base.Run();
	}

	public override void OnDamage()
	{
		Vector2 tmp = Vector2.MoveTowards(base.transform.position, this.target, 2f * Time.deltaTime * 0.5f);
		base.transform.position = new Vector3(tmp.x, tmp.y, base.transform.position.z);
		if (1f > Vector2.Distance(base.transform.position, this.target))
		{
			if (this.state != Alpaka.STATE.DOWN)
			{
				this.SetState(Alpaka.STATE.DOWN);
				this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
				this.alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.DOWN, -1);
				this.alpaca_sprite.ChangeDir(this.target, AlpacaSprite.eSE.NONE);
				// Lowers the sprite by 0.5 once it lands in DOWN, after being knocked upward in
				// Damage.
				base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y - 0.5f, base.transform.position.z);
			}
		}
		else if (Vector2.Distance(base.transform.position, this.target) < 0.1f && this.state != Alpaka.STATE.DOWN)
		{
			this.SetState(Alpaka.STATE.DOWN);
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
			this.alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.DOWN, -1);
			this.alpaca_sprite.ChangeDir(this.target, AlpacaSprite.eSE.NONE);
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y - 0.5f, base.transform.position.z);
		}
	}

	public override void GetWalkTexture(Transform t)
	{
		this.walk_count++;
		int interval = 5;
		if (this.level == 6)
		{
			interval = 3;
		}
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

	/// <summary>
	/// Base handling runs first, including its level-scaled SetScale. For STAY, DAMAGE and DOWN the
	/// sprite is then reset with level 0 scale and facing is applied again.
	/// </summary>
	public override void ChangeAlpaka(Alpaka.STATE s, Vector3 t)
	{
		base.ChangeAlpaka(s, t);
		if (s == Alpaka.STATE.MOVE)
		{
		}
		else if (s == Alpaka.STATE.STAY)
		{
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
			this.alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.STAY_1, -1);
		}
		else if (s == Alpaka.STATE.DAMAGE)
		{
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DAMAGE_1);
			this.alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.DAMAGE_1, -1);
		}
		else if (s == Alpaka.STATE.DOWN)
		{
			this.alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
			this.alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.DOWN, -1);
		}
		this.alpaca_sprite.ChangeDir(t, AlpacaSprite.eSE.NONE);
	}

	public override void Damage()
	{
		this.SetState(Alpaka.STATE.DAMAGE);
		this.ChangeAlpaka(this.state, base.transform.position);
		if (this.am.alpaka.transform.position.x > base.transform.position.x)
		{
			// The knockback also rises by 0.7, so the target is about 1.39 units away (sqrt(1.2² +
			// 0.7²)). It slides roughly 0.39 units before DOWN applies the 0.5 drop.
			this.target = new Vector3(base.transform.position.x - 1.2f, base.transform.position.y + 0.7f, base.transform.position.z);
		}
		else
		{
			this.target = new Vector3(base.transform.position.x + 1.2f, base.transform.position.y + 0.7f, base.transform.position.z);
		}
		this.alpaca_sprite.ChangeDir(this.target, AlpacaSprite.eSE.NONE);
		this.am.DownAngel(this.angel_id);
	}
}
