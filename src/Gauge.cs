/*
 * Manages the EXP, POWER and GOD bars on the UI camera through three static slots. EXP is an
 * existing child of the camera, while POWER and GOD come from prefabs, so only those two are
 * destroyed by Destroy. Each bar shows its fill by freezing its gauge animation at a normalized
 * time, and a child TextMesh named str holds the label.
 */
using UnityEngine;

public class Gauge : MonoBehaviour
{
	public enum eTYPE
	{
		EXP,
		POWER,
		GOD,
	}
	public eTYPE type;

	public static Gauge exp;
	public static Gauge power;
	public static Gauge god;
	private Animation anim;
	private TextMesh text;

	/// <summary>
	/// Total character width of the EXP label; padding spaces fill whatever EXP, the value and max
	/// leave.
	/// </summary>
	private const int EXP_STR_LEN = 13;

	/// <summary>
	/// Needs GameMain.Init first. Creating POWER or GOD again instantiates a new object and
	/// overwrites the slot without destroying the old one.
	/// </summary>
	public static void Create(eTYPE type)
	{
		if(type == eTYPE.EXP){
			exp = GameMain.camera_ui.transform.Find("gauge_exp").GetComponent<Gauge>();
			exp.Init();
		}
		else if(type == eTYPE.POWER)
		{
			var prefab = Resources.Load<GameObject>("prefab/gauge_power");
			power = Instantiate(prefab,GameMain.camera_ui.transform,false).GetComponent<Gauge>();
			power.Init();
		}
		else if(type == eTYPE.GOD)
		{
			var prefab = Resources.Load<GameObject>("prefab/gauge_god");
			god = Instantiate(prefab,GameMain.camera_ui.transform,false).GetComponent<Gauge>();
			god.Init();
		}
	}

	public static void Destroy(eTYPE type)
	{
		if(type == eTYPE.POWER && power != null){
			UnityEngine.Object.Destroy(power.gameObject);
			power = null;
		}
		else if(type == eTYPE.GOD && god != null){
			UnityEngine.Object.Destroy(god.gameObject);
			god = null;
		}
	}

	public void Init()
	{
		anim = GetComponent<Animation>();
		text = transform.Find("str").GetComponent<TextMesh>();
		// Copies the bar sprite's sorting order to the label so both draw at the same level.
		text.GetComponent<MeshRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder;
	}

	/// <summary>
	/// For value 42 and max 100, len = 13 - (3 + 2 + 3) = 5, giving five spaces; a negative len
	/// adds none. The number after the slash is always Data.GetNextExp().
	/// </summary>
	public void SetExp(int value,int max)
	{
		int len = EXP_STR_LEN - (3 + value.ToString().Length + max.ToString().Length);
		string nspace = string.Empty;
		for(int i = 0; i < len; i++){
			nspace += " ";
		}

		text.text = "EXP" + nspace + value +"/" + Data.GetNextExp();
	}

	/// <summary>
	/// For an unlisted prefix, POWER shows "POWER" and the GOD label keeps its current text.
	/// </summary>
	public void SetStr()
	{
		if(type == eTYPE.POWER){
			if(Data.prefix == "_es")
				text.text = "Energía";
			else
				text.text = "POWER";
		}else if(type == eTYPE.GOD){
			if(Data.prefix == string.Empty){
				text.text = "GOD";
			}else if(Data.prefix == "_en"){
				text.text = "ALPACA GOD";
			}else if(Data.prefix == "_es"){
				text.text = "Dios alpaca";
			}
		}
	}

	/// <summary>
	/// For value 30 and max 120, per is 0.25, and speed 0 holds that frame; a max of 0 yields an
	/// infinite or NaN time.
	/// </summary>
	public void SetGauge(int value,int max)
	{
		float per = (float)value / max;
		anim["gauge"].normalizedTime = per;
		anim["gauge"].speed = 0;
		anim.Play();
	}

	public void SetEnabled(bool enabled)
	{
		gameObject.SetActive(enabled);
	}
}
