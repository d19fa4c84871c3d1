using UnityEngine;

// アルパカ1体分の絵 (prefab/alpaca_* に付く)
// AlpacaSprite.eSPRITE の順に並ぶ。そのポーズが無ければ null
public class SpriteSet : MonoBehaviour
{
	public Sprite[] sprite;
}
