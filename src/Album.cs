/*
 * Shows a collectible album over the UI camera: Open loads the prefab and Init builds one Item per
 * slot from the saved Data state, then shows the grid view. Update turns taps into a switch
 * between two views: the grid, and a single-item "pickup" with a frozen detail animation and an
 * alpaca sprite. SetAlbum draws whichever view the pickup flag selects. That flag must be set
 * before SetAlbum is called. Close restores the ambient light, frees any loaded alpaca sprite set
 * and hands control back to GameMain.
 */
using UnityEngine;



public class Album : MonoBehaviour
{
	public bool running;
	public GameMain game_main;
	SpriteRenderer album_bg;

	Animation detail;
	SpriteRenderer detail_alpaca;
	SpriteRenderer detail_item;
	SpriteRenderer detail_desc;
	TextMesh coin_num;
	TextMesh coin_total_num;
	GameObject b_back;
	/// <summary>
	/// Holds the instantiated alpaca prefab for the current pickup, so it can be destroyed before
	/// the next one loads or when the album closes.
	/// </summary>
	SpriteSet sprite_set;

	/// <summary>
	/// One album slot, set up once from Data in its constructor.
	/// </summary>
	public class Item
	{ 
		public int item_id;
		public GameObject contents;
		public SpriteRenderer sr;
		public GameObject b_detail;

		public SpriteRenderer need_coin;
		public TextMesh num;

		// コンストラクタ
		public Item(GameObject _contents,int _item_id) {
			item_id=_item_id;
			contents=_contents;
			sr=contents.transform.Find("img").GetComponent<SpriteRenderer>();
			b_detail=contents.transform.Find("b_detail").gameObject;
			need_coin=contents.transform.Find("need_coin").GetComponent<SpriteRenderer>();

			// Three states: not unlocked and within item_pos shows a dark silhouette with coin
			// progress; beyond item_pos shows a placeholder; any nonzero flag shows the item in
			// full colour with its detail button.
			if(Data.item_enabled[item_id]==0){//未解放
				if(Data.item_pos>=item_id ){
					sr.sprite=Resources.Load<Sprite>("img/a_album/items/item_"+(item_id+1)+"_s");
					sr.color=new Color (0.1f,0.1f,0.1f,1);

					need_coin.gameObject.SetActive(true);
					int n=Data.coin_count;
					// Caps the shown count at the requirement, so 7 coins against a need of 5
					// reads "5/5".
					if(n>Data.NEED_COIN_COUNT[item_id]) n=Data.NEED_COIN_COUNT[item_id];
					string s=""+n+"/"+Data.NEED_COIN_COUNT[item_id];
					// The number is drawn 10 sorting orders above the coin badge so it stays in
					// front of it.
					num=SetTextMesh(need_coin.transform,"num",s,need_coin.sortingOrder+10);
				}else{
					sr.sprite=Resources.Load<Sprite>("img/a_album/gui/album_item_none");
					need_coin.gameObject.SetActive(false);
				}

				b_detail.SetActive(false);
				return;
			}

			sr.sprite=Resources.Load<Sprite>("img/a_album/items/item_"+(item_id+1)+"_s");
			sr.color=new Color (1,1,1,1);

			b_detail.SetActive(true);
			need_coin.gameObject.SetActive(false);

		}
	
	}
	/// <summary>
	/// Sized by Data.ITEM_ALBUM_MAX, and Init expects a child named item_1 … item_N for each slot.
	/// </summary>
	Item[] items=new Item[Data.ITEM_ALBUM_MAX];
	public bool pickup;

