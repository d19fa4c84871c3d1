/*
 * Shared helpers: picking the frontmost touched object by a 2D point query, logging, and
 * coroutines that fade an AudioSource one step per frame.
 */
using System.Collections;
using UnityEngine;

public class Utils
{
	private const float FADEIN_STEP = 0.01f;

	// タッチした位置にある一番手前のオブジェクト (無ければ null)
	// 手前 = z が小さい方、同じ z なら sortingOrder が大きい方
	public static GameObject GetObject(Camera camera, int mask)
	{
		Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
		Collider2D[] hits = Physics2D.OverlapPointAll(point, mask);

		GameObject obj = null;
		float obj_z = 0f;
		int obj_order = 0;
		for (int i = 0; i < hits.Length; i++)
		{
			float z = hits[i].transform.position.z;
			SpriteRenderer sr = hits[i].GetComponent<SpriteRenderer>();
			// A hit without a SpriteRenderer takes int.MinValue, so it loses a z tie to any
			// sprite.
			int order = (sr != null) ? sr.sortingOrder : int.MinValue;
			if (obj == null || z < obj_z || (z == obj_z && order > obj_order))
			{
				obj = hits[i].gameObject;
				obj_z = z;
				obj_order = order;
			}
		}
		return obj;
	}

	public static void Log(string str)
	{
		Debug.Log(str);
	}

	// 音量0から鳴らし始めて、1フレームずつ上げる
	public static IEnumerator Fadein(AudioSource audio)
	{
		audio.volume = 0f;
		audio.Play();
		// At 0.01 per frame, the volume takes about 100 frames to reach 1.
		while (audio.volume < 1f)
		{
			audio.volume += FADEIN_STEP;
			if (audio.volume > 1f)
			{
				audio.volume = 1f;
			}
			yield return null;
		}
	}

	// 1フレームずつ step だけ下げて、0になったら止める
	public static IEnumerator Fadeout(AudioSource audio, float step)
	{
		// step must be positive, or the volume never reaches 0 and Stop is never called.
		while (audio.volume > 0f)
		{
			audio.volume -= step;
			if (audio.volume < 0f)
			{
				audio.volume = 0f;
			}
			yield return null;
		}
		audio.Stop();
	}
}
