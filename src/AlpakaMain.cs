/*
 * Runs one alpaca object's behaviour, from its per-level setup through chasing, eating and mixing
 * targets to level-up effects and the final ending. The state callbacks OnAttack and OnMix move
 * the object toward `target` each frame and start the DoDamage or DoMix coroutines when it
 * arrives. Targets go through `current_food` plus a 10-slot queue in `next_food`, managed by
 * SetAttackFood and SetNextAttackFood. Mixing charges gauges through `am` and can lead to levelUp,
 * levelUp8 or, by way of a prompt and DoLastTouch, to lastLevelUp and the ending. At level 12,
 * Update clones this component into copies tracked in the static `chaos_list`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlpakaMain : Alpaka
{
  /// <summary>
  /// Shared by every instance, so the 100-copy cap applies to the total spawned by the original and
  /// by any copies; DestroyChaos does not reset it.
  /// </summary>
  public static int last_chaos_count = 0;
  /// <summary>
  /// Every clone made in Update is added here, so DestroyChaos can destroy all of their GameObjects
  /// in one pass.
  /// </summary>
  public static List<AlpakaMain> chaos_list = new List<AlpakaMain>();    // カオス

  public bool main;           // アルパカのオリジナル用
  public Alpaka current_food; // 次に攻撃するターゲット
  /// <summary>
  /// Filled front to back with no gaps; CheckAttackFood and SetNextAttackFood stop at the first
  /// null, so a null slot in the middle would hide every entry after it.
  /// </summary>
  public Alpaka[] next_food = new Alpaka[10]; // 次々に攻撃するターゲット
  public SpriteRenderer back;
  public ParticleSystem beam;         // 天使ビーム
  public ParticleSystem power_beam;   // 「神」向けビーム
  public ParticleSystem power_up;

  public bool last;                   // 最終プレイ版
  public const int LAST_CHAOS_MAX = 100;
  /// <summary>
  /// Frame counter toward the next spawn; a clone is made on the frame it equals LAST_CHAOS_MAX, so
  /// each spawning instance makes one copy per 100 frames.
  /// </summary>
  public int last_chaos_time;

  // ラスト用
  public Prompt prompt;
  /// <summary>
  /// Index saved when a prompt is raised; doLastTouch uses it to pick the entry in am.foods or
  /// am.human.
  /// </summary>
  public int last_id;

  // レベル10終了時に、エンディングへ行くかどうか(カオスは false)
  public bool ENDING;
  /// <summary>
  /// Set on clones right after their Run; Update skips the ending camera work for them.
  /// </summary>
  public bool chaos_sub;
  /// <summary>
  /// Counts frames spent in the ending on the non-clone instance.
  /// </summary>
  public int ending_count;
  /// <summary>
  /// Holds the rare_already value given to levelUp, so doMix can scale its post-mix pose with it
  /// while the state is still LEVEL_UP.
  /// </summary>
  private int prev_alpaka_type;

  public override void Run()
  {
    // Level is copied from Data here and only updated again by levelUp and lastLevelUp; food_id -1
    // marks this object as not being a food.
    level = Data.level;
    food_id = -1;

    // Speech is switched before base.Run, so speech is only shown at level 6 when the object
    // starts.
    if (alpaca_sprite.IsThereSpeech())
    {
      // レベル6のときのみ、セリフ表示可能
      if (level == 6)
      {
        alpaca_sprite.SetSpeechEnabled(true);
      }
      else
      {
        alpaca_sprite.SetSpeechEnabled(false);
      }
    }
    
    base.Run();

    // Level 7 with level_8_plus above 0 puts the object on layer 0 and hides its effect sprite;
    // every other case uses layer 2, which Unity reserves as Ignore Raycast.
    if (level == 7 && Data.level_8_plus > 0)
    {
      // 最初の影であれば、みんなと判定しない
      gameObject.layer = 0;
      alpaca_sprite.SetSeEnabled(false);
    }
    else
    {
      // ゲージ上昇用だけの判定にする
      gameObject.layer = 2;
    }

    // アルパカ用パーツを非表示にする
    alpaca_sprite.SetPartsEnabled(false);
  }

  /// <summary>
  /// Destroys the GameObject of each tracked clone and empties the list; the spawn counter stays as
  /// it is, so no further clones appear once 100 have been made.
  /// </summary>
  public void DestroyChaos()
  {
    for (int i = 0; i < chaos_list.Count; i++)
    {
      Destroy(chaos_list[i].gameObject);
    }
    chaos_list.Clear();
  }

  private void Update()
  {
    // Chaos spawning only runs while this instance's own level is 12, and only until the shared
    // count reaches the cap.
    if (level == 12)
    {
      // カオスアルパカ
      if (last_chaos_count < LAST_CHAOS_MAX)
      {
        if (last_chaos_time == LAST_CHAOS_MAX)
        {
          // Instantiate copies this object, including its current field values, under the same
          // parent without keeping world position, so the clone starts with last_chaos_time still
          // at 100.
          AlpakaMain others = Instantiate<AlpakaMain>(this, transform.parent, false);
          others.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
          others.alpaca_sprite.Init(others);
          others.alpaca_sprite.UpdateChaosSpriteSet();
          // Run re-reads Data.level and sets the clone's layer and speech just as it did for the
          // original.
          others.Run();
          others.chaos_sub = true;
          others.transform.parent = transform.parent;

          // Both counters are reset so the clone and this instance each wait a full cycle before
          // spawning again.
          others.last_chaos_time = 0;
          last_chaos_time = 0;
          last_chaos_count++;

          chaos_list.Add(others);
        }
        // Runs on the spawn frame too. Trace: reset to 0, then 1 on that frame, 100 after 99 more
        // frames, and the frame after that spawns again, one copy per 100 frames.
        last_chaos_time++;
      }
    }

    // Each frame of the ending, the original hides the exp gauge, blacks out the background and
    // widens the orthographic camera by 0.01 while the size is 10 or less. The zoom is per frame,
    // so its speed follows frame rate, and the size can end just above 10.
    if (ENDING)
    {
      if (chaos_sub == false)
      {
        // カオスアルパカでなければ、エンディングへ
        Gauge.exp.SetEnabled(false);
        back.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        if (Camera.main.orthographicSize <= 10.0f)
        {
          Camera.main.orthographicSize += 0.01f;
        }
        ending_count++;
      }
    }

    // Base update runs after the chaos and ending work, so it sees this frame's state changes.
    base.Update();
  }

  public int GetSeIndex()
  {
    // ゲーム中は 0-13レベル
    // カオスは14レベル以降
    if (Data.alpaka_type == 0) return level;
    else return Data.LEVEL_ALL_MAX + Data.alpaka_type - 1;
  }

  // 種-------------------------------------------------------
  public virtual void DoDamage()
  {
    // While the ATTACK_2 wind-up frame is showing, another doDamage would restart the sequence, so
    // it is skipped.
    if (alpaca_sprite.IsThisSprite(AlpacaSprite.eSPRITE.ATTACK_2) == false)
    {
      StartCoroutine(doDamage());
    }
  }

  private IEnumerator doDamage()
  {
    // The target is copied before the first yield. StartCoroutine runs this part at once, before
    // OnAttack calls SetNextAttackFood, so the hit still lands on the food reached even after the
    // queue has moved on.
    Alpaka food = current_food;
    alpaca_sprite.UpdateSpeechSprite(state);

    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    // Optional 0.1 s wind-up frame; at level 7 the effect sprite is cleared and hidden instead of
    // showing ATTACK_1.
    if (alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.ATTACK_2))
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.ATTACK_2);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.ATTACK_2, -1);

      alpaca_sprite.SetSeEnabled(true);
      alpaca_sprite.SetSePos(AlpacaSprite.eSE.ATTACK_2);

      if (level != 7)
      {
        alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.ATTACK_1);
        alpaca_sprite.SetSePos(AlpacaSprite.eSE.ATTACK_1);
      }
      else
      {
        alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.NONE);
        alpaca_sprite.SetSeEnabled(false);
      }

      yield return new WaitForSeconds(0.1f);
    }

    am.game_main.PlayAttack();
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    // The bite frame is only drawn if the state is still ATTACK after the wind-up; the damage
    // below is applied either way.
    if (alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.ATTACK_1) && state == STATE.ATTACK)
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.ATTACK_1);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.ATTACK_1, -1);
      alpaca_sprite.SetSePos(AlpacaSprite.eSE.ATTACK_1);

      alpaca_sprite.SetSeEnabled(true);
      if (level != 7)
      {
        alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.ATTACK_1);
        alpaca_sprite.SetSePos(AlpacaSprite.eSE.ATTACK_1);
      }
      else
      {
        alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.NONE);
        alpaca_sprite.SetSeEnabled(false);
      }
    }

    food.Damage();

    yield return new WaitForSeconds(1.0f);
    // After 1 s, if the queue had nothing left, a new target is chosen.
    if (current_food == null)
    {
      ChangeTarget(true);
    }
  }

  public void DoMix(Alpaka food)
  {
    // Mixing happens at level 8 for any food, otherwise only with a food that is DOWN; any other
    // food is dropped from the front of the queue.
    if (level == 8 || food.state == STATE.DOWN)
    {
      // Skipped while a MIX frame is showing, so one mix coroutine runs at a time.
      if (alpaca_sprite.IsThisSprite(AlpacaSprite.eSPRITE.MIX_1) == false
        && alpaca_sprite.IsThisSprite(AlpacaSprite.eSPRITE.MIX_2) == false)
      {
        // The food is stopped first unless last is set, the level is 10, or the level is 0 or
        // lower.
        if (last == false 
          && level != 10 
          && level > 0
          && level != 10)
        {
          food.Stop();
        }
        StartCoroutine(doMix(food));
      }
    }
    else
    {
      SetNextAttackFood();
      // No wander target is chosen during LEVEL_UP, so the level-up sequence keeps control of
      // movement.
      if (current_food == null && state != STATE.LEVEL_UP)
      {
        ChangeTarget(true);
      }
    }
  }

  private IEnumerator doMix(Alpaka food)
  {
    // Three paths: level 11 only poses; level 10 or last uses the parts-overlay eating flow; every
    // other level does the normal mix with gauge charging.
    if (level != 11)
    {
      food.SetState(STATE.MIX);

      if (level != 10 && last == false)
      {
        alpaca_sprite.ChangeDir(food.transform.position, AlpacaSprite.eSE.NONE);
        alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.MIX_1);
        alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.MIX_1, -1);
        alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.MIX_1);
        alpaca_sprite.SetSeEnabled(true);
        alpaca_sprite.SetSePos(AlpacaSprite.eSE.MIX_1);

        // Snaps beside the food: with flipX set, it goes 0.7 units left (food at x=3 gives 2.3),
        // otherwise 0.7 right.
        transform.position = food.transform.position;
        if (food.alpaca_sprite.GetFlipX())
        {
          transform.position = new Vector3(transform.position.x - 0.7f, transform.position.y, transform.position.z);
        }
        else
        {
          transform.position = new Vector3(transform.position.x + 0.7f, transform.position.y, transform.position.z);
        }

        MoveSpeech(0, true);

        // The mix sound plays here only when there is no MIX_2 frame; otherwise it plays with the
        // second frame below.
        if (alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.MIX_2) == false)
        {
          am.game_main.PlayMix();
        }

        // 混ぜ前のアルパカタイプ
        int type = Data.alpaka_type;
        // レベル上昇を処理
        am.UpdateExp();

        // Power-up animation: MIX_1 and MIX_2 alternate 10 times at 0.03 s each, 0.6 s in all.
        if (level == 5 
          && Data.alpaka_type == 0 
          && alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.MIX_2))
        {
          // 黒アルパカのパワーアップ時
          am.game_main.PlayMix();
          alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.MIX_1);
          alpaca_sprite.SetSeEnabled(true);
          for (int i = 0; i < 10; i++)
          {
            alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.MIX_1);
            alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.MIX_1, -1);
            yield return new WaitForSeconds(0.03f);

            alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.MIX_2);
            alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.MIX_2, -1);
            yield return new WaitForSeconds(0.03f);
          }
        }
        else
        {
          // Level 8 waits 0.3 s per frame and other levels 1 s; the second frame and second sound
          // only come at alpaka_type 0 when MIX_2 exists.
          if (level == 8)
          {
            yield return new WaitForSeconds(0.3f);
          }
          else
          {
            yield return new WaitForSeconds(1.0f);
          }

          if (Data.alpaka_type == 0 && alpaca_sprite.IsValidAction(AlpacaSprite.eSPRITE.MIX_2))
          {
            // 黒アルパカのときのみ、2枚目の絵がある
            alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.MIX_2);
            alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.MIX_2, -1);
            alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.MIX_2);
            alpaca_sprite.SetSeEnabled(true);

            am.game_main.PlayMix();

            if (level == 8)
            {
              yield return new WaitForSeconds(0.3f);
            }
            else
            {
              yield return new WaitForSeconds(1.0f);
            }
          }
        }

        // ゲージ上昇
        if (food.name == "alpaka_god")
        {
          // 神
          AlpakaGod god = food.gameObject.GetComponent<AlpakaGod>();
          am.ChargeGod(god.god_id, AlpakaManager.CHARGE_MAX);
        }
        else if (food.name == "alpaka_angel")
        {
          // 天使
          AlpakaAngel angel = food.gameObject.GetComponent<AlpakaAngel>();
          am.ChargeAngel(angel.angel_id, AlpakaManager.CHARGE_MAX);
        }
        else
        {
          // 種
          am.Charge(food.food_id, AlpakaManager.CHARGE_MAX);
        }

        // 混ぜ後ポーズ
        if (level == 4 || level == 5 || level == 7 || level == 8 )
        {
          // 止まっているポーズへ
          alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
          if (state != STATE.LEVEL_UP)
          {
            alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, -1);
          }
          else
          {
            alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, prev_alpaka_type);
          }
          alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.NONE);
          alpaca_sprite.SetSeEnabled(false);
        }
        else
        {
          // 歩きモーション1へ
          alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
          if (state != STATE.LEVEL_UP)
          {
            alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.WALK_1, -1);
          }
          else
          {
            alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.WALK_1, prev_alpaka_type);
          }
          alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.NONE);
          alpaca_sprite.SetSeEnabled(false);
        }

        // レベル7だけ、ゲージ上昇量で背景の色を変える
        if (level == 7)
        {
          // Darkening per mix spreads 0.5 over the mixes needed for level 7. Example: if
          // LEVEL_EXP[7] / ALPAKA_EXP is 10, each mix takes 0.05 off each colour channel, 0.5 in
          // total.
          float max = 0.5f / (Data.LEVEL_EXP[7] / Data.ALPAKA_EXP);
          Color c = back.color;
          back.color = new Color(c.r - max, c.g - max, c.b - max, 1.0f);
        }        
      }
      else
      {
        // ラストアルパカ
        alpaca_sprite.SetPartsEnabled(true);
        if (food.name == "alpaka_angel") 
        {
          // 天使を食べる時
          alpaca_sprite.UpdatePartsSprite(AlpacaSprite.eSPRITE.DAMAGE_1);
          alpaca_sprite.SetPartsScale(AlpacaSprite.eSPRITE.MIX_1);
          alpaca_sprite.SetPartsPos();

          // Each angel eaten raises power; when PowerUp reports true, the godness appears, and the
          // power gauge is redrawn every time.
          if (Data.PowerUp())
          {
            am.godness.Appear();
          }
          Gauge.power.SetGauge(Data.power, Data.POWER_MAX);

          AlpakaAngel angel = food.gameObject.GetComponent<AlpakaAngel>();
          am.ChargeAngel(angel.angel_id, AlpakaManager.CHARGE_MAX);

          am.IsPossibleVideoReward();
        }
        else if (food.name == "alpaka") 
        {
          // アルパカを食べる時
          alpaca_sprite.UpdatePartsSprite(AlpacaSprite.eSPRITE.DAMAGE_1);
        }
        else if (food.name == "godness")
        {
          // 神を食べる時
          alpaca_sprite.UpdatePartsSprite(AlpacaSprite.eSPRITE.DAMAGE_2);
        }
        else if (food.name == "human") 
        {
          // 人間を食べる時
          alpaca_sprite.UpdatePartsSprite(AlpacaSprite.eSPRITE.DAMAGE_3);
        }

        alpaca_sprite.SetPartsScale(AlpacaSprite.eSPRITE.MIX_1);
        alpaca_sprite.SetPartsPos();

        alpaca_sprite.ChangeDir(food.transform.position, AlpacaSprite.eSE.NONE);
        alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.MIX_1);
        alpaca_sprite.SetSeEnabled(true);
        alpaca_sprite.SetSePos(AlpacaSprite.eSE.MIX_1);

        // Same 0.7-unit snap beside the food as in the normal mix.
        transform.position = food.transform.position;
        if (food.alpaca_sprite.GetFlipX())
        {
          transform.position = new Vector3(transform.position.x - 0.7f, transform.position.y, transform.position.z);
        }
        else
        {
          transform.position = new Vector3(transform.position.x + 0.7f, transform.position.y, transform.position.z);
        }

        am.game_main.PlayMix();
        // The overlay shows for 0.5 s; once it is hidden, the check at the end of this coroutine
        // can see it is off.
        yield return new WaitForSeconds(0.5f);
        alpaca_sprite.SetPartsEnabled(false);

        // Eating the godness ends in LAST_CHAOS when last was set by the human path below,
        // otherwise in LAST_GOD after 1 s; an alpaka gives LAST_ALPACA at once; angels and humans
        // are only stopped.
        if (food.name == "godness")
        {
          food.Stop();

          yield return new WaitForSeconds(1.0f);
          if (last)
          {
            LastLevelUp(Data.LAST_CHAOS);
          }
          else
          {
            LastLevelUp(Data.LAST_GOD);
          }
        }
        else if (food.name == "alpaka")
        {
          food.Stop();
          LastLevelUp(Data.LAST_ALPAKA);
        }
        else
        {
          food.Stop();
        }
      }
    }
    else
    {
      // レベルアップ演出中は、目の前にアルパカが来たらポーズする
      SetState(STATE.STAY);
      ChangeAlpaka(state, target);

      alpaca_sprite.UpdateSpeechSprite(STATE.MIX);
      yield return new WaitForSeconds(1.0f);
    }

    // Every path then advances the queue; the food just mixed is no longer current_food.
    SetNextAttackFood();

    if (current_food == null && state != STATE.LEVEL_UP)
    {
      ChangeTarget(true);
    }

    // After a human is eaten, last is set and Mix is called on the godness. With last true, Mix
    // passes the prompt checks, and doMix's godness branch then chooses LAST_CHAOS.
    if (alpaca_sprite.IsEnabledParts() == false)
    {
      if (food.name == "human")
      {
        last = true;
        Mix(am.godness);
      }
    }
  }

  /// <summary>
  /// Chases at 20 units/s, or 50 at level 3. Within 1 unit of a food not already in DAMAGE, it
  /// bites and then shifts the queue; doDamage has already copied its target by then.
  /// </summary>
  public override void OnAttack()
  {
    // 攻撃中
    float speed = 20.0f;
    if (level == 3) speed = 50.0f;
    Vector2 tmp = Vector2.MoveTowards(transform.position, target, speed * Time.deltaTime);
    transform.position = new Vector3(tmp.x, tmp.y, transform.position.z);

    float dist = Vector2.Distance(transform.position, target);
    if (dist < 1.0f)
    {
      if (current_food != null)
      {
        if (current_food.state != STATE.DAMAGE)
        {
          DoDamage();
          SetNextAttackFood();
        }
      }
    }
    else
    {
      // Still out of reach: walk frames, facing and walk effect are refreshed every frame.
      GetWalkTexture(transform);
      alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
      alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.WALK);
      alpaca_sprite.SetSeEnabled(true);
      alpaca_sprite.SetSePos(AlpacaSprite.eSE.WALK);
    }

    MoveSpeech(10, false);
  }

  /// <summary>
  /// Same approach as OnAttack at a fixed 20 units/s. doMix sets the food to MIX at once (except at
  /// level 11), so the state check keeps later frames from starting DoMix again.
  /// </summary>
  public override void OnMix()
  {
    // 攻撃中
    Vector2 tmp = Vector2.MoveTowards(transform.position, target, 20.0f * Time.deltaTime);
    transform.position = new Vector3(tmp.x, tmp.y, transform.position.z);

    float dist = Vector2.Distance(transform.position, target);
    if (dist < 1.0f)
    {
      if (current_food != null)
      {
        if (current_food.state != STATE.MIX)
        {
          DoMix(current_food);
        }
      }
    }

    MoveSpeech(10, false);
  }

  public override void OnStay()
  {
    // The effect sprite is cleared and hidden after the base stay handling.
    base.OnStay();
    alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.NONE);
    alpaca_sprite.SetSeEnabled(false);
  }

  public override void OnMove()
  {
    // The walk effect is shown after the base move handling.
    base.OnMove();
    alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.WALK);
    alpaca_sprite.SetSeEnabled(true);
  }

  public override void OnDamage()
  {
    // Only levels 9 and 10 drift while damaged, at 2.5 units/s. The 0.8-unit knockback that Damage
    // sets at level 9 takes about 0.32 s, then a new target is chosen within 0.1 units.
    if (Data.level == 9 || Data.level == 10)
    {
      Vector2 tmp = Vector2.MoveTowards(transform.position, target, 5.0f * Time.deltaTime * 0.5f);
      transform.position = new Vector3(tmp.x, tmp.y, transform.position.z);

      if (Vector2.Distance(transform.position, target) < 0.1f)
      {
        ChangeTarget(true);
      }
    }
  }

  // Alpakaから食事する方--------------------------------------
  // 種を食べる
  public virtual bool Attack(Alpaka food)
  {
    // Refused while the food is hit or down, while this object levels up or mixes, or when the
    // food is already queued.
    if (food.state != STATE.DAMAGE 
      && state != STATE.LEVEL_UP 
      && food.state != STATE.DOWN
      && state != STATE.MIX
      && CheckAttackFood(food))
    {
      // The food becomes current_food or is queued, and ATTACK starts the chase in OnAttack.
      SetAttackFood(food);
      SetState(STATE.ATTACK);

      return true;
    }
    return false;
  }

  // 別の食事を食べる
  public virtual bool Mix(Alpaka food)
  {
    // Refused while the food is mixing or hit, or while this object levels up or attacks.
    if (food.state != STATE.MIX 
      && state != STATE.LEVEL_UP 
      && food.state != STATE.DAMAGE
      && state != STATE.ATTACK)
    {
      // レベル9以上 も、爆弾の時だけ食べることができる
      if ((food.name == "alpaka" && level != 8 && level != 9 && level != 10)
        || (food.name == "alpaka_god" && level == 8)
        || (food.name == "alpaka_angel" && (level == 9 || (level == 10 && Data.power < Data.POWER_MAX)))
        || (food.name == "godness")
        || (food.name == "human")
        || (food.name == "alpaka" && level == 10 && Data.god_enable == 1 && Data.god_hp == 0))
      {
        if (CheckAttackFood(food))
        {
          // While a prompt is open, every Mix is refused until last is set; doLastTouch starts the
          // chosen mix directly instead.
          if (prompt == null || last)
          {
            bool mix_now = true;

            // At level 10 with the god beaten, an alpaka, the godness or a human raises a prompt
            // and returns false; the choice is then carried out by doLastTouch.
            if (Data.level == 10 && Data.god_enable == 1 && Data.god_hp == 0 && last == false)
            {
              if (food.name == "alpaka")
              {
                last_id = food.food_id;
                prompt = Prompt.Create(Prompt.eTYPE.LAST_ALPACA);
                mix_now = false;
              }
              else if (food.name == "godness")
              {
                prompt = Prompt.Create(Prompt.eTYPE.LAST_GOD);
                mix_now = false;
              }
              else if (food.name == "human")
              {
                last_id = food.gameObject.GetComponent<AlpakaHuman>().human_id;
                prompt = Prompt.Create(Prompt.eTYPE.LAST_CHAOS);
                mix_now = false;
              }
            }
            
            if (mix_now)
            {
              SetAttackFood(food);
              SetState(STATE.MIX);
              return true;
            }
            else
            {
              return false;
            }
          }
        }
      }
    }
    return false;
  }

  public bool CheckAttackFood(Alpaka food)
  {
    // Returns false only if the food is already in the queue; current_food is not checked, and
    // SetAttackFood refreshes its target on a repeat.
    for (int i = 0; i < next_food.Length; i++)
    {
      if (next_food[i] == null) break;
      if (next_food[i] == food)
      {
        return false;
      }
    }
    return true;
  }

  public void SetAttackFood(Alpaka food)
  {
    // Cases: nothing current and an empty queue makes the food current; the same food as current
    // refreshes the target; any other case appends it. If current_food is null while the queue is
    // not empty, the food is queued behind the others.
    if (current_food == null)
    {
      if (next_food[0] == null)
      {
        current_food = food;
        target = food.transform.position;
        // At level 0 the aim stops 0.6 units short on this object's side and 0.3 lower. Example:
        // food x=5 with this object at x=8 gives target x 5.6.
        if (level == 0)
        {
          // アルパカ0から見たターゲットのオフセット
          if (food.transform.position.x < transform.position.x)
          {
            target.x += 0.6f;
          }
          else
          {
            target.x -= 0.6f;
          }

          target.y -= 0.3f;
        }

        return;
      }
    }
    else
    {
      if (current_food == food)
      {
        current_food = food;
        // The target is refreshed because the food may have moved since it was first set.
        target = food.transform.position;
        if (level == 0)
        {
          // アルパカ0から見たターゲットのオフセット
          if (food.transform.position.x < transform.position.x)
          {
            target.x += 0.6f;
          }
          else
          {
            target.x -= 0.6f;
          }

          target.y -= 0.3f;
        }

        return;
      }
    }

    // Goes into the first free slot; when all 10 are taken, the food is not stored.
    for (int i = 0; i < next_food.Length; i++)
    {
      // 次の次に補充
      if (next_food[i] == null)
      {
        next_food[i] = food;
        break;
      }
    }
  }

  // 現在のターゲットを削除して、
  // 次のターゲットを呼び出す
  public void SetNextAttackFood()
  {
    // Pops the head. Trace [A,B,null…]: current A, B moves to slot 0, the loop breaks at i=2 and
    // clears slot 1. An empty queue breaks at i=1 and clears slot 0 again; a full one clears slot
    // 9.
    current_food = next_food[0];
    next_food[0] = null;

    // 詰める
    int i = 0;
    for (i = 1; i < next_food.Length; i++)
    {
      if (next_food[i] == null) break;
      next_food[i - 1] = next_food[i];
    }

    next_food[i - 1] = null;

    // With an empty queue, target keeps its old value.
    if (current_food != null)
    {
      target = current_food.transform.position;
    }
  }

  public void LevelUp(int rare_already)
  {
    // Repeated calls are ignored while a level-up is running.
    if (state != STATE.LEVEL_UP)
    {
      alpaca_sprite.SetSeEnabled(false);
      SetState(STATE.LEVEL_UP);

      am.game_main.StopBGM();

      // すでにレベル7以外、またはレベル7で最初の影ではないとき
      if (level != 7 || (level == 7 && Data.level_8_plus >= 5))
      {
        // ここからは、すでにレベルアップしたあとの処理
        StartCoroutine(levelUp(rare_already));
      }
      else if (Data.level_8_plus == 0)
      {
        StartCoroutine(levelUp8());
      }
    }
  }

  private IEnumerator levelUp(int rare_already)
  {
    prev_alpaka_type = rare_already;
    // At level 8 both god alpacas are stopped and the layer goes to 2 before the animation starts.
    if (level == 8)
    {
      am.alpaka_god[0].Stop();
      am.alpaka_god[1].Stop();
    }
    gameObject.layer = 2;
    yield return new WaitForSeconds(1.0f);

    // 背景を暗くする
    back.color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
    yield return new WaitForSeconds(0.1f);

    back.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
    yield return new WaitForSeconds(0.1f);

    back.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    yield return new WaitForSeconds(2.0f);

    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_1);
    alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_1, rare_already);
    yield return new WaitForSeconds(0.1f);

    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_2);
    // In the level 7 to shadow case, the TRANS_2 frames are scaled like STAY_1.
    if (level == 7 && Data.level_8_plus == 5)
    {
      // レベル8で影になるかどうかの時
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, rare_already);
    }
    else
    {
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_2, rare_already);
    }
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);

    // LEVEL_UP is set again on every frame of the flicker, which alternates TRANS_1 and TRANS_2
    // every 0.1 s.
    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_1);
    alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_1, rare_already);
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);

    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_2);
    if (level == 7 && Data.level_8_plus == 5)
    {
      // レベル8で影になるかどうかの時
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, rare_already);
    }
    else
    {
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_2, rare_already);
    }
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);

    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_1);
    alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_1, rare_already);
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);

    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_2);
    if (level == 7 && Data.level_8_plus == 5)
    {
      // レベル8で影になるかどうかの時
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, rare_already);
    }
    else
    {
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_2, rare_already);
    }
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);

    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_1);
    alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_1, rare_already);
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);

    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_2);
    if (level == 7 && Data.level_8_plus == 5)
    {
      // レベル8で影になるかどうかの時
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, rare_already);
    }
    else
    {
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_2, rare_already);
    }
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);

    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_1);
    alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_1, rare_already);
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);

    SetState(STATE.LEVEL_UP);
    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_2);
    if (level == 7 && Data.level_8_plus == 5)
    {
      // レベル8で影になるかどうかの時
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, rare_already);
    }
    else
    {
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_2, rare_already);
    }
    alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
    yield return new WaitForSeconds(0.1f);
    SetState(STATE.LEVEL_UP);

    alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.TRANS_1);
    alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.TRANS_1, rare_already);
    yield return new WaitForSeconds(0.5f);
    SetState(STATE.LEVEL_UP);

    // The sprite set and `level` only switch to Data.level here, so every SetScale before this
    // point still uses the old level.
    alpaca_sprite.UpdateSpriteSet(Data.level);    // 追加したテクスチャに置き換え
    level = Data.level;

    if (level == 9)
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.WALK_1);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.WALK_1, rare_already);
    }
    else
    {
      alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.STAY_1);
      alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, -1);
    }

    yield return new WaitForSeconds(1.0f);

    am.game_main.PlayBGM();
    back.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
    yield return new WaitForSeconds(0.1f);

    back.color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
    yield return new WaitForSeconds(0.1f);

    back.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    yield return new WaitForSeconds(1.0f);

    // After the background is restored, the object wanders if it has no food, or goes back to MIX
    // toward the one it holds.
    if (current_food == null)
    {
      ChangeTarget(false);
    }
    else
    {
      SetState(STATE.MIX);
    }

    // The exp gauge is redrawn below level 10; at level 10 the power and god gauges are created
    // instead.
    if (level != 10)
    {
      Gauge.exp.SetGauge(Data.exp, Data.GetNextExp());
      Gauge.exp.SetExp(Data.exp, Data.GetNextExp());
    }

    if (level == 10)
    {
      // レベル10以上
      Gauge.Create(Gauge.eTYPE.POWER);
      Gauge.power.SetStr();
      Gauge.power.SetGauge(Data.power, Data.POWER_MAX);

      Gauge.Create(Gauge.eTYPE.GOD);
      Gauge.god.SetStr();
      Gauge.god.SetGauge(Data.god_hp, Data.GOD_HP_MAX);
    }

    if (level == 6 || level == 7)
    {
      alpaca_sprite.SetSpeechEnabled(true);
    }
    else
    {
      alpaca_sprite.SetSpeechEnabled(false);
    }

    // The chime is reset. At level 9, foods 2–9 (eight entries) are stopped before angels start,
    // so am.foods needs at least 10 entries.
    am.alpaka_god[0].chime = false;
    if (level == 9)
    {
      am.foods[2].Stop();
      am.foods[3].Stop();
      am.foods[4].Stop();
      am.foods[5].Stop();
      am.foods[6].Stop();
      am.foods[7].Stop();
      am.foods[8].Stop();
      am.foods[9].Stop();

      am.AngelStart();
    }
  }

  private IEnumerator levelUp8()
  {
    // Reached only with level_8_plus 0, so this makes it 1, the value Run and Damage treat as the
    // shadow state.
    Data.UpdateLevel8Plus();
    yield return new WaitForSeconds(1.0f);

    // Timeline: ambient light fades to black in 0.3 s steps, three sounds 4 s apart, lights back
    // up, god alpacas appear, then a chime, about 26.2 s in all.
    RenderSettings.ambientLight = new Color(0.8f, 0.8f, 0.8f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.6f, 0.6f, 0.6f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    yield return new WaitForSeconds(2.0f);

    // Each sound plays only when volume_off is 0.
    if (Data.volume_off == 0)
    {
      am.GetComponent<AudioSource>().Play();
    }

    yield return new WaitForSeconds(4.0f);

    if (Data.volume_off == 0)
    {
      am.GetComponent<AudioSource>().Play();
    }

    yield return new WaitForSeconds(4.0f);

    if (Data.volume_off == 0)
    {
      am.GetComponent<AudioSource>().Play();
    }

    yield return new WaitForSeconds(2.8f);

    back.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.6f, 0.6f, 0.6f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.8f, 0.8f, 0.8f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    if (Data.volume_off == 0)
    {
      am.GetComponent<AudioSource>().Play();
    }

    yield return new WaitForSeconds(4.0f);

    if (Data.volume_off == 0)
    {
      am.GetComponent<AudioSource>().Play();
    }

    am.alpaka_god[0].Appear();
    am.alpaka_god[1].Appear();

    yield return new WaitForSeconds(4.0f);

    am.alpaka_god[0].ChimeRing();
    yield return new WaitForSeconds(2.0f);

    // Layer 0 matches Run's choice for level 7 once level_8_plus is above 0; then a new target is
    // chosen.
    gameObject.layer = 0;
    ChangeTarget(false);
  }

  public void LastLevelUp(int _level)
  {
    // Ignored in state NONE. lastLevelUp sets NONE first, so a second call during the sequence
    // does nothing.
    if (state != STATE.NONE)
    {
      StartCoroutine(lastLevelUp(_level));
    }
  }

  private IEnumerator lastLevelUp(int _level)
  {

    Debug.Log(_level);

    // The power and god gauges and any open prompt are removed before state goes to NONE.
    Gauge.Destroy(Gauge.eTYPE.POWER);
    Gauge.Destroy(Gauge.eTYPE.GOD);

    if (prompt != null)
    {
      Destroy(prompt.gameObject);
      prompt = null;
    }

    SetState(STATE.NONE);

    am.game_main.StopBGM();

    // Ambient light fades to black in four 0.3 s steps before the level is switched.
    RenderSettings.ambientLight = new Color(0.8f, 0.8f, 0.8f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.6f, 0.6f, 0.6f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1.0f);
    yield return new WaitForSeconds(0.3f);

    RenderSettings.ambientLight = new Color(0.0f, 0.0f, 0.0f, 1.0f);

    // Data and `level` move to the given final level together, then the sprite set is swapped.
    Data.LastLevelUp(_level);
    Data.GodDisable();
    level = _level;
    alpaca_sprite.UpdateSpriteSet(Data.level);    // 追加したテクスチャに置き換え

    // In the chaos ending humans and alpacas are stopped; other endings only stop the BGM again.
    if (_level == Data.LAST_CHAOS)
    {
      am.HumanStop();
      am.AlpakaStop();
    }
    else
    {
      am.game_main.StopBGM();
    }

    am.godness.Stop();
    // Passing GetNextExp as both value and maximum shows the exp gauge full.
    Gauge.exp.SetGauge(Data.GetNextExp(), Data.GetNextExp());
    Gauge.exp.SetExp(Data.GetNextExp(), Data.GetNextExp());

    ChangeTarget(false);
    // The ending starts after 3 s with the same level value.
    yield return new WaitForSeconds(3.0f);

    am.game_main.ending.EndingStart(_level);
  }

  public override void MoveSpeech(int speed, bool force)
  {
    if (alpaca_sprite.IsThereSpeech())
    {
      // セリフの持つ位置を算出
      Vector3 speech = Vector3.zero;
      // The speech offset depends on facing and state. Example: flipped and STAY at (2,0) gives
      // (3.8,1.5). Any other state leaves Vector3.zero, and z is always 0.
      if (alpaca_sprite.GetFlipX())
      {
        if (state == STATE.STAY || state == STATE.MIX)
        {
          speech = new Vector3(transform.position.x + 1.8f, transform.position.y + 1.5f, 0.0f);
        }
        else if (state == STATE.MOVE)
        {
          speech = new Vector3(transform.position.x + 1.8f, transform.position.y + 1.0f, 0.0f);
        }
        else if (state == STATE.ATTACK)
        {
          speech = new Vector3(transform.position.x - 1.0f, transform.position.y + 1.5f, 0.0f);
        }
      }
      else
      {
        if (state == STATE.STAY || state == STATE.MIX)
        {
          speech = new Vector3(transform.position.x + 1.8f, transform.position.y + 1.3f, 0.0f);
        }
        else if (state == STATE.MOVE)
        {
          speech = new Vector3(transform.position.x + 1.8f, transform.position.y + 1.0f, 0.0f);
        }
        else if (state == STATE.ATTACK)
        {
          speech = new Vector3(transform.position.x - 1.0f, transform.position.y + 1.5f, 0.0f);
        }
      }
      alpaca_sprite.SetSpeechPos(speech, speed, force);
    }
  }

  public override void Damage()
  {
    // Shadow phase: each hit while not in DAMAGE raises level_8_plus. Counts 1–3 show DAMAGE_1 to
    // DAMAGE_3, and 4 only blinks; after the fourth hit the count is 5 and blink starts the
    // level-up.
    if (level == 7 && Data.level_8_plus > 0)
    {
      if (state != STATE.DAMAGE)
      {
        SetState(STATE.DAMAGE);
        alpaca_sprite.ChangeDir(target, AlpacaSprite.eSE.NONE);
        alpaca_sprite.UpdateSeSprite(Data.level, AlpacaSprite.eSE.NONE);
        alpaca_sprite.SetSeEnabled(false);
        if (Data.level_8_plus == 1)
        {
          Data.UpdateLevel8Plus();
          alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DAMAGE_1);
          // Damage frames are scaled like STAY_1.
          alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, -1);
          Blink();
        }
        else if (Data.level_8_plus == 2)
        {
          Data.UpdateLevel8Plus();
          alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DAMAGE_2);
          alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, -1);
          Blink();
        }
        else if (Data.level_8_plus == 3)
        {
          Data.UpdateLevel8Plus();
          alpaca_sprite.SetSprite(AlpacaSprite.eSPRITE.DAMAGE_3);
          alpaca_sprite.SetScale(level, AlpacaSprite.eSPRITE.STAY_1, -1);
          Blink();
        }
        else if (Data.level_8_plus == 4)
        {
          Data.UpdateLevel8Plus();
          Blink();
        }
      }
    }
    else if (level == 9)
    {
      if (state != STATE.DAMAGE)
      {
        SetState(STATE.DAMAGE);
        ChangeAlpaka(state, transform.position);

        // Level 9 knockback: target 0.8 units horizontally away from am.alpaka, reached in
        // OnDamage.
        if (am.alpaka.transform.position.x > transform.position.x)
        {
          target = new Vector2(transform.position.x - 0.8f, transform.position.y);
        }
        else
        {
          target = new Vector2(transform.position.x + 0.8f, transform.position.y);
        }
      }
    }
  }

  public void Blink()
  {
    StartCoroutine(blink());
  }

  private IEnumerator blink()
  {
    // Alpha goes 0.5, 1, 0.5, 1 at 0.1 s each, 0.4 s in all; only after that does the state go to
    // NONE.
    float time = 0.1f;
    alpaca_sprite.SetAlpha(0.5f);
    yield return new WaitForSeconds(time);
    alpaca_sprite.SetAlpha(1.0f);
    yield return new WaitForSeconds(time);
    alpaca_sprite.SetAlpha(0.5f);
    yield return new WaitForSeconds(time);
    alpaca_sprite.SetAlpha(1.0f);
    yield return new WaitForSeconds(time);
    
    SetState(STATE.NONE);

    // レベルアップ判定
    if (Data.level_8_plus == 5)
    {
      Gauge.exp.SetGauge(Data.LEVEL_EXP[Data.level + 1], Data.GetNextExp());
      Gauge.exp.SetExp(Data.LEVEL_EXP[Data.level + 1], Data.GetNextExp());
      Data.UpdateExp(Data.ALPAKA_EXP);
      LevelUp(Data.alpaka_type);
    }
  }

  public void Beam()
  {
    // Fires only while moving or standing; Damage itself only acts at level 7 with level_8_plus
    // above 0, or at level 9.
    if (state == STATE.MOVE || state == STATE.STAY)
    {
      beam.Play();
      am.game_main.PlayAttack();
      Damage();
    }
  }

  public void PowerBeam()
  {
    // Ignored in NONE; powerBeam sets NONE first, so calls during its 2 s charge are ignored.
    if (state != STATE.NONE)
    {
      StartCoroutine(powerBeam());
    }
  }
  
  private IEnumerator powerBeam()
  {
    SetState(STATE.NONE);
    power_up.Play();
    yield return new WaitForSeconds(2.0f);

    // LookAt points the particle system's forward axis at the godness before it plays.
    power_beam.transform.LookAt(am.godness.transform.position);
    power_beam.Play();

    am.godness.Damage();
    alpaca_sprite.ChangeDir(am.godness.transform.position, AlpacaSprite.eSE.NONE);
    ChangeTarget(true);
  }

  public override Vector3 GetNextTarget()
  {
    Vector3 tmp = base.GetNextTarget();
    // At level 11 every new target is raised 3 units.
    if (level == 11)
    {
      tmp.y += 3.0f;
    }

    return tmp;
  }
  
  public void DoLastTouch()
  {
    StartCoroutine(doLastTouch());
  }

  private IEnumerator doLastTouch()
  {
    // After 0.5 s the open prompt decides the target: godness, am.human[last_id] or
    // am.foods[last_id]. MIX is set directly, bypassing Mix's prompt check, and the prompt is
    // destroyed.
    yield return new WaitForSeconds(0.5f);

    if (prompt != null)
    {
      if (prompt.type == Prompt.eTYPE.LAST_GOD)
      {
        SetAttackFood(am.godness);
        SetState(STATE.MIX);
      }
      else if (prompt.type == Prompt.eTYPE.LAST_CHAOS)
      {
        SetAttackFood(am.human[last_id]);
        SetState(STATE.MIX);
      }
      else if (prompt.type == Prompt.eTYPE.LAST_ALPACA)
      {
        SetAttackFood(am.foods[last_id]);
        SetState(STATE.MIX);
      }

      Destroy(prompt.gameObject);
      prompt = null;
    }
  }
}
