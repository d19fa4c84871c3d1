/*
 * Drives the creatures around the player's alpaca: ten food slots, two gods, six angels, three
 * humans and a godness. The numbered groups keep parallel arrays of state, charge start, charge
 * length and down counter, indexed by slot. Run picks the active groups from Data.level and
 * restores charge timers from PlayerPrefs. Once running is set, Update wakes charged slots when
 * their time has passed and restores downed slots after a frame count. TouchFoodAlpaka turns a tap
 * into an attack, mix or beam, and the Charge methods restart a slot's timer and save it.
 */
using UnityEngine;
public class AlpakaManager : MonoBehaviour {
    public GameMain game_main;
    public AlpakaMain alpaka;
    /// <summary>
    /// Slot lifecycle shared by the numbered groups. CHARGE waits for a timer, ENABLE can be
    /// attacked, and DOWN can be mixed; Update returns a DOWN slot to ENABLE after RESTORE_MAX
    /// frames. NONE is only the array default before a slot is set.
    /// </summary>
    public enum FOOD_STATE {
        NONE,
        CHARGE,
        ENABLE,
        DOWN
    }
    /// <summary>
    /// Measured in DateTime ticks of 100 ns, so 600,000,000 ticks is 60 seconds. The Charge methods
    /// add a random wait in [0, CHARGE_MAX) ticks.
    /// </summary>
    public const int CHARGE_MAX = 600000000;
    public const int CHARGE_SUB = 600000000;
    public const int FOOD_MAX = 10;
    /// <summary>
    /// Counted in Update frames, not in time: a DOWN slot comes back after 1000 frames unless it is
    /// mixing.
    /// </summary>
    public const int RESTORE_MAX = 1000;
    /// <summary>
    /// Update does nothing until Run sets this; AllAlpakaStop clears it.
    /// </summary>
    public bool running;
    public Transform area_top_l;
    public Transform area_top_r;
    public Transform area_bottom;
    public FOOD_STATE[]food_state = new FOOD_STATE[FOOD_MAX];
    /// <summary>
    /// Tick at which each slot's charge began. A value of 0 means nothing was stored, so Run starts
    /// a fresh charge for that slot.
    /// </summary>
    public long[]food_time = new long[FOOD_MAX];
    /// <summary>
    /// Charge length in ticks. A slot turns ENABLE once Now.Ticks reaches food_time + food_limit.
    /// </summary>
    public long[]food_limit = new long[FOOD_MAX];
    public Alpaka[]foods = new Alpaka[FOOD_MAX];
    public int[] down_count = new int[FOOD_MAX];
    public FOOD_STATE[]god_state = new FOOD_STATE[2];
    public long[]god_time = new long[2];
    public long[]god_limit = new long[2];
    public int[] god_down_count = new int[2];
    public AlpakaGod[]alpaka_god = new AlpakaGod[2];
    public FOOD_STATE[]angel_state = new FOOD_STATE[2 + 4];
    public long[]angel_time = new long[2 + 4];
    public long[]angel_limit = new long[2 + 4];
    public AlpakaAngel[]alpaka_angel = new AlpakaAngel[2 + 4];
    public int[] angel_down_count = new int[2 + 4];
    public AlpakaGodness godness;
    public FOOD_STATE[]human_state = new FOOD_STATE[3];
    public long[]human_time = new long[3];
    public long[]human_limit = new long[3];
    public AlpakaHuman[]human = new AlpakaHuman[3];
    public int[]human_down_count = new int[3];
    /// <summary>
    /// Set once a video has been requested. It keeps IsPossibleVideoReward from loading another
    /// video until DisableReward or FullAlpaca clears it.
    /// </summary>
    public bool check_reward;
    public void ChaosArea()
    {
        // On level 12 the top corners move 30 units out and up, and the bottom marker moves 30
        // units down. The offset is added to the current positions, so every call widens the area
        // again.
        if(Data.level==12)
            {
                area_top_l.position=new Vector3(area_top_l.position.x-30,area_top_l.position.y+30,area_top_l.position.z);
                area_top_r.position=new Vector3(area_top_r.position.x+30,area_top_r.position.y+30,area_top_r.position.z);
                area_bottom.position=new Vector3(area_bottom.position.x,area_bottom.position.y-30,area_bottom.position.z);           
            }
    }
    public void Run(){
        ChaosArea();
        running=true;
        alpaka.alpaca_sprite.UpdateSpriteSet(Data.level);
        alpaka.Run();
        alpaka.Enable(true);
        // Level 12 loads no food slots, so their arrays keep whatever values they already hold.
        if(Data.level!=12){
            for(int index=0;index<FOOD_MAX;++index){
                string t = PlayerPrefs.GetString (".FOOD_CHARGE_TIME_"+index);
                if (t != string.Empty) {
                    food_time[index] =System.Convert.ToInt64 (t);
                }
                // Without a stored time, the slot starts and saves a fresh charge of 1 to
                // 600,000,000 ticks. Otherwise it resumes the stored charge, so time spent with
                // the app closed still counts.
                if (food_time[index] == 0) {
                    Charge(index,1);
                } else {
                    food_state[index]=FOOD_STATE.CHARGE;
                }
                foods[index].food_id=index;
                foods[index].Stop();
                // The limit is read after Charge, which has just saved its new limit under this
                // key, so both branches end with a matching time and limit.
                t = PlayerPrefs.GetString (".FOOD_CHARGE_LIMIT_"+index);
                if (t != string.Empty) {
                    food_limit[index] =System.Convert.ToInt64 (t);
                }
            }
        }
        if(Data.level == 8)
        {
            for (int index=0;index < alpaka_god.Length;++index) {
                string t = PlayerPrefs.GetString (".GOD_CHARGE_TIME_"+index);
                if (t != string.Empty) {
                    god_time[index] =System.Convert.ToInt64 (t);
                }
                if (god_time[index] == 0) {
                    ChargeGod(index,1);
                } else {
                    god_state[index]=FOOD_STATE.CHARGE;
                }
                alpaka_god[index].Stop ();
                t = PlayerPrefs.GetString (".GOD_CHARGE_LIMIT_"+index);
                if (t != string.Empty) {
                    god_limit[index] =System.Convert.ToInt64 (t);
                }
            }
        } else if(Data.level == 9 || Data.level == 10  && Data.god_hp>0 )
            {
                AngelStart();
            }else{
                AngelStop();
            }
        if(Data.level == 10) {
            godness.Run();
        }
        // Level 10 with the god enabled and its hp at 0 resumes saved human timers. Levels 11 and
        // 13 always start fresh ones, and all other levels hide the humans.
        if (Data.level == 10  && Data.god_enable == 1 &&Data.god_hp == 0) {
            HumanStart(false);
        } else if(Data.level == 11 || Data.level == 13) {
            HumanStart(true);
        } else {
            HumanStop();
        }
    }
    void Update(){
        if (running) {
            // Above level 10 the video icon is hidden and the prompt disabled on every frame.
            if(!ChkVideoReward())
            {
                if(GameMain.icon_video.gameObject.activeInHierarchy)
                    GameMain.icon_video.gameObject.SetActive(false);
                game_main.reward_prompt_enabled=false;
            }
            // By operator precedence, level 9 always qualifies. Level 10 needs god_enable 1 and
            // god_hp above 0. Both beams fire together on about one frame in 300.
            if(Data.level == 9 || Data.level == 10  && Data.god_enable == 1 && Data.god_hp>0)
                if(UnityEngine.Random.Range(0,300)==10)
                {
                    alpaka.Beam();
                    godness.Beam();
                }
            // Only the first foodcount slots are ticked: 2 on levels 9 and 10, 6 on levels 11 and
            // 13, and all 10 otherwise.
            int foodcount=FOOD_MAX;
            if(Data.level == 9 || Data.level == 10)
                foodcount=2;
            else if(Data.level == 11 || Data.level == 13)
                foodcount=2*3;
            for(int index=0;index < foodcount;++index){
                if(foods[index].gameObject.activeSelf){
                    if(food_state[index] == FOOD_STATE.CHARGE){
                        // A charge started at tick T with a limit of 300,000,001 wakes on the
                        // first frame where Now.Ticks ≥ T + 300,000,001, about 30 s later. The
                        // break lets at most one charged food wake per frame.
                        if(System.DateTime.Now.Ticks >= food_time[index]+food_limit[index]){
                            food_state[index]=FOOD_STATE.ENABLE;
                            down_count[index]=0;
                            foods[index].Run();
                            break;
                        }
                    }else if(food_state[index] == FOOD_STATE.DOWN){
                        down_count[index]+=1;
                        // A food in MIX is not restored: it stays DOWN and its counter keeps
                        // rising until the mix ends.
                        if(down_count[index]>=RESTORE_MAX && foods[index].state!=Alpaka.STATE.MIX){
                            foods[index].Stop();
                            food_state[index]=FOOD_STATE.ENABLE;
                            down_count[index]=0;						
                            foods[index].Run();
                        }
                    }
                }
            }
            if(Data.level == 8)
            {
                // Gods only wait out their charge here; no DOWN counting runs for them.
                for (int index=0;index < alpaka_god.Length;++index) {
                    if (god_state[index] == FOOD_STATE.CHARGE) {
                        if(System.DateTime.Now.Ticks >= god_time[index]+god_limit[index]){
                            god_state[index]=FOOD_STATE.ENABLE;
                            god_down_count[index]=0;
                            alpaka_god[index].Run ();
                            break;
                        }
                    }
                }
            } else if(Data.level == 9 || Data.level == 10)
            {
                for(int index=0;index < alpaka_angel.Length;++index){
                    if(alpaka_angel[index].gameObject.activeSelf)
                        if(angel_state[index] == FOOD_STATE.CHARGE){
                            if(System.DateTime.Now.Ticks >= angel_time[index]+angel_limit[index]){
                                angel_state[index]=FOOD_STATE.ENABLE;
                                angel_down_count[index]=0;
                                alpaka_angel[index].Run();
                                break;
                            }
                        }else if(angel_state[index] == FOOD_STATE.DOWN){
                            angel_down_count[index]+=1;
                            if(angel_down_count[index]>=RESTORE_MAX && alpaka_angel[index].state!=Alpaka.STATE.MIX){
                                alpaka_angel[index].Stop();
                                angel_state[index]=FOOD_STATE.ENABLE;
                                angel_down_count[index]=0;						
                                alpaka_angel[index].Run();
                            }
                        }
                }
            }
            // Humans are ticked on every level, but only active ones change state, and at most one
            // wakes per frame.
            for(int index=0;index < human.Length;++index){
                if(human[index].gameObject.activeSelf){
                    if(human_state[index] == FOOD_STATE.CHARGE){
                        if(System.DateTime.Now.Ticks >= human_time[index]+human_limit[index]){
                            human_state[index]=FOOD_STATE.ENABLE;
                            human_down_count[index]=0;
                            human[index].Run();
                            break;
                        }
                    }else if(human_state[index] == FOOD_STATE.DOWN){
                        human_down_count[index]+=1;
                        if(human_down_count[index]>=RESTORE_MAX && human[index].state!=Alpaka.STATE.MIX){
                            human[index].Stop();
                            human_state[index]=FOOD_STATE.ENABLE;
                            human_down_count[index]=0;						
                            human[index].Run();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Shows all six angels and restores their timers in the same way Run does for food slots. Stop
    /// is called after the state is set, so each angel waits for Update to run it.
    /// </summary>
    public void AngelStart(){
        for(int index=0;index < alpaka_angel.Length;++index){
            alpaka_angel[index].gameObject.SetActive(true);
            string t = PlayerPrefs.GetString (".ANGEL_CHARGE_TIME_"+index);
            if (t != string.Empty) {
                angel_time[index] =System.Convert.ToInt64 (t);
            }
            if (angel_time[index] == 0) {
                ChargeAngel(index,1);
            } else {
                angel_state[index]=FOOD_STATE.CHARGE;
            }
            alpaka_angel[index].Stop ();
            t = PlayerPrefs.GetString (".ANGEL_CHARGE_LIMIT_"+index);
            if (t != string.Empty) {
                angel_limit[index] =System.Convert.ToInt64 (t);
            }
        }
    }
    public void AngelStop(){
        for(int index=0;index < alpaka_angel.Length;++index){
            alpaka_angel[index].Stop();
            alpaka_angel[index].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// With first set, every human starts a fresh charge. Otherwise each one keeps its in-memory
    /// timer, or starts a fresh charge if that timer is 0.
    /// </summary>
    public void HumanStart(bool first = false){
        for(int index=0;index < human.Length;++index){
            string t = string.Empty;
            human[index].gameObject.SetActive(true);
            if(first){
                ChargeHuman(index,1);
            }else{
                // The time key is deleted just before it is read, so GetString finds nothing. The
                // choice below therefore depends only on human_time already held in memory.
                PlayerPrefs.DeleteKey(".HUMAN_CHARGE_TIME_"+index);//INIT
                t = PlayerPrefs.GetString (".HUMAN_CHARGE_TIME_"+index);
                if (t != string.Empty) {
                    human_time[index] =System.Convert.ToInt64 (t);
                }
                if (human_time[index] == 0) {
                    ChargeHuman(index,1);
                } else {
                    human_state[index]=FOOD_STATE.CHARGE;
                }
            }
            human[index].Stop ();
            // ChargeHuman has just saved the limit it made, so reading the key back gives a
            // matching value.
            t = PlayerPrefs.GetString (".HUMAN_CHARGE_LIMIT_"+index);
            if (t != string.Empty) {
                human_limit[index] =System.Convert.ToInt64 (t);
            }
        }
    }
    public void HumanStop(){
        for(int index=0;index < human.Length;++index){
            human[index].Stop();
            human[index].gameObject.SetActive(false);
        }
    }
    public void AlpakaStop(){
        for(int index=0;index < foods.Length;++index){
            foods[index].Stop();
            foods[index].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Returns true only when an attack or mix actually started. It returns false when nothing
    /// matched or the action was refused, and also after a PowerBeam.
    /// </summary>
    public bool TouchFoodAlpaka(GameObject food){
        for(int index=0;index < FOOD_MAX;++index){
            if(foods[index].gameObject == food.gameObject){
                if(food_state[index] == FOOD_STATE.ENABLE){
                    // In this level 7 mode, an enabled food is attacked by a god instead of the
                    // main alpaka, and only while neither god is carrying food.
                    if (Data.level == 7 && Data.level_8_plus > 0) {
                        int sub=0;
                        // God 0 is used unless it is already attacking, in which case god 1 is
                        // tried. For example, god 0 attacking and god 1 idle gives sub = 1, and
                        // god 1 attacks.
                        if (alpaka_god [0].current_food == null && alpaka_god [1].current_food == null) {
                            if (alpaka_god[0].state == Alpaka.STATE.ATTACK) {
                                sub=1;
                            }
                            if (alpaka_god[sub].state != Alpaka.STATE.ATTACK) {
                                if (alpaka_god[sub].Attack (foods[index])) {
                                    return true;
                                }
                            }
                        }
                    } else {
                        if (alpaka.Attack (foods[index])) {
                            return true;
                        }
                    }
                }else if(food_state[index] == FOOD_STATE.DOWN){
					// In the level 7 god mode a downed food cannot be mixed.
					if (Data.level != 7 || Data.level_8_plus == 0) {
						if (alpaka.Mix (foods [index])) {
							return true;
						}
					}
                }
                // The search stops at the matching food, but the checks below still compare the
                // same object.
                break;
            }
        }
		if (food.gameObject == alpaka.gameObject)
        {
            // Tapping the main alpaka sends a god to attack it, but only in the level 7 god mode;
            // it uses the same god choice as above.
            if(Data.level == 7 && Data.level_8_plus > 0){
                AlpakaMain target=food.GetComponent<AlpakaMain>();
                int sub=0;
                if (alpaka_god [0].current_food == null && alpaka_god [1].current_food == null) {
                    if (alpaka_god[0].state == Alpaka.STATE.ATTACK) {
                        sub=1;
                    }
                    if (alpaka_god[sub].Attack(target)) {
                        return true;
                    }
                }
            }
        }
        else{
            for (int index=0;index < alpaka_god.Length;++index) {
                if (alpaka_god [index].gameObject == food.gameObject) {
                    if (alpaka.Mix (alpaka_god [index])) {
                        return true;
                    }
                }
            }
            for (int index=0;index < alpaka_angel.Length;++index) {
                if (alpaka_angel [index].gameObject == food.gameObject) {
                    if (angel_state [index] == FOOD_STATE.ENABLE) {
                        if (alpaka.Attack (alpaka_angel [index])) {
                            return true;
                        }
                    }else if(angel_state [index] == FOOD_STATE.DOWN){
                        if (alpaka.Mix (alpaka_angel [index])) {
                            return true;
                        }						
                    }
                    break;
                }
            }
            // Humans are searched only when the touched object is not the godness.
            if(godness.gameObject == food.gameObject)
            {
                if (godness.state == Alpaka.STATE.DOWN) {
                    if (alpaka.Mix (godness)) {
                        return true;
                    }	
                }else if(Data.power == Data.POWER_MAX && Data.god_hp>0 && !godness.appear){
                    alpaka.PowerBeam();
                }
            }else
            {
                for (int index=0;index < human.Length;++index) {
                    if (human[index].gameObject == food.gameObject) {
                        if(human_state[index] == FOOD_STATE.ENABLE){
                            if (alpaka.Attack (human [index])) {
                                return true;
                            }
                        } else if(human_state[index] == FOOD_STATE.DOWN){
                            if (alpaka.Mix (human [index])) {
                                return true;
                            }						
                        }
                        break;
                    }
                }
            }
        }
        return false;
    }

    public void UpdateExp(){
        // Exp per catch depends on the level: god exp on 8, angel exp on 9, and alpaka exp
        // otherwise.
        int up = Data.ALPAKA_EXP;
        if(Data.level == 8){
            up = Data.GOD_EXP;
        }else if(Data.level == 9){
            up = Data.ANGEL_EXP;
        }
        Data.UpdateAlpakaCount ();
        // On a level-up the gauge is first drawn full at the next-exp value. The exp is then
        // applied, and LevelUp runs with the alpaka type read before Data.UpdateExp.
        if (Data.CheckGaugeMax (up)) {
            Gauge.exp.SetGauge (Data.GetNextExp (), Data.GetNextExp ());
            Gauge.exp.SetExp (Data.GetNextExp (), Data.GetNextExp ());
            int alpaka_type = Data.alpaka_type;
            Data.UpdateExp (up);
            alpaka.LevelUp (alpaka_type);
        } else {
            Data.UpdateExp (up);
            Gauge.exp.SetGauge (Data.exp, Data.GetNextExp ());
            Gauge.exp.SetExp (Data.exp, Data.GetNextExp ());
            // Without a level-up, the gauge shows the new exp, and a video reward is offered if
            // the screen is now empty.
            IsPossibleVideoReward ();
        }
        if(game_main.CheckReview()){
            GameMain.icon_review.SetActive(true);
        }
    }
    /// <summary>
    /// Applies only while alpaka.level is 1 to 10. A video is loaded once when every food (below
    /// level 8), god, angel and human sits on layer 2. On level 10 or above it is also not loaded
    /// while god_hp is 0.
    /// </summary>
    public void IsPossibleVideoReward(){
        if (alpaka.level > 0 && alpaka.level < 11) {
            bool check = false;
            if (alpaka.level >= 10 && Data.god_hp == 0) {
                check = true;
            }
            if (alpaka.level < 8) {
                for (int index = 0; index < FOOD_MAX && !check; ++index) {
                    if (foods [index].gameObject.layer != 2) {
                        check = true;
                    }
                }
            }
            for (int index=0;index < alpaka_god.Length&&!check;++index) {
                if (alpaka_god [index].gameObject.layer != 2) {
                    check = true;
                }
            }
            for (int index=0;index < alpaka_angel.Length&&!check;++index) {
                if (alpaka_angel [index].gameObject.layer != 2) {
                    check = true;
                }
            }
            for (int index=0;index < human.Length&&!check;++index) {
                if (human [index].gameObject.layer != 2) {
                    check = true;
                }
            }
            // check_reward stops repeat loads until DisableReward or FullAlpaca resets it.
            if (!check && !check_reward) {
                check_reward = true;
                WebMediator.LoadVideo ();
            }
        }
    }
    /// <summary>
    /// Restarts a food slot's charge from now, saves it so it survives a restart, and stops the
    /// food until Update wakes it.
    /// </summary>
    public void Charge(int index, int charge_max){
        food_state[index]=FOOD_STATE.CHARGE;
        food_time[index]=System.DateTime.Now.Ticks;
        // charge_max 1 and a draw of 299,999,999 give a limit of 300,000,000 ticks, or 30 s. The
        // int sum stays at most 600,000,000.
        food_limit[index]=charge_max+Random.Range(0,CHARGE_MAX);
        PlayerPrefs.SetString (".FOOD_CHARGE_TIME_"+index,food_time[index].ToString ());
        PlayerPrefs.SetString (".FOOD_CHARGE_LIMIT_"+index,food_limit[index].ToString ());
        PlayerPrefs.Save ();
        foods [index].Stop ();
    }
    /// <summary>
    /// Puts the slot into Update's frame-counted restore. The counter is reset so the full
    /// RESTORE_MAX frames apply.
    /// </summary>
    public void Down(int index){
        food_state[index]=FOOD_STATE.DOWN;
        down_count[index]=0;
    }
    public void DownAngel(int index){
        angel_state[index]=FOOD_STATE.DOWN;
        angel_down_count[index]=0;
    }
    public void DownHuman(int index){
        human_state[index]=FOOD_STATE.DOWN;
        human_down_count[index]=0;
    }
    public void ChargeGod(int index, int charge_max){
        god_state[index]=FOOD_STATE.CHARGE;
        god_time[index]=System.DateTime.Now.Ticks;
        god_limit[index]=charge_max+Random.Range(0,CHARGE_MAX);
        PlayerPrefs.SetString (".GOD_CHARGE_TIME_"+index,god_time[index].ToString ());
        PlayerPrefs.SetString (".GOD_CHARGE_LIMIT_"+index,god_limit[index].ToString ());
        PlayerPrefs.Save ();
        alpaka_god [index].Stop ();
    }
    public void ChargeAngel(int index, int charge_max){
        angel_state[index]=FOOD_STATE.CHARGE;
        angel_time[index]=System.DateTime.Now.Ticks;
        angel_limit[index]=charge_max+Random.Range(0,CHARGE_MAX);
        PlayerPrefs.SetString (".ANGEL_CHARGE_TIME_"+index,angel_time[index].ToString ());
        PlayerPrefs.SetString (".ANGEL_CHARGE_LIMIT_"+index,angel_limit[index].ToString ());
        PlayerPrefs.Save ();
        alpaka_angel[index].Stop ();
    }
    public void ChargeHuman(int index, int charge_max){
        human_state[index]=FOOD_STATE.CHARGE;
        human_time[index]=System.DateTime.Now.Ticks;
        human_limit[index]=charge_max+Random.Range(0,CHARGE_MAX);
        PlayerPrefs.SetString (".HUMAN_CHARGE_TIME_"+index,human_time[index].ToString ());
        PlayerPrefs.SetString (".HUMAN_CHARGE_LIMIT_"+index,human_limit[index].ToString ());
        PlayerPrefs.Save();
        human[index].Stop ();
    }
	/// <summary>
	/// Returns the lowest-index food slot that is DOWN, or null if there is none.
	/// </summary>
	public Alpaka GetDownAlpaka(){
		for (int index = 0; index < FOOD_MAX; ++index) {
			if (food_state [index] == FOOD_STATE.DOWN) {
				return foods [index];
			}
		}
		return null;
	}
    /// <summary>
    /// With enable set, only ENABLE slots are run; charging or downed slots are stopped. With
    /// enable cleared, every slot is stopped.
    /// </summary>
    public void FoodAlpakaEnable(bool enable){
        for(int index=0;index < FOOD_MAX;++index){
            if(enable && food_state[index] == FOOD_STATE.ENABLE){
                foods[index].Run();
            }else{
                foods[index].Stop();
            }
        }    
    }
    /// <summary>
    /// Clearing running halts Update's timers. Then children named "alpaka", chaos_sub AlpakaMain
    /// children and all humans are hidden.
    /// </summary>
    public void AllAlpakaStop(){
        running=false;
        foreach (Transform t in transform) {
            if (t.gameObject.name == "alpaka") {
                Alpaka target=t.gameObject.GetComponent<Alpaka>();
                if (target.food_id != 0) {
                    t.gameObject.SetActive (false);
                } else {
                    t.gameObject.SetActive (false);
                }
            } else {
                AlpakaMain target=t.gameObject.GetComponent<AlpakaMain>();
                if(target!=null && target.chaos_sub) {
                    t.gameObject.SetActive(false);
                }
            }
        }
        for(int index=0;index < human.Length;++index){
            human[index].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// True for every level up to 10; Update hides the video icon whenever this is false.
    /// </summary>
    public bool ChkVideoReward(){
        if(Data.level <=8 || Data.level == 9 || Data.level == 10)
            return true;
        return false;
    }
    public void EnableReward(){
        GameMain.icon_video.gameObject.SetActive(true);
    }
    public void DisableReward(){
        check_reward=false;
        GameMain.icon_video.gameObject.SetActive(false);
    }
    /// <summary>
    /// Grants the video reward: every active charging slot of the current level's group is made
    /// ready at once. Levels above 10 only clear the reward flag and icon.
    /// </summary>
    public void FullAlpaca(){
        check_reward = false;
        GameMain.icon_video.gameObject.SetActive(false);
        if(Data.level <= 7)
        {
            for(int index=0;index < FOOD_MAX;index++)
            {
                if(foods[index].gameObject.activeSelf && food_state[index] == FOOD_STATE.CHARGE)
                {
                    // A time of 1 puts time + limit far in the past, so the next Update enables
                    // the slot. It also avoids 0, which would make Run start a new charge.
                    food_time[index] = 1;
                    PlayerPrefs.SetString (".FOOD_CHARGE_TIME_"+index,food_time[index].ToString ());
                    PlayerPrefs.SetString (".FOOD_CHARGE_LIMIT_"+index,food_limit[index].ToString ());
                }
            }
        }
        else if(Data.level == 8)
        {
            for (int index=0;index < alpaka_god.Length;++index) {
                if (alpaka_god[index].gameObject.activeSelf && god_state [index] == FOOD_STATE.CHARGE) {
                    god_time[index] = 1;
                    PlayerPrefs.SetString (".GOD_CHARGE_TIME_"+index,god_time[index].ToString ());
                    PlayerPrefs.SetString (".GOD_CHARGE_LIMIT_"+index,god_limit[index].ToString ());
                }
            }
        } else if(Data.level == 9 || Data.level == 10){
            for(int index=0;index < alpaka_angel.Length;++index){
                if(alpaka_angel[index].gameObject.activeSelf && angel_state[index] == FOOD_STATE.CHARGE){
                    angel_time[index] = 1;
                    PlayerPrefs.SetString (".ANGEL_CHARGE_TIME_"+index,angel_time[index].ToString ());
                    PlayerPrefs.SetString (".ANGEL_CHARGE_LIMIT_"+index,angel_limit[index].ToString ());
                }
            }
        }
        PlayerPrefs.Save();
    }
}
