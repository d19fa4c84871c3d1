/*
 * Drives the main game screen. Init caches the UI camera and its icons in static fields. Start
 * restores gauges, music and icon visibility from Data. Update polls touches each frame while
 * running is true. An open prompt on alpaka_manager.alpaka takes every touch until it is destroyed
 * and its reference set to null. Otherwise, taps on UI icons open the book, album, share sheet or
 * new prompts, and presses on the game layer feed the alpacas that the current level allows.
 * Opening the book or album clears running, and Resume sets it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SWorker;

public class GameMain : MonoBehaviour
{
	public bool running;
	public AlpakaManager alpaka_manager;

	public static Camera camera_ui;
	public static GameObject icon_retry;
	public static SpriteRenderer icon_volume;
	public static GameObject icon_status;
	public static SpriteRenderer icon_video;
	public static GameObject icon_tweet;
	public static GameObject icon_album;
	public static GameObject icon_review;
	public static GameObject icon_giraffe;

	public Manager m;
	public AudioClip clip_attack;
	public AudioClip clip_mix;
	public GameObject bgm;
	public Book book;
	public Album album;
	bool image_save;

	public bool ENDING;
	public Ending ending;
	public int last_level;

	/// <summary>
	/// Holds the prompt type when a press begins on a yes or no button. VIDEO prompts and the
	/// generic branch act on release only if this matches, so a press that starts elsewhere and is
	/// released on a button is ignored. It is reset to NONE on every release.
	/// </summary>
	Prompt.eTYPE touch_type = Prompt.eTYPE.NONE;

	public bool reward_prompt_enabled;
	/// <summary>
	/// Frame counter that limits the reward check in Update to every 30th frame; if the uint wraps,
	/// only the phase of the 30-frame cycle shifts.
	/// </summary>
	uint video_chk_count;

	/// <summary>
	/// Must run before Start and before any Gauge.Create, since both read camera_ui. Every icon is
	/// looked up by child name, so a missing child makes the chained call throw. The giraffe and
	/// review icons start hidden, and Start decides about review.
	/// </summary>
	public static void Init()
	{
		camera_ui = GameObject.Find("CameraUI").GetComponent<Camera>();
		icon_retry = camera_ui.transform.Find("icon_retry").gameObject;
		icon_volume = camera_ui.transform.Find("icon_volume").GetComponent<SpriteRenderer>();
		icon_status = camera_ui.transform.Find("icon_status").gameObject;
		icon_video = camera_ui.transform.Find("icon_video").GetComponent<SpriteRenderer>();
		icon_tweet = camera_ui.transform.Find("icon_tweet").gameObject;
		icon_album = camera_ui.transform.Find("icon_album").gameObject;
		icon_review = camera_ui.transform.Find("icon_review").gameObject;
		icon_giraffe = camera_ui.transform.Find("icon_giraffe").gameObject;

		icon_giraffe.SetActive(false);
		icon_review.SetActive(false);
	}

	private void Start()
	{
		Resume(true);

		// A stored 0 marks the first launch; after the description prompt is shown, 9999 is saved
		// so it never appears again.
		if(PlayerPrefs.GetInt(".GAME_FIRST") == 0){
			alpaka_manager.alpaka.prompt = Prompt.Create(Prompt.eTYPE.GAME_DESC);
			PlayerPrefs.SetInt(".GAME_FIRST",9999);
			PlayerPrefs.Save();
		}

		// for Video Ad
		WebMediator.Install(m.debug_ads);

		if(CheckReview())
		{
			icon_review.SetActive(true);
		}
		else
		{
			icon_review.SetActive(false);
		}

		SetVideoIcon();
		SetAlbumEnabled();

		// At level 7 with level_8_plus above 0, the two god alpacas resume instead of the music
		// starting; Resume uses the same condition to draw the EXP gauge full.
		if(Data.level == 7 && Data.level_8_plus > 0){
			alpaka_manager.alpaka_god[0].Resume(true);
			alpaka_manager.alpaka_god[1].Resume(false);
		}else{
			PlayBGM();
		}

		if(Data.level >= 11){
			icon_retry.SetActive(true);
		}else{
			icon_retry.SetActive(false);
		}

		if(Data.level == 12)	//ENDING方向転換
		{
			// Darkens the back sprite to 40% grey at full alpha.
			alpaka_manager.alpaka.back.color = new Color(0.4f,0.4f,0.4f,1f);
			alpaka_manager.alpaka.ENDING = true;
		}
	}

	/// <summary>
	/// An empty Data.prefix selects the base sprite; every non-empty prefix shares the _en image.
	/// </summary>
	static void SetVideoIcon()
	{
		if(Data.prefix == string.Empty){
			icon_video.sprite = Resources.Load<Sprite>("img/bt_reward");
		}else{
			icon_video.sprite = Resources.Load<Sprite>("img/bt_reward_en");
		}
	}

	public void ChangeLang(Data.eLANG lang)
	{
		SetAlbumEnabled();
		SetVideoIcon();

		if(Gauge.power != null){
			Gauge.power.SetStr();
		}
		if(Gauge.god != null){
			Gauge.god.SetStr();
		}

		alpaka_manager.alpaka.alpaca_sprite.UpdateSeSpriteSet(Data.level);
	}

	/// <summary>
	/// The icon is hidden first, so it stays visible only for an empty prefix with last_god,
	/// last_chaos and last_alpaka all equal to 1.
	/// </summary>
	public void SetAlbumEnabled()
	{
		icon_album.SetActive(false);
		if(Data.prefix == string.Empty && Data.last_god == 1 && Data.last_chaos == 1 && Data.last_alpaka == 1)
		{
			icon_album.SetActive(true);
		}
	}

	/// <summary>
	/// With first set, it builds the EXP gauge, builds the power and god gauges at level 10, and
	/// starts the alpacas. With first cleared, it only drops the book and album references and sets
	/// running, which lets Update take input again after those screens close.
	/// </summary>
	public void Resume(bool first)
	{
		if(first){

			// In this state both value and max are GetNextExp(), so the bar and the label read
			// full.
			if(Data.level == 7 && Data.level_8_plus > 0){
				Gauge.Create(Gauge.eTYPE.EXP);
				Gauge.exp.SetGauge(Data.GetNextExp(),Data.GetNextExp());
				Gauge.exp.SetExp(Data.GetNextExp(),Data.GetNextExp());
			}else{
				Gauge.Create(Gauge.eTYPE.EXP);
				Gauge.exp.SetGauge(Data.exp,Data.GetNextExp());
				Gauge.exp.SetExp(Data.exp,Data.GetNextExp());
			}

			if(Data.level == 10)
			{
				Gauge.Create(Gauge.eTYPE.POWER);
				Gauge.power.SetGauge(Data.power, Data.POWER_MAX);
				Gauge.power.SetStr();
				Gauge.Create(Gauge.eTYPE.GOD);
				Gauge.god.SetGauge(Data.god_hp,Data.GOD_HP_MAX);
				Gauge.god.SetStr();
			}

			alpaka_manager.Run();
			alpaka_manager.FoodAlpakaEnable(true);
		}

		book = null;
		album = null;
		running = true;
	}

	private void Update()
	{
		if(!running)	return;

		TouchEvent();

		video_chk_count++;

		// The reward check runs on every 30th frame, before level 11, while no ending is running
		// and the video icon is hidden.
		if(	Data.level < 11 &&
			!Alpaka.alpaka_main.ENDING &&
			!ending.running &&
			(video_chk_count % 30) == 0 &&
			!icon_video.gameObject.activeInHierarchy)
		{
			alpaka_manager.IsPossibleVideoReward();
		}
	}

	/// <summary>
	/// Quits after half a second of scaled time; TouchEvent calls Data.GameRetry just before
	/// starting it.
	/// </summary>
	private IEnumerator Quit()
	{
		yield return new WaitForSeconds(0.5f);
		Application.Quit();
	}

	/// <summary>
	/// Utils.GetObject with Data.MASK_UI finds the UI object under the pointer. An open prompt
	/// returns early, so no icon or alpaca touch is handled in the same frame.
	/// </summary>
	public void TouchEvent()
	{
		if(alpaka_manager.alpaka.prompt != null){
			var prompt = alpaka_manager.alpaka.prompt;
			var obj = Utils.GetObject(camera_ui,Data.MASK_UI);

			if(Input.GetMouseButtonUp(0))
			{
				// prompt NORMAL
				if(prompt.type == Prompt.eTYPE.NORMAL){
					if(prompt.query.gameObject == obj){
						UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
						alpaka_manager.alpaka.prompt = null;
					}
				}
				else if(prompt.type == Prompt.eTYPE.REVIEW){
					LinkToReview(obj);
				}
				else if(prompt.type == Prompt.eTYPE.GIRAFFE){
					if(prompt.no.gameObject == obj){
						UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
						alpaka_manager.alpaka.prompt = null;
					}
					else if(prompt.query.gameObject == obj){
						LinkToGiraffe();
						UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
						alpaka_manager.alpaka.prompt = null;
					}
				}
				else if(prompt.type == Prompt.eTYPE.VIDEO && touch_type == prompt.type){
					if(prompt.yes.gameObject == obj){
						PlayClick();
						WebMediator.PlayVideo();
						UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
						alpaka_manager.alpaka.prompt = null;

					}else if(prompt.no.gameObject == obj){
						PlayClick();
						alpaka_manager.check_reward = false;
						alpaka_manager.IsPossibleVideoReward();
						UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
						alpaka_manager.alpaka.prompt = null;
					}
				}
				else if(touch_type == prompt.type){
					if(prompt.yes.gameObject == obj){
						// RETRY resets data and quits. Any other confirmed type hands the touch to
						// the alpaca through DoLastTouch and does not destroy the prompt here.
						if(prompt.type == Prompt.eTYPE.RETRY){
							Data.GameRetry();
							StartCoroutine(Quit());
						}else{
							alpaka_manager.alpaka.DoLastTouch();
						}
					}else if(prompt.no.gameObject == obj){
						UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
						alpaka_manager.alpaka.prompt = null;
					}
				}

				touch_type = Prompt.eTYPE.NONE;
			}
			else if(Input.GetMouseButtonDown(0)){
				// Only a press on yes or no sets touch_type; NORMAL, REVIEW and GIRAFFE releases
				// never read it.
				if(prompt.yes.gameObject == obj || prompt.no.gameObject == obj){
					touch_type = prompt.type;
				}
			}
			return;
		}

		if(Input.GetMouseButtonUp(0))
		{
			var obj = Utils.GetObject(camera_ui,Data.MASK_UI);

			// The book and album clear running, so Update ignores input until Resume is called.
			if(icon_status == obj){
				running = false;
				PlayClick();
				book = Book.Open(this);
			}
			else if(icon_album == obj){
				running = false;
				PlayClick();
				album = Album.Open(this);
			}
			else if(icon_volume.gameObject == obj){
				PlayClick();
				// A true result stops the music immediately. A false result calls PlayBGM, which
				// fades in only while Data.volume_off is 0.
				if(Data.ChangeVolume()){
					bgm.GetComponent<AudioSource>().Stop();
				}else{
					PlayBGM();
				}
			}
			else if(icon_tweet == obj)
			{
				// image_save stays set for the whole Share coroutine, so taps during a share do
				// nothing.
				if(!image_save)
				{
					PlayClick();
					StartCoroutine(Share());
				}
			}
			else if(icon_video.gameObject == obj)
			{
				PlayClick();
				alpaka_manager.alpaka.prompt = Prompt.Create(Prompt.eTYPE.VIDEO);
			}
			else if(icon_retry == obj)
			{
				PlayClick();
				alpaka_manager.alpaka.prompt = Prompt.Create(Prompt.eTYPE.RETRY);
			}
			else if(icon_review == obj)
			{
				PlayClick();
				alpaka_manager.alpaka.prompt = Prompt.Create(Prompt.eTYPE.REVIEW);
			}
			else if(icon_giraffe == obj)
			{
				PlayClick();
				alpaka_manager.alpaka.prompt = Prompt.Create(Prompt.eTYPE.GIRAFFE);
			}
		}
		else if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
		{
			var col = Utils.GetObject(Camera.main,1);
			if(col != null && reward_prompt_enabled == false && Data.level < 11) // touched
			{
				if(col.transform.parent.gameObject.name == "alpaka")
				{
					alpaka_manager.TouchFoodAlpaka(col.transform.parent.gameObject);
				}
				else if(col.name == "alpaka_main")
				{
					if(Data.level == 7 && Data.level_8_plus > 0 ){
						alpaka_manager.TouchFoodAlpaka(col);
					}
				}
				else if(col.transform.parent.gameObject.name == "alpaka_main")
				{
					if(Data.level == 7 && Data.level_8_plus > 0 ){
						alpaka_manager.TouchFoodAlpaka(col.transform.parent.gameObject);
					}
				}
				else if(col.transform.parent.gameObject.name == "alpaka_god")
				{
					if(Data.level == 8 ){
						alpaka_manager.TouchFoodAlpaka(col.transform.parent.gameObject);
					}
				}
				else if(col.transform.parent.gameObject.name == "alpaka_angel")
				{
					if(Data.level == 9 || Data.level == 10){
						alpaka_manager.TouchFoodAlpaka(col.transform.parent.gameObject);
					}
				}
				else if(col.transform.parent.gameObject.name == "godness")
				{
					if(Data.level == 10 && Data.god_enable == 1){
						alpaka_manager.TouchFoodAlpaka(col.transform.parent.gameObject);
					}
				}
				else if(col.transform.parent.gameObject.name == "human")
				{
					if(Data.level == 10 && Data.god_enable == 1 && Data.god_hp == 0){
						alpaka_manager.TouchFoodAlpaka(col.transform.parent.gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Deletes the old screenshot and waits up to 5 seconds for it to be gone. It then captures a
	/// new one and polls up to 5 more seconds for a non-zero size. Finally it opens the share
	/// chooser with the text from GetTweetStr.
	/// </summary>
	private IEnumerator Share()
	{
		image_save = true;

		string file = "screenshot.png";
		string path = Application.persistentDataPath + "/" + file;
		System.IO.File.Delete(path);
		yield return new WaitForEndOfFrame();

		float time = 0f;
		// The loop breaks as soon as the file is absent. Time reaches 5 only if the file still
		// exists after 5 seconds, and then nothing is shared.
		while(time < 5.0f)
		{
			yield return null;
			System.IO.FileInfo fi = new System.IO.FileInfo(path);
			if(fi == null || fi.Exists == false){
				Utils.Log("[SHARE] time="+time+" : " + fi + " " + (fi!=null?string.Empty + fi.Exists:"not Exist"));
				break;
			}
			time += Time.deltaTime;
		}

		if(time >= 5.0f){
			Utils.Log("[SHARE] Timeover Failed");
		}else{
			ScreenCapture.CaptureScreenshot(file);

			long filesize = 0;
			time = 0;
			// If no size appears within 5 seconds, the code still goes on and uses the path.
			while(filesize == 0 && time < 5.0f)
			{
				yield return null;
				System.IO.FileInfo fi = new System.IO.FileInfo(path);
				if(fi != null && fi.Exists)
				{
					filesize = fi.Length;
				}
				time += Time.deltaTime;
			}

			string msg = Data.GetTweetStr();
			Utils.Log("[SHARE] : " + msg);
			// In debug_ads mode the message is logged but no chooser opens.
			if(m.debug_ads == false){
				SocialWorker.CreateChooser(msg,path,null);
			}
		}

		image_save = false;
	}

	/// <summary>
	/// Yes opens the store page chosen by Data.amazon and the system language. No just closes the
	/// prompt. Denial also calls Data.RefuseReview and hides the review icon. A release on anything
	/// else leaves the prompt open.
	/// </summary>
	public void LinkToReview(GameObject obj)
	{
		if(obj == alpaka_manager.alpaka.prompt.yes.gameObject){
			PlayClick();
			if(Data.amazon){
				if(Application.systemLanguage == SystemLanguage.Japanese){
					Application.OpenURL("http://www.amazon.co.jp/gp/mas/dl/android?p=com.Renlevel.Alpaka");
				}else{
					Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.Renlevel.Alpaka");
				}
			}else{
				// Japanese, Spanish and Portuguese each get their own hl value; every other
				// language falls back to en.
				if(Application.systemLanguage == SystemLanguage.Japanese){
					Application.OpenURL("market://details?id=com.Renlevel.Alpaka&hl=ja");
				}else if(Application.systemLanguage == SystemLanguage.Spanish){
					Application.OpenURL("market://details?id=com.Renlevel.Alpaka&hl=es");
				}else if(Application.systemLanguage == SystemLanguage.Portuguese){
					Application.OpenURL("market://details?id=com.Renlevel.Alpaka&hl=pt");
				}else{
					Application.OpenURL("market://details?id=com.Renlevel.Alpaka&hl=en");
				}
			}
			Utils.Log("REVIEW");
			UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
			alpaka_manager.alpaka.prompt = null;
		}
		else if(obj == alpaka_manager.alpaka.prompt.no.gameObject){
			PlayClick();
			UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
			alpaka_manager.alpaka.prompt = null;
		}
		else if(obj == alpaka_manager.alpaka.prompt.denial.gameObject){
			PlayClick();
			Data.RefuseReview();
			icon_review.SetActive(false);
			UnityEngine.Object.Destroy(alpaka_manager.alpaka.prompt.gameObject);
			alpaka_manager.alpaka.prompt = null;
		}
	}

	/// <summary>
	/// Uses the same store and language selection as LinkToReview for another listing; the GIRAFFE
	/// branch of TouchEvent closes the prompt afterwards.
	/// </summary>
	public void LinkToGiraffe()
	{
		if(Data.amazon){
			if(Application.systemLanguage == SystemLanguage.Japanese){
				Application.OpenURL("http://www.amazon.co.jp/gp/mas/dl/android?p=com.Renlevel.Giraffe");
			}else{
				Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.Renlevel.Giraffe");
			}
		}else{
			if(Application.systemLanguage == SystemLanguage.Japanese){
				Application.OpenURL("market://details?id=com.Renlevel.Giraffe&hl=ja");
			}else if(Application.systemLanguage == SystemLanguage.Spanish){
				Application.OpenURL("market://details?id=com.Renlevel.Giraffe&hl=es");
			}else if(Application.systemLanguage == SystemLanguage.Portuguese){
				Application.OpenURL("market://details?id=com.Renlevel.Giraffe&hl=pt");
			}else{
				Application.OpenURL("market://details?id=com.Renlevel.Giraffe&hl=en");
			}
		}
	}

	/// <summary>
	/// Restarts the attack clip on this object's AudioSource even if it is mid-play; nothing plays
	/// while volume_off is nonzero.
	/// </summary>
	public void PlayAttack()
	{
		if(Data.volume_off == 0){
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().clip = clip_attack;
			GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// The mix clip is not restarted while it is playing, so repeated calls keep one continuous
	/// playback; any other clip is cut off.
	/// </summary>
	public void PlayMix()
	{
		if(Data.volume_off == 0){
			if(GetComponent<AudioSource>().clip == clip_mix){
				if(!GetComponent<AudioSource>().isPlaying){
					GetComponent<AudioSource>().Play();
				}
			}
			else
			{
				GetComponent<AudioSource>().Stop();
				GetComponent<AudioSource>().clip = clip_mix;
				GetComponent<AudioSource>().Play();
			}
		}
	}

	/// <summary>
	/// The click uses the Manager's AudioSource, so it does not interrupt the attack or mix clips
	/// on this object.
	/// </summary>
	public void PlayClick()
	{
		if(Data.volume_off == 0){
			m.GetComponent<AudioSource>().Play();
		}
	}

	public void PlayBGM()
	{
		if(Data.volume_off == 0){
			StartCoroutine(Utils.Fadein(bgm.GetComponent<AudioSource>()));
		}
	}

	/// <summary>
	/// Unlike PlayBGM, this ignores volume_off and fades out over 0.1.
	/// </summary>
	public void StopBGM()
	{
		StartCoroutine(Utils.Fadeout(bgm.GetComponent<AudioSource>(),0.1f));
	}

	/// <summary>
	/// True only when review_no is 0 and the player has either played a turn or passed level 1.
	/// </summary>
	public bool CheckReview()
	{
		if(Data.review_no == 0){
			if(Data.game_turn > 0 || Data.level > 1){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A volume of 1 shows the on icon and any other value shows off; unused assets are released
	/// before the new sprite loads.
	/// </summary>
	public static void ChangeVolume(int volume)
	{
		Resources.UnloadUnusedAssets();
		if(volume == 1){
			icon_volume.sprite = Resources.Load<Sprite>("img/icon_vol_on");
		}else{
			icon_volume.sprite = Resources.Load<Sprite>("img/icon_vol_off");
		}
	}
}
