/*
 * A human variant of Alpaka. Damage knocks it away from am.alpaka and reports its human_id through
 * am.DownHuman, and OnDamage then pushes it toward that target and lays it down once close. Sprite
 * changes use scale level 0, except while walking, where level sets both the scale and the frame
 * rate. scale_default and scale_down are not read in this class.
 */
using UnityEngine;

// 人類
public class AlpakaHuman : Alpaka
{
  public int human_id;         //　0=上、1=下
  public Vector3 scale_default;   //　人の初期画像Scale
  public Vector3 scale_down;   //　人が溶けた時のScale

  public override void OnDamage()
  {
    // 押し戻し
    Vector2 tmp = Vector2.MoveTowards(this.transform.position, target, 2f * Time.deltaTime * 0.5f);
    // Pushes at 1 unit per second toward the knock-back target.
    transform.position = new Vector3(tmp.x, tmp.y, this.transform.position.z);

    // 指定位置で止まる
    if (1f > Vector2.Distance(this.transform.position, target))
    {
      // Once DOWN, later calls only keep pushing; the down sprite and the 0.5 drop happen a single
      // time.
      if (state != STATE.DOWN)
      {
        SetState(STATE.DOWN);
        alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
        alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.DOWN);
        alpaca_sprite.ChangeDir(target);
        transform.position = new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z);
      }
    }
    else
    {
      if (Vector2.Distance(this.transform.position, target) < 0.1f)
      {
        if (state != STATE.DOWN)
        {
          SetState(STATE.DOWN);
          alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
          alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.DOWN);
          alpaca_sprite.ChangeDir(target);
          transform.position = new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z);
        }
      }
    }

  }

  public override void GetWalkTexture(Transform t)
  {
    walk_count += 1;
    int interval = 5;
    if (level == 6)
    {
      interval = 3;  // 車は歩くより早く
    }

    // Frames flip every 5 calls, or every 3 at level 6.
    if (walk_count / interval % 2 == 0)
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.WALK_1);
    }
    else
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_2);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.WALK_2);
    }
  }

  // 人画像変更
  public override void ChangeAlpaka(STATE s, Vector3 t)
  {
    base.ChangeAlpaka(s, t);

    if (s == STATE.MOVE)
    {
      // 歩きモーションは外部で
    }
    else if (s == STATE.STAY)
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);        //　ここはオーバーライドされる事あり
      // STAY shows the WALK_1 image but sized with the STAY_1 scale; DAMAGE likewise pairs WALK_1
      // with the DAMAGE_1 scale.
      alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.STAY_1);
    }
    else if (s == STATE.DAMAGE)
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
      alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.DAMAGE_1);
    }
    else if (s == STATE.DOWN)
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
      alpaca_sprite.SetScale(0, AlpacaSprite.eSPRITE.DOWN);
    }

    // 向き
    alpaca_sprite.ChangeDir(t);
  }

  //　ダメージ
  public override void Damage()
  {
    // There is no guard against repeated hits, so each call resets the target from the current
    // position and reports to am.DownHuman again.
    SetState(STATE.DAMAGE);
    // The facing set here from the current position is replaced by ChangeDir(target) below.
    ChangeAlpaka(state, transform.position);

    if (am.alpaka.transform.position.x > transform.position.x)
    {
      target = new Vector3(transform.position.x - 1.2f, transform.position.y + 0.7f, transform.position.z);
    }
    else
    {
      target = new Vector3(transform.position.x + 1.2f, transform.position.y + 0.7f, transform.position.z);
    }
    //　向き
    alpaca_sprite.ChangeDir(target);

    //　アラパカ管理人に教えて
    am.DownHuman(human_id);
  }
}
