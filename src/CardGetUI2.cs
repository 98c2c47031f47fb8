/*
 * Builds and reveals a row of up to ten reward cards on a result window. Each CardS wraps one
 * instantiated card frame, which is tinted by rarity and later gets a Card object nested into it.
 * AddCard or AddCard2 creates the frames, reposition places them into named slots, and ShowStart
 * followed by repeated ShowNext calls reveals them one at a time. The caller supplies each
 * revealed card through SetOpenCard, which nests it under the current frame and registers its
 * widgets with the "positions" panel, while DestroyCards tears everything down.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardGetUI2 : MonoBehaviour {
	/// <summary>
	/// One card slot, holding its personality data, the frame instance with its open and closed
	/// sprites, and the nested Card once set.
	/// </summary>
	public class CardS{
		//========================================================================
		public PersonalityInfo m_personality;
		//--アクセス速度向上のためにポインタ参照する--
		public GameObject  m_go;
		public UISprite    m_openCard;
		public UISprite    m_closeCard;
		//--------------------------------------------
		public Card m_card;
		public Transform m_cardPos;
		public bool m_isNew;
		public bool m_autoComposite;
		public RewardInfo.AutoActioin m_autoAction;
		public RewardInfo.CardAdditionalInfo m_cardAdditionalInfo;
		//=========================================================================
		public bool    m_on = false;
		//=========================================================================
		~CardS(){
			// The finalizer only drops references and does not destroy the GameObjects, so
			// DestroyObjects must be called for that.
			m_personality = null;
			m_cardPos = null;
			m_card = null;
			m_openCard = null;
			m_closeCard = null;
			m_go = null;
			m_cardAdditionalInfo = null;
		}
		//=========================================================================
		public void DestroyObjects(){
			if(m_card != null){
				// Detaches each object from its parent before destroying it, then clears the field
				// so a second call does nothing.
				m_card.gameObject.transform.parent = null;
				Object.Destroy(m_card.gameObject);
				m_card = null;
			}
			if(m_go != null){
				m_go.transform.parent = null;
				Object.Destroy(m_go);
				m_go = null;
			}
		}
		//=========================================================================
		public void Init(GameObject prefab,PersonalityInfo pinfo,bool isNew,bool autoComposite,RewardInfo.AutoActioin autoAction,RewardInfo.CardAdditionalInfo cardAdditionalInfo){
			//--------------------------------------------
			m_personality = pinfo;
			m_isNew = isNew;
			m_autoComposite = autoComposite;
			m_autoAction = autoAction;
			//--------------------------------------------
			m_go = Object.Instantiate(prefab) as GameObject;
			// The nested Card is later parented under this child in SetOpenCard, so the prefab
			// needs a "position_card" child.
			m_cardPos = m_go.transform.FindChild("position_card");
			//--ポインタアクセスが速いので速度向上のためにポインタ参照をしておく---
			Transform t = m_go.transform.FindChild("cad_open");
			if(t != null)m_openCard = t.gameObject.GetComponent<UISprite>();
			t = m_go.transform.FindChild("cad_close");
			if(t != null)m_closeCard = t.gameObject.GetComponent<UISprite>();
			//------------------------------------------------------------------
			SetRarity(pinfo.m_rarity);
			m_cardAdditionalInfo = cardAdditionalInfo;
		}
		//========================================================================
		//========================================================================
		private void SetRarity(PersonalityInfo.Rarity rarity){
			if(m_go == null){
				return;
			}
			string adrname = "cad_close_";
			string[] addnames = {"copper","silver","gold","crystal"};
			// The rarity value is halved to pick one of the four sprite suffixes, so a rarity
			// value of 3 gives index 1 and the name "cad_close_silver".
			adrname += addnames[Mathf.Clamp((int)rarity/2,0,addnames.Length)];
			// Both the open and the closed sprite get the same closed-card sprite name.
			if(m_openCard != null)m_openCard.spriteName = adrname;
			if(m_closeCard != null)m_closeCard.spriteName = adrname;
		}
		public bool IsThumbnailOnly(){
			// Cards with no personality are never thumbnails and take part in the normal reveal.
			if(m_personality == null) return false;
			if(BattleCtrl2.IsResultSkipEnable())
				return true;
			// With result skipping off, only cards below UR that are not new appear as
			// thumbnails. Skipping turns every card into a thumbnail.
			if(m_personality.m_rarity >= PersonalityInfo.Rarity.UR )return false;
			if(m_isNew)return false;
			if(m_autoComposite)return true;
			return true;
		}
		//=========================================================================
		public void On(bool bDirect = false){
			if(m_go == null){
				return;
			}
			if(m_on)return;
			// A direct reveal hides both card-back sprites and activates the frame with no
			// animation, while the normal path plays tween group 1 on the frame's children.
			if( bDirect ){
				if(m_openCard != null)m_openCard.gameObject.SetActive(false);
				if(m_closeCard != null)m_closeCard.gameObject.SetActive(false);
				m_go.SetActive(true);
			}else{
				BUtil.PlayTweensInChildren(m_go,1);
			}
			m_on = true;
		}
	}
	/// <summary>
	/// Return value of AddCard2, pairing the found personality with a reward field that AddCard2
	/// leaves unset.
	/// </summary>
	public class RewardCardsInfo{
		public PersonalityInfo pinfo;
		public RewardInfo rinfo;
	}
	//=========================================================================
	//=========================================================================
	//=========================================================================
	public UILabel    m_countLabel;
	public GameObject m_cardPrefab;
	public UIPanel    m_cardRootPanel;
	//=========================================================================
	private List<CardS> m_cards = new List<CardS>();
	/// <summary>
	/// Upper limit on cards, and both AddCard variants return null once it is reached.
	/// </summary>
	private int CARD_MAX = 10;
	//=========================================================================
	private int m_showIndex;
	//=========================================================================
	void OnDestroy(){
		m_countLabel = null;
		m_cardPrefab = null;
		m_cardRootPanel = null;
		if(m_cards != null){
			m_cards.Clear();
			m_cards = null;
		}
	}
	//=========================================================================
	public void DestroyCards(){
		// Before destroying each frame, the nested card's widgets are removed from the root panel.
		if(m_cards !=null && m_cards.Count >0){
			for(int i = 0 ; i < m_cards.Count ; i++){
				if(m_cards[i].m_card != null){
					UIWidget []ws = m_cards[i].m_card.GetComponentsInChildren<UIWidget>();
					if(ws != null){
						foreach(UIWidget w in ws){
							m_cardRootPanel.RemoveWidget(w);
						}
					}
				}
				m_cards[i].DestroyObjects();
				m_cards[i] = null;
			}
			m_cards.Clear();
		}
		// The list is discarded entirely, not just emptied.
		m_cards = null;
	}
	//=========================================================================
	void Awake(){
	}
	//=========================================================================
	void Start () {
	}
	//=========================================================================
	void Update () {
	}
	//=========================================================================
	public void In(){
		BUtil.PlayTween(gameObject,Constant.BUtil_PlayTweenNo.OPEN);
		SEADMan.Play("bt_result_window_open", 0, SEADMan.soundType.ETC);
	}
	//=========================================================================
	public void Out(){
		BUtil.PlayTween(gameObject,Constant.BUtil_PlayTweenNo.CLOSE);
	}
	//=========================================================================
	public PersonalityInfo AddCard(string id,bool isNew,bool autoComposite,RewardInfo.AutoActioin autoAction,RewardInfo.CardAdditionalInfo cardAdditionalInfo){
		// Returns null when the limit is reached or the id is unknown, and creates no frame in
		// either case.
		if(m_cards.Count >= CARD_MAX){
			return null;
		}
		PersonalityInfo pinfo = PersonalityInfo.Find(id);
		if(pinfo == null){
			return null;
		}
		//--------------------------------------------------------
		CardS cs = new CardS();
		cs.Init(m_cardPrefab,pinfo,isNew,autoComposite,autoAction,cardAdditionalInfo);
		m_cards.Add(cs);
		return pinfo;
	}

	//同じ操作方法のクエスト結果用
	public RewardCardsInfo AddCard2(string id,bool isNew,bool autoComposite,RewardInfo.AutoActioin autoAction,RewardInfo.CardAdditionalInfo cardAdditionalInfo){
		if(m_cards.Count >= CARD_MAX){
			return null;
		}
		RewardCardsInfo rcinfo = new RewardCardsInfo();
		rcinfo.pinfo = PersonalityInfo.Find(id);
		if(rcinfo.pinfo == null){
			return null;
		}
		//--------------------------------------------------------
		CardS cs = new CardS();
		cs.Init(m_cardPrefab,rcinfo.pinfo,isNew,autoComposite,autoAction,cardAdditionalInfo);
		// Thumbnail-only cards are revealed at once without animation, so ShowNext later passes
		// over them.
		if(cs.IsThumbnailOnly()){
			cs.On(true);	//スキップする場合は直接かける	
		}
		m_cards.Add(cs);
		return rcinfo;
	}
	//
	//=========================================================================
	//=========================================================================
	//カードの数によって座標が違うのでカード追加後に並び替える
	//=========================================================================
	public void reposition()
	{
		// Slot names are "positon" plus a two-digit number. Five or fewer cards use slots 11
		// upward and more cards use 01 upward, so three cards go to positon11 to positon13 and
		// seven to positon01 to positon07.
		int i = 1;
		if(m_cards.Count <= 5) { i = 11; }
		foreach(CardS cs in m_cards)
		{
			Transform t = gameObject.transform.FindChild("positions/positon"+i.ToString("00"));
			// A card whose slot is missing stays where it is, but the slot counter still advances.
			if(t != null){
				BUtil.Nest(t.gameObject,cs.m_go);
			}
			++i;
		}
	}
	//=========================================================================
	//=========================================================================
	//=========================================================================
	public void ShowStart(){
		// Must be called before ShowNext so that the first call lands on index 0.
		m_showIndex = -1;
	}
	//=========================================================================
	public bool ShowNext(){
		// Returns true once every card has been passed, and otherwise reveals the next card that
		// is not thumbnail-only and returns false. Thumbnail cards are skipped by recursing.
		++m_showIndex;
		if(m_showIndex >= m_cards.Count){
			return true;
		}
		if(m_cards[m_showIndex].IsThumbnailOnly()){
			return ShowNext();
		}
		m_cards[m_showIndex].On();		
		return false;
	}
	public string GetCurrentID()
	{
		// Valid only after ShowNext has returned false, since the index is -1 before that and past
		// the end once it returns true.
		return m_cards[m_showIndex].m_personality.m_id;
	}
	//=========================================================================
	public CardS GetCurrent(){
		return m_cards[m_showIndex];
	}
	//=========================================================================
	public List<CardS> GetCards(){
		return m_cards;
	}
	//=========================================================================
	public void SetOpenCard(Card card){
		SetOpenCard(m_showIndex,card);
	}
	//=========================================================================
	public void SetOpenCard(int index,Card card){
		// The card is kept inactive while it is reparented under the current frame's card
		// position, then activated again.
		card.gameObject.SetActive(false);
		m_cards[index].m_card = card;
		BUtil.Nest(m_cards[index].m_cardPos.gameObject,card.gameObject);
		card.gameObject.SetActive(true);

		//-- panelに登録し直す --
		UIPanel p = this.gameObject.transform.FindChild("positions").gameObject.GetComponent<UIPanel>();
		UIWidget []ws = card.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget w in ws){
			p.AddWidget(w);
			w.MarkAsChanged();
		}
	}
}
