/*
 * Keeps alpaca draw order matched to screen height. Every 10th frame it collects the running
 * alpacas, sorts them from highest to lowest y and gives each a sprite order and z depth, so lower
 * alpacas draw in front.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderManager : MonoBehaviour
{
	uint sort_count;
	List<Alpaka> master_list = new List<Alpaka>();
	List<Alpaka> list = new List<Alpaka>();

	/// <summary>
	/// Only direct children of the three parents are scanned, and only once, so alpacas added later
	/// are never ordered.
	/// </summary>
	void Start(){
		SetMasterList(transform.Find("AlpakaManager"));
		SetMasterList(transform.Find("AlpakaOther"));
		SetMasterList(transform);
	}

	private void SetMasterList(Transform t)
	{
		foreach(Transform child in t){
			var al = child.GetComponent<Alpaka>();
			if(al != null){
				master_list.Add(al);
			}
		}
	}

	void Update(){
		// sort_count starts at 0, so the first frame already sorts.
		if((sort_count % 10) == 0)
		{
			SetList();
			list.Sort(new yComper());
			SetOrder();
		}
		sort_count++;
	}

	void SetList(){
		list.Clear();
		for(int i = 0; i < master_list.Count; i++)
		{
			if(master_list[i].running){
				list.Add(master_list[i]);
			}
		}
	}

	/// <summary>
	/// For three alpacas at y 2, 1 and 0, sorting orders are 0, 10 and 20, and z values are 3, 2
	/// and 1.
	/// </summary>
	void SetOrder(){
		int count = 0;
		for(int i = 0; i < list.Count; i++)
		{
			var al = list[i];
			al.alpaca_sprite.SetOrderInLayer(count);
			al.transform.localPosition = new Vector3(al.transform.localPosition.x,al.transform.localPosition.y,list.Count - i);
			count += 10;
		}
	}

	public class yComper : IComparer<Alpaka>
	{
		/// <summary>
		/// Sorts by descending y. Equal heights return 0, and List.Sort is unstable, so their order
		/// may swap between passes.
		/// </summary>
		public int Compare(Alpaka a, Alpaka b)
		{
			float y = a.transform.position.y;
			float y2 = b.transform.position.y;

			if(y2.CompareTo(y) != 0){
				return y2.CompareTo(y);
			}
			return 0;
		}
	}
}
