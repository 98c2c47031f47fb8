/*
 * Drives a result panel that lays out one medal per character in rows of a scroll view, next to a
 * card or item reward. Medal textures load once per character id into a static cache that every
 * instance shares; _InitMedal fills it at Start and reports progress in isMedalIconImegesDone.
 * Callers add medals with AddMedal, then call reposition to build the rows, then In/In2/MedalGet
 * to animate them. InitCard or InitItem choose the reward kind, which DispCompleteIcon reads. Term
 * tears down the medals, rows and any reward textures this component loaded itself.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

// 結果メダルUI.
public class StageMedalUI : MonoBehaviour
{
	public GameObject m_medalLinePrefab;
	public GameObject m_medalPrefab;

	/// <summary>
	/// Loading progress as a percentage from 0 to 100; it reaches 100 only when _InitMedal
	/// finishes.
	/// </summary>
	public int isMedalIconImegesDone = 0;
	private string ldReqId = null;
	/// <summary>
	/// Static cache keyed by character id, so textures loaded by one instance are reused by the
	/// others.
	/// </summary>
	public static Dictionary<string, Texture> m_medalIconImeges = new Dictionary<string, Texture>();
	
	/// <summary>
	/// Returns at once if the id is already cached. Otherwise it requests the bundle "medal_"+id,
	/// yields until the load callback fires, then loads the texture asset of the same name and
	/// caches it.
	/// </summary>
	public IEnumerator _SetMedalTexture(string charNameID)
	{

		if(m_medalIconImeges.ContainsKey(charNameID))
		{
			yield break;
		}

		AssetBundleContainer ac = null;
		bool end = false;
		ldReqId = AssetBundleMan.s_inst.Load( "medal_" + charNameID,
		                                     (AssetBundleContainer p) => {
			ac = p;
            end = true;
		});
		// The callback sets end, so this loop waits one frame at a time until the bundle request
		// has finished.
		while (!end) {
			yield return null;
		}
		
		if (ac != null) {

			yield return ac.LoadAsset<Texture> ("medal_"+charNameID);
		
			Texture uit = ac.AssetObj as Texture;

			m_medalIconImeges[charNameID] = uit;
		}

		// Runs whether or not the bundle loaded. A failed load caches nothing, so a later call
		// tries the id again.
		AssetBundleMan.s_inst.Unload(ldReqId );
		ldReqId = null;
	}

	void OnDestroy()
	{
		m_medalLinePrefab = null;
		m_medalPrefab = null;
		m_medals.Clear(); 
		m_medals = null;
		
		m_scrollView = null;
		m_scrollViewGrid = null;
		m_medalLines.Clear();
		m_medalLines = null;
		
		m_rewardNameLabel = null;
		
		m_cardRoot = null;
		m_cardPos = null;
		m_cardCompleteIconRoot = null;
		m_cardPrefab = null;
		m_card = null;
		
		m_itemRoot = null;
		m_itemCompleteIconRoot = null;
		m_itemTex = null;
		
		m_onClickEvent = null;

		// Because the dictionary is static, clearing it here empties the cache for every instance,
		// and the next _InitMedal reloads all textures.
		if (m_medalIconImeges != null) {
			foreach (KeyValuePair<string, Texture> pair in m_medalIconImeges)
			{
				
				
			}
			m_medalIconImeges.Clear();
		}
	}
	#region 報酬

	/// <summary>
	/// Loads medal textures only when the cache is empty, one valid character at a time. Each load
	/// runs as a nested coroutine, so the loads happen in sequence.
	/// </summary>
	public IEnumerator _InitMedal()
	{
		isMedalIconImegesDone = 0;
		//for medal images
		if (m_medalIconImeges != null && m_medalIconImeges.Count == 0)
		{
			List<CharaInfo> charas = CharaInfo.GetList();
			int i=0;
			if(charas != null)
			{
				foreach(CharaInfo cinfo in charas)
				{
					if(ParamWatcher.IsCharaValid(cinfo.m_id))
					{
						yield return StartCoroutine( _SetMedalTexture(cinfo.m_id) );
						++i;
						// The divisor is the count of all characters, not of valid ones. With 4
						// characters of which 3 are valid, progress reads 25, 50, 75.
						isMedalIconImegesDone = i*100/charas.Count;
					}
				}
			}
		}
		// Forced to 100 because invalid characters keep the running value below it, and because
		// the cache may already have been full.
		isMedalIconImegesDone = 100;
		yield return null;

	}

	public enum RewardType
	{
		Card,
		Item,
	}
	
	public class Medal
	{
		public enum State
		{
			None,	//未取得
			Get,	//取得
			Have,	//取得済み
		}
		
		public string m_cid;
		public State m_state = State.None;
		public GameObject m_go = null;
		
		public Medal()
		{
		}
		
		~Medal()
		{
			m_go = null;
		}
		
		/// <summary>
		/// Animates only a medal in the Get state and reports whether it did. MedalGet counts these
		/// results.
		/// </summary>
		public bool On()
		{
			if(m_state == State.Get)
			{
				BUtil.PlayTweensInChildren(m_go, (int)TweenCtrl.Step.IN);
				SetImage(this.m_cid);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Does nothing if the medal has no object or no child named "medal", or if the id is not
		/// cached yet.
		/// </summary>
		public void SetImage(string cid)
		{
			if(m_go == null)
			{
				return;
			}
			Transform t = m_go.transform.FindChild("medal");
			if(t != null)
			{
				UITexture uit = t.gameObject.GetComponent<UITexture>();
				if(uit != null && m_medalIconImeges.ContainsKey(cid))
				{
					uit.mainTexture = m_medalIconImeges[cid];
				}
			} 
		}

		/// <summary>
		/// Dims the medal image to the given alpha and resets its scale, which may have been
		/// changed by an earlier tween.
		/// </summary>
		public void SetStateNone(float alpha)
		{
			if(m_go == null)
			{
				return;
			}
			Transform t = m_go.transform.FindChild("medal");
			if(t != null)
			{
				UITexture uit = t.gameObject.GetComponent<UITexture>();
				if(uit != null)
				{
					uit.alpha = alpha;
					
					uit.gameObject.transform.localScale = Vector3.one;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Insertion order decides each medal's row and slot in reposition.
	/// </summary>
	private LinkedList<Medal> m_medals = new LinkedList<Medal>();


	public UIScrollView m_scrollView = null;
	private UIGrid m_scrollViewGrid = null;
	private LinkedList<GameObject> m_medalLines = new LinkedList<GameObject>();

	private RewardType m_rewardType;

	//報酬名
	public UILabel m_rewardNameLabel;

	//カード
	public GameObject m_cardRoot;
	public GameObject m_cardPos;
	public GameObject m_cardCompleteIconRoot;
	public GameObject m_cardPrefab;
	public Card m_card;
	/// <summary>
	/// True when InitCard loaded the card textures itself; DestroyCard then releases them through
	/// TeamInfo.
	/// </summary>
	bool m_cardSelfLoad;

	//道具
	public GameObject m_itemRoot;
	public GameObject m_itemCompleteIconRoot;
	public UITexture m_itemTex;
	bool m_itemSelfLoad;

	/// <summary>
	/// Set by OnClickNext or OnClickLine, cleared by In; callers poll it with IsTap.
	/// </summary>
	bool m_tap = false;
	
	private EventDelegate m_onClickEvent;


	void Awake()
	{
		//オブジェクトコンポーネント受け
		if(m_scrollView  != null)
		{
			m_scrollViewGrid = m_scrollView.GetComponentInChildren<UIGrid>();
		}		
	}
	// Use this for initialization
	void Start()
	{
		StartCoroutine( _InitMedal() );
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Hides the item reward, builds a card under m_cardPos, and then fills it. If no image is
	/// passed, it loads one through TeamInfo. If that texture or a needed frame is missing, it
	/// clears m_card and stops without setting the name. cardAdditionalInfo must not be null.
	/// </summary>
	public IEnumerator InitCard(string id, Texture _cardImage, Texture _cardFrame, RewardInfo.CardAdditionalInfo cardAdditionalInfo)
	{
		string rewardName = string.Empty;
		
		m_rewardType = RewardType.Card;
		
		m_itemRoot.SetActive(false);

		DispCompleteIcon(false);
		
		Texture cardImage = _cardImage;
		Texture cardFrame = _cardFrame;
		
		GameObject go = (GameObject)Instantiate(m_cardPrefab);
		BUtil.Nest(m_cardPos, go);
		m_card = go.GetComponent<Card>();

		// A frame texture is only looked up when the card has a frame slot and the caller passed
		// no frame.
		if(cardImage == null)
		{
			yield return StartCoroutine (TeamInfo.s_inst._SetCardTextureWithReferenceCount(id, Card.ThumbTypeClass.ThumbType.MID));
			
			TeamInfo.TextureWithReferenceCount texB = null;
			if(TeamInfo.s_inst.m_MemberCardTexturesB.TryGetValue (id, out texB) == false) {
				
				m_card = null;
				yield break;
			}

			cardImage = texB.m_Texture;
			
			if(m_card.m_frame != null && cardFrame == null)
			{
				TeamInfo.TextureWithReferenceCount texF = null;
				if(TeamInfo.s_inst.m_MemberCardTexturesF.TryGetValue (Card.ThumbTypeClass.MakeCardFrameTypeName(id), out texF) == false) {
					
					m_card = null;
					yield break;
				}
				
				cardFrame = texF.m_Texture;
			}
			
			m_cardSelfLoad = true;
		}
		else
		{
			m_cardSelfLoad = false;
		}
		
		m_cardRoot.SetActive(true);

		m_card.m_base.mainTexture = cardImage;
		
		if(m_card.m_frame != null)
		{
			m_card.m_frame.mainTexture = cardFrame;
		}
		
		// InitInfo2 needs the card's own Start to have run, so this waits for its started flag.
		while(!m_card.started)
		{
			yield return null;
		}
		
		m_card.InitInfo2(id, cardAdditionalInfo.m_speed, cardAdditionalInfo.m_lv, cardAdditionalInfo.m_power, -1, false);
		m_card.SetElementType(id);

		m_card.m_base.enabled = true;
		if(m_card.m_frame != null)
		{
			m_card.m_frame.enabled = true;
		}

		if(m_cardSelfLoad != true)
		{
			m_card.m_isSelfDestroy = false;	//画像をStageMedalUIで破棄するのでCard側には消させない
		}

		PersonalityInfo pinfo = PersonalityInfo.Find(id);
		if(pinfo != null)
		{
			rewardName = pinfo.m_name;
		}

		SetRewardName(rewardName);
	}
	
	/// <summary>
	/// Hides the card reward and loads the item icon from the item's asset bundle. If the item is
	/// unknown, the name is empty. If it has no asset name, the icon is hidden.
	/// </summary>
	public IEnumerator InitItem(string id, Texture _iconImage = null)
	{
		string rewardName = string.Empty;
		
		m_rewardType = RewardType.Item;
		
		m_cardRoot.SetActive(false);
		
		DispCompleteIcon(false);
		
		m_itemSelfLoad = false;
		
		ItemInfo iinfo = ItemInfo.Find(id);
		if(iinfo != null)
		{
			if(string.IsNullOrEmpty(iinfo.m_assetName))
			{
				m_itemRoot.SetActive(false);
			}
			else
			{
				bool loadEnd = false;
				AssetBundleContainer ac = null;
				string reqId = string.Empty;
				reqId = AssetBundleMan.s_inst.Load( iinfo.m_assetName, 
				                                   (AssetBundleContainer p) => {
					ac = p;
					loadEnd = true;
				});
				while (!loadEnd) {
					yield return null;
				}
				
				// m_itemSelfLoad is set only when a texture was actually obtained, so
				// DestroyItemIcon frees only textures loaded here.
				if (ac != null && ac.m_data != null) {

					yield return ac.LoadAsset<Texture> (iinfo.m_assetName);
					
					Object obj = ac.AssetObj;
					if(obj != null)
					{
						m_itemTex.mainTexture = obj as Texture;
						m_itemRoot.SetActive(true);
						m_itemSelfLoad = true;
					}
				}
				
				AssetBundleMan.s_inst.Unload(reqId);
			}

			rewardName = iinfo.m_name;
		}
		
		SetRewardName(rewardName);
	}

	public void Term()
	{
		DestroyMedals();

		DestroyCard();
		DestroyItemIcon();

		if(m_card != null)
		{
			m_card.gameObject.SetActive(false);
		}
		
		BUtil.PlayTween(gameObject, (int)TweenCtrl.Step.TERM);
	}
	/// <summary>
	/// Sets the panel alpha just under 1 and restores it to 1 in In2. Medals already held play
	/// their START tween; all others, in the None or Get state, are dimmed to half alpha until
	/// MedalGet animates the Get ones.
	/// </summary>
	public void In()
	{
		UIPanel up = m_scrollView.gameObject.GetComponent<UIPanel>();
		if(up != null)
		{
			up.alpha = 0.999f;
		}
		
		if(m_card != null)
		{
			m_card.gameObject.SetActive(true);
		}
		BUtil.PlayTween(gameObject, (int)TweenCtrl.Step.IN);
		foreach(Medal m in m_medals)
		{
			if(m.m_state == Medal.State.Have)
			{
				BUtil.PlayTweensInChildren(m.m_go, (int)TweenCtrl.Step.START);
			}
			else
			{
				m.SetStateNone(0.5f);	
			}
		}

		m_tap = false;

		SEADMan.Play ("bt_result_window_open", 0, SEADMan.soundType.ETC);
	}
	public void In2()
	{
		UIPanel up = m_scrollView.gameObject.GetComponent<UIPanel>();
		if(up != null)
		{
			up.alpha = 1.0f;
		}
		
	}
	public void Out()
	{
		BUtil.PlayTween(gameObject, (int)TweenCtrl.Step.OUT);
	}
	
	/// <summary>
	/// Which icon root is used depends on m_rewardType, so call it after InitCard or InitItem. With
	/// direct it plays tween 4 silently; otherwise it plays tween 1 with a sound.
	/// </summary>
	public void DispCompleteIcon(bool flg, bool direct = false)
	{
		if(m_rewardType == RewardType.Card)
		{
			if(flg)
			{
				m_cardCompleteIconRoot.SetActive(true);
				
				TweenCtrl2 tween = m_cardCompleteIconRoot.GetComponent<TweenCtrl2>();
				if(tween != null)
				{
					if(direct)
					{
						tween.Play(4);
					}
					else
					{
						tween.Play(1);
						SEADMan.Play ("bt_get_okurimono", 0, SEADMan.soundType.ETC);
					}
				}
			}
			else
			{
				m_cardCompleteIconRoot.SetActive(false);
			}
		}
		else
		{
			if(flg)
			{
				m_itemCompleteIconRoot.SetActive(true);
				
				TweenCtrl2 tween = m_itemCompleteIconRoot.GetComponent<TweenCtrl2>();
				if(tween != null)
				{
					if(direct)
					{
						tween.Play(4);
					}
					else
					{
						tween.Play(1);
						SEADMan.Play ("bt_get_okurimono", 0, SEADMan.soundType.ETC);
					}
				}
			}
			else
			{
				m_itemCompleteIconRoot.SetActive(false);
			}
		}
	}
	
	
	public void SetRewardName(string str)
	{
		if(m_rewardNameLabel == null)
		{
			return;
		}
		
		m_rewardNameLabel.text = str;
	}
	
	public void SetOnClickEvent(EventDelegate ev)
	{
		m_onClickEvent = ev;
	}
	
	/// <summary>
	/// Destroys the card object. Card textures are released only when this component loaded them.
	/// </summary>
	private void DestroyCard()
	{
		if(m_card != null)
		{
			Destroy(m_card.gameObject);
			m_card = null;

			if(m_cardSelfLoad)
			{
				TeamInfo.s_inst._DeleteAllCardTextureWithReferenceCount ();
				m_cardSelfLoad = false;
			}
		}
	}

	private void DestroyItemIcon()
	{
		// Uses DestroyImmediate with asset destruction allowed, because the texture came from a
		// bundle that InitItem has already unloaded.
		if(m_itemTex.mainTexture != null && m_itemSelfLoad)
		{
			DestroyImmediate(m_itemTex.mainTexture, true);
			m_itemTex.mainTexture = null;
			m_itemSelfLoad = false;
		}
	}
	
	/// <summary>
	/// Saves the next node before destroying each row, then clears the list.
	/// </summary>
	private void DestroyLines()
	{
		if(m_medalLines == null)
		{
			return;
		}
		
		LinkedListNode<GameObject> node = m_medalLines.First;
		LinkedListNode<GameObject> next = null;
		
		while (node != null)
		{
			next = node.Next;
			
			GameObject l = node.Value;
			
			//オブジェクトからスクロールビューを解除
			UIDragScrollView dsv = l.GetComponent<UIDragScrollView>();
			if(dsv != null)
			{
				dsv.scrollView = null;
			}
			
			// Detaching the row removes it from the grid at once, since Destroy only takes effect
			// later in the frame.
			l.transform.parent = null;
			
			//events
			UIEventTrigger uiet = l.GetComponent<UIEventTrigger>();
			if(uiet != null)
			{
				uiet.onClick.Clear();
			}
			
			Destroy(l);
						
			node = next;
		}
		
		
		m_medalLines.Clear();
	}

	//全メダルを削除
	private void DestroyMedals()
	{
		// Detaches and destroys each medal object, then the rows that held them.
		foreach(Medal m in m_medals)
		{
			//オブジェクトからスクロールビューを解除
			UIDragScrollView dsv = m.m_go.GetComponent<UIDragScrollView>();
			if(dsv != null)
			{
				dsv.scrollView = null;
			}

			m.m_go.transform.parent = null;
			Destroy(m.m_go);
		}
		
		m_medals.Clear();
		
		DestroyLines();
	}
	
	/// <summary>
	/// Keyed by character id: a repeat id only updates the state and image of the existing medal. A
	/// new medal's object stays unparented until reposition places it.
	/// </summary>
	public void AddMedal(string cid, Medal.State state)
	{
		Medal medal = FindMedal(cid);
		if(medal == null)
		{
			medal = new Medal();
			medal.m_cid = cid;
			medal.m_go = (GameObject)Instantiate(m_medalPrefab);
			m_medals.AddLast(medal);
		}
		medal.m_state = state;
		medal.SetImage(cid);
	}
	

	
	/// <summary>
	/// Builds new rows of seven medals under the grid and moves every medal into its slot. Only
	/// after that are the old rows destroyed, so destroying them does not take the medals with
	/// them.
	/// </summary>
	public void reposition()
	{
		if(m_card != null)
		{
			m_card.gameObject.SetActive(false);
		}

		// The new rows are gathered here and replace m_medalLines only after DestroyLines has
		// cleared the old ones.
		LinkedList<GameObject> medalLines = new LinkedList<GameObject>();
		
		int medalCounter = 0;
		GameObject image = null;
		
		foreach(Medal m in m_medals)
		{
			// Slot within the row. For example, the tenth medal (counter 9) gets a = 2, sits in
			// the second row and goes under the child "position03".
			int a = medalCounter % 7;
			
			if(a == 0)
			{
				image = (GameObject)Instantiate(m_medalLinePrefab);
				BUtil.Nest(m_scrollViewGrid.gameObject, image);

				UIEventTrigger uiet = image.GetComponent<UIEventTrigger>();
				if(uiet != null)
				{
					// The event set through SetOnClickEvent takes precedence; without one, a tap
					// on a row goes to OnClickLine.
					EventDelegate ev = m_onClickEvent;
					if(ev == null)
					{
						ev = new EventDelegate(this, "OnClickLine");
					}
					
					uiet.onClick.Add(ev);
				}

				medalLines.AddLast(image);
			}
			
			if(image != null)
			{
				Transform t = image.transform.FindChild("position" + (a + 1).ToString("00"));
				if(t != null)
				{
					BUtil.Nest(t.gameObject, m.m_go);
					m.m_go.transform.localPosition = Vector3.zero;
					
					
					UIDragScrollView dsv = m.m_go.GetComponent<UIDragScrollView>();
					if(dsv != null)
					{
						dsv.scrollView = m_scrollView;
					}
				}
			}
			
			medalCounter++;
		}
		
		//古いメダルラインをDestroy
		DestroyLines();
		
		//新しいメダルラインを設定
		m_medalLines = medalLines;

		if(m_scrollViewGrid != null)
		{
			m_scrollView.ResetPosition();
			m_scrollViewGrid.repositionNow = true;
		}
	}

	public void scrolllViewReposition()
	{
		m_scrollView.ResetPosition();
		m_scrollViewGrid.repositionNow = true;
	}

	public void InEnd()
	{
		scrolllViewReposition();
	}

	
	//同じCIDを探す
	private Medal FindMedal(string cid)
	{
		foreach(Medal m in m_medals)
		{
			if(m.m_cid == cid)
			{
				return m;
			}
		}
		
		return null;
	}
	
	//一括演出用
	public void MedalGet()
	{
		// Counts the medals that animate. The sound plays once for the whole batch, not once per
		// medal.
		int cnt = 0;

		for(LinkedListNode<Medal> n = m_medals.First; n != null; n = n.Next)
		{
			if(n.Value.On())
			{
				cnt++;
			}
		}

		if(cnt > 0)
		{
			SEADMan.Play ("bt_result_medal", 0, SEADMan.soundType.ETC);
		}
	}
	
	public void OnClickNext()
	{
		m_tap = true;
	}
	
	public void OnClickLine()
	{
		m_tap = true;
	}
	
	/// <summary>
	/// Stays true after a tap until In runs again.
	/// </summary>
	public bool IsTap()
	{
		return m_tap;
	}
	
	/// <summary>
	/// True when no medal is in the None state, which includes the case where there are no medals.
	/// </summary>
	public bool IsComplete()
	{
		for(LinkedListNode<Medal> n = m_medals.First; n != null; n = n.Next)
		{
			if(n.Value.m_state == Medal.State.None)
			{
				return false;
			}
		}
		return true;
	}
	#endregion

}
