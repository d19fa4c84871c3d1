/*
 * Plays a scripted ending sequence as one coroutine. It hides four GameMain icons after saving
 * their active states, fades the ambient light in and out, and shows up to two description sprites
 * chosen by the ending level. It then cycles the alpaka through levels 0 to 10, showing a numbered
 * text sprite after each, restores the icons, returns to the ending level and quits the
 * application. EndingStart must run first, because it loads the description sprites and finds the
 * child renderer the coroutine draws on. Slot 0 of the shared sprite array holds the first
 * description and then each text image; slot 1 holds the second description.
 */
using UnityEngine;
using System.Collections;

public class Ending : MonoBehaviour
{
    /// <summary>
    /// Set true partway through the coroutine and never cleared here, so Update keeps the camera on
    /// the alpaka for the rest of the sequence.
    /// </summary>
    public bool running;
    public AlpakaMain alpaka;
    public AlpakaManager am;
    public bool ending_str;
    public bool ending_desc;
    public int last_level;
    public int last_alpaka_type;
    public SpriteRenderer sr;

    /// <summary>
    /// Slot 0 holds the first description sprite or the current numbered text sprite; slot 1 holds
    /// the second description sprite.
    /// </summary>
    public Sprite[] sprite = new Sprite[2];

    /// <summary>
    /// Saved active states of the status, album, review and giraffe icons, in that order, restored
    /// near the end of the sequence.
    /// </summary>
    private bool[] back_active = new bool[4];

    private const int ENDING_STR_TIME = 3;
    /// <summary>
    /// Seconds the first description sprite stays on screen.
    /// </summary>
    private const int ENDING_ALPAKA_TIME = 5;

    /// <summary>
    /// Keeps the camera's own z and sets x and y to the alpaka's position raised by 1.5 units.
    /// </summary>
    void Update()
    {
        if (running)
            Camera.main.transform.position = new Vector3(
                alpaka.transform.position.x,
                alpaka.transform.position.y + 1.5f,
                Camera.main.transform.position.z
            );
    }

    public void EndingStart(int _level)
    {
        // A fresh array starts both slots null, so only what SetEndingDescSprite loads below can
        // be shown.
        sprite = new Sprite[2];
        SetEndingDescSprite(_level);
        // Finds the child named "sprite" and raises it 0.89 units while the descriptions show; it
        // is moved back to the origin before the credits.
        sr = transform.Find("sprite").GetComponent<SpriteRenderer>();
        sr.transform.localPosition = new Vector2(0, 0.89f);
        StartCoroutine(endingStart(_level));
    }

    /// <summary>
    /// Uniform scale applied to the renderer, indexed by sprite slot.
    /// </summary>
    private static readonly float[] tSCALE_DESC = {
        1.4f,
        1.4f
    };