	// Use this for initialization
	public static Album Open(GameMain gm)
	{
		GameObject g=Resources.Load<GameObject>("prefab/Album");
		Album a=Instantiate (g,GameMain.camera_ui.transform,false).GetComponent<Album>();
		a.Init(gm);
		return a;
	}
	void Init(GameMain gm)
	{
		// Dims the scene while the album is open; Close sets it back to full white.
		RenderSettings.ambientLight=new Color(0.5f,0.5f,0.5f,1);

		game_main=gm;

		for(int i=0;i<items.Length;++i){
			items[i]=new Item(transform.Find("item_"+(i+1)).gameObject,i);
		}
		album_bg=transform.Find("album").GetComponent<SpriteRenderer>();
		detail=transform.Find("detail").GetComponent<Animation>();
		detail_alpaca=detail.transform.Find("alpaca").GetComponent<SpriteRenderer>();
		detail_item=detail.transform.Find("item").GetComponent<SpriteRenderer>();
		detail_desc=detail.transform.Find("desc").GetComponent<SpriteRenderer>();

		b_back=transform.Find("b_back").gameObject;

		coin_num=SetTextMesh(transform,"coin_num",Data.coin_count.ToString(),album_bg.sortingOrder+10);
		coin_total_num=SetTextMesh(transform,"coin_total_num",Data.coin_total_count.ToString(),album_bg.sortingOrder+10);

		// pickup is still false here, so this draws the grid view.
		SetAlbum (0);

		pickup=false;
		running=true;

    WebMediator.LoadInterstitial();
	}


	//アイテム詳細アニメをセット
	void SetDetailAnim(int item_id)
	{
		// Speed 0 freezes the clip, so the clip time acts as a frame selector: 0 is the grid,
		// item_id+1 the pickup of that item.
		detail ["album_detail"].time = item_id;
		detail ["album_detail"].speed = 0;
		detail.Play();
	}
	// Update is called once per frame
	void Update ()
	{
		if(running==false) return;

		if(Input.GetMouseButtonUp(0)){

			GameObject hit = Utils.GetObject (GameMain.camera_ui, Data.MASK_UI);

			// Back leaves a pickup for the grid, or closes the album if the grid is already
			// showing.
			if(b_back.gameObject==hit){
				game_main.PlayClick();
				if(pickup){
					pickup=false;
					SetAlbum(0);
				}else{
					Close();
				}
				return;
			}

			// Detail buttons are only checked in the grid view, and only slots whose enable flag
			// is exactly 1 open a pickup.
			if(pickup==false)
			for (int i = 0; i < Data.item_enabled.Length; i++)
			{
				if(items[i].b_detail==hit){

					if(IsValidItem(i)){
						game_main.PlayClick();
						pickup=true;
						SetAlbum (i);
						break;
					}

				}
			}
		}
	
	}
	public void Close()
	{
    WebMediator.ShowInterstitial();

		// Destroying the alpaca prefab and then unloading unused assets frees its sprites.
		if(sprite_set!=null){
			Destroy(sprite_set.gameObject);
			sprite_set=null;
			Resources.UnloadUnusedAssets();
		}
		RenderSettings.ambientLight=new Color(1f,1f,1f,1);
		running=false;
		game_main.Resume(false);
		Destroy(gameObject);
	}
	//使用済みならTrue
	public bool IsValidItem(int no)
	{
		// Only the value 1 counts, while the Item constructor treats any nonzero flag as unlocked.
		return (Data.item_enabled[no]==1);
	}

	/// <summary>
	/// Finds a named child TextMesh, sets its text and puts its renderer at the given sorting
	/// order.
	/// </summary>
	static TextMesh SetTextMesh(Transform t,string name,string val,int order_in_layer)
	{
		TextMesh num=t.Find(name).GetComponent<TextMesh>();
		num.GetComponent<Renderer>().sortingOrder=order_in_layer;
		num.text=val;
		return num;
	}

	//type 別のimg取得
	Sprite AlpacaSprite(int no,AlpacaSprite.eSPRITE type,bool other=false)
	{
		GameObject g;
		if(other==false)
			g=Resources.Load<GameObject>("prefab/alpaca_"+no);
		else
			g=Resources.Load<GameObject>("prefab/alpaca_oth_"+no);

		// Replaces the sprite_set reference without destroying the old one, so SetAlbum clears the
		// previous set before calling this.
		sprite_set=Instantiate(g).GetComponent<SpriteSet>();

		return sprite_set.sprite[(int)type];
	}

