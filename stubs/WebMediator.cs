// Stand-in for the WebMediator ad plugin (video reward, interstitial and banner ads, EEA consent form),
// which is a native Android/iOS plugin and can't be had here. It shows no ad: it prints what it would show
// and answers through the same callbacks on the "Manager" object that the native plugin sends to.
using UnityEngine;

public class WebMediator
{
	public static bool eea = false;	// the host sets it to play a player in the EEA

	public static void Install(bool debug)
	{
		Debug.Log("[AD] installed debug=" + debug);
	}

	public static bool IsEEA()
	{
		return eea;
	}

	public static void LoadVideo()
	{
		Send("videoAdLoaded");
	}

	public static void PlayVideo()
	{
		Debug.Log("[AD] video played");
		Send("videoAdPlayed");
	}

	public static void LoadInterstitial()
	{
		Debug.Log("[AD] interstitial loaded");
	}

	public static void ShowInterstitial()
	{
		Debug.Log("[AD] interstitial shown");
	}

	public static void ShowBanner()
	{
		Debug.Log("[AD] banner shown");
	}

	public static void SetConsentForm()
	{
		Debug.Log("[AD] consent form shown");
		GameObject.Find("Manager").SendMessage("changedConsentState");
	}

	public static void Quit()
	{
		Application.Quit();
	}

	static void Send(string method)
	{
		GameObject.Find("Manager").SendMessage(method, string.Empty);
	}
}
