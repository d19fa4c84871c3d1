/*
 * A god-mode variant of Alpaka. Appear slides it 4 units down from its starting position, and Run
 * then applies only when Data.god_enable is 1, laying it down at down_target if Data.god_hp is
 * zero. Update steers between three modes: the appear slide, a slow drift while down, or the base
 * behaviour. Damage calls Data.GodDamage, refreshes the power and god gauges and sets a knock-back
 * target away from am.alpaka. OnDamage pushes toward that target, and on arrival with zero HP lays
 * it down, then calls am.AngelStop followed by am.HumanStart.
 */
using UnityEngine;
using System.Collections;

// 神山羊
public class AlpakaGodness : Alpaka
{
  public bool appear;
  public Vector3 appear_target;
  public Vector3 down_target;
  public ParticleSystem beam;

  void Start()
  {
    // Both targets are fixed once from the scene position; starting at y=10 gives appear_target
    // y=6 and down_target y=2.
    appear_target = new Vector3(transform.position.x, transform.position.y - 4f, transform.position.z);
    down_target = new Vector3(transform.position.x, transform.position.y - 8f, transform.position.z);
    alpaca_sprite.SetPartsEnabled(false);
  }

  // 神モード
  public override void Run()
  {
    if (Data.god_enable != 1)
    {
      return;
    }
    // Clearing appear ends the slide branch in Update, so Run is entered once per completed slide.
    appear = false;
    base.Run();
    // Reset after base.Run, so the scale calls below use level 0.
    level = 0;

    transform.position = appear_target;

    //「GROUND」
    gameObject.layer = 0;

    // With no god HP left it skips straight to the downed pose at down_target, and Update keeps it
    // there.
    if (Data.god_hp == 0)
    {
      SetState(STATE.DOWN);
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.DOWN);
      alpaca_sprite.SetPartsEnabled(false);
      transform.position = down_target;
      target = down_target;
    }

  }

  void Update()
  {
    if (appear == true)
    {

      // Speed is 0.5 units per second, so the 4-unit slide from the start position takes about 8
      // seconds.
      Vector2 tmp = Vector2.MoveTowards(this.transform.position, target, 1f * Time.deltaTime * 0.5f);
      transform.position = new Vector3(tmp.x, tmp.y, this.transform.position.z);

      // The distance is 2D, so z is ignored; within 0.1 units the slide hands over to Run.
      if (Vector2.Distance(tmp, target) < 0.1f)
      {
        Run();
      }
    }
    else
    {
      // Once down, base.Update no longer runs and the object only drifts toward target at 0.5
      // units per second.
      if (state == STATE.DOWN)
      {
        Vector2 tmp = Vector2.MoveTowards(this.transform.position, target, 1f * Time.deltaTime * 0.5f);
        transform.position = new Vector3(tmp.x, tmp.y, this.transform.position.z);
      }
      else
      {
        base.Update();
      }
    }
  }

  public override void OnDamage()
  {
    // 押し戻し
    Vector2 tmp = Vector2.MoveTowards(this.transform.position, target, 2f * Time.deltaTime * 0.5f);
    // Pushes at 1 unit per second, twice the appear speed, toward the knock-back target set by
    // Damage.
    transform.position = new Vector3(tmp.x, tmp.y, this.transform.position.z);

    // 指定位置で止まる
    if (1f > Vector2.Distance(this.transform.position, target))
    {
      if (state != STATE.DOWN)
      {
        // With HP left it picks a new target instead of lying down.
        if (Data.god_hp == 0)
        {
          SetState(STATE.DOWN);
          alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
          alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.DOWN);
          alpaca_sprite.SetPartsEnabled(false);
          alpaca_sprite.ChangeDir(target);
          // Drops 0.5 units for the down sprite, then heads for down_target.
          transform.position = new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z);
          target = down_target;
          Debug.Log("ANGEL STOP");

          // Angel mode is stopped before human mode is started.
          am.AngelStop();

          am.HumanStart();
        }
        else
        {
          ChangeTarget();
        }
      }
    }
    else
    {
      if (Vector2.Distance(this.transform.position, target) < 0.1f)
      {
        if (state != STATE.DOWN)
        {
          if (Data.god_hp == 0)
          {
            SetState(STATE.DOWN);
            alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
            alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.DOWN);
            alpaca_sprite.SetPartsEnabled(false);
            alpaca_sprite.ChangeDir(target);
            transform.position = new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z);
            target = down_target;
            Debug.Log("ANGEL STOP 2");
            SetState(STATE.DOWN);

            am.AngelStop();

            am.HumanStart();
          }
        }
      }
    }
  }

  public override void GetWalkTexture(Transform t)
  {
    // The frame flips every interval calls; with interval 5, counts 1–4 show WALK_1 and counts 5–9
    // show WALK_2, while level 6 flips every 3.
    walk_count += 1;
    int interval = 5;
    if (level == 6)
    {
      interval = 3;
    }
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
    alpaca_sprite.SetPartsEnabled(false);
  }

  // 神画像変更
  public override void ChangeAlpaka(STATE s, Vector3 t)
  {
    base.ChangeAlpaka(s, t);

    if (s == STATE.MOVE)
    {
      // 歩きモーションは外部で
    }
    else if (s == STATE.STAY)
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.WALK_1);
    }
    else if (s == STATE.DOWN)
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DOWN);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.DOWN);
    }

    alpaca_sprite.SetPartsEnabled(false);
    alpaca_sprite.ChangeDir(t);
  }

  //　ダメージ
  public override void Damage()
  {
    // Hits while already in DAMAGE are ignored, so god HP drops once per knock-back.
    if (state != STATE.DAMAGE)
    {
      SetState(STATE.DAMAGE);


      // The knock-back goes 1.2 units away from am.alpaka and 0.7 up; with the player at x=3 and
      // this at x=1, the target becomes x=-0.2.
      if (am.alpaka.transform.position.x > transform.position.x)
      {
        target = new Vector3(transform.position.x - 1.2f, transform.position.y + 0.7f, transform.position.z);
      }
      else
      {
        target = new Vector3(transform.position.x + 1.2f, transform.position.y + 0.7f, transform.position.z);
      }

      //　SE　
      am.game_main.PlayAttack();

      //　向き
      alpaca_sprite.ChangeDir(target);

      //　点滅
      Blink();

      //　神モード時ダメージ
      Data.GodDamage();
      // Refreshed after GodDamage so the gauges show the updated values.
      Gauge.power.SetGauge(Data.power, Data.POWER_MAX);
      Gauge.god.SetGauge(Data.god_hp, Data.GOD_HP_MAX);
    }
  }

  public void Blink()
  {
    StartCoroutine(blink());
  }

  private IEnumerator blink()
  {
    // Two dim/bright cycles of 0.1 s each, 0.4 s in total, ending fully opaque.
    float time = 0.1f;


    alpaca_sprite.SetAlpha(0.5f);
    yield return new WaitForSeconds(time);
    alpaca_sprite.SetAlpha(1.0f);
    yield return new WaitForSeconds(time);

    alpaca_sprite.SetAlpha(0.5f);
    yield return new WaitForSeconds(time);
    alpaca_sprite.SetAlpha(1.0f);
    yield return new WaitForSeconds(time);
  }

  // 神狛犬攻撃
  public void Attack()
  {
    alpaca_sprite.SetPartsEnabled(true);
    alpaca_sprite.UpdatePartsSprite(AlpacaSprite.eSPRITE.ATTACK_1);
    alpaca_sprite.SetPartsScale(AlpacaSprite.eSPRITE.ATTACK_1);
  }

  // 出てくる時一回だけ呼ぶ関数
  public void Appear()
  {
    Debug.Log("Appear");
    this.alpaca_sprite.SetEnabled(true);

    //　歩く時は「HUMAN」行くとすり抜ける
    gameObject.layer = 0;

    alpaca_sprite.ChangeDir(appear_target);
    // Gives the Update slide its destination.
    target = appear_target;

    //　動くフラグ
    appear = true;

  }

  public void Beam()
  {
    StartCoroutine(_beam());
  }

  private IEnumerator _beam()
  {
    // The parts stay visible for 0.5 s while the particle beam plays; the beam itself is not
    // stopped here.
    alpaca_sprite.SetPartsEnabled(true);
    beam.Play();
    yield return new WaitForSeconds(0.5f);
    alpaca_sprite.SetPartsEnabled(false);
  }

  public override Vector3 GetNextTarget()
  {
    // Raises the inherited next target by 2 units.
    Vector3 pos = base.GetNextTarget();
    pos.y += 2f;
    return pos;
  }
}
