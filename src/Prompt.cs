/*
 * Makes a confirmation dialog under the UI camera from the prefab/Prompt prefab. It copies the
 * prefab and finds the yes, no, query and denial buttons by name. It loads the window and button
 * pictures from the language folder that Data.prefix names. It shows only the buttons that the
 * dialog's type uses.
 */
using UnityEngine;

// 確認ダイアログ
public class Prompt : MonoBehaviour
{
	public enum eTYPE
	{
		NONE,
		NORMAL,
		GAME_DESC,
		REVIEW,
		GIRAFFE,
		VIDEO,
		RETRY,
		LAST_GOD,
		LAST_CHAOS,
		LAST_ALPACA
	}

	public eTYPE type;
	public SpriteRenderer yes;
	public SpriteRenderer no;
	public SpriteRenderer query;
	public SpriteRenderer denial;

	public static Prompt Create(eTYPE type)
	{
		GameObject prefab = Resources.Load<GameObject>("prefab/Prompt");
		// worldPositionStays false keeps the prefab's local position relative to the UI camera, so
		// the dialog keeps the z the prefab was built with.
		GameObject obj = Instantiate(prefab, GameMain.camera_ui.transform, false);
		Prompt prompt = obj.GetComponent<Prompt>();
		prompt.yes = obj.transform.Find("yes").GetComponent<SpriteRenderer>();
		prompt.no = obj.transform.Find("no").GetComponent<SpriteRenderer>();
		prompt.query = obj.transform.Find("query").GetComponent<SpriteRenderer>();
		prompt.denial = obj.transform.Find("denial").GetComponent<SpriteRenderer>();
		prompt.type = type;

		// メッセージ窓とボタンの絵 (文字入りなので言語別)
		prompt.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("img/a_prompt" + Data.prefix + "/prompt_" + type.ToString().ToLower());
		prompt.yes.sprite = Resources.Load<Sprite>("img/a_button" + Data.prefix + "/yes");
		prompt.no.sprite = Resources.Load<Sprite>("img/a_button" + Data.prefix + "/no");
		prompt.query.sprite = Resources.Load<Sprite>("img/a_button" + Data.prefix + "/query");
		prompt.denial.sprite = Resources.Load<Sprite>("img/a_button" + Data.prefix + "/denial");

		// GameMain.TouchEvent が見るボタンだけ出す
		// NORMAL: query / REVIEW: yes, no, denial / GIRAFFE: no, query / その他: yes, no
		prompt.yes.gameObject.SetActive(type != eTYPE.NORMAL && type != eTYPE.GIRAFFE);
		prompt.no.gameObject.SetActive(type != eTYPE.NORMAL);
		prompt.query.gameObject.SetActive(type == eTYPE.NORMAL || type == eTYPE.GIRAFFE);
		prompt.denial.gameObject.SetActive(type == eTYPE.REVIEW);

		return prompt;
	}
}
