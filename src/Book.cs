/*
 * Builds and runs an in-game picture book on the UI camera. It has a normal book with pages 0 to
 * 13 and a rare book with pages below Data.RARE_MAX. Open instantiates the prefab, and Init picks
 * the starting book and page from Data, caches the child objects, draws the shared backdrop and
 * then the current page. Update reads each left-button release and sends it to paging, book
 * switching, language or link handling. Every page draw replaces the previous SpriteSet instance,
 * and Close tears everything down and resumes GameMain.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Book : MonoBehaviour
{
    /// <summary>
    /// Gates all input handling in Update; Init sets it true as its last step and Close sets it
    /// false.
    /// </summary>
    public bool running;
    /// <summary>
    /// Each renderer and text handle below is looked up by child name in SetObject, which uses
    /// every Find result directly, so the Book prefab must contain each named child.
    /// </summary>
    private SpriteRenderer view;
    private SpriteRenderer turn;
    private TextMesh turn_num;
    private SpriteRenderer alpaca;
    private SpriteRenderer complete;
    private TextMesh complete_num;
    private SpriteRenderer rare_mark;
    private TextMesh level;
    private TextMesh rank;
    private TextMesh weight;
    private TextMesh height;
    private SpriteRenderer current_mark;
    private SpriteRenderer final_mark;
    private SpriteRenderer desc_title;
    private SpriteRenderer desc;
    private GameObject b_info;
    private GameObject b_optout;
    private GameObject b_game;
    private Animation lang_anim;
    private GameObject b_lang_en;
    private GameObject b_lang_ja;
    private GameObject b_lang_es;
    private SpriteRenderer b_back;
    private SpriteRenderer b_prev;
    private SpriteRenderer b_next;
    private SpriteRenderer b_change;

    public GameMain game_main;
    /// <summary>
    /// Current page index in the active book: 0 to 13 in the normal book, 0 to Data.RARE_MAX - 1 in
    /// the rare book.
    /// </summary>
    public int page;
    /// <summary>
    /// Page of the book not currently shown; the change button swaps it back in so each book
    /// reopens where it was left.
    /// </summary>
    public int page_prev;
    /// <summary>
    /// 0 for the normal book, 1 for the rare book; passed as the type argument to SetBookAlpaca and
    /// ChangeToSprite.
    /// </summary>
    public int book_type;
    /// <summary>
    /// Indexed by a class value from Data.LEVEL_CLASS or LEVEL_CLASS_RARE: 1 gives "F", 8 gives
    /// "SS" and 0 gives an empty label.
    /// </summary>
    public readonly static string[] tRANK = { "", "F", "E", "D", "C", "B", "A", "S", "SS" };
    /// <summary>
    /// Local position of the alpaca sprite for each normal page, indexed by page, so it needs an
    /// entry for every page from 0 to 13.
    /// </summary>
    private readonly static Vector2[] tALPACA_POS = {
        new Vector2(1.38f, -0.1f),
        new Vector2(1.26f, -0.18f),
        new Vector2(1.13f, -0.26f),
        new Vector2(1.59f, -0.21f),
        new Vector2(0.98f, -0.3f),
        new Vector2(1.67f, -0.3f),
        new Vector2(1.38f, -0.49f),
        new Vector2(1.38f, -0.26f),
        new Vector2(1.1f, 0.0f),
        new Vector2(1.7f, -0.37f),
        new Vector2(2.09f, -0.4f),
        new Vector2(1.52f, -1.77f),
        new Vector2(1.54f, -1.32f),
        new Vector2(1.20f, -0.27f)
    };
    /// <summary>
    /// Local position of the alpaca sprite for each rare page, indexed by rare page.
    /// </summary>
    private readonly static Vector2[] tALPACA_POS_RARE = {
        new Vector2(1.28f, 0.52f),
        new Vector2(1.19f, 0.41f),
        new Vector2(1.08f, 0.01f),
        new Vector2(1.36f, 0.1f),
        new Vector2(1.3f, -0.27f),
        new Vector2(1.64f, 0.30f),
        new Vector2(1.27f, 0.38f),
        new Vector2(1.59f, -0.21f),
        new Vector2(1.22f, -0.18f),
        new Vector2(1.33f, -0.4f)
    };
    /// <summary>
    /// Per-page multipliers applied on top of the base scale from AlpacaSprite.tSCALE_SET; on page
    /// 0 the base scale is multiplied by 1.4.
    /// </summary>
    private readonly static float[] tSCALE_COEF = { 1.4f, 1.2f, 0.95f, 1.0f, 1.2f, 1.0f, 0.9f, 0.8f, 1.2f, 0.8f, 0.8f, 0.9f, 0.8f, 1.2f };
    private readonly static float[] tSCALE_COEF_RARE = { 1.0f, 1.2f, 1.2f, 1.0f, 1.0f, 1.0f, 1.3f, 1.3f, 1.2f, 1.2f };
    /// <summary>
    /// Pose key used only to look up the base scale in AlpacaSprite.tSCALE_SET for each normal
    /// page; SetBookAlpacaNormal chooses the displayed sprite separately.
    /// </summary>
    private readonly static AlpacaSprite.eSPRITE[] tALPACA_POSE = {
        AlpacaSprite.eSPRITE.WALK_1, AlpacaSprite.eSPRITE.WALK_1, AlpacaSprite.eSPRITE.WALK_1,
        AlpacaSprite.eSPRITE.WALK_1, AlpacaSprite.eSPRITE.STAY_1, AlpacaSprite.eSPRITE.STAY_1,
        AlpacaSprite.eSPRITE.WALK_1, AlpacaSprite.eSPRITE.STAY_1, AlpacaSprite.eSPRITE.STAY_1,
        AlpacaSprite.eSPRITE.STAY_1, AlpacaSprite.eSPRITE.STAY_1, AlpacaSprite.eSPRITE.STAY_1,
        AlpacaSprite.eSPRITE.STAY_1, AlpacaSprite.eSPRITE.WALK_1
    };
    private readonly static AlpacaSprite.eSPRITE[] tALPACA_POSE_RARE = new AlpacaSprite.eSPRITE[Data.RARE_MAX];

    /// <summary>
    /// Instantiated alpaca prefab that supplies the sprites for the current page; this book owns it
    /// and destroys it on every page draw and in Close.
    /// </summary>
    private SpriteSet sprite_set;
    /// <summary>
    /// Selected language, or ALL while the language menu is open and showing every choice.
    /// </summary>
    private Data.eLANG lang;
    /// <summary>
    /// True until the change button is first used; decides whether a switch starts the rare book at
    /// page 0 or swaps page with page_prev.
    /// </summary>
    public bool first_to_click = true;

    /// <summary>
    /// Parents the new book under the UI camera with its local coordinates kept (worldPositionStays
    /// false), then initializes it, so the caller receives a book that is already running.
    /// </summary>
    public static Book Open(GameMain gm)
    {
        GameObject prefab = Resources.Load<GameObject>("prefab/Book");
        GameObject book_object = Instantiate(prefab, GameMain.camera_ui.transform, false);
        Book book = book_object.GetComponent<Book>();
        book.Init(gm);
        return (book);
    }

    private void Init(GameMain gm)
    {
        this.game_main = gm;
        first_to_click = true;
        // With Data.alpaka_type 0 the normal book opens at Data.level; otherwise the rare book
        // opens at alpaka_type - 1, so type 3 opens rare page 2.
        if (Data.alpaka_type == 0)
        {
            this.page = Data.level;
            book_type = 0;
        }
        else
        {
            this.page = Data.alpaka_type - 1;
            book_type = 1;
        }
        page_prev = this.page;
        // SetObject must run first, because SetBaseSprite and SetBookAlpaca write to the renderers
        // and text meshes it caches.
        SetObject();
        SetBaseSprite();
        SetBookAlpaca(book_type, this.page);
        running = true;
        // Asks WebMediator to load an interstitial here; Close later asks it to show one.
        WebMediator.LoadInterstitial();
    }

    /// <summary>
    /// Finds the named child of t, sets its renderer's sorting order and returns its TextMesh; the
    /// child must exist.
    /// </summary>
    private TextMesh GetTextMesh(Transform t, string name, int order_in_layer)
    {
        TextMesh tm = t.Find(name).GetComponent<TextMesh>();
        tm.GetComponent<Renderer>().sortingOrder = order_in_layer;
        return (tm);
    }

    private void SetObject()
    {
        this.view = transform.Find("view").GetComponent<SpriteRenderer>();

        this.turn = transform.Find("turn").GetComponent<SpriteRenderer>();
        // Each text goes 10 sorting orders above the sprite it sits on, so it draws in front of
        // that sprite.
        this.turn_num = GetTextMesh(this.turn.transform, "num", this.turn.sortingOrder + 10);

        this.alpaca = transform.Find("alpaca").GetComponent<SpriteRenderer>();
        
        this.complete = transform.Find("complete").GetComponent<SpriteRenderer>();
        this.complete_num = GetTextMesh(this.complete.transform, "num", this.complete.sortingOrder + 10);

        this.rare_mark = transform.Find("rare_mark").GetComponent<SpriteRenderer>();

        this.level = GetTextMesh(this.transform, "level", (this.view.sortingOrder + 10));
        this.rank = GetTextMesh(this.transform, "rank", (this.view.sortingOrder + 10));
        this.weight = GetTextMesh(this.transform, "weight", (this.view.sortingOrder + 10));
        this.height = GetTextMesh(this.transform, "height", (this.view.sortingOrder + 10));

        this.current_mark = transform.Find("current_mark").GetComponent<SpriteRenderer>();
        this.final_mark = transform.Find("final_mark").GetComponent<SpriteRenderer>();

        this.desc_title = transform.Find("desc_title").GetComponent<SpriteRenderer>();
        this.desc = transform.Find("desc").GetComponent<SpriteRenderer>();

        this.b_info = transform.Find("b_info").gameObject;
        this.b_optout = transform.Find("b_optout").gameObject;
        // The opt-out button stays visible only when WebMediator reports the EEA; elsewhere it is
        // hidden for the book's lifetime.
        if (!WebMediator.IsEEA())
        {
            b_optout.SetActive(false);
        }
        this.b_game = transform.Find("b_game").gameObject;

        this.lang_anim = transform.Find("lang").GetComponent<Animation>();
        this.b_lang_en = lang_anim.transform.Find("b_eng").gameObject;
        this.b_lang_ja = lang_anim.transform.Find("b_jpa").gameObject;
        this.b_lang_es = lang_anim.transform.Find("b_spa").gameObject;
        // Runs before the navigation buttons below are fetched. This works only because the OPEN
        // case just positions the language animation and skips the sprite refresh that uses those
        // buttons.
        SetLang(Data.eLANG.OPEN);

        this.b_back = transform.Find("b_back").GetComponent<SpriteRenderer>();
        this.b_prev = transform.Find("b_prev").GetComponent<SpriteRenderer>();
        this.b_next = transform.Find("b_next").GetComponent<SpriteRenderer>();
        this.b_change = transform.Find("b_change").GetComponent<SpriteRenderer>();

        b_game.SetActive(false);
    }

    void Update ()
    {
        if (running)
        {
            // Acts only on a left-button release and only on the single object Utils.GetObject
            // returns for the UI mask, so one release triggers at most one button.
            if (Input.GetMouseButtonUp(0))
            {
                GameObject obj = Utils.GetObject(GameMain.camera_ui, Data.MASK_UI);
                if(this.b_back.gameObject == obj)
                {
                    game_main.PlayClick();
                    Close();
                }
                else if (this.b_prev.gameObject == obj)
                {
                    // Keeps GetPrevPage from stepping below the first page.
                    if (this.page > 0)
                    {
                        game_main.PlayClick();
                        GetPrevPage();
                        SetBookAlpaca(book_type, this.page);
                    }
                }
                else if (this.b_next.gameObject == obj)
                {
                    if (this.book_type == 0)
                    {
                        // Page 13 is the last normal page. Before it, forward paging is allowed up
                        // to Data.level, or beyond it once Data.game_turn is above 0.
                        if(this.page != 13 && ((this.page < Data.level) || Data.game_turn > 0))
                        {
                            game_main.PlayClick();
                            GetNextPage();
                            SetBookAlpaca(book_type, this.page);
                        }
                    }
                    else
                    {
                        // The rare book steps one page at a time and stops at Data.RARE_MAX - 1.
                        if (this.page + 1 < Data.RARE_MAX)
                        {
                            game_main.PlayClick();
                            this.page++;
                            SetBookAlpaca(book_type, this.page);
                        }
                    }
                }
                else if (this.b_change.gameObject == obj)
                {
                    // Switching books is possible only when IsValidRareBook finds one of the last_
                    // flags set.
                    if (IsValidRareBook())
                    {
                        game_main.PlayClick();
                        book_type = (this.book_type == 0) ? 1 : 0;
                        // On the first switch the normal page is parked in page_prev and the rare
                        // book opens at page 0. Later switches swap page and page_prev, so going
                        // normal 5, rare, paging to rare 2, then switching back returns to normal
                        // page 5.
                        if (!first_to_click)
                        {
                            int tmp = this.page;
                            this.page = this.page_prev;
                            this.page_prev = tmp;
                        }
                        else
                        {
                            this.page_prev = this.page;
                            this.page = 0;
                        }
                        first_to_click = false;
                        // Updates the change button so its sprite names the other book as the next
                        // target.
                        ChangeToSprite(this.book_type);
                        SetBookAlpaca(this.book_type, this.page);
                    }
                }
                else if (b_info == obj)
                {
                    game_main.PlayClick();
                    Application.OpenURL("https://studio.example/");
                }
                else if (b_optout == obj)
                {
                    game_main.PlayClick();
                    WebMediator.SetConsentForm();
                }
                else if (b_game == obj)
                {
                    game_main.PlayClick();
                    Application.OpenURL("https://play.google.com/store/apps/developer?id=SampleStudio");
                }
                else if (b_lang_en == obj)
                {
                    game_main.PlayClick();
                    // Each language button toggles. While the menu is open (ALL), a tap selects
                    // that language; otherwise the tap opens the menu.
                    if (this.lang == Data.eLANG.ALL)
                    {
                        SetLang(Data.eLANG.EN);
                    }
                    else
                    {
                        SetLang(Data.eLANG.ALL);
                    }
                }
                else if (b_lang_ja == obj)
                {
                    game_main.PlayClick();
                    if (this.lang == Data.eLANG.ALL)
                    {
                        SetLang(Data.eLANG.JA);
                    }
                    else
                    {
                        SetLang(Data.eLANG.ALL);
                    }
                }
                else if (b_lang_es == obj)
                {
                    game_main.PlayClick();
                    if (this.lang == Data.eLANG.ALL)
                    {
                        SetLang(Data.eLANG.ES);
                    }
                    else
                    {
                        SetLang(Data.eLANG.ALL);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pages up to 10 advance by one. Beyond 10 the page jumps to the next of 11, 12 and 13 whose
    /// last_god, last_chaos or last_alpaka flag is 1, skipping locked ones. From 10 with only
    /// last_alpaka set, it jumps to 13; with none set, page stays 10.
    /// </summary>
    public void GetNextPage()
    {
        if (this.page == 10)
        {
            if (Data.last_god == 1)
            {
                this.page = 11;
            }
            else if (Data.last_chaos == 1)
            {
                this.page = 12;
            }
            else if (Data.last_alpaka == 1)
            {
                this.page = 13;
            }
        }
        else if (this.page == 11)
        {
            if (Data.last_chaos == 1)
            {
                this.page = 12;
            }
            else if (Data.last_alpaka == 1)
            {
                this.page = 13;
            }
        }
        else if (this.page == 12)
        {
            if (Data.last_alpaka == 1)
            {
                this.page = 13;
            }
        }
        else
        {
            this.page++;
        }
    }

    /// <summary>
    /// Mirror of GetNextPage. From 13 it goes back to 12 if last_chaos is 1, else to 11 if last_god
    /// is 1, else to 10; from 12 it skips 11 unless last_god is 1. Every other page, including 11,
    /// steps back by one.
    /// </summary>
    public void GetPrevPage()
    {
        if (this.page == 12)
        {
            if (Data.last_god == 1)
            {
                this.page = 11;
            }
            else
            {
                this.page = 10;
            }
        }
        else if (this.page == 13)
        {
            if (Data.last_chaos == 1)
            {
                this.page = 12;
            }
            else if (Data.last_god == 1)
            {
                this.page = 11;
            }
            else
            {
                this.page = 10;
            }
        }
        else
        {
            this.page--;
        }
    }

    public void Close()
    {
        // Pairs with the LoadInterstitial request made in Init.
        WebMediator.ShowInterstitial();

        // Destroying the SpriteSet instance before UnloadUnusedAssets lets the alpaca images it
        // referenced be freed.
        if (this.sprite_set != null)
        {
            Destroy(this.sprite_set.gameObject);
            this.sprite_set = null;
            Resources.UnloadUnusedAssets();
        }

        // Destroy takes effect at the end of the frame, so clearing running first keeps Update
        // from handling more input on this book.
        running = false;
        page = 0;
        game_main.Resume(false);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Drives the language menu animation. OPEN shows the starting language, ALL opens the menu,
    /// and EN, JA or ES applies that language and redraws the book.
    /// </summary>
    private void SetLang(Data.eLANG _lang)
    {
        string anim_name = string.Empty;        
        // Maps each case to one language and clip. OPEN follows Data.prefix ("_en" gives EN, empty
        // gives JA, "_es" gives ES), ALL reuses the current language to pick which clip opens the
        // menu, and an explicit language picks itself.
        if ((_lang == Data.eLANG.OPEN && Data.prefix == "_en") ||
            (_lang == Data.eLANG.ALL && lang == Data.eLANG.EN) ||
            (_lang == Data.eLANG.EN))
        {
            anim_name = "lang_en";
            this.lang = Data.eLANG.EN;
        }
        else if((_lang == Data.eLANG.OPEN && Data.prefix == string.Empty) ||
            (_lang == Data.eLANG.ALL && lang == Data.eLANG.JA) ||
            (_lang == Data.eLANG.JA))
        {
            anim_name = "lang_ja";
            this.lang = Data.eLANG.JA;
        }
        else if ((_lang == Data.eLANG.OPEN && Data.prefix == "_es") ||
                (_lang == Data.eLANG.ALL && lang == Data.eLANG.ES) ||
                (_lang == Data.eLANG.ES))
        {
            anim_name = "lang_es";
            this.lang = Data.eLANG.ES;
        }

        // OPEN freezes the clip at its start. ALL plays it forward from the start and marks the
        // menu open. A chosen language plays it backward from its end and stores the choice
        // through Data.SetLang.
        if(_lang == Data.eLANG.OPEN)
        {
            this.lang_anim[anim_name].time = 0;
            this.lang_anim[anim_name].speed = 0;
        }
        else if(_lang == Data.eLANG.ALL)
        {
            this.lang_anim[anim_name].time = 0;
            this.lang_anim[anim_name].speed = 1;
            this.lang = Data.eLANG.ALL;
        }
        else
        {
            this.lang_anim[anim_name].normalizedTime = 1;
            this.lang_anim[anim_name].speed = -1;
            Data.SetLang(_lang);
        }
        this.lang_anim.Play(anim_name);
        // Only a real language change reloads the backdrop and the page and notifies GameMain,
        // because the loaded sprite paths contain Data.prefix.
        if (_lang != Data.eLANG.OPEN && _lang != Data.eLANG.ALL)
        {
            SetBaseSprite();
            SetBookAlpaca(book_type, this.page);
            game_main.ChangeLang(this.lang);
        }
    }

    /// <summary>
    /// True when any of Data.last_god, last_chaos or last_alpaka is 1; the change button is shown
    /// only then.
    /// </summary>
    public bool IsValidRareBook()
    {
        if (Data.last_god == 1 || Data.last_chaos == 1 || Data.last_alpaka == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Decides whether the normal book's next button is enabled. It allows paging below Data.level,
    /// from 11 to an unlocked 12 or 13, from 12 to an unlocked 13, or on any page below 11 once
    /// Data.game_turn is above 0.
    /// </summary>
    public bool IsValidNextDraw()
    {
        if (page < Data.level)
        {
            return true;
        }
        else if (page == 11 && Data.last_chaos == 1)
        {
            return true;
        }
        else if (page == 11 && Data.last_alpaka == 1)
        {
            return true;
        }
        else if (page == 12 && Data.last_alpaka == 1)
        {
            return true;
        }
        else if (page < 11 && Data.game_turn > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Destroys the previous page's SpriteSet instance before the chosen routine instantiates a new
    /// one, so only one alpaca prefab instance exists at a time.
    /// </summary>
    private void SetBookAlpaca(int alpaka_type, int page)
    {
        if (this.sprite_set != null)
        {
            Destroy(this.sprite_set.gameObject);
            this.sprite_set = null;
        }
        if (alpaka_type == 0)
        {
            SetBookAlpacaNormal(page);
        }
        else
        {
            SetBookAlpacaRare(page);
        }
    }

    /// <summary>
    /// Draws normal page `page`. It loads the localized description and the alpaca prefab, then
    /// places and scales the sprite from the static tables, toggles the marks and arrows and fills
    /// the stat texts.
    /// </summary>
    private void SetBookAlpacaNormal(int page)
    {
        this.desc.sprite = null;
        this.desc_title.sprite = null;
        this.alpaca.sprite = null;
        // Clearing the three sprite references first lets UnloadUnusedAssets release the previous
        // page's images before the new ones load.
        Resources.UnloadUnusedAssets();

        // Resource names are 1-based, so page 0 loads book_desc_1 and prefab/alpaca_1.
        int n_page = page + 1;
        this.desc.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_desc_" + n_page);
        this.desc_title.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_back_spec");

        GameObject prefab = Resources.Load<GameObject>("prefab/alpaca_" + n_page);
        GameObject alpaca_object = Instantiate(prefab);
        SpriteSet ss = alpaca_object.GetComponent<SpriteSet>();
        this.sprite_set = ss;
        // The displayed sprite is STAY_1 on pages 4, 5, 7, 8 and 10 and WALK_1 on every other
        // page.
        if(page == 0)
        {
            this.alpaca.sprite = ss.sprite[(int)AlpacaSprite.eSPRITE.WALK_1];
        }
        else if(Data.level == page && Data.alpaka_type == 0)
        {
            if (page == 4 || page == 5 || page == 7 || page == 8 || page == 10)
            {
                this.alpaca.sprite = ss.sprite[(int)AlpacaSprite.eSPRITE.STAY_1];
            }
            else
            {
                this.alpaca.sprite = ss.sprite[(int)AlpacaSprite.eSPRITE.WALK_1];
            }
        }
        else
        {
            if (page == 4 || page == 5 || page == 7 || page == 8 || page == 10)
            {
                this.alpaca.sprite = ss.sprite[(int)AlpacaSprite.eSPRITE.STAY_1];
            }
            else
            {
                this.alpaca.sprite = ss.sprite[(int)AlpacaSprite.eSPRITE.WALK_1];
            }
        }
        this.alpaca.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        this.alpaca.transform.localPosition = new Vector3(
            Book.tALPACA_POS[page].x,
            Book.tALPACA_POS[page].y,
            0
        );
        // Final scale is the table scale times the page coefficient; on page 0 that is
        // tSCALE_SET[0, WALK_1] multiplied by 1.4 on both axes.
        Vector2 scale = AlpacaSprite.tSCALE_SET[page, (int)Book.tALPACA_POSE[page]];
        this.alpaca.transform.localScale = new Vector3(
            scale.x * Book.tSCALE_COEF[page],
            scale.y * Book.tSCALE_COEF[page],
            1.0f
        );

        // The current mark appears only on the normal page equal to Data.level, and only while
        // Data.alpaka_type is 0.
        if(Data.level == page && Data.alpaka_type == 0)
        {
            this.current_mark.gameObject.SetActive(true);
        }
        else
        {
            this.current_mark.gameObject.SetActive(false);
        }
        if (page == 11 || page == 12 || page == 13)
        {
            this.final_mark.gameObject.SetActive(true);
        }
        else
        {
            this.final_mark.gameObject.SetActive(false);
        }
        // A disabled arrow is dimmed to alpha 0.2 and loses its collider; b_prev is disabled this
        // way on page 0.
        if (page > 0)
        {
            this.b_prev.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            this.b_prev.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            this.b_prev.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
            this.b_prev.GetComponent<BoxCollider2D>().enabled = false;
        }
        if (IsValidNextDraw())
        {
            this.b_next.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            this.b_next.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            this.b_next.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
            this.b_next.GetComponent<BoxCollider2D>().enabled = false;
        }
        this.rare_mark.enabled = false;
        this.level.text = n_page.ToString();
        // Rank text comes through tRANK; a LEVEL_CLASS value of 3 shows "D".
        this.rank.text = tRANK[Data.LEVEL_CLASS[page]];
        this.height.text = Data.LEVEL_H[page].ToString();
        this.weight.text = Data.LEVEL_W[page].ToString();
    }

    /// <summary>
    /// Draws rare page `page`. A locked page, where rare_enabled is 0, shows condition artwork, a
    /// dark translucent alpaca and dash placeholders instead of its stats.
    /// </summary>
    public void SetBookAlpacaRare(int page)
    {
        this.desc.sprite = null;
        this.desc_title.sprite = null;
        this.alpaca.sprite = null;
        Resources.UnloadUnusedAssets();

        int n_page = page + 1;
        // Unlocked pages load their own description. Locked pages load the condition title, with a
        // dedicated condition text for the third rare page and the first page's condition text for
        // all others.
        if (Data.rare_enabled[page] == 1)
        {
            this.desc_title.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_back_spec");
            this.desc.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_desc_rare_" + n_page);
        }
        else
        {
            this.desc_title.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_back_cond");
            if (n_page == 3)
            {
                this.desc.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_desc_rare_" + n_page + "_cond");
            }
            else
            {
                this.desc.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_desc_rare_" + 1 + "_cond");
            }
        }

        GameObject prefab = Resources.Load<GameObject>("prefab/alpaca_rare_" + n_page);
        GameObject alpaca_object = Instantiate(prefab);
        SpriteSet ss = alpaca_object.GetComponent<SpriteSet>();
        this.sprite_set = ss;

        // Rare page 7 uses the WALK_1 sprite; every other rare page uses STAY_1.
        if(page == 7)
        {
            this.alpaca.sprite = ss.sprite[(int)AlpacaSprite.eSPRITE.WALK_1];
        }
        else
        {
            this.alpaca.sprite = ss.sprite[(int)AlpacaSprite.eSPRITE.STAY_1];
        }

        this.alpaca.transform.localPosition = new Vector3(
            Book.tALPACA_POS_RARE[page].x,
            Book.tALPACA_POS_RARE[page].y,
            0
        );
        // Base scale comes from AlpacaSprite.tSCALE_RARE_SET with the tALPACA_POSE_RARE key, times
        // tSCALE_COEF_RARE for the page.
        Vector2 scale = AlpacaSprite.tSCALE_RARE_SET[page, (int)Book.tALPACA_POSE_RARE[page]];
        this.alpaca.transform.localScale = new Vector3(
            scale.x * Book.tSCALE_COEF_RARE[page],
            scale.y * Book.tSCALE_COEF_RARE[page],
            1.0f
        );
        if (page > 0)
        {
            this.b_prev.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            this.b_prev.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            this.b_prev.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
            this.b_prev.GetComponent<BoxCollider2D>().enabled = false;
        }
        if(page+1 < Data.RARE_MAX)
        {
            this.b_next.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            this.b_next.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            this.b_next.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
            this.b_next.GetComponent<BoxCollider2D>().enabled = false;
        }
        // A locked page tints the alpaca black at alpha 0.3 so only its silhouette shows.
        if (Data.rare_enabled[page] == 0)
        {
            this.level.text = "-";
            this.rank.text = "-";
            this.height.text = "-";
            this.weight.text = "-";
            this.alpaca.color = new Color(0.0f, 0.0f, 0.0f, 0.3f);
        }
        else
        {
            this.level.text = n_page.ToString();
            this.rank.text = tRANK[Data.LEVEL_CLASS_RARE[page]];
            this.height.text = Data.LEVEL_H_RARE[page].ToString();
            this.weight.text = Data.LEVEL_W_RARE[page].ToString();
            this.alpaca.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            // The current mark marks the rare page matching Data.alpaka_type - 1 when alpaka_type
            // is not 0.
            if (Data.alpaka_type != 0 && Data.alpaka_type-1 == page)
            {
                this.current_mark.gameObject.SetActive(true);
            }
            else
            {
                this.current_mark.gameObject.SetActive(false);
            }
        }
        // Rare pages never show the final mark and always show the rare class mark.
        this.final_mark.gameObject.SetActive(false);
        this.rare_mark.enabled = true;
    }

    /// <summary>
    /// Loads the localized backdrop and button sprites for Data.prefix and fills the turn and
    /// completion numbers. It ends with ChangeToSprite, so it runs again after every language
    /// change.
    /// </summary>
    private void SetBaseSprite()
    {
        this.view.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_back");

        this.turn.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_turn");
        // Shown 1-based, so game_turn 0 displays 1.
        this.turn_num.text = (Data.game_turn + 1).ToString();

        this.complete.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_complete");
        this.complete_num.text = GetCompletePer().ToString();

        this.rare_mark.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_rare_class");
        this.current_mark.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_current");
        this.final_mark.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_final");

        this.b_back.sprite = Resources.Load<Sprite>("img/a_button" + Data.prefix + "/back");
        // The arrow sprites have no language prefix and are the same in every language.
        this.b_prev.sprite = Resources.Load<Sprite>("img/a_button" + "/prev");
        this.b_next.sprite = Resources.Load<Sprite>("img/a_button" + "/next");

        // English and Spanish descriptions are scaled to 1.17; an empty prefix uses 1.0, and any
        // other prefix keeps the current scale.
        if (Data.prefix == string.Empty)
        {
            this.desc.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        else if (Data.prefix == "_en")
        {
            this.desc.transform.localScale = new Vector3(1.17f, 1.17f, 1.0f);
        }
        else if (Data.prefix == "_es")
        {
            this.desc.transform.localScale = new Vector3(1.17f, 1.17f, 1.0f);
        }

        ChangeToSprite(this.book_type);
    }

    /// <summary>
    /// Shows the change button only when IsValidRareBook is true, with a sprite that names the book
    /// the button leads to.
    /// </summary>
    private void ChangeToSprite(int alpaka_type)
    {
        if (IsValidRareBook())
        {
            this.b_change.gameObject.SetActive(true);
            if (alpaka_type == 0)
            {
                this.b_change.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_to_rare");
            }
            else
            {
                this.b_change.sprite = Resources.Load<Sprite>("img/a_book" + Data.prefix + "/book_to_normal");
            }
        }
        else
        {
            this.b_change.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counts the entries the player has reached out of 24 and returns a whole percentage.
    /// </summary>
    private int GetCompletePer()
    {
        int complete = 0;
        // Before turn 1 the count is level + 1, capped by using 11 from level 11 or once game_turn
        // is above 0. Each set last_ flag and each enabled rare entry then adds one.
        if (Data.level < 11 && Data.game_turn == 0)
        {
            complete = Data.level + 1;
        }
        else
        {
            complete = 11;
        }
        if (Data.last_alpaka == 1) complete++;
        if (Data.last_chaos == 1) complete++;
        if (Data.last_god == 1) complete++;
        for (int i = 0; i < Data.RARE_MAX; i++)
        {
            if (Data.rare_enabled[i] == 1) complete++;
        }

        // The cast truncates: level 3 on turn 0 with nothing else set counts 4, and 4 / 24 * 100 =
        // 16.67 displays as 16.
        return (int)(complete / 24.0f * 100);
    }
}