    IEnumerator endingStart(int level)
    {
        // States are saved before the icons are hidden so the same visibility can be restored
        // after level 10's text.
        back_active[0] = GameMain.icon_status.activeInHierarchy;
        back_active[1] = GameMain.icon_album.activeInHierarchy;
        back_active[2] = GameMain.icon_review.activeInHierarchy;
        back_active[3] = GameMain.icon_giraffe.activeInHierarchy;
        GameMain.icon_status.SetActive(false);
        GameMain.icon_album.SetActive(false);
        GameMain.icon_review.SetActive(false);
        GameMain.icon_giraffe.SetActive(false);

        last_level = level;
        Gauge.exp.SetEnabled(false);
        // Only the chaos ending triggers ChaosArea and greys the alpaka background.
        if (last_level == Data.LAST_CHAOS)
        {
            am.ChaosArea();
            alpaka.back.color = new Color(0.4f, 0.4f, 0.4f, 1f);
        }

        yield return new WaitForSeconds(1f);
        // Only the chaos ending fills slot 0, so the other endings skip this 5-second step.
        if (sprite[0] != null)
        {
            sr.sprite = sprite[0];
            sr.transform.localScale = new Vector2(tSCALE_DESC[0], tSCALE_DESC[0]);
            yield return new WaitForSeconds(ENDING_ALPAKA_TIME);
            sr.sprite = null;
        }

        // Ambient light rises from 0.2 to 1.0 in 0.2 steps every 0.3 seconds, then the game BGM
        // plays for 8 seconds.
        RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        yield return new WaitForSeconds(0.3f);
        RenderSettings.ambientLight = new Color(0.4f, 0.4f, 0.4f, 1f);
        yield return new WaitForSeconds(0.3f);
        RenderSettings.ambientLight = new Color(0.6f, 0.6f, 0.6f, 1f);
        yield return new WaitForSeconds(0.3f);
        RenderSettings.ambientLight = new Color(0.8f, 0.8f, 0.8f, 1f);
        yield return new WaitForSeconds(0.3f);
        RenderSettings.ambientLight = new Color(1f, 1f, 1f, 1f);
        am.game_main.PlayBGM();
        yield return new WaitForSeconds(8f);

        // alpaka.ENDING stays true for 3 seconds, then the light falls back toward black in
        // 0.5-second steps.
        alpaka.ENDING = true;
        yield return new WaitForSeconds(3f);
        RenderSettings.ambientLight = new Color(0.8f, 0.8f, 0.8f, 1f);
        yield return new WaitForSeconds(0.5f);
        RenderSettings.ambientLight = new Color(0.6f, 0.6f, 0.6f, 1f);
        yield return new WaitForSeconds(0.5f);
        RenderSettings.ambientLight = new Color(0.4f, 0.4f, 0.4f, 1f);
        yield return new WaitForSeconds(0.5f);
        // Game music and all alpakas stop, and game_main is flagged as ending, before the screen
        // goes fully black.
        am.game_main.StopBGM();
        am.AllAlpakaStop();
        am.game_main.ENDING = true;
        RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        yield return new WaitForSeconds(0.5f);
        RenderSettings.ambientLight = new Color(0f, 0f, 0f, 1f);

        // The type is zeroed so the levels shown in the roll use type 0. LevelChange restores the
        // saved value when it reaches last_level.
        last_alpaka_type = Data.alpaka_type;
        Data.alpaka_type = 0;

        running = true;
        alpaka.ENDING = false;
        // The alpaka becomes a black silhouette while the second description shows.
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        // Slot 1 is loaded for the god, chaos and alpaka endings; for any other level this step is
        // skipped.
        if (sprite[1] != null)
        {
            yield return new WaitForSeconds(1.0f);
            sr.sprite = sprite[1];
            sr.transform.localScale = new Vector2(tSCALE_DESC[1], tSCALE_DESC[1]);
            yield return new WaitForSeconds(8f);
            sr.sprite = null;
        }
        yield return new WaitForSeconds(3f);

        //エンディング
        alpaka.back.color = new Color(0, 0, 0, 1f);
        // Light, camera zoom and renderer placement are reset for the credits roll, and the
        // remaining humans, alpakas and chaos objects are stopped or removed.
        RenderSettings.ambientLight = new Color(1f, 1f, 1f, 1f);
        Camera.main.orthographicSize = 6f;
        am.HumanStop();
        am.AlpakaStop();
        Alpaka.alpaka_main.DestroyChaos();
        sr.transform.localPosition = new Vector2(0f, 0f);
        sr.transform.localScale = new Vector2(tSCALE_DESC[0], tSCALE_DESC[0]);

        // Plays this object's own AudioSource rather than game_main's BGM.
        PlayBGM();
        alpaka.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        alpaka.alpaca_sprite.SetSpeechEnabled(false, true);
        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        // Each block shows the alpaka in white at level k for 5 seconds, then as a black
        // silhouette with text sprite k+1 for 3 seconds. For example, LevelChange(0) is followed
        // by ending_1, and level 10 is followed by ending_11.
        LevelChange(0);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        // Loading a text sprite replaces slot 0, so the chaos first description is released at
        // this point.
        SetEndingTextSprite(1);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);
        
        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(1);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(2);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(2);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(3);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(3);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(4);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(4);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(5);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(5);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(6);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(6);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(7);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(7);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(8);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(8);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(9);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(9);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(10);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        LevelChange(10);
        yield return new WaitForSeconds(5f);
        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        SetEndingTextSprite(11);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(3f);

