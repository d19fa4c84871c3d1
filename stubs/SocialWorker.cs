// Stand-in for the SocialWorker share plugin, which opens the phone's native share chooser
// and can't be had here: it prints what the chooser would share.
using UnityEngine;

namespace SWorker
{
	public class SocialWorker
	{
		public static void CreateChooser(string message, string imagePath, System.Action<string> callback)
		{
			Debug.Log("[SHARE] chooser: " + message + " image=" + imagePath);
		}
	}
}
