/*
 * Binds a battle character model to its anchor nodes, animator and stats. Init looks up the named
 * SDCH_ nodes, using the top node for any that are missing. For enemy-side models it swaps in the
 * mirrored controller m_animL in PVP, or when the personality asks for a flip, and keeps the
 * original controller in m_defaultAnimSD. It copies base stats into the current stats and caches
 * anchor local positions. Term puts back the original controller and the plane rotation, and
 * OnDestroy calls Term before dropping references.
 */
using UnityEngine;

public class SDModel : MonoBehaviour 
{
	public	string	m_assetName;

	public	GameObject						m_top;		//頭
	public	GameObject						m_center01;	//中央
	public	GameObject						m_center02;	//中央2
	public	GameObject						m_gauge02;	//ゲージのあるところ
	public	GameObject						m_face02;	//差分顔用
	public	GameObject						m_effect01;	//エフェクト用
	public	GameObject						m_plane;

	public	Quaternion						m_planeDefaultRot;

	public	CharMecanimCtrl					m_meca;
	public RuntimeAnimatorController			m_defaultAnimSD;

	public	int								m_baseHP;        //元HP
	public	int								m_baseOffense;        //元攻撃力
	public	int								m_baseDefense;        //元守備力
	public	int								m_baseAgi;        //元素早さ
	public	int								m_offense;        //現攻撃力
	public	int								m_defense;        //現守備力
	public	int								m_agi;        //現素早さ
	
	public	PersonalityInfo					m_pinfo;

	public	bool							m_flip;
	public	Vector3							m_center01LocalPosition;
	public	Vector3							m_center02LocalPosition;
	public	Vector3							m_gauge02LocalPosition;
	public	Vector3							m_face02LocalPosition;
	public	Vector3							m_effect01LocalPosition;

	void OnDestroy()
	{
		Battle.Log( 1,"SDModel.OnDestroy:"+m_assetName );

		this.Term();

		m_top				=null;
		m_center01			=null;	//中央
		m_center02			=null;	//中央2
		m_gauge02			=null;	//ゲージのあるところ
		m_face02			=null;	//差分顔用
		m_plane				=null;
		m_effect01			=null;	//エフェクト用
		m_meca				=null;
		m_defaultAnimSD		=null;
	}
	void Awake(){}
	// Use this for initialization
	void Start () 
	{
	}
	// Update is called once per frame
	void Update () 
	{
	}

