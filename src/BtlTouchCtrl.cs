/*
 * Turns taps, drags and holds on battle characters into touch results for the battle controller. A
 * tap on a ready player-side character links it and pauses the battle. Further taps before
 * attackDelayTime runs out extend the chain, and when the delay expires with no swipe window open
 * the chain is sent as an Attack. A drag reaching the swipe detector's minimum distance opens a
 * short window in which UpdateImpl tries a Special, or a ComboSpecialFinish when two or more are
 * linked, against the special gauge. Releasing on a valid enemy with nothing linked sends a
 * Target.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BtlTouchCtrl:MonoBehaviour
{
	public enum ActType
	{
		Attack,
		Special,
		ComboSpecialFinish,
		Target,
	}
	/// <summary>
	/// Payload handed to SetTouchResult: lst holds the posId of each involved character in link
	/// order, and type says how to act on them.
	/// </summary>
	public class TouchInfo
	{
		public ActType type=ActType.Attack;
		public List<string> lst=null;

		~TouchInfo()
		{
			if(lst!=null)
			{
				lst.Clear();
				lst=null;
			}
		}
	}
	public GameObject touch_fx;
	public GameObject link_root;
	public GameObject[] link_point;
	/// <summary>
	/// Seconds left before Update clears the link points; a combo special sets 0.5 so the points
	/// stay visible briefly instead of clearing at once.
	/// </summary>
	float m_linkPointClearWait=0;

	public Camera touchCam;
	public UIPanel linkPanel;
	public UIPanel linkPanel_d;
	public float attackDelayTime=0.35f;
	public float doubleTapInterval=0.35f;
	public float touchActScale=2f;
	public float touchActTime=0.3f;
	public float TapTime=0.3f;

	/// <summary>
	/// Player characters linked in the current chain, in tap order; its count chooses combo or
	/// single special cost, the link point prefab and the link sound.
	/// </summary>
	List<CharCtrl2> c_link=new List<CharCtrl2>();
	float touchTC=0f;
	CharCtrl2 tcc2=null;
	CharCtrl2 tcc2sp=null;
	
	bool isOn=false;
	bool isTouch=false;
	Vector3 mpos=Vector3.zero;
	Vector3 touchOrg=Vector3.zero;
	Vector3 touchLast=Vector3.zero;

	Camera linkCam=null;
	Vector3 scvec=Vector3.zero;
	Vector3 hscvec=Vector3.zero;
	Dictionary<CharCtrl2,GameObject> linkRootDic=new Dictionary<CharCtrl2, GameObject>();
	List<GameObject> linkPointLst=new List<GameObject>();
	SwipeDetector swipeDetector=null;
	bool swipeOn=false;
	bool swipeChkOn=false;
	/// <summary>
	/// Calls to UpdateImpl left in the swipe window; TouchEnd sets 5, so the window closes on the
	/// sixth call (5,4,3,2,1,0,-1).
	/// </summary>
	int swipeChkFrame=0;
	bool dtChkOn=false;
	/// <summary>
	/// Restarted from attackDelayTime on each link, so the chained attack fires that long after the
	/// last tap.
	/// </summary>
	float atkDelayTC=0;
	/// <summary>
	/// Only ever 0 or 1, so the pause key is set once and released once however often _SetPause is
	/// called.
	/// </summary>
	int pause_cnt=0;

	bool tapIgnore=false;
	bool swipeIgnore=false;

	void OnDestroy()
	{
		if(c_link!=null)
		{
			c_link.Clear();
			c_link=null;
		}
		if(linkRootDic!=null)
		{
			linkRootDic.Clear();
			linkRootDic=null;
		}
		if(linkPointLst!=null)
		{
			linkPointLst.Clear();
			linkPointLst=null;
		}

		touch_fx=null;
		link_root=null;
		link_point=null;
		touchCam=null;
		linkPanel=null;
		linkPanel_d=null;
		tcc2=null;
		tcc2sp=null;
		swipeDetector=null;
	}

	/// <summary>
	/// Walks up from linkPanel's parent to the first ancestor with a Camera and derives the UI
	/// scale from it: width 1136 and height 1136 divided by the camera aspect, halved in hscvec for
	/// centring. Without such an ancestor both stay zero and CalcCharPos returns zero.
	/// </summary>
	void Awake()
	{
		isTouch=false;

		for(Transform trans=linkPanel.transform.parent;trans!=null;trans=trans.parent)
		{
			if(trans.GetComponent<Camera>()!=null)
			{
				linkCam=trans.GetComponent<Camera>();
				scvec=new Vector3(1136f,1136f/linkCam.aspect,0);
				hscvec=scvec*0.5f;
				break;
			}
		}
		swipeDetector=gameObject.GetComponent<SwipeDetector>();
	}
	
	/// <summary>
	/// Switching on drops any half-finished press so it is not later ended as a tap; the linked
	/// chain is left as is.
	/// </summary>
	public void On(bool fl)
	{
		if(isOn!=fl)
		{
			isOn=fl;
			if(isOn)
			{
				isTouch=false;
				tcc2=null;
			}
		}
	}

	/// <summary>
	/// Only real transitions reach BattleCtrl2.SetPauseKey; pausing while paused or unpausing while
	/// unpaused returns early.
	/// </summary>
	void _SetPause(bool fl)
	{
		if(fl)
		{
			if(pause_cnt!=0)
			{
				return;
			}
			pause_cnt++;
		}
		else
		{
			if(pause_cnt==0)
			{
				return;
			}
			pause_cnt--;
		}
		BattleCtrl2.SetPauseKey(fl,"BtlTouchCtrl");
	}

	void Update()
	{
		if(m_linkPointClearWait>0.0f)
		{
			m_linkPointClearWait-=Time.deltaTime;
			if(m_linkPointClearWait<=0.0f)
			{
				m_linkPointClearWait=0.0f;
				ClearLinkPoint();
			}
		}
	}

	/// <summary>
	/// Not a Unity message, so it runs only when called, and does nothing while off or while
	/// BattleIsUp reports true. Order matters: the swipe window is aged, a pending special is
	/// resolved (returning early for the frame), the delayed attack is fired, and only then is new
	/// input read.
	/// </summary>
	public void UpdateImpl()
	{
		if(!isOn)
		{
			return;
		}

		if(BattleCtrl2.s_inst.BattleIsUp())
		{
			return;
		}

		touchTC+=Time.deltaTime;

		if(swipeChkOn)
		{
			swipeChkFrame--;
			// Window expired without a special: the pause is released only if nothing is linked,
			// and the special candidate is dropped.
			if(swipeChkFrame<0)
			{
				if(c_link.Count==0)
				{
					_SetPause(false);
				}
				tcc2sp=null;
				swipeChkOn=false;
			}
		}
		
		{
			bool useSp=false;
			if(tcc2sp!=null)
			{
				if(swipeChkOn && swipeOn ||
				   dtChkOn && useSp)
				{
					bool error=false;
					// Combo cost applies once two or more characters are linked, otherwise the
					// single-character cost.
					int needMg=c_link.Count>=2?tcc2sp.GetSpecialMagicGaugeUseCountForCombo():tcc2sp.GetSpecialMagicGaugeUseCount();
					bool bLinkPointClear=true;

					if(needMg>0 && BattleCtrl2.s_inst.GetSpGaugeCount(true)>=needMg)
					{
						if(!tcc2sp.IsSpecialMagicUsable())
						{
							// Enough gauge but the special is unusable: a combo keeps its chain,
							// while a single character is untouched and shows its no-special icon.
							if(c_link.Count>=2)
							{
								SEADMan.Play("spattack_fail",0);
								BattleUI2.s_inst.SpNotEnough(true,needMg);
								error=true;
							}
							else
							{
								SEADMan.Play("spattack_fail",0);
								tcc2sp.PlayNoSpIconAnim();
								tcc2sp.Touch(false);
							}
						}
						else
						{
							TouchInfo info=new TouchInfo();
							info.lst=new List<string>();
							if(c_link.Count>=2)
							{
								m_linkPointClearWait=0.5f;
								bLinkPointClear=false;
								for(int i=0;i<c_link.Count;i++)
								{
									info.lst.Add(c_link[i].posId);
								}
								info.type=ActType.ComboSpecialFinish;
							}
							else
							{
								info.lst.Add(tcc2sp.posId);
								info.type=ActType.Special;
							}
							BattleCtrl2.s_inst.SetTouchResult(info);
						}
					}
					else
					{
						// Not enough gauge or zero cost: a zero-cost combo fails silently and
						// keeps its chain; other cases play the failure sound and show the
						// shortfall.
						if(c_link.Count>=2)
						{
							if(needMg==0)
							{
								error=true;
							}
							else
							{
								SEADMan.Play("spattack_fail",0);
								BattleUI2.s_inst.SpNotEnough(true,needMg);
								error=true;
							}
						}
						else
						{
							SEADMan.Play("spattack_fail",0);
							BattleUI2.s_inst.SpNotEnough(true,needMg);
							tcc2sp.Touch(false);
						}
					}
					// On error only the swipe flag drops, so chain, pause and window survive until
					// the window expires; success resets them all.
					if(error)
					{
						swipeOn=false;
					}
					else
					{
						_SetPause(false);
						swipeChkOn=false;
						dtChkOn=false;
						tcc2sp=null;
						c_link.Clear();
						ClearLinkRoot(null);
						if(bLinkPointClear)
						{
							ClearLinkPoint();
						}
					}
					return;
				}
			}
		}

		if(atkDelayTC>=0)
		{
			atkDelayTC-=Time.deltaTime;
		}

		// Fires once the delay has run out, no press is on a character and no swipe or double-tap
		// check is pending; with tapIgnore set no result is sent but pause and markers are still
		// cleared.
		if(c_link.Count!=0 && atkDelayTC<=0 && 
		   tcc2==null && !swipeChkOn && !dtChkOn)
		{
			if(!tapIgnore)
			{
				TouchInfo info=new TouchInfo();
				info.lst=new List<string>();
				info.type=ActType.Attack;
				for(int i=0;i<c_link.Count;i++)
				{
					info.lst.Add(c_link[i].posId);
				}
				BattleCtrl2.s_inst.SetTouchResult(info);
			}
			_SetPause(false);
			tcc2sp=null;
			c_link.Clear();
			ClearLinkRoot(null);
			ClearLinkPoint();
		}

		// A second finger ends the press; a new press while pressed ends the old one first, and
		// releasing ends it.
		if(Input.touchCount>=2)
		{
			TouchEnd();
		}
		else
		{
			if(!isTouch)
			{
				if(Input.GetMouseButtonDown(0))
				{
					TouchStart();
				}
			}
			else
			{
				if(Input.GetMouseButtonDown(0))
				{
					TouchEnd();
					TouchStart();
				}

				if(!Input.GetMouseButton(0))
				{
					TouchEnd();
				}
				else
				{
					touchLast=Input.mousePosition;
				}
			}
		}
	}

	/// <summary>
	/// Resets swipe state, unpauses when nothing is linked, and keeps the character under the
	/// pointer only if IsValidChar accepts it and it is not a player-side monolith; the touch
	/// effect appears only for an accepted character.
	/// </summary>
	void TouchStart()
	{
		isTouch=true;
		touchOrg=touchLast=Input.mousePosition;
		touchTC=0f;
		swipeOn=false;
		swipeChkOn=false;
		dtChkOn=false;
		if(c_link.Count==0)
		{
			_SetPause(false);
		}

		CharCtrl2 cc2=RaycastHitChara();
		if(cc2!=null)
		{
			if(cc2.m_playerSide)
			{
				if(!IsValidChar(cc2) || cc2.IsMonolith())
				{
					cc2=null;
				}
			}
			else
			{
				if(!IsValidChar(cc2))
				{
					cc2=null;
				}
			}
		}
		tcc2=cc2;

		if(tcc2!=null)
		{
			DispTouchFx(CalcCharPos(tcc2));
		}
	}

	/// <summary>
	/// A player-side release links the character, restarts the attack delay, opens the swipe window
	/// unless swipes are ignored, and flags a swipe when the drag reaches
	/// swipeDetector.minDistance, compared squared. An enemy-side release sends Target only if the
	/// pointer is still over that enemy and nothing is linked.
	/// </summary>
	void TouchEnd()
	{
		if(tcc2!=null)
		{
			if(tcc2.m_playerSide)
			{
				tcc2.Touch(true);
				atkDelayTC=attackDelayTime;
				if(!swipeIgnore)
				{
					tcc2sp=tcc2;
					swipeChkFrame=5;
					swipeChkOn=true;
				}

				if((touchOrg-touchLast).sqrMagnitude>=(swipeDetector.minDistance*swipeDetector.minDistance))
				{
					swipeOn=true;
				}

				if(c_link.Count==0)
				{
					// First link: tap sound and voice are skipped for a swipe, and markers appear
					// on the other players that could still be linked.
					if(!swipeOn)
					{
						SEADMan.Play("bt_attack",0);
						tcc2.PlayVoice("Attack");
						DispLinkPoint(tcc2,c_link.Count);
					}
					DispLinkRoot(tcc2);
				}
				else
				{
					// Later links: with one already linked the sound is bt_attacklink01 and the
					// voice index 0; the new character's own marker is removed.
					SEADMan.Play("bt_attacklink"+c_link.Count.ToString("00"),0);
					tcc2.PlayVoice("Link",c_link.Count-1);
					DispLinkPoint(tcc2,c_link.Count);
					ClearLinkRoot(tcc2);
				}
				tcc2.StartTouchAction(touchActScale,touchActTime);
				c_link.Add(tcc2);

				_SetPause(true);
			}
			else
			{
				CharCtrl2 cc2=RaycastHitChara();
				if(tcc2==cc2 && c_link.Count==0)
				{
					TouchInfo info=new TouchInfo();
					info.type=ActType.Target;
					info.lst=new List<string>();
					info.lst.Add(tcc2.posId);
					BattleCtrl2.s_inst.SetTouchResult(info);
				}
			}
		}
		isTouch=false;
		tcc2=null;
	}

	/// <summary>
	/// Accepts a hit only if its parent has a living, non-escaped CharCtrl2; among several, the
	/// largest world z wins, and null is returned when none qualify.
	/// </summary>
	public CharCtrl2 RaycastHitChara()
	{
		Ray ray=touchCam.ScreenPointToRay(Input.mousePosition);
		CharCtrl2 resCc=null;
		RaycastHit[] hit=Physics.RaycastAll(ray);
		if(hit!=null && hit.Length>0)
		{
			foreach(RaycastHit h in hit)
			{
				if(h.transform.parent!=null)
				{
					CharCtrl2 cc2=h.transform.parent.gameObject.GetComponent<CharCtrl2>();
					if(cc2!=null && !cc2.IsDead() && !cc2.IsEscape())
					{
						if(resCc==null)
						{
							resCc=cc2;
						}
						else
						{
							if(cc2.gameObject.transform.position.z>resCc.gameObject.transform.position.z)
							{
								resCc=cc2;
							}
						}
					}
				}
			}
		}
		return resCc;
	}

	/// <summary>
	/// False while any living, non-escaped character on the same side has an enemyId equal to one
	/// of cc's shield ids.
	/// </summary>
	bool IsNotShield(CharCtrl2 cc)
	{
		string[] shieldid=cc.param.m_shield_id;
		if(shieldid!=null)
		{
			CharCtrl2[] players=BattleCtrl2.GetPlayers(cc.m_playerSide);
			foreach(CharCtrl2 c2 in players)
			{
				foreach(string id in shieldid)
				{
					if(c2.param.enemyId.CompareTo(id)==0 && !c2.IsDead() && !c2.IsEscape())
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Rejects the current press target and linked, dead, not touch-ready or shielded characters;
	/// player-side ones must also be untouched, at full active time and not in Stop or Sleep.
	/// </summary>
	bool IsValidChar(CharCtrl2 c)
	{
		if(c==tcc2)
		{
			return false;
		}
		if(c_link.Contains(c))
		{
			return false;
		}
		if(c.IsDead())
		{
			return false;
		}
		if(c.m_playerSide && c.IsTouched())
		{
			return false;
		}
		if(c.m_playerSide && !c.IsActiveTimeFull())
		{
			return false;
		}
		if(!c.IsTouchOk())
		{
			return false;
		}
		if(!IsNotShield(c))
		{
			return false;
		}
		if(c.m_playerSide)
		{
			if(c.status==CharaInfo.Status.Stop)
			{
				return false;
			}
			if(c.status==CharaInfo.Status.Sleep)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// With aspect 2, scvec is (1136,568,0), so viewport (0.5,0.5) maps to (0,0) and (1,0) to
	/// (568,-284); z always becomes 0.
	/// </summary>
	public Vector3 CalcCharPos(CharCtrl2 c)
	{
		Vector3 v=touchCam.WorldToViewportPoint(c.GetCenter().position);
		v=Vector3.Scale(v,scvec)-hscvec;
		return v;
	}

	public void DispTouchFx(Vector3 pos)
	{
		GameObject g=GameObject.Instantiate(touch_fx) as GameObject;
		g.transform.parent=linkPanel.transform;
		g.transform.localScale=Vector3.one;
		g.transform.localPosition=pos;
	}

	void DispLinkRoot(CharCtrl2 cc2)
	{
		foreach(CharCtrl2 c2 in BattleCtrl2.s_inst.m_player)
		{
			if(c2==cc2)
			{
				continue;
			}
			if(!IsValidChar(c2))
			{
				continue;
			}
			GameObject g=GameObject.Instantiate(link_root) as GameObject;
			g.transform.parent=linkPanel_d.transform;
			g.transform.localScale=Vector3.one;
			g.transform.localPosition=CalcCharPos(c2);
			// Dictionary.Add throws on a duplicate key, so a character's marker must be cleared
			// before it is shown again.
			linkRootDic.Add(c2,g);
		}
	}
	/// <summary>
	/// Null clears every marker, otherwise only that character's; markers are told to play group 3
	/// and forgotten, not destroyed.
	/// </summary>
	public void ClearLinkRoot(CharCtrl2 c)
	{
		if(c==null)
		{
			foreach(KeyValuePair<CharCtrl2,GameObject> kv in linkRootDic)
			{
				kv.Value.BroadcastMessage("PlayGroup",3,SendMessageOptions.DontRequireReceiver);
			}
			linkRootDic.Clear();
		}
		else
		{
			GameObject g;
			if(linkRootDic.TryGetValue(c,out g))
			{
				g.BroadcastMessage("PlayGroup",3,SendMessageOptions.DontRequireReceiver);
				linkRootDic.Remove(c);
			}
		}
	}

	public void DispLinkPoint(CharCtrl2 c,int n,List<GameObject> exlst=null)
	{
		// n is the link count before adding, so link_point needs a prefab for each chain position.
		GameObject g=GameObject.Instantiate(link_point[n]) as GameObject;
		BUtil.Nest(c.m_ui.m_hp.m_link_positionRoot,g);

		if(exlst!=null)
		{
			exlst.Add(g);
		}
		else
		{
			linkPointLst.Add(g);
		}
	}
	/// <summary>
	/// Sends Out to each point and forgets it, whereas DestroyLinkPoint destroys them at once;
	/// exlst targets a caller-owned list.
	/// </summary>
	public void ClearLinkPoint(List<GameObject> exlst=null)
	{
		List<GameObject> list=(exlst!=null)?exlst:linkPointLst;
		foreach(GameObject g in list)
		{
			g.BroadcastMessage("Out",SendMessageOptions.DontRequireReceiver);
		}
		list.Clear();
	}
	public void DestroyLinkPoint(List<GameObject> exlst=null)
	{
		List<GameObject> list=(exlst!=null)?exlst:linkPointLst;
		foreach(GameObject g in list)
		{
			g.transform.parent=null;
			GameObject.Destroy(g);
		}
		list.Clear();
	}

	public void IgnoreTap(bool flg)
	{
		tapIgnore=flg;
	}
	public void IgnoreSwipe(bool flg)
	{
		swipeIgnore=flg;
	}
}
