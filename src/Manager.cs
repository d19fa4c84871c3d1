/*
 * Boots the scene and receives ad callbacks. Awake prepares GameMain's UI references and Data
 * before any Start runs, clears Data.amazon and hides both side walls. Update rescales the UI
 * camera and the game root whenever the screen size changes, and quits through WebMediator on the
 * Android back key. The string-argument methods pass reward results to the alpaka manager and
 * track an interstitial flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SWorker;

public class Manager : MonoBehaviour
{
	public bool debug_ads;
	float _width;

	public enum STATE
	{
		NONE,
		GAME_MAIN,
	}

	public STATE state = STATE.NONE;
	public GameMain game_main;
	public GameObject[] side_wall = new GameObject[2];

	void Awake()
	{
		GameMain.Init();
		Data.Init();

		// Set after Data.Init, so store links always use the market scheme.
		Data.amazon = false;
		state = STATE.GAME_MAIN;
		_width = Screen.width;
		side_wall[0].SetActive(false);
		side_wall[1].SetActive(false);
	}

	int ScreenWidth;
	int ScreenHeight;

	public void Update()
	{
		SetScreenSize();
		BackKey();
	}

	void UpdateOrientation()
	{
		if(_width != Screen.width){
			_width = Screen.width;
			Gauge.exp.SetGauge(Data.exp,Data.GetNextExp());
			Gauge.exp.SetExp(Data.exp,Data.GetNextExp());
			Gauge.Create(Gauge.eTYPE.POWER);
			Gauge.power.SetGauge(Data.power,Data.POWER_MAX);
			Gauge.power.SetStr();
			Gauge.Create(Gauge.eTYPE.GOD);
			Gauge.god.SetGauge(Data.god_hp,Data.GOD_HP_MAX);
			Gauge.god.SetStr();
			if(game_main.book != null){
				game_main.book.Close();
			}
			else if(game_main.album != null){
				game_main.album.Close();
			}
		}
	}

	/// <summary>
	/// Both sides are tracked, so a rotation also triggers a recompute. Screens narrower than a
	/// 0.625 width/height ratio are scaled down evenly; for example, 1080x2160 has aspect 0.5,
	/// giving scale 0.8. Wider screens use scale 1.
	/// </summary>
	void SetScreenSize()
	{
		if(ScreenWidth != Screen.width || ScreenHeight != Screen.height) {
			ScreenWidth = Screen.width;
			ScreenHeight = Screen.height;

			float base_aspect = 0.625f;
			float width = ScreenWidth;
			float height = ScreenHeight;
			float aspect = width / height;
			if(base_aspect > aspect){
				float scale = aspect / base_aspect;
				GameMain.camera_ui.transform.localScale = new Vector3(scale, scale, 1f);
				game_main.transform.localScale = new Vector3(scale, scale, 1f);
			}else{
				GameMain.camera_ui.transform.localScale = new Vector3(1f,1f,1f);
				game_main.transform.localScale = new Vector3(1f,1f,1f);
			}
			Utils.Log("ALPACA: width=" + ScreenWidth + " height=" + ScreenHeight + " scale=" + GameMain.camera_ui.transform.localScale);
		}
	}

	/// <summary>
	/// Shows the banner two seconds after changedConsentState starts this coroutine.
	/// </summary>
	IEnumerator ShowBanner()
	{
		yield return new WaitForSeconds(2.0f);
		WebMediator.ShowBanner();
	}

	void BackKey()
	{
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape)){
			WebMediator.Quit();
		}
	}

	// For Reward Ad
	public void videoAdLoaded(string str)
	{
		Debug.Log("videoAdLoaded");
		game_main.alpaka_manager.EnableReward();
	}
	
	public void videoAdFailedToLoad(string str)
	{
		Utils.Log ("rvAdFailedToLoad");
		game_main.alpaka_manager.DisableReward();
	}

	public void videoAdPlayed(string str)
	{
		Utils.Log ("rvAdPlayed");
		game_main.alpaka_manager.FullAlpaca();
	}

	public void videoAdFailedToPlay(string str)
	{
		Utils.Log ("rvAdFailedToPlay");
		game_main.alpaka_manager.DisableReward();
	}

	// For Interstitial
	public bool _interstitial_showed;

	public void interstitialAdLoaded(string str)
	{
		Utils.Log ("interstitialAdLoaded <Call From Native.>");
		_interstitial_showed = false;
	}
	
	public void interstitialAdFailedToLoad(string str)
	{
		Utils.Log ("interstitialAdFailedToLoad <Call From Native.>");
		_interstitial_showed = false;
	}
	
	public void interstitialAdShowed(string str)
	{
		Utils.Log ("interstitialAdShowed <Call From Native.>");
		_interstitial_showed = false;
	}
	
	public void interstitialAdFailedToShow(string str)
	{
		Utils.Log ("interstitialAdFailedToShow <Call From Native.>");
		_interstitial_showed = false;
	}

	public void setInterstitialShowedFlag(bool flags)
	{
		_interstitial_showed = flags;
	}

	public void changedConsentState()
	{
		Debug.Log("FARM: changedConsentState");

		StartCoroutine(ShowBanner());
	}
}
