/*
 * Fills and clears one character slot of a deck display, and decides which trait icons apply to
 * it. Static helpers take a slot GameObject, fetch its chara_data component, and return null or do
 * nothing when the component is absent. Each slot is handled in two parts, chosen by isBG: the
 * frame part (element sprite, frame, level text) and the foreground part (rank, marks, stored ids,
 * trait button). The trait icon pass tests each trait parameter with isMeInScope, which reads the
 * ids and position stored by the foreground _SetGraphPara call. That call must therefore come
 * first for the same slot. Selection and trait data are shared through Mission_FinalCheck statics.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class chara_data : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake; later instances do not replace it.
	/// </summary>
	static public chara_data s_inst = null;
	public UISprite m_attribute;
	public UILabel m_lv;
	public UISprite m_leader;
	public UISprite m_dere;
	public UISprite m_BG;
	public UISprite m_condition;
	public UIButton m_propertySelect;
	/// <summary>
	/// Indexed by a trait parameter's m_no minus one, so m_no 1 maps to element 0.
	/// </summary>
	public UITexture[] m_property;

	public string m_charaID;
	public string m_cardID;
	public string m_ID;
	/// <summary>
	/// -1 means no trait level is held; Awake and _PreResetGraphPara restore it.
	/// </summary>
	public int m_tokuseiLv;
	/// <summary>
	/// Slot position; 4 is treated apart in isMeInScope under monolith and captain modes, and -1
	/// marks a cleared slot.
	/// </summary>
	public int m_postion;

	/// <summary>
	/// These four levels are compared against a parameter's m_scope_value in isMeInScope; they
	/// start at 0.
	/// </summary>
	public int m_pLv;
	public int m_cLv;
	public int m_cSpeed;
	public int m_cSkil;

	public GameObject m_playerrank_position;
	public playerrank_assets2 m_playerRank;
	
	/// <summary>
	/// Receives PropertySelect with this component when the trait button is clicked.
	/// </summary>
	public GameObject m_sendMassageGO;
	
	void OnDestroy()
	{
		m_attribute = null;
		m_lv = null;
		m_leader = null;
		m_dere = null;
		m_BG = null;
		m_condition = null;
		m_propertySelect = null;
		m_property = null;
		m_playerrank_position = null;
		m_playerRank = null;
		m_sendMassageGO = null;
	}
	void Awake()
	{
		if( s_inst == null)
		{
			s_inst = this;
		}

		m_pLv = 0;
		m_cLv = 0;
		m_cSpeed = 0;
		m_cSkil = 0;
		m_tokuseiLv = -1;
	}
	void Start ()
	{
		// Starts with an empty element sprite and every optional mark, button and trait icon
		// hidden until a _SetGraphPara call fills them.
		m_attribute.spriteName = string.Empty;
		if( m_dere != null)
		{
			m_dere.enabled = false;
		}
		if( m_condition != null)
		{
			m_condition.enabled = false;
		}
		if( m_propertySelect != null)
		{
			m_propertySelect.gameObject.SetActive(false);
		}
		if( m_property.Length >0)
		{
			foreach( UITexture im in m_property)
			{
				if( im != null)
				{
					im.enabled = false;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnClickPropertySelect()
	{
		if( m_sendMassageGO != null)
		{
			m_sendMassageGO.SendMessage("PropertySelect",this);
		}
	}

	/// <summary>
	/// Returns true when any one scope entry matches this slot, so entries combine as OR. Helper
	/// cards (isH) never receive ExpUp. Under monolith mode, most cases exclude position 4;
	/// position 4 is the only slot matched by FriendTypeMonolith, and by FriendTypeCaptain in
	/// captain mode.
	/// </summary>
	bool isMeInScope( TokuseiInfo.AddParam tiap ,string cID, string pID, bool isH, bool isMonolith,bool isCaptain )
	{
		if( tiap.m_type == ParamType.Type.ExpUp)
		{
			if( isH == true)
			{
				return false;
			}
		}
		ScopeType[] scope = tiap.m_scope;
		// During a point event, a PointUp with no scope applies everywhere. Otherwise it applies
		// only when a scope type string equals one comma-separated event planning type. For
		// example, "a,b" against an entry "b" gives true, and an empty planning type gives false.
		// No other condition is tested here.
		if( tiap.m_type == ParamType.Type.PointUp && Mission_FinalCheck.isPointEvent == true)
		{
			if( scope == null )
			{
				return true;
			}
			if( string.IsNullOrEmpty( Mission_FinalCheck.eventPlannningType ) == false)
			{
				bool bRetry = false;
				string[] tEventPlannningType = Mission_FinalCheck.eventPlannningType.Split(new char[] {','});
				foreach( ScopeType st  in scope)
				{
					foreach( string ePT in tEventPlannningType)
					{
						if( st.m_typeStr == ePT )
						{
							bRetry = true;
						}
					}
				}
				return bRetry;
			}
			return false;
		}
		else
		{
			// Outside that case, a parameter without a scope matches nothing.
			if( tiap.m_type == ParamType.Type.PointUp )
			{
				if( scope == null )
				{
					return false;
				}
			}
			else
			{
				if( scope == null )
				{
					return false;
				}
			}
		}

		// Threshold shared by the level cases below.
		float v = tiap.m_scope_value;
		bool bRet = false;
		CharaInfo tcharaInfo = CharaInfo.Find( pID);
		// The sex and element cases look up this slot's stored ids, not the pID and cID arguments.
		CharaInfo tcharaInfoM = CharaInfo.Find( m_charaID);
		PersonalityInfo pinfo = PersonalityInfo.Find( cID);
		PersonalityInfo pinfoM = PersonalityInfo.Find( m_cardID);
		foreach( ScopeType st  in scope)
		{
			switch( st.m_type )
			{
			case ScopeType.Type.All:
			case ScopeType.Type.FriendAll:
				bRet = true;
				break;
			case ScopeType.Type.Myself:
				// Myself needs the same character and a non-helper card. FriendOtherAll, below,
				// accepts a different character or a helper.
				if( m_charaID == pID)
				{
					if( isH == false)
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendOtherAll:
				if( m_charaID != pID)
				{
					bRet = true;
				}
				else
				{
					if( isH == true)
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendMale:// 性別　男性
				if( tcharaInfoM.m_sex == CharaInfo.Sex.Male)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendFemale:// 性別　女性
				if( tcharaInfoM.m_sex == CharaInfo.Sex.Female)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendNone:// 属性　無し
				if( pinfoM.m_element == PersonalityInfo.Element.None)
				{
					bRet = true;
				}
				break;
			case ScopeType.Type.FriendMagic:
				if( pinfoM.m_element == PersonalityInfo.Element.Magic)
				{
					bRet = true;
				}
				break;
			case ScopeType.Type.FriendMilitary:
				if( pinfoM.m_element == PersonalityInfo.Element.Military)
				{
					bRet = true;
				}
				break;
			case ScopeType.Type.FriendSpirit:
				if(pinfoM.m_element == PersonalityInfo.Element.Spirit)
				{
					bRet = true;
				}
				break;
			case ScopeType.Type.FriendLight:
				if(pinfoM.m_element == PersonalityInfo.Element.Light)
				{
					bRet = true;
				}
				break;
			case ScopeType.Type.FriendDarkness:
				if(pinfoM.m_element == PersonalityInfo.Element.Darkness)
				{
					bRet = true;
				}
				break;
			case ScopeType.Type.FriendTypeHuman:// コードタイプ　人
				if(isMonolith == true)
				{
					if( m_postion != 4)
					{
						bRet = true;
					}
				}
				else
				{
					bRet = true;
				}
				break;
			case ScopeType.Type.FriendTypeMonolith:// コードタイプ　コード
				if( isMonolith == true)
				{
					if( m_postion == 4)
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendTypeCaptain:
				if( isCaptain == true)
				{
					if( m_postion == 4)
					{
						bRet = true;
					}
				}
				break;
			// These four types never set a match here.
			case ScopeType.Type.FriendTypeUAV:
				break;
			case ScopeType.Type.FriendTypeVTank:
				break;
			case ScopeType.Type.FriendTypeSpirit:
				break;
			case ScopeType.Type.FriendTypeNoMove:
				break;
			case ScopeType.Type.CharaId:
				if( m_charaID == st.m_typeStr)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendOverLevel:// 編成レベルが以上
				// For a helper whose level exceeds the deck cap, the cap is compared instead. For
				// example, m_pLv 80, deckMaxLv 60 and v 50 give 60 >= 50, which is true.
				if( isH )
				{
					if( m_pLv > Mission_FinalCheck.deckMaxLv)
					{
						if( Mission_FinalCheck.deckMaxLv >= v)
						{
							bRet = true;
						}
					}
					else
					{
						if( m_pLv >= v)
						{
							bRet = true;
						}
					}
				}
				else
				{
					if( m_pLv >= v)
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendLessLevel:// 編成レベルが以下
				// Same capping as above: m_pLv 80, deckMaxLv 60 and v 70 give 60 <= 70, which is
				// true.
				if( isH )
				{
					if( m_pLv > Mission_FinalCheck.deckMaxLv)
					{
						if( Mission_FinalCheck.deckMaxLv <= v)
						{
							bRet = true;
						}
					}
					else
					{
						if( m_pLv <= v)
						{
							bRet = true;
						}
					}
				}
				else
				{
					if( m_pLv <= v)
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendOverCardLevel:// カードレベルが以上
				if( m_cLv >= v)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendLessCardLevel:// カードレベルが以下
				if( m_cLv <= v)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendOverCardSpdLevel:
				if( m_cSpeed >= v)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendLessCardSpdLevel:
				if( m_cSpeed <= v)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendOverCardSkillLevel:
				if( m_cSkil >= v)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			case ScopeType.Type.FriendLessCardSkillLevel:
				if( m_cSkil <= v)
				{
					if( isMonolith == true)
					{
						if( m_postion != 4)
						{
							bRet = true;
						}
					}
					else
					{
						bRet = true;
					}
				}
				break;
			}
		}
		return bRet;
	}
	/// <summary>
	/// Runs only for the foreground part. For each trait parameter unlocked at tlv, checked against
	/// m_growLv[m_no - 1], it shows that parameter's icon in slot m_no - 1 when isMeInScope accepts
	/// it and the icon texture is loaded. For example, m_no 2 with m_growLv[1] 30 and tlv 35 is
	/// tested.
	/// </summary>
	public static chara_data _SetGraphParaProperty(  string cID, string pID,int tlv, GameObject graphGO, bool isH,bool isBG)
	{
		chara_data cdata =(chara_data) graphGO.GetComponent<chara_data>();
		if( cdata != null)
		{
			if(isBG == false )
			{
				if( Mission_FinalCheck.tokuseiInfo != null)
				{
					foreach( TokuseiInfo.AddParam  tiap in Mission_FinalCheck.tokuseiInfo.m_param)
					{
						if( tlv >= Mission_FinalCheck.tokuseiInfo.m_growLv[tiap.m_no - 1])
						{
							if( cdata.isMeInScope( tiap,cID,pID,isH,Mission_FinalCheck.s_inst.isMonolithcodeMode(),Mission_FinalCheck.s_inst.isCaptainMode()))
							{
								if( Mission_FinalCheck.TokuseiIconTexture != null && Mission_FinalCheck.TokuseiIconTexture.ContainsKey(tiap.m_asset ))
								{
									cdata.m_property[ tiap.m_no - 1].mainTexture = Mission_FinalCheck.TokuseiIconTexture[tiap.m_asset];
									cdata.m_property[ tiap.m_no - 1].enabled = true;
								}
							}
						}
					}
				}
			}
			return cdata;
		}
		return null;
	}

	/// <summary>
	/// Fills one part of a slot. isBG selects frame, element and level text; otherwise it sets
	/// rank, marks, stored ids and trait button. The returned component, or null, comes from
	/// graphGO.
	/// </summary>
	public static chara_data _SetGraphPara( int postion, string pID,string cID,string ID, int lv,int tlv,int dp,int element,bool condition,GameObject graphGO , GameObject rankGO ,bool isR,bool isH,bool isBG)
	{
		chara_data cdata =(chara_data) graphGO.GetComponent<chara_data>();
		if( cdata != null)
		{
			if( isBG )
			{
				cdata.m_attribute.spriteName = PersonalityInfo.GetCardElementSpriteName((PersonalityInfo.Element)element);
				cdata.m_attribute.MarkAsChanged();

				// Own cards get a white level, turned yellow when lv exceeds a positive level
				// recorded for pID in ParamWatcher.charas.
				if(isH == false )
				{
					cdata.m_BG.spriteName = "baseframe";
					cdata.m_lv.color = Color.white;
					JSONValue target = ParamWatcher.charas[ pID];
					if( target != null)
					{
						int targetLv = JsonUtil.GetInt(target.Obj,"level",0);
						if( targetLv > 0)
						{
							if( lv > targetLv)
							{
								cdata.m_lv.color = Color.yellow;						
							}
						}
					}
				}
				else
				{
					cdata.m_BG.spriteName = "baseframe_support";
					
					// A helper over the deck cap is shown at the cap in red. For example, lv 70
					// with cap 60 displays "60"; the clamped lv also feeds the yellow check is
					// skipped.
					if( lv > Mission_FinalCheck.deckMaxLv)
					{
						lv = Mission_FinalCheck.deckMaxLv;
						
						cdata.m_lv.color = Color.red;
					}
					else
					{
						cdata.m_lv.color = Color.white;
						JSONValue target = ParamWatcher.charas[ pID];
						if( target != null)
						{
							int targetLv = JsonUtil.GetInt(target.Obj,"level",0);
							if( targetLv > 0)
							{
								if( lv > targetLv)
								{
									cdata.m_lv.color = Color.yellow;						
								}
							}
						}
					}
				}
				if( isH == false)
				{
					PersonalityInfo pinfo = PersonalityInfo.Find( cID);
					if( pinfo != null)
					{
						if( pinfo.IsHaseProperty())
						{
							// Besides the special frame, the selected trait card writes its level,
							// position and ids into Mission_FinalCheck statics.
							if( Mission_FinalCheck.deckTokuseiSelectID == ID)
							{
								cdata.m_BG.spriteName = "baseframe_special";
								Mission_FinalCheck.tokuseiLv = tlv;
								Mission_FinalCheck.deckTokuseiSelectPostion = postion;
								Mission_FinalCheck.deckTokuseiSelectPID = pID;
								Mission_FinalCheck.deckTokuseiSelectCID = cID;
							}
						}
					}
				}
				cdata.m_BG.MarkAsChanged();
				cdata.m_lv.text = string.Empty + lv;
			}
			else
			{
				// isR takes the player's rank_point, but a helper overrides it with
				// TeamInfo.s_selectSupportRankPoint. At -1, the rank display is left untouched.
				int enableRank = -1;
				if( isR )
				{
					enableRank = (int)ParamWatcher.player.GetNumber( "rank_point");
				}
				if( isH == true)
				{
					enableRank = TeamInfo.s_selectSupportRankPoint;
				}
				if( enableRank != -1 && cdata.m_playerRank != null)
				{
					GameObject parentGO = cdata.m_playerRank.gameObject.transform.parent.gameObject;	
					
					// A fresh copy of rankGO replaces the current rank object under the same
					// parent. If the copy lacks playerrank_assets2, it is destroyed and the old
					// rank object is kept and updated.
					GameObject gopr = (GameObject)Instantiate(rankGO,Vector3.zero,Quaternion.identity) ;
					playerrank_assets2 pa2 = gopr.GetComponent<playerrank_assets2>();
					if( pa2 != null)
					{
						gopr.transform.parent = parentGO.transform;
						gopr.transform.localScale = Vector3.one;
						gopr.transform.localPosition = Vector3.zero;
						
						Destroy(cdata.m_playerRank.gameObject);
						cdata.m_playerRank = pa2;
					}
					else
					{
						Destroy(gopr);
					}
					int type =cdata.m_playerRank.SetRank(enableRank,false,false);

					// Playgroup 
					TweenCtrl tc = cdata.m_playerrank_position.GetComponent<TweenCtrl>();
					if( tc != null)
					{
						string[] rankTxt = playerrank_assets2.GetRankSpriteNamesFromText(cdata.m_playerRank.GetRankText(enableRank));
						if( rankTxt != null)
						{
							// The tween group is 19 plus the count of rank sprite names, so two
							// names play group 21. Without names, group 22 plays with a left
							// pivot, but only when SetRank returned 0.
							tc.PlayGroup( 19 + rankTxt.Length);
						}
						else
						{
							if( type == 0)
							{
								tc.PlayGroup( 22);
								if(cdata.m_playerRank.m_text != null)
								{
									cdata.m_playerRank.m_text.pivot = UIWidget.Pivot.Left;
								}
							}
						}
					}
				}
				// A dp of 100 or more shows the dere mark.
				if( dp >= 100)
				{
					cdata.m_dere.enabled = true;
				}
				else
				{
					cdata.m_dere.enabled = false;
				}
				// The condition sprite shows when condition is false.
				if( condition )
				{
					cdata.m_condition.enabled = false;
				}
				else
				{
					cdata.m_condition.enabled = true;
				}
				
				// isMeInScope later reads these stored values.
				cdata.m_charaID = pID;
				cdata.m_cardID = cID;
				cdata.m_ID = ID;
				cdata.m_postion = postion;
				// The trait button appears only for non-helper cards that have a trait; its sprite
				// marks whether this card is the selected one.
				if( isH == false)
				{
					PersonalityInfo pinfo = PersonalityInfo.Find( cID);
					if( pinfo != null)
					{
						if( pinfo.IsHaseProperty())
						{
							cdata.m_tokuseiLv = tlv;
							if( Mission_FinalCheck.deckTokuseiSelectID == ID)
							{
								cdata.m_propertySelect.GetComponent<UISprite>().spriteName = "button_Property";
							}
							else
							{
								cdata.m_propertySelect.GetComponent<UISprite>().spriteName = "button_Property2";
							}
							cdata.m_propertySelect.gameObject.SetActive(true);
						}
						else
						{
							cdata.m_propertySelect.gameObject.SetActive(false);
						}
					}
				}
			}
			return  cdata;
		}
		return null;
	}
	/// <summary>
	/// Clears trait icons only, ready for a fresh _SetGraphParaProperty pass.
	/// </summary>
	public static void _PreResetGraphProperty(GameObject graphGO)
	{
		chara_data cdata =(chara_data) graphGO.GetComponent<chara_data>();
		if( cdata != null)
		{
			foreach( UITexture im in cdata.m_property)
			{
				if( im != null)
				{
					im.mainTexture = null;
					im.enabled = false;
				}
			}
		}
	}
	/// <summary>
	/// Restores the level fields and m_tokuseiLv to their Awake defaults, then blanks the chosen
	/// part. The foreground branch also clears the ids, sets position to -1 and hides the trait
	/// icons.
	/// </summary>
	public static void _PreResetGraphPara(GameObject graphGO, bool isBG)
	{
		chara_data cdata =(chara_data) graphGO.GetComponent<chara_data>();
		if( cdata != null)
		{
			cdata.m_pLv = 0;
			cdata.m_cLv = 0;
			cdata.m_cSpeed = 0;
			cdata.m_cSkil = 0;
			cdata.m_tokuseiLv = -1;
			if( isBG )
			{
				cdata.m_attribute.spriteName = string.Empty;	
				cdata.m_attribute.MarkAsChanged();
				cdata.m_lv.text = string.Empty;
			}
			else
			{
				cdata.m_dere.enabled = false;			
				cdata.m_condition.enabled = false;
				if( cdata.m_propertySelect != null)
				{
					cdata.m_propertySelect.gameObject.SetActive(false);
				}
				cdata.m_charaID = null;
				cdata.m_cardID = null;
				cdata.m_ID = null;
				cdata.m_postion = -1;
				
				foreach( UITexture im in cdata.m_property)
				{
					if( im != null)
					{
						im.mainTexture = null;
						im.enabled = false;
					}
				}
			}
		}
	}
	/// <summary>
	/// Unlike _PreResetGraphPara, this sets the non-selectable frame. In the foreground branch it
	/// clears only m_charaID, leaving the card id, ID, position, levels and trait icons as they
	/// were.
	/// </summary>
	public static void _ResetGraphPara(GameObject graphGO, bool isBG)
	{
		chara_data cdata =(chara_data) graphGO.GetComponent<chara_data>();
		if( cdata != null)
		{
			if( isBG )
			{
				cdata.m_attribute.spriteName = string.Empty;	
				cdata.m_attribute.MarkAsChanged();
				cdata.m_BG.spriteName = "baseframe_nonselectable";
				cdata.m_BG.MarkAsChanged();
				
				cdata.m_lv.text = string.Empty;
			}
			else
			{
				cdata.m_dere.enabled = false;			
				cdata.m_condition.enabled = false;
				if( cdata.m_propertySelect != null)
				{
					cdata.m_propertySelect.gameObject.SetActive(false);
				}
				cdata.m_charaID = null;
			}
		}
	}

}