	public	void	Init(
		string						assetName,
		bool						playerSide,	
		CharaInfo					cinfo,
		CharaInfo.Type				charaType,
		PersonalityInfo				pinfo,
		int							cardLv
		)
	{
		this.m_assetName	=	assetName;

		// The top node is searched only among direct children via FindChild, while the other nodes
		// go through CharCtrl2.FindModelNode.
		Transform trans=this.gameObject.transform.FindChild("SDCH_Top");
		if(trans!=null){
			this.m_top=trans.gameObject;
		}

		trans=CharCtrl2.FindModelNode(this.gameObject.transform,"SDCH_plane");
		if(trans!=null){
			this.m_plane=trans.gameObject;
		}
		else{
			this.m_plane=this.m_top;
		}
		// Term uses this saved rotation to reset the plane.
		this.m_planeDefaultRot=BUtil.Clone(this.m_plane.transform.localRotation);

		// Each anchor defaults to the top node, so a model lacking a given SDCH_ node still has a
		// usable anchor.
		this.m_center01=this.m_top;
		this.m_center02=this.m_top;
		this.m_gauge02=this.m_top;
		this.m_face02=this.m_top;
		this.m_effect01=this.m_top;

		trans=CharCtrl2.FindModelNode(this.gameObject.transform,"SDCH_center01");
		if(trans!=null){
			this.m_center01=trans.gameObject;
		}

		trans=CharCtrl2.FindModelNode(this.gameObject.transform,"SDCH_center02");
		if(trans!=null){
			this.m_center02=trans.gameObject;
		}

		trans=CharCtrl2.FindModelNode(this.gameObject.transform,"SDCH_gauge02");
		if(trans!=null){
			this.m_gauge02=trans.gameObject;
		}

		trans=CharCtrl2.FindModelNode(this.gameObject.transform,"SDCH_face02");
		if(trans!=null){
			this.m_face02=trans.gameObject;
		}

		trans=CharCtrl2.FindModelNode(this.gameObject.transform,"SDCH_effect01");
		if(trans!=null){
			this.m_effect01=trans.gameObject;
		}

		this.m_meca=this.gameObject.GetComponent<CharMecanimCtrl>();

		// The previous flip state is kept for the position caching at the end of Init.
		bool oldFlip=this.m_flip;
		this.m_flip=false;
		// Flipping is decided only when a mirrored controller exists. Otherwise the controller is
		// left as is and m_flip stays false.
		if(BattleCtrl2.s_inst.m_animL!=null){
			bool okFlip=false;
			// Player-side models never flip. Enemies flip in PVP, or outside PVP only when pinfo
			// sets m_isFlip.
			if(playerSide==false){
				if(BattleInfo2.s_inst.isPVP==true){
					okFlip=true;
				}
				else{
					if(pinfo!=null && pinfo.m_isFlip==true){
						okFlip=true;
					}
				}
			}
			if(okFlip==true){
				// Only the first original controller is saved, so a repeated Init on a flipped
				// model doesn't store the mirrored one as the default.
				if(this.m_defaultAnimSD==null){
					this.m_defaultAnimSD=this.m_meca.animator.runtimeAnimatorController;
				}
				this.m_meca.animator.runtimeAnimatorController=BattleCtrl2.s_inst.m_animL;
				this.m_flip=true;

			}
			else
			{
				// Unflipping restores the saved original and clears it, so Term won't restore it
				// again.
				if(this.m_defaultAnimSD!=null){
					this.m_meca.animator.runtimeAnimatorController=this.m_defaultAnimSD;
					this.m_defaultAnimSD=null;
				}
			}
		}


		// A null cinfo leaves all stats at their previous values.
		if(cinfo!=null){
			this.m_baseHP		=cinfo.m_hp;			//HP:
			this.m_baseOffense	=cinfo.m_offense;		//攻撃力:
			this.m_baseDefense	=cinfo.m_defense;		//守備力:
			// Monolith types always get 0 agility, whatever cinfo holds.
			if(charaType==CharaInfo.Type.Monolith){
				this.m_baseAgi		=0;			//素早さ:
			}
			else{
				this.m_baseAgi		=cinfo.m_spd;			//素早さ:
			}
			this.m_offense		=this.m_baseOffense;	//現攻撃力:
			this.m_defense		=this.m_baseDefense;	//現守備力:
			this.m_agi			=this.m_baseAgi;		//現素早さ:
		}

		this.m_pinfo		=pinfo;

		// Anchor positions are recaptured only if the model was not flipped before this call. If a
		// previous Init had flipped it, the earlier values stay.
		if(oldFlip==false){
			this.m_center01LocalPosition	=BUtil.Clone(this.m_center01.gameObject.transform.localPosition);
			this.m_center02LocalPosition	=BUtil.Clone(this.m_center02.gameObject.transform.localPosition);
			this.m_gauge02LocalPosition		=BUtil.Clone(this.m_gauge02.gameObject.transform.localPosition);
			this.m_face02LocalPosition		=BUtil.Clone(this.m_face02.gameObject.transform.localPosition);
			this.m_effect01LocalPosition	=BUtil.Clone(this.m_effect01.gameObject.transform.localPosition);
		}
	}

	public	void	Term(){
		// Restoration happens only when a default was saved, which means a flip took place.
		if(this.m_meca!=null && this.m_meca.animator!=null && this.m_defaultAnimSD!=null){
			this.m_meca.animator.runtimeAnimatorController=this.m_defaultAnimSD;
			this.m_defaultAnimSD=null;
		}

		if(this.m_plane!=null){
			this.m_plane.transform.localRotation=this.m_planeDefaultRot;
		}
		this.m_pinfo=null;
	}
}