	void SetAlbum(int item_id)
	{
		if(pickup==false){
			// The grid and pickup views use different background positions, scales and sprites.
			album_bg.transform.localPosition=new Vector3(album_bg.transform.localPosition.x,0.83f,0);
			album_bg.transform.localScale=new Vector3(1.45f,1.45f,1);
			album_bg.sprite=Resources.Load<Sprite>("img/a_album/gui/album_bg_item_all");

			SetDetailAnim (0);
			for(int i=0;i<items.Length;++i)
				items[i].contents.SetActive(true);

			coin_num.gameObject.SetActive(true);
			coin_total_num.gameObject.SetActive(true);
			return;
		}

		//pickup

		coin_num.gameObject.SetActive(false);
		coin_total_num.gameObject.SetActive(false);
		if(sprite_set!=null){
			Destroy(sprite_set.gameObject);
			sprite_set=null;
			Resources.UnloadUnusedAssets();
		}

		album_bg.transform.localPosition=new Vector3(album_bg.transform.localPosition.x,0.67f,0);
		album_bg.transform.localScale=new Vector3(1.4f,1.4f,1);
		album_bg.sprite=Resources.Load<Sprite>("img/a_album/gui/album_bg_item");

		// For example, item_id 3 freezes the clip at time 4.
		SetDetailAnim (item_id+1);

		if(item_id==0){
			detail_alpaca.sprite=AlpacaSprite(1,global::AlpacaSprite.eSPRITE.WALK_1);
			detail_item.sortingOrder=detail_alpaca.sortingOrder+5;
		}else if(item_id==1){
			detail_alpaca.sprite=AlpacaSprite(2,global::AlpacaSprite.eSPRITE.ATTACK_1);
			detail_item.sortingOrder=detail_alpaca.sortingOrder+5;
		}else if(item_id==2){
			detail_alpaca.sprite=AlpacaSprite(1,global::AlpacaSprite.eSPRITE.DOWN);
			detail_item.sortingOrder=detail_alpaca.sortingOrder+5;
		}else if(item_id==3){
			detail_alpaca.sprite=AlpacaSprite(2,global::AlpacaSprite.eSPRITE.STAY_2);
			// Only item 3 draws its item behind the alpaca; the others draw it 5 orders in front.
			detail_item.sortingOrder=detail_alpaca.sortingOrder-5;
		}else if(item_id==4){
			detail_alpaca.sprite=AlpacaSprite(4,global::AlpacaSprite.eSPRITE.STAY_1);
			detail_item.sortingOrder=detail_alpaca.sortingOrder+5;
		}else if(item_id==5){
			detail_alpaca.sprite=AlpacaSprite(2,global::AlpacaSprite.eSPRITE.WALK_2);
			detail_item.sortingOrder=detail_alpaca.sortingOrder+5;
		}else if(item_id==6){
			detail_alpaca.sprite=AlpacaSprite(1,global::AlpacaSprite.eSPRITE.TRANS_2);
			detail_item.sortingOrder=detail_alpaca.sortingOrder + 5;
		}else if(item_id==7){
			// The third argument picks the alpaca_oth_ prefab instead of alpaca_.
			detail_alpaca.sprite=AlpacaSprite(4,global::AlpacaSprite.eSPRITE.DOWN,true);
			detail_item.sortingOrder=detail_alpaca.sortingOrder + 5;
		}else if(item_id==8){
			detail_alpaca.sprite=AlpacaSprite(1,global::AlpacaSprite.eSPRITE.DAMAGE_1);
			detail_item.sortingOrder=detail_alpaca.sortingOrder + 5;
		}else if(item_id==9){
			detail_alpaca.sprite=AlpacaSprite(3,global::AlpacaSprite.eSPRITE.WALK_2);
			detail_item.sortingOrder=detail_alpaca.sortingOrder + 5;
		}


		detail_item.sprite=Resources.Load<Sprite>("img/a_album/items/item_"+(item_id+1)+"_l");
		detail_desc.sprite=Resources.Load<Sprite>("img/a_album/gui/album_item_desc_"+(item_id+1));

		// Hides every grid slot so only the detail view is visible.
		for(int i=0;i<items.Length;++i)
			items[i].contents.SetActive(false);

	}

}
