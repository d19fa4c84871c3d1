/*
 * Runs a collectible coin with a cooldown that persists across sessions, active only when
 * Data.prefix is empty. Start restores the charge start and duration from PlayerPrefs once all
 * three last_ flags are 1, or starts a new charge. Update moves the state from CHARGE to ENABLE
 * when the cooldown has passed, spins the coin, and while GameMain is running lets TouchEvent
 * collect it through Data.GetCoin, which restarts the charge via Charge. The coin is hidden during
 * GameMain.ENDING and stops for good once the alpaca's ENDING is set without chaos_sub.
 */
using UnityEngine;

class Coin : MonoBehaviour
{
    public GameMain game_main;

    /// <summary>
    /// Charge duration in DateTime ticks of 100 ns each, so 300000000 ticks is 30 seconds.
    /// </summary>
    public const int CHARGE_MAX = 300000000;

    /// <summary>
    /// CHARGE while waiting for time + limit to pass; ENABLE while the coin is shown and can be
    /// tapped.
    /// </summary>
    public AlpakaManager.FOOD_STATE state;
    /// <summary>
    /// Tick count when the current charge began; persisted under .COIN_CHARGE_TIME.
    /// </summary>
    public long time;
    /// <summary>
    /// Charge length in ticks; persisted under .COIN_CHARGE_LIMIT.
    /// </summary>
    public long limit;
    public const int RESTORE_MAX = 1000;
    public bool running;
    public Vector3 default_pos;

    private SpriteRenderer sr;
    private BoxCollider2D collider;
    /// <summary>
    /// Frame counter that times the spin animation while the coin is enabled.
    /// </summary>
    private int count;

    void Start () {
        // Renderer and collider are fetched and hidden before Charge can run below, because Charge
        // writes to both.
        this.sr = GetComponent<SpriteRenderer>();
        this.sr.enabled = false;
        this.collider = GetComponent<BoxCollider2D>();
        this.collider.enabled = false;
        if (Data.prefix == string.Empty)
        {
            running = true;
            this.default_pos = transform.position;
            // Charging is restored only when all three last_ flags are 1; otherwise time stays 0
            // and no charge is set up here.
            if (Data.last_god == 1 && Data.last_chaos == 1 && Data.last_alpaka == 1)
            {
                string str = PlayerPrefs.GetString(".COIN_CHARGE_TIME");
                if (str != string.Empty)
                {
                    this.time = System.Convert.ToInt64(str);
                }
                // A missing or zero saved time starts a fresh full charge, which also writes both
                // keys. A saved time resumes charging against the limit read just below.
                if (this.time == 0)
                {
                    Charge(CHARGE_MAX);
                }
                else
                {
                    this.state = AlpakaManager.FOOD_STATE.CHARGE;
                }
                str = PlayerPrefs.GetString(".COIN_CHARGE_LIMIT");
                if (str != string.Empty)
                {
                    this.limit = System.Convert.ToInt64(str);
                }
            }
        }   
	}

    void Update () {

        if (running)
        {
            if (game_main.ENDING == false && Data.prefix == string.Empty)
            {
                if (this.state == AlpakaManager.FOOD_STATE.CHARGE)
                {
                    // Ready once the current tick count reaches time + limit; a charge started at
                    // tick T with CHARGE_MAX becomes collectable 30 seconds later.
                    if (System.DateTime.Now.Ticks >= this.time + this.limit)
                    {
                        this.state = AlpakaManager.FOOD_STATE.ENABLE;
                        this.sr.enabled = true;
                        this.collider.enabled = true;
                    }
                }
                else if (this.state == AlpakaManager.FOOD_STATE.ENABLE)
                {
                    // The first 36 frames rotate 10 degrees each, one full 360-degree turn. The
                    // counter resets at 1000, so the spin repeats every 1000 frames.
                    this.count++;
                    if (count < 37)
                    {
                        transform.Rotate(0, 0, 10);
                    }
                    else if (count == 1000)
                    {
                        count = 0;
                    }

                    if (this.sr.enabled == false)
                    {
                        this.sr.enabled = true;
                        this.collider.enabled = true;
                    }
                    if (game_main.running)
                    {
                        TouchEvent();
                    }
                }
            }
            else
            {
                this.sr.enabled = false;
                this.collider.enabled = false;
            }

            // Once the alpaca's ENDING is set without chaos_sub, the coin stops updating and stays
            // hidden.
            if (game_main.alpaka_manager.alpaka.ENDING && game_main.alpaka_manager.alpaka.chaos_sub == false)
            {
                this.running = false;
                this.sr.enabled = false;
            }
        }
    }

    private void TouchEvent()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // Hit-tests through the main camera with the coin mask; only a release over this coin
            // collects it.
            GameObject obj = Utils.GetObject(Camera.main, Data.MASK_COIN);
            if (obj == this.gameObject)
            {
                Data.GetCoin();
                // The pickup sound plays only while Data.volume_off is 0.
                if (Data.volume_off == 0)
                {
                    GetComponent<AudioSource>().Play();
                }
                Charge(CHARGE_MAX);
            }
        }
    }

    /// <summary>
    /// Starts a new cooldown from the current tick count and saves it immediately, so a restart
    /// resumes the same wait; the coin is hidden until Update sees the cooldown has passed.
    /// </summary>
    private void Charge(int charge_max)
    {
        this.state = AlpakaManager.FOOD_STATE.CHARGE;
        this.time = System.DateTime.Now.Ticks;
        this.limit = charge_max;
        PlayerPrefs.SetString(".COIN_CHARGE_TIME", this.time.ToString());
        PlayerPrefs.SetString(".COIN_CHARGE_LIMIT", this.limit.ToString());
        PlayerPrefs.Save();

        this.sr.enabled = false;
        this.collider.enabled = false;
    }
}