        // Icons return to their saved states just before the final level is shown.
        GameMain.icon_status.SetActive(back_active[0]);
        GameMain.icon_album.SetActive(back_active[1]);
        GameMain.icon_review.SetActive(back_active[2]);
        GameMain.icon_giraffe.SetActive(back_active[3]);
        alpaka.alpaca_sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        sr.sprite = null;
        // The roll ends on the ending's own level, where LevelChange brings back the saved alpaka
        // type.
        LevelChange(last_level);
        yield return new WaitForSeconds(5f);

        alpaka.alpaca_sprite.SetColor(new Color(0, 0, 0, 1f));
        // The last text sprite, number 12, stays up for 10 seconds before the music fades out and
        // the application quits.
        SetEndingTextSprite(12);
        sr.sprite = sprite[0];
        yield return new WaitForSeconds(10f);
        
        alpaka.alpaca_sprite.SetSpeechEnabled(true, true);
        alpaka.transform.localScale = new Vector3(1f, 1f, 1f);
        StopBGM();
        yield return new WaitForSeconds(5f);
        Application.Quit();
    }

    void PlayBGM()
    {
        // Fades in only when Data.volume_off is 0; otherwise the credits play silently.
        if (Data.volume_off == 0)
            StartCoroutine(Utils.Fadein(GetComponent<AudioSource>()));
    }

    void StopBGM()
    {
        StartCoroutine(Utils.Fadeout(GetComponent<AudioSource>(), 0.2f));
    }


    /// <summary>
    /// Writes the level to both Data and the alpaka, rebuilds the sprite set for it, and turns
    /// speech off.
    /// </summary>
    public void LevelChange(int level)
    {
        Data.level = level;
        alpaka.level = level;
        // When last_level falls within 0 to 10, the type is restored on reaching it during the
        // roll. Nothing here sets it back to 0, so later levels also use the saved type.
        if (level == last_level && last_alpaka_type != 0)
        {
            Data.alpaka_type = last_alpaka_type;
        }
        alpaka.alpaca_sprite.UpdateSpriteSet(level);
        alpaka.alpaca_sprite.SetSpeechEnabled(false, false);
        alpaka.ChangeTarget(true);
    }

    /// <summary>
    /// Clears both slots first; a level that matches none of the three endings leaves both null.
    /// </summary>
    public void SetEndingDescSprite(int level)
    {
        UnsetEndingDescSprite();
        if (level == Data.LAST_GOD)
        {
            // Paths take the form "img/a_ending" + Data.prefix + "/ending_…". If no asset exists,
            // Load returns null and nothing is drawn.
            sprite[1] = Resources.Load<Sprite>("img/a_ending" + Data.prefix + "/ending_god");
        }
        else if (level == Data.LAST_CHAOS)
        {
            sprite[0] = Resources.Load<Sprite>("img/a_ending" + Data.prefix + "/ending_chaos_1");
            sprite[1] = Resources.Load<Sprite>("img/a_ending" + Data.prefix + "/ending_chaos_2");
        }
        else if (level == Data.LAST_ALPAKA)
        {
            sprite[1] = Resources.Load<Sprite>("img/a_ending" + Data.prefix + "/ending_alpaka");
        }
    }

    public void UnsetEndingDescSprite()
    {
        sprite[0] = null;
        sprite[1] = null;
        // Nulling the slots drops this object's references before asking Unity to unload
        // unreferenced assets; the unload is not awaited.
        Resources.UnloadUnusedAssets();
    }

    public void SetEndingTextSprite(int n)
    {
        UnsetEndingTextSprite();
        // Loads "ending_" followed by n, for example ending_3 for n = 3, into slot 0, replacing
        // whatever was shown there.
        sprite[0] = Resources.Load<Sprite>("img/a_ending" + Data.prefix + "/ending_" + n);
    }

    public void UnsetEndingTextSprite()
    {
        sprite[0] = null;
        Resources.UnloadUnusedAssets();
    }
}
