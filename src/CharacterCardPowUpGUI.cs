/*
 * Runs the card power-up screen and its trait-up variant, picked by the static s_CardPowUpMode
 * before the scene loads. Start links Character_CardSelect and waits for ADVGacha.Init, whose
 * callback calls init. init loads team data and the effect bundle, then initSub counts cards and
 * chooses the list mode. Button handlers share the lock flags isPlayEffect, isReturnOK and the
 * fade mask, and chain fade coroutines: pick a base card, pick materials, confirm, then StartPowUp
 * and _SendData post the combine. On success, ph is set to PH_INIT and each Update steps UpdateFX,
 * which animates the old-versus-new values captured by _setMasterInfo and _SendData.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;

public class CharacterCardPowUpGUI : MonoBehaviour
{
	/// <summary>
	/// Effect objects for one rarity tier. UpdateFX indexes m_rankGOs by rareRank, which
	/// _setMasterInfo sets from 0 (N) to 3 (UR), so the array needs an entry for each tier that a
	/// chosen base card can have.
	/// </summary>
	[System.Serializable]
	public class rankGO
	{
		public GameObject BG;		//カードランク背面の素材
		public GameObject BM;		//カードランク前面の素材
		public string Name;			//カードの名前の素材

		/// <summary>
		/// The finalizer only drops the two references. It does not destroy the GameObjects.
		/// </summary>
		~rankGO()
		{
			BG = null;
			BM = null;
		}
	}

	/// <summary>
	/// PH_INIT adds 57 to each camera's depth and PH_LATE7 subtracts 57 again, so the two changes
	/// have to stay paired.
	/// </summary>
	public Camera[] pwCameras;

	public GameObject m_SelectGUI;
	public GameObject m_CardGUI;
	public GameObject m_InBGGUI;
	public GameObject m_OutBGGUI;
	public GameObject m_InMainGUI;
	public GameObject m_InSubGUI;
	public GameObject m_UpBG;

	/// <summary>
	/// The non-L transforms are where PH_INIT reparents the cards for the effect. The L transforms
	/// are where PH_LATE4 puts them back. Each source transform array needs at least as many
	/// entries as m_CardSources.
	/// </summary>
	public Transform	m_CardMastorTransform;
	public Transform[]	m_CardSourceTransforms;
	public Transform	m_CardMastorTransformL;
	public Transform[]	m_CardSourceTransformsL;
	public GameObject	m_SelectCam;
	public GameObject	m_CardCum;

	/// <summary>
	/// The EXP bar, its text and the valup_root old/new value displays that PH_INIT fills and
	/// PH_NEXT5_COMPLETED reveals.
	/// </summary>
	public GameObject	m_EXP;
	public UISprite		m_EXPbar;
	public UILabel		m_EXPtex;
	public valup_root	m_level;
	public valup_root	m_power;
	public valup_root	m_speed;
	public valup_root	m_skill;
	public valup_root	m_point;

	public TweenCtrl	m_levelUP;
	public TweenCtrl	m_telopLimitoff;
	public TweenCtrl	m_telopPowup;

	public GameObject m_hitBG;

	public GameObject m_cardSelectMask;

	public UILabel	m_needpoint;
	public UILabel	m_haspoint;
	public UILabel	m_totalcard;
	public UILabel	m_hascard;

	public GameObject m_lockIcon;

	public GameObject m_skillRootGO;

	/// <summary>
	/// Found by name in Start. Almost every handler below dereferences it, so the whole screen
	/// assumes that lookup succeeds.
	/// </summary>
	Character_CardSelect	m_cardSelect;

	public powup_result_root	m_powupResultRoot;

	public GameObject m_propertyRoot;
	public window_property m_property;

	public GameObject m_relicRoot;
	public relic_root m_hasRelic;
	public CharacterCardPowUp m_root;
	public ADVGacha m_ADVGacha;

	public GameObject m_sionRoot;

	public rankGO[] m_rankGOs;

	[HideInInspector]
	public EffectSetForShuriken shurikenSet;

	/// <summary>
	/// The base card view. m_CardSources are the material slots, and _setMaterial fills at most the
	/// first 10, so the array needs at least min(selected count, 10) entries.
	/// </summary>
	public Card		m_CardMastor;
	public Card[]	m_CardSources;

	public GameObject m_windowCationN;
	public GameObject m_windowCationSR;
	public GameObject m_windowCationTokusei;

	public GameObject	m_masterGOs;
	public UIButton		m_masterset;
	public GameObject	m_materialGOs;
	public UIButton		m_execut;
	public UIButton		m_masterreset;

	public GameObject m_windowPowupPoint;

	public UISprite m_title;

	/// <summary>
	/// These are only defaults. Start overwrites them from the settings keys composite_select_count
	/// and card_point_select_count and passes them to the card select list.
	/// </summary>
	public int m_selectMax = 30;
	public int m_selectMaxPoint = 30;

	/// <summary>
	/// Seconds the EXP bar takes to sweep one full level. PH_WAIT converts it to milliseconds in
	/// dts.
	/// </summary>
	public float	m_EXPmaxTime = 1.0f;

	/// <summary>
	/// Start replaces this with the tutorial step number, or with 0 when no tutorial is pending.
	/// </summary>
	public int tutoNo = -200;
	Tutorial.Progress prog;

	/// <summary>
	/// Play ids of the two looping sounds started in PH_NEXT. An empty string means nothing is
	/// playing, which the Stop methods check.
	/// </summary>
	string m_ambSePlayId = string.Empty;
	string m_ambSePlayId2 = string.Empty;

	bool isPlayEffect = false;

	/// <summary>
	/// Snapshot pairs. The old values come from _setMasterInfo before the combine and the new
	/// values from _SendData after the server reply. UpdateFX compares them to decide which panels
	/// and animations to show.
	/// </summary>
	float m_exp_bar;
	float oldEXP;
	float newEXP;
	int oldLevel;
	int newLevel;
	int oldPower;
	int newPower;
	int oldSpeed;
	int newSpeed;
	int oldSpeedExp;
	int newSpeedExp;
	int oldSkill;
	int newSkill;
	int oldSkillExp;
	int newSkillExp;

	/// <summary>
	/// gtCount is reused. StartPowUp uses it to count limit-break materials, and _SendData then
	/// reuses it as a flag that selects the limit-break telop in PH_SUCCESS_COMPLETED.
	/// </summary>
	int pointUpLv;
	bool isOK;
	int gtCount;
	string use_point_card;

	/// <summary>
	/// seqcancel stops the cut-in callback from pulling ph back to PH_NEXT after a background click
	/// has skipped ahead. expval, upval and upoff drive the EXP bar fill and its text in PH_WAIT2.
	/// </summary>
	bool seqcancel;
	float expval;
	float upval;
	float upoff;
	bool isLevelUp;
	bool isPointLevelUp;
	int levelOffset;
	DateTime iMillisecond;
	double dts;

	public enum CardPowUpMode
	{
		CPM_POWERUP,
		CPM_TOKUSEIUP,
	}

	/// <summary>
	/// Static, so the scene that opens this screen sets it beforehand. Awake, Start, initSub and
	/// several handlers branch on it.
	/// </summary>
	public static CardPowUpMode s_CardPowUpMode = CardPowUpMode.CPM_POWERUP;

	/// <summary>
	/// The checkSC_ex callback installed in Start is cleared first, so the card select list stops
	/// calling CheckSC on this destroyed object. All other fields are then nulled.
	/// </summary>
	void OnDestroy()
	{
		m_cardSelect.checkSC_ex = null;

		pwCameras = null;
		m_SelectGUI = null;
		m_CardGUI = null;
		m_InBGGUI = null;
		m_OutBGGUI = null;
		m_InMainGUI = null;
		m_InSubGUI = null;
		m_UpBG = null;
		m_CardMastorTransform = null;
		m_CardSourceTransforms = null;
		m_CardMastorTransformL = null;
		m_CardSourceTransformsL = null;
		m_SelectCam = null;
		m_CardCum = null;
		m_EXP = null;
		m_EXPbar = null;
		m_EXPtex = null;
		m_level = null;
		m_power = null;
		m_speed = null;
		m_skill = null;
		m_point = null;

		m_levelUP = null;
		m_telopLimitoff = null;
		m_telopPowup = null;

		m_hitBG = null;

		m_cardSelectMask = null;

		m_needpoint = null;
		m_haspoint = null;
		m_totalcard = null;
		m_hascard = null;

		m_lockIcon = null;

		m_skillRootGO = null;

		m_powupResultRoot = null;

		m_propertyRoot = null;
		m_property = null;

		m_relicRoot = null;
		m_hasRelic = null;

		m_sionRoot = null;

		m_rankGOs = null;

		shurikenSet = null;

		m_CardMastor = null;
		m_CardSources = null;
		m_windowCationN = null;
		m_windowCationSR = null;
		m_windowCationTokusei = null;
		m_windowPowupPoint = null;

		m_masterGOs = null;
		m_materialGOs = null;

		m_execut = null;
		m_masterset = null;
		m_masterreset = null;

		m_title = null;

		m_cardSelect = null;
	}

	/// <summary>
	/// If no cached deck JSON exists, it fetches the deck first; a nonzero status shows the error,
	/// sends the player home and leaves TeamInfo.jsontext null, which _init checks. It then loads
	/// the GUIShurikenEffects bundle, instantiates it under this object with an identity local
	/// transform, keeps its EffectSetForShuriken, and unloads the bundle request in either case.
	/// </summary>
	IEnumerator _init_EndPoints()
	{
		int		st = 0;
		string	txt = string.Empty;

		// オンラインの状態が不明なため
		if(TeamInfo.jsontext == null)
		{
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(),
				(int _st, string _txt) => { st = _st; txt = _txt; } ));
			if(st != 0){
				yield return StartCoroutine(ErrDlg.OpenSAErr(st, true));
				SceneLoader.GoHomeWithLogin();
				yield break;
			}
			TeamInfo.jsontext = txt;
		}

		AssetBundleContainer	ac = null;
		bool	end = false;

		ac = null;
		end  = false;
		string ldReqId = AssetBundleMan.s_inst.Load("GUIShurikenEffects", (AssetBundleContainer p) =>
		{
			ac  = p;
			end = true;
		},0);

		// Polls once per frame until the load callback runs. If the callback never runs, the
		// coroutine keeps waiting.
		while(!end)
		{
			yield return null;
		}

		if(ac != null)
		{
			yield return ac.LoadAsset<UnityEngine.Object>("GUIShurikenEffects");
			UnityEngine.Object obj = ac.AssetObj;
			if (obj != null)
			{
				GameObject go = GameObject.Instantiate(obj) as GameObject;
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
				shurikenSet = go.GetComponent<EffectSetForShuriken>();
			}
		}

		// The request is released after instantiation. The instantiated copy stays in the scene.
		AssetBundleMan.s_inst.Unload(ldReqId);
		ldReqId = null;
	}

	public static TeamInfo _TeamInfo()
	{
		return TeamInfo.s_inst;
	}

	/// <summary>
	/// The sound set component is optional. Without it, nothing is registered.
	/// </summary>
	public IEnumerator InitSound()
	{
		SoundPRIDELORTypeSet sndSet = this.gameObject.GetComponent<SoundPRIDELORTypeSet>();

		if(sndSet != null)
		{
			yield return StartCoroutine(sndSet.EntryCor(null));
		}
	}

	/// <summary>
	/// The order matters. TeamInfo is reset, deck data is ensured, and personas load before charas.
	/// initSub is then started without being awaited, so init finishes while initSub is still
	/// waiting on ADVGacha.
	/// </summary>
	IEnumerator _init()
	{
		_TeamInfo().TeamInfoInit();

		yield return StartCoroutine(_init_EndPoints());
		if(TeamInfo.jsontext == null)
			yield break;
		yield return StartCoroutine(_TeamInfo()._init_personas());
		yield return StartCoroutine(_TeamInfo()._init_charas());

		yield return StartCoroutine(InitSound());

		m_totalcard.text = "" + (int)ParamWatcher.playerInfo.GetNumber("max_personas");
		StartCoroutine(initSub());
	}

	/// <summary>
	/// Fills one Card view from a member card. Master and point-material calls use index directly
	/// as a list position. Ordinary material calls treat index as a slot number and map it through
	/// indexkeys, and they stop quietly when the slot is past the selection. The master image comes
	/// from cardPowerUpMasterTex. Other images come from the dicCheckedTex entry keyed by mc.No,
	/// loaded as "&lt;cardImageName&gt;_m" when the cached entry is null, and are left unset when
	/// mc.No is not a key.
	/// </summary>
	IEnumerator initSubImageDownload(bool isMaster, Card cardBase, int index, bool isPoint = false)
	{
		TeamInfo.MemberCards mc = null;
		if(isMaster)
		{
			mc = _TeamInfo().m_MemberCardList[index];
		}
		else if(!isPoint)
		{
			if(index >= indexkeys.Count)
				yield break;
			mc = _TeamInfo().m_MemberCardList[indexkeys[index]];
		}
		else
		{
			mc = _TeamInfo().m_MemberCardList[index];
		}

		cardBase.InitInfo2(
			mc.name,
			mc.Speed,
			mc.Level,
			mc.Power,
			mc.Point,
			false
		);

		if(isMaster)
		{
			if(m_cardSelect.cardPowerUpMasterTex != null)
			{
				cardBase.m_base.mainTexture = m_cardSelect.cardPowerUpMasterTex;
				cardBase.m_base.enabled = true;
			}
		}
		else
		{
			Texture2D t = null;

			if(m_cardSelect.dicCheckedTex.TryGetValue(mc.No, out t))
			{
				if(t == null)
				{
					PersonalityInfo pi = mc.m_pi;
					string m = "" + pi.m_cardImageName + "_m";

					yield return StartCoroutine(m_cardSelect.LoadTex(m,
						(Texture2D tex) => { t = tex; }));
				}

				cardBase.m_base.mainTexture = t;
				cardBase.m_base.enabled = true;
			}
		}

		yield return true;
	}

	int _selectPersonaIDIndex = -1;
	/// <summary>
	/// -1 means no base card is chosen. The setter refreshes the buttons unless the list is in lock
	/// mode. Code that writes _selectPersonaIDIndex directly has to call setButtonEnable itself, as
	/// Start does.
	/// </summary>
	public int selectPersonaIDIndex
	{
		get { return _selectPersonaIDIndex; }
		set
		{
			_selectPersonaIDIndex = value;
			if(m_cardSelect.m_isLockMode == false)
				setButtonEnable();
		}
	}

	int _selectCount = 0;
	/// <summary>
	/// Number of ordinary material cards selected. _SendData sizes the join array from it, so it
	/// must not be smaller than the number of cards with PowerUpIndex &gt; 0.
	/// </summary>
	public int selectCount
	{
		get { return _selectCount; }
		set
		{
			_selectCount = value;
			if(m_cardSelect.m_isLockMode == false)
				setButtonEnable();
		}
	}

	/// <summary>
	/// The set-master button needs a base card. The execute button needs at least one material, or
	/// a point card chosen as the material.
	/// </summary>
	void setButtonEnable()
	{
		m_masterset.isEnabled = !(_selectPersonaIDIndex == -1);
		m_execut.isEnabled = (_selectCount > 0) || (m_cardSelect.m_isSelectMaterialPointCard != PersonalityInfo.PersonaType.None);
	}

	/// <summary>
	/// List position of the point card used as material. _SendData records it, and newPoint and
	/// PH_LATE4 read it back.
	/// </summary>
	int use_point_card_index = -1;
	/// <summary>
	/// Captures the base card's pre-combine values. Normal cards map their rarity to rareRank, with
	/// other rarities keeping the previous rank. They also clamp EXP to the cap of their level
	/// limit and compute the bar fill within the current level. For a point-card master, every stat
	/// is zeroed and only Point is read. With no base selected, the previous snapshot stays as it
	/// was. act runs after the values are set.
	/// </summary>
	IEnumerator _setMasterInfo(Action act = null)
	{
		if(isSelectMasterPointCard == false)
		{
			if(_selectPersonaIDIndex != -1)
			{
				TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
				switch(mc.m_pi.m_rarity)
				{
				case PersonalityInfo.Rarity.N:
				case PersonalityInfo.Rarity.N2:
					rareRank = 0;
					break;
				case PersonalityInfo.Rarity.R:
				case PersonalityInfo.Rarity.R2:
					rareRank = 1;
					break;
				case PersonalityInfo.Rarity.SR:
				case PersonalityInfo.Rarity.SR2:
					rareRank = 2;
					break;
				case PersonalityInfo.Rarity.UR:
				case PersonalityInfo.Rarity.UR2:
					rareRank = 3;
					break;
				}

				oldLevelMax = mc.MaxLevel;
				oldPower = mc.Power;
				oldEXP = ClampCardExp(mc.Exp, mc.MaxLevel);
				oldLevel = mc.Level;
				oldSpeedExp = mc.SpedExp;
				oldSpeed = mc.Speed;
				oldSkillExp = mc.SkilExp;
				oldSkill = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(oldSkillExp, 1);
				oldPoint = mc.Point;

				int minexp = ParamWatcher.mst_lvup_persona_array.GetExpInLv(oldLevel);
				int maxexp = ParamWatcher.mst_lvup_persona_array.GetExpInLv(oldLevel + 1);
				// The fill is the fraction of the current level already earned. With thresholds of
				// 100 for level 5 and 200 for level 6 and 150 EXP, (150-100)*100/100/100 gives
				// 0.5. The ×100 and ÷100 cancel out.
				m_exp_bar = (oldEXP - minexp) * 100.0f / (maxexp - minexp) / 100.0f;
			}
		}
		else
		{
			oldLevelMax = 0;
			oldPower = 0;
			oldLevel = 1;
			oldSpeed = 1;
			oldSkill = 1;
			oldEXP = 0.0f;
			oldSpeedExp = 0;
			oldSkillExp = 0;

			if(_selectPersonaIDIndex != -1)
			{
				TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
				oldPoint = mc.Point;
			}
		}

		if(act != null)
			act();

		yield return true;
		yield break;
	}

	IEnumerator _setMaster()
	{
		if(_selectPersonaIDIndex != -1)
			yield return StartCoroutine(initSubImageDownload(true, m_CardMastor, _selectPersonaIDIndex));

		yield return true;
		yield break;
	}

	/// <summary>
	/// Clears the master card's element info and texture. _masterDisplay runs this before hiding
	/// the card.
	/// </summary>
	IEnumerator _deleteMaster()
	{
		m_CardMastor.SetElementType(null, string.Empty, string.Empty);
		m_CardMastor.destroyTexture();

		yield return true;
		yield break;
	}

	/// <summary>
	/// Holds the dicCheckedTex keys only while _setMaterial's loop runs. The keys are used as
	/// positions in m_MemberCardList.
	/// </summary>
	List<int> indexkeys;

	/// <summary>
	/// Clears every material slot, then fills the slots again. For ordinary materials, up to 10
	/// slots are filled in dicCheckedTex key order, so 13 selected cards show only 10. For a
	/// point-card material, only slot 0 is filled, straight from its list position.
	/// </summary>
	IEnumerator _setMaterial(int materialCount, int pointMaterialIndex = -1)
	{
		for(int i = 0; i < m_CardSources.Length; i++)
		{
			m_CardSources[i].SetElementType(null, string.Empty, string.Empty);
			m_CardSources[i].destroyTexture();
		}

		if(pointMaterialIndex == -1)
		{
			indexkeys = new List<int>(m_cardSelect.dicCheckedTex.Keys);

			for(int i = 0; i < (materialCount <= 10 ? materialCount : 10); i++)
			{
				yield return StartCoroutine(initSubImageDownload(false, m_CardSources[i], i));
			}

			indexkeys.Clear();
		}
		else
		{
			yield return StartCoroutine(initSubImageDownload(false, m_CardSources[0], pointMaterialIndex, true));
		}

		yield return true;
		yield break;
	}

	/// <summary>
	/// Sets the owned-card label. It starts from the list size and subtracts point cards and cards
	/// already consumed (PowerUpIndex &lt;= -3). Selected cards (0 or above) keep their index.
	/// Every other card is reset to -1, then marked -2 if it is a team member's leading card, a
	/// team's defID, or equipped in the booster deck, so the list can tell those cards apart.
	/// </summary>
	IEnumerator initSub()
	{
		m_exp_bar = 0.0f;

		int n = _TeamInfo().m_MemberCardList.Count;

		for(int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
		{
			TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[i];
			if(mc.m_pi.IsPointCard)
			{
				n--;
			}

			if(mc.PowerUpIndex <= -3)
			{
				n--;
				continue;
			}

			if(mc.PowerUpIndex > -1)
				continue;

			mc.PowerUpIndex = -1;
			for(int j = 0; j < _TeamInfo().m_TeamMembers.Count; j++)
			{
				if(_TeamInfo().m_TeamMembers[j].MemberCards[0].ID == mc.ID || _TeamInfo().m_TeamMembers[j].defID == mc.ID)
				{
					mc.PowerUpIndex = -2;
					break;
				}
			}

			{
				BoosterDeck.Chara bdchara = BoosterDeck.CheckEquiped(mc.ID);
				if(bdchara != null)
				{
					mc.PowerUpIndex = -2;
				}
			}
		}

		m_hascard.text = "" + n;

		// Power-up mode shows the current gold with a needed cost of 0. Trait-up mode refreshes
		// the relic counts instead.
		switch(s_CardPowUpMode)
		{
		case CardPowUpMode.CPM_POWERUP:
			m_needpoint.text = "" + 0;
			m_haspoint.text = ParamWatcher.GetItemCount ("gold").ToString();
			break;

		case CardPowUpMode.CPM_TOKUSEIUP:
			m_hasRelic.dispHasCounts();
			break;
		}

		//アドバタイジングガチャのイニットが終了するのを待つ
		while(!isADVGachaInitDone)
			yield return null;

		// Only while a tutorial is pending. When it ends, the step is saved as 1 and prog is
		// cleared, which lets CheckSC allow shortcuts again. ADVCore returns to TOP and re-enables
		// the buttons Start disabled.
		if(prog != null)
		{
			ADVCore.ChangeMode(ADVCore.Mode.TUTORIAL,
				() =>
				{
					TutorialADV.s_endAct = () =>
					{
						Tutorial.SaveSoloProgress(tutoNo, 1);
						prog = null;
						ADVCore.ChangeMode(ADVCore.Mode.TOP,
							() => BtnHolder.SetActiveAll(true));
					};

					TutorialADV.Step(tutoNo);
				});
		}

		switch(s_CardPowUpMode)
		{
		case CardPowUpMode.CPM_POWERUP:
			Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MASTER;
			break;

		case CardPowUpMode.CPM_TOKUSEIUP:
			Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_PROPERTYSELECT;
			break;
		}

		m_skillRootGO.SetActive(true);
		m_powupResultRoot.gameObject.SetActive(false);

		// advtype is CTM_ALREADY when tutorial commands were registered in Start's ADVGacha
		// callback.
		m_cardSelect.gameObject.SendMessage("NGUCameraON", advtype);

		yield return true;
	}

	Character_CardDetail.CardDetailTutorialMode advtype = Character_CardDetail.CardDetailTutorialMode.CTM_POWERUP;

	bool isADVGachaInitDone = false;

	public void init()
	{
		StartCoroutine(_init());
	}

	/// <summary>
	/// Runs before Start. It sets the point window mode, starts the loading transition, and picks
	/// the title sprite and which root is shown for the current mode. The gold root shows in
	/// power-up mode and the relic root in trait-up mode.
	/// </summary>
	void Awake()
	{
		window_powuppoint.s_PowupPointMode = window_powuppoint.PowupPointMode.PPM_POINT;

		LoadingTC.s_inst.BeginTC(() => SceneLoader.s_inst.LoadingGUIOn());

		m_cardSelectMask.SetActive(false);

		switch(s_CardPowUpMode)
		{
		case CardPowUpMode.CPM_POWERUP:
			m_title.spriteName = "card_powup";
			m_sionRoot.SetActive(true);
			m_relicRoot.SetActive(false);
			m_propertyRoot.SetActive(false);
			break;

		case CardPowUpMode.CPM_TOKUSEIUP:
			m_title.spriteName = "card_property";
			m_sionRoot.SetActive(false);
			m_relicRoot.SetActive(true);
			m_propertyRoot.SetActive(false);
			break;
		}
	}

	public static string s_returnSceneName;

	/// <summary>
	/// Sets the shortcut location for the mode, reads the selection limits before passing them to
	/// the card select list, installs CheckSC as the list's shortcut check, and puts every effect
	/// and caution object into its idle state.
	/// </summary>
	void Start()
	{
		switch(s_CardPowUpMode)
		{
		case CardPowUpMode.CPM_POWERUP:
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.DeckPowUp);
			break;

		case CardPowUpMode.CPM_TOKUSEIUP:
			ShortCutCtrl.SetLocation(ShortCutCtrl.Location.DeckTokuseiUp);
			break;
		}

		double dParam;
		if(ParamWatcher.settings.TryGetNumber("composite_select_count", out dParam))
		{
			m_selectMax = (int)dParam;
		}

		if(ParamWatcher.settings.TryGetNumber("card_point_select_count", out dParam))
		{
			m_selectMaxPoint = (int)dParam;
		}

		m_hitBG.SetActive(false);
		m_InBGGUI.SetActive(false);
		m_OutBGGUI.SetActive(false);
		m_InMainGUI.SetActive(false);
		m_InSubGUI.SetActive(false);
		m_UpBG.SetActive(false);

		m_masterGOs.SetActive(true);
		m_materialGOs.SetActive(false);
		m_windowCationN.SetActive(false);
		m_windowCationSR.SetActive(false);
		m_windowCationTokusei.SetActive(false);
		m_windowPowupPoint.SetActive(false);

		m_CardMastor.SetElementType(null, string.Empty, string.Empty);
		foreach(Card cardMaterial in m_CardSources)
			cardMaterial.SetElementType(null, string.Empty, string.Empty);

		GameObject csgo = GameObject.Find("Character_CardSelect");
		if(csgo != null)
		{
			m_cardSelect = csgo.GetComponent<Character_CardSelect>();
			m_cardSelect.m_cardPowUpGUI = this;

			m_cardSelect.m_selectMaxCount = m_selectMax;
			m_cardSelect.m_selectMaxCountPoint = m_selectMaxPoint;

			m_cardSelect.checkSC_ex = CheckSC;

			// The skill root is switched on around the component lookup and then hidden. initSub
			// shows it again.
			m_skillRootGO.SetActive(true);
			m_cardSelect.m_skillRoot = m_skillRootGO.GetComponent<skill_root>();
		}

		m_skillRootGO.SetActive(false);

		m_powupResultRoot.gameObject.SetActive(false);

		// The backing fields are reset directly, so the buttons are refreshed once by hand.
		_selectPersonaIDIndex = -1;
		_selectCount = 0;
		setButtonEnable();

		// Tutorials are only looked up in power-up mode. A pending tutorial disables every button
		// through BtnHolder until it ends.
		if(s_CardPowUpMode == CardPowUpMode.CPM_POWERUP)
		{
			prog = Tutorial.GetSoloProgress("cardpowerup");
		}
		if(prog != null)
		{
			tutoNo = prog.m_no;
			BtnHolder.SetActiveAll(false);
		}
		else
		{
			tutoNo = 0;
		}

		// init runs only from this callback, after isADVGachaInitDone is set, so tutorial commands
		// are added after ADVGacha has registered its own.
		ADVGacha.s_inst.Init(
			"imoto",
			"CAS_cardstrengthen",
			() =>
			{
				//チュートリアル用のコマンドを登録
				//その際にADVGacha.s_inst.Initが完了していないとチュートリアル用のコマンドが上書きされてしまう
				if(prog != null)
				{
					TutorialADV.AddCmds();
					advtype = Character_CardDetail.CardDetailTutorialMode.CTM_ALREADY;
				}

				isADVGachaInitDone = true;
				init();
			});
	}

	/// <summary>
	/// Once set, it blocks every button and shortcut. Update loads sname as soon as no fade is
	/// running.
	/// </summary>
	bool isReturnOK = false;
	string sname;

	void Update()
	{
		if(isReturnOK && SceneLoader.s_inst.IsFadeExec() == false)
		{
			isReturnOK = false;
			SceneManager.LoadScene(sname);
		}

		UpdateFX();
	}
	
	/// <summary>
	/// Set when a master or material card is a point card of type Expup, Speedup or Skilup. These
	/// flags choose the server endpoint and several effect branches.
	/// </summary>
	bool isSelectMasterPointCard = false;
	bool isSelectMaterialPointCard = false;

	/// <summary>
	/// Ignored while returning, sorting, fading or animating. It then locks input, with
	/// isPlayEffect, list updates off and the mask on. The display coroutine it starts clears the
	/// mask and isPlayEffect at its end.
	/// </summary>
	public void OnClickSelectMastor()
	{
		if(isReturnOK)
		{
			return;
		}
		if(m_cardSelect.isOpenCardSort)
		{
			return;
		}
		if(m_cardSelect.m_fadeMask.activeSelf)
		{
			return;
		}

		if(isPlayEffect)
		{
			return;
		}
		isPlayEffect = true;
		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelectMask.SetActive(true);

		if(m_cardSelect.m_isSelectMasterPointCard == PersonalityInfo.PersonaType.Expup || m_cardSelect.m_isSelectMasterPointCard == PersonalityInfo.PersonaType.Speedup || m_cardSelect.m_isSelectMasterPointCard == PersonalityInfo.PersonaType.Skilup)
		{
			isSelectMasterPointCard = true;
		}
		else
		{
			isSelectMasterPointCard = false;
		}

		switch(s_CardPowUpMode)
		{
		case CardPowUpMode.CPM_POWERUP:
			StartCoroutine(_materialDisplay());
			break;

		case CardPowUpMode.CPM_TOKUSEIUP:
			StartCoroutine(_propertyDlgDisplay());
			break;
		}
	}

	/// <summary>
	/// Trait-up path after picking the base card. It fades to white, loads the card's properties
	/// into the shared detail view and the property window, and switches the list to no selection.
	/// It hides execute and relics and waits until the list has re-centered before fading back. It
	/// then snapshots and draws the master. It needs a selected base, which setButtonEnable
	/// guarantees for the button.
	/// </summary>
	IEnumerator _propertyDlgDisplay()
	{
		m_masterGOs.SetActive(false);
		bool isDoen = false;
		m_cardSelect.fadeWhite(true, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		TeamInfo.MemberCards selectmc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];

		Character_CardDetail.SelectIDInfo.cname = selectmc.name;
		Character_CardDetail.SelectIDInfo.tlv = selectmc.TokuseiLevel;
		Character_CardDetail.SelectIDInfo.inst.DispPropertyWithoutBGRelic();

		m_property.SetLelicInfo(selectmc.ID, selectmc.TokuseiLevel);

		m_propertyRoot.SetActive(true);

		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_NOSELECT;

		m_execut.gameObject.SetActive(false);

		m_relicRoot.gameObject.SetActive(false);

		m_skillRootGO.SetActive(false);

		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		while(m_cardSelect.isCenterFinished == false)
			yield return null;

		// The card counter's tween is played forward. _masterDisplay plays TWEEN_LAST on the same
		// object when going back.
		TweenCtrl tc = m_cardSelect.m_cardcounter.gameObject.GetComponent<TweenCtrl>();
		tc.Play(TWEEN_START);

		isDoen = false;
		m_cardSelect.fadeWhite(false, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		m_materialGOs.SetActive(true);
		m_CardMastor.gameObject.SetActive(true);
		yield return StartCoroutine(_setMasterInfo());
		yield return StartCoroutine(_setMaster());

		m_cardSelectMask.SetActive(false);
		isPlayEffect = false;
		yield return true;
		yield break;
	}

	/// <summary>
	/// Power-up path after picking the base card. It has the same fade, re-center and snapshot
	/// steps as _propertyDlgDisplay, but the list switches to material selection and the result
	/// panel shows the point mode for the chosen master and material types.
	/// </summary>
	IEnumerator _materialDisplay()
	{
		m_masterGOs.SetActive(false);

		bool isDoen = false;
		m_cardSelect.fadeWhite(true, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MATERIAL;

		m_skillRootGO.SetActive(false);
		m_powupResultRoot.gameObject.SetActive(true);
		TeamInfo.MemberCards selectmc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
		m_powupResultRoot.SetPointMode(m_cardSelect.m_isSelectMasterPointCard, m_cardSelect.m_isSelectMaterialPointCard, selectmc);

		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		while(m_cardSelect.isCenterFinished == false)
			yield return null;

		TweenCtrl tc = m_cardSelect.m_cardcounter.gameObject.GetComponent<TweenCtrl>();
		tc.Play(TWEEN_START);

		isDoen = false;
		m_cardSelect.fadeWhite(false, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		m_materialGOs.SetActive(true);
		m_CardMastor.gameObject.SetActive(true);
		yield return StartCoroutine(_setMasterInfo());
		yield return StartCoroutine(_setMaster());

		m_cardSelectMask.SetActive(false);
		isPlayEffect = false;
		yield return true;
		yield break;
	}

	/// <summary>
	/// Goes back from material selection to base selection, with the same guards and locking as
	/// OnClickSelectMastor. In trait-up mode it restores the execute button and relic view, which
	/// _propertyDlgDisplay hid.
	/// </summary>
	public void OnClickReturnMastor()
	{
		if(isReturnOK)
		{
			return;
		}
		if(m_cardSelect.isOpenCardSort)
		{
			return;
		}
		if(m_cardSelect.m_fadeMask.activeSelf)
		{
			return;
		}

		if(isPlayEffect)
		{
			return;
		}
		isPlayEffect = true;
		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelectMask.SetActive(true);

		m_powupResultRoot.SetPointMode(PersonalityInfo.PersonaType.None, PersonalityInfo.PersonaType.None, null);

		switch (s_CardPowUpMode)
		{
			case CardPowUpMode.CPM_POWERUP:
				break;

			case CardPowUpMode.CPM_TOKUSEIUP:
				m_execut.gameObject.SetActive(true);
				m_relicRoot.gameObject.SetActive(true);
				m_propertyRoot.SetActive(false);

				Character_CardDetail.SelectIDInfo.inst.HideProperty();

				m_hasRelic.dispHasCounts();
				break;
		}

		StartCoroutine(_masterDisplay());
	}

	/// <summary>
	/// Clears the master card, fades to black, drops every selected material and the point-material
	/// state, and restores the master list mode for the current mode. It waits for re-centering,
	/// fades back and unlocks.
	/// </summary>
	IEnumerator _masterDisplay()
	{
		yield return StartCoroutine(_deleteMaster());
		m_CardMastor.gameObject.SetActive(false);
		m_materialGOs.SetActive(false);

		bool isDoen = false;
		m_cardSelect.fadeBrack(true, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		m_cardSelect.resetMaterial();
		m_cardSelect.m_isSelectMaterialPointCard = PersonalityInfo.PersonaType.None;
		isSelectMaterialPointCard = false;

		switch (s_CardPowUpMode)
		{
			case CardPowUpMode.CPM_POWERUP:
				Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MASTER;
				break;

			case CardPowUpMode.CPM_TOKUSEIUP:
				Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_PROPERTYSELECT;
				break;
		}
		m_skillRootGO.SetActive(true);
		m_powupResultRoot.gameObject.SetActive(false);

		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		while(m_cardSelect.isCenterFinished == false)
			yield return null;

		TweenCtrl tc = m_cardSelect.m_cardcounter.gameObject.GetComponent<TweenCtrl>();
		tc.Play(TWEEN_LAST);

		isDoen = false;
		m_cardSelect.fadeBrack(false, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		m_masterGOs.SetActive(true);

		m_cardSelectMask.SetActive(false);
		isPlayEffect = false;
		yield return true;
		yield break;
	}

	/// <summary>
	/// Before confirming, a point card is checked against its cap. A point-card master already at
	/// PointCardMax, or a point material whose stat is maxed, shows _pointErr instead. For example,
	/// an Expup material with Level equal to MaxLevel is refused. Speed and skill levels are
	/// derived from their EXP through the tables.
	/// </summary>
	public void OnClickPowUp()
	{
		if(isReturnOK)
		{
			return;
		}
		if(m_cardSelect.isOpenCardSort)
		{
			return;
		}
		if(m_cardSelect.m_fadeMask.activeSelf)
		{
			return;
		}

		if(isPlayEffect)
		{
			return;
		}
		isPlayEffect = true;
		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelectMask.SetActive(true);

		if(
			m_cardSelect.m_isSelectMaterialPointCard == PersonalityInfo.PersonaType.Expup ||
			m_cardSelect.m_isSelectMaterialPointCard == PersonalityInfo.PersonaType.Speedup ||
			m_cardSelect.m_isSelectMaterialPointCard == PersonalityInfo.PersonaType.Skilup
		)
		{
			isSelectMaterialPointCard = true;
		}
		else
		{
			isSelectMaterialPointCard = false;
		}

		TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
		if(isSelectMasterPointCard)
		{
			if(mc.Point >= PersonalityInfo.PointCardMax)
			{
				StartCoroutine(_pointErr());
				return;
			}
		}

		if(isSelectMaterialPointCard)
		{
			int lvMax = mc.Level;
			int lvNowMax = mc.MaxLevel;
			int speedMax = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(mc.SpedExp, 1);
			int speedNowMax = mc.m_pi.m_spdMax;
			int skillMax = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(mc.SkilExp, 1);
			int skillNowMax = PersonalityInfo.SkillLvMax;

			switch(m_cardSelect.m_isSelectMaterialPointCard)
			{
			case PersonalityInfo.PersonaType.Expup:
				if(lvMax >= lvNowMax)
				{
					StartCoroutine(_pointErr());
					return;
				}
				break;
			case PersonalityInfo.PersonaType.Speedup:
				if(speedMax >= speedNowMax)
				{
					StartCoroutine(_pointErr());
					return;
				}
				break;
			case PersonalityInfo.PersonaType.Skilup:
				if(skillMax >= skillNowMax)
				{
					StartCoroutine(_pointErr());
					return;
				}
				break;
			}
		}

		StartCoroutine(_selectedDisplay());
	}

	/// <summary>
	/// Picks the cap message matching the refused case and skips the dialog when no text is found.
	/// It then clears the material point flag and unlocks input, including re-enabling list
	/// updates.
	/// </summary>
	IEnumerator _pointErr()
	{
		MsgDlgCore.TextData data = null;
		if(isSelectMasterPointCard)
		{
			data = MsgDlg.Find("card_point_pointmax");
		}
		else
		{
			if(isSelectMaterialPointCard)
			{
				switch(m_cardSelect.m_isSelectMaterialPointCard)
				{
				case PersonalityInfo.PersonaType.Expup:
					data = MsgDlg.Find("card_point_expmax");
					break;
				case PersonalityInfo.PersonaType.Speedup:
					data = MsgDlg.Find("card_point_speedmax");
					break;
				case PersonalityInfo.PersonaType.Skilup:
					data = MsgDlg.Find("card_point_skillmax");
					break;
				}
			}
		}

		if(data != null)
		{
			int answer = -1;
			MsgDlg.Open(data, (int res) => { answer = res; }, true);
			// The callback's result is assumed to be 0 or more, so -1 works as the
			// not-yet-answered sentinel.
			while(answer < 0)
				yield return null;
		}

		isSelectMaterialPointCard = false;

		Character_CardSelect.isCardUpdateOK = true;
		m_cardSelectMask.SetActive(false);
		isPlayEffect = false;

		yield return null;
		yield break;
	}

	/// <summary>
	/// Shows the confirmation window. The list position is pushed here and restored through
	/// _isListViewPosition in _cancelDisplay. For ordinary materials, it counts selected cards of
	/// SR or higher (countR) and selected cards with a property (countT). For a point material, it
	/// loads the window_powuppoint statics from the base card for the chosen stat.
	/// </summary>
	IEnumerator _selectedDisplay()
	{
		m_masterreset.gameObject.SetActive(false);

		bool isDoen = false;
		m_cardSelect.fadeWhite(true, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		m_cardSelect.ListViewPositionPush();
		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_SELECTEDONLY;

		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		while(m_cardSelect.isCenterFinished == false)
			yield return null;

		int countR = 0;
		int countT = 0;
		for(int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
		{
			TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[i];
			if(mc.PowerUpIndex > 0)
			{
				if(isSelectMaterialPointCard == false)
				{
					if(mc.m_pi.m_rarity >= PersonalityInfo.Rarity.SR)
					{
						countR++;
					}
					if(mc.m_pi.IsHaseProperty())
					{
						countT++;
					}
				}
				else
				{
					// If several selected cards qualify, the last one's Point wins.
					window_powuppoint.s_nowPoint = mc.Point;
				}
			}
		}

		if(isSelectMaterialPointCard)
		{
			m_CardMastorTransformL.gameObject.SetActive(false);
			// Hides the large master anchor, then waits one frame.
			yield return false;

			window_powuppoint.s_nowSion = ParamWatcher.GetItemCount("gold");

			TeamInfo.MemberCards selectmc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
			window_powuppoint.s_personaType = m_cardSelect.m_isSelectMaterialPointCard;
			switch (window_powuppoint.s_personaType)
			{
				case PersonalityInfo.PersonaType.Expup:
					window_powuppoint.s_maxLv = selectmc.MaxLevel;
					window_powuppoint.s_nowExp = selectmc.Exp;
					break;
				case PersonalityInfo.PersonaType.Speedup:
					window_powuppoint.s_maxLv = selectmc.m_pi.m_spdMax;
					window_powuppoint.s_nowExp = selectmc.SpedExp;
					break;
				case PersonalityInfo.PersonaType.Skilup:
					window_powuppoint.s_maxLv = PersonalityInfo.SkillLvMax;
					window_powuppoint.s_nowExp = selectmc.SkilExp;
					break;
			}
			window_powuppoint.s_compositePrice = selectmc.m_pi.m_compositePrice;
		}

		isDoen = false;
		m_cardSelect.fadeWhite(false, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		TweenCtrl[] tws = null;

		// The trait caution needs both counts. One R card with a property and no SR card gives
		// countR 0, so the N caution is shown.
		if(isSelectMaterialPointCard == false)
		{
			if(countR > 0)
			{
				if(countT > 0)
				{
					m_windowCationTokusei.SetActive(true);
					tws = m_windowCationTokusei.GetComponentsInChildren<TweenCtrl>();
				}
				else
				{
					m_windowCationSR.SetActive(true);
					tws = m_windowCationSR.GetComponentsInChildren<TweenCtrl>();
				}
			}
			else
			{
				m_windowCationN.SetActive(true);
				tws = m_windowCationN.GetComponentsInChildren<TweenCtrl>();
			}
		}
		else
		{
			m_windowPowupPoint.SetActive(true);
			tws = m_windowPowupPoint.GetComponentsInChildren<TweenCtrl>();
		}

		{
			yield return null;
			foreach (TweenCtrl tw in tws)
			{
				tw.Play(TWEEN_SKIP);
			}
		}
		{
			yield return null;
			foreach (TweenCtrl tw in tws)
			{
				tw.Play(TWEEN_START);
			}
		}

		// Only the mask is lifted. isPlayEffect stays true while the window is open, so the other
		// buttons keep refusing until cancel or the combine finishes.
		m_cardSelectMask.SetActive(false);

		yield return true;
		yield break;
	}

	public void OnClickPowUpNO()
	{
		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelectMask.SetActive(true);

		m_powupResultRoot.SetPointMode(PersonalityInfo.PersonaType.None, PersonalityInfo.PersonaType.None, null);

		StartCoroutine(_cancelDisplay());
	}

	/// <summary>
	/// Closes the caution and point windows. Each one's tweens are skipped and it is hidden a frame
	/// later. It then restores the material list, its saved scroll position and the result panel
	/// before unlocking.
	/// </summary>
	IEnumerator _cancelDisplay()
	{
		bool isDoen = false;
		m_cardSelect.fadeBrack(true, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		TweenCtrl[] tws = null;

		tws = m_windowCationN.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(TWEEN_SKIP);
		}
		yield return null;
		m_windowCationN.SetActive(false);

		tws = m_windowCationSR.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(TWEEN_SKIP);
		}
		yield return null;
		m_windowCationSR.SetActive(false);

		tws = m_windowCationTokusei.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(TWEEN_SKIP);
		}
		yield return null;
		m_windowCationTokusei.SetActive(false);

		tws = m_windowPowupPoint.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(TWEEN_SKIP);
		}
		yield return null;
		m_windowPowupPoint.SetActive(false);

		m_CardMastorTransformL.gameObject.SetActive(true);
		m_cardSelect._isListViewPosition = true;

		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MATERIAL;

		m_skillRootGO.SetActive(false);
		m_powupResultRoot.gameObject.SetActive(true);
		TeamInfo.MemberCards selectmc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
		m_powupResultRoot.SetPointMode(m_cardSelect.m_isSelectMasterPointCard, m_cardSelect.m_isSelectMaterialPointCard, selectmc);

		m_cardSelect.isCenterFinished = false;
		m_cardSelect.NGUCameraON(advtype);
		while(m_cardSelect.isCenterFinished == false)
			yield return null;

		m_masterreset.gameObject.SetActive(true);

		isDoen = false;
		m_cardSelect.fadeBrack(false, () => isDoen = true);
		while(isDoen == false)
			yield return null;

		m_cardSelectMask.SetActive(false);
		isPlayEffect = false;

		yield return true;
		yield break;
	}

	public void OnClickPowUpOK()
	{
		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelectMask.SetActive(true);

		StartCoroutine(StartPowUp());
	}

	IEnumerator _ErrDialogOkOnly(MsgDlgCore.TextData data)
	{
		if(data != null)
		{
			bool waitDlg = true;
			ErrDlg.Open(data, (int ret) => waitDlg = false);
			while(waitDlg)
				yield return null;
		}
	}

	/// <summary>
	/// Closes the windows, then runs the limit-break checks, the cap checks and the request. Only a
	/// successful request moves ph to PH_INIT. Every refusal restores the material view and unlocks
	/// input itself.
	/// </summary>
	IEnumerator StartPowUp()
	{
		int pointMaterialIndex = -1;

		bool a = true;

		bool isDoen = false;

		TweenCtrl[] tws = null;

		tws = m_windowCationN.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(TWEEN_SKIP);
		}
		yield return null;
		m_windowCationN.SetActive(false);

		tws = m_windowCationSR.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(TWEEN_SKIP);
		}
		yield return null;
		m_windowCationSR.SetActive(false);

		tws = m_windowCationTokusei.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(TWEEN_SKIP);
		}
		yield return null;
		m_windowCationTokusei.SetActive(false);

		tws = m_windowPowupPoint.GetComponentsInChildren<TweenCtrl>();
		foreach (TweenCtrl tw in tws)
		{
			tw.Play(TWEEN_SKIP);
		}
		yield return null;
		m_windowPowupPoint.SetActive(false);

		m_CardMastorTransformL.gameObject.SetActive(true);

		TeamInfo.MemberCards selectmc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
		int lvnow = selectmc.Level;
		int lvmax = selectmc.MaxLevel;
		// Breaks already done are counted from the level limit above the base cap, in steps of 10.
		// With m_lvMax 50 and MaxLevel 70, that is 2 breaks; with m_limitbreak 4, 2 remain.
		int limitbreakCnt = (lvmax - selectmc.m_pi.m_lvMax) / 10;
		int limitbreakMax = selectmc.m_pi.m_limitbreak;

		bool isLB = false;
		gtCount = 0;
		// Counts selected copies with the same name plus selected limit-break items. A card that
		// matches both counts twice.
		for(int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
		{
			TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[i];

			if(mc.PowerUpIndex <= 0)
				continue;

			if (mc.name == selectmc.name)
			{
				gtCount++;
			}

			if(mc.m_pi.IsCompositeLimitBreak && mc.m_pi.GetCompositeLimitBreakRarity > PersonalityInfo.Rarity.NONE)
			{
				gtCount++;
				isLB |= a;
			}
		}

		// Refused only when a limit-break item is selected and the count exceeds the breaks left.
		// For example, 2 left with three same-name copies and one item gives 4 > 2.
		if(isLB && gtCount > (limitbreakMax - limitbreakCnt))
		{
			isDoen = false;
			m_cardSelect.fadeBrack(true, () => isDoen = true);
			while(isDoen == false)
				yield return null;

			Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MATERIAL;

			m_skillRootGO.SetActive(false);
			m_powupResultRoot.gameObject.SetActive(true);
			m_powupResultRoot.SetPointMode(m_cardSelect.m_isSelectMasterPointCard, m_cardSelect.m_isSelectMaterialPointCard, selectmc);

			m_cardSelect.isCenterFinished = false;
			m_cardSelect.NGUCameraON(advtype);
			while(m_cardSelect.isCenterFinished == false)
				yield return null;

			m_masterreset.gameObject.SetActive(true);

			m_cardSelect.fadeBrack(false, () => { });

			bool dlgClose = false;
			MsgDlg.OpenBg();
			MsgDlg.Open(
				"card_powerup_lb_err",
				(int res) =>
				{
					dlgClose = true;
					MsgDlg.CloseBg();
				},
				false);
			while (!dlgClose)
				yield return null;

			m_cardSelectMask.SetActive(false);
			isPlayEffect = false;

			yield break;
		}

		int spdLv = 0;
		int spdLvMax = selectmc.m_pi.m_spdMax;
		int skillLv = 0;
		int skillLvMax = PersonalityInfo.SkillLvMax;

		// A point-card master gets values 0 of 1, so no cap check below fires for it.
		if(isSelectMasterPointCard)
		{
			lvnow = 0;
			lvmax = 1;
			spdLv = 0;
			spdLvMax = 1;
			skillLv = 0;
			skillLvMax = 1;
			limitbreakCnt = 0;
			limitbreakMax = 1;
		}
		else
		{
			spdLv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(selectmc.SpedExp, 1);
			skillLv = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(selectmc.SkilExp, 1);
		}

		if(lvnow >= lvmax || spdLv >= spdLvMax || skillLv >= skillLvMax || limitbreakCnt >= limitbreakMax)
		{
			MsgDlgCore.TextData data;

			// If every cap is reached, an OK-only error is shown and the combine stops.
			if(lvnow >= lvmax && spdLv >= spdLvMax && skillLv >= skillLvMax && limitbreakCnt >= limitbreakMax)
			{
				isDoen = false;
				m_cardSelect.fadeBrack(true, () => isDoen = true);
				while(isDoen == false)
					yield return null;

				Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MATERIAL;

				m_skillRootGO.SetActive(false);
				m_powupResultRoot.gameObject.SetActive(true);
				m_powupResultRoot.SetPointMode(m_cardSelect.m_isSelectMasterPointCard, m_cardSelect.m_isSelectMaterialPointCard, selectmc);

				m_cardSelect.isCenterFinished = false;
				m_cardSelect.NGUCameraON(advtype);
				while(m_cardSelect.isCenterFinished == false)
					yield return null;

				m_masterreset.gameObject.SetActive(true);

				m_cardSelect.fadeBrack(false, () => { });

				data = MsgDlg.Find("card_powerup_err_0");
				yield return StartCoroutine(_ErrDialogOkOnly(data));

				m_cardSelectMask.SetActive(false);
				isPlayEffect = false;

				yield break;
			}

			// If only some caps are reached, a Yes/No dialog lists all eight values and answer 0
			// cancels. Maxed values are wrapped in NGUI color tags, so a maxed level 70 appears as
			// "[F01010]70[FFFFFF]".
			data = MsgDlg.Find("card_powerup_err_1");

			string maxColor = "[F01010]";
			string defaultColor = "[FFFFFF]";

			string lvStr = maxColor;
			if(lvnow >= lvmax)
			{
				lvStr += lvnow + defaultColor;
			}
			else
			{
				lvStr = "" + lvnow;
			}

			string limitbreakStr = maxColor;
			if(limitbreakCnt >= limitbreakMax)
			{
				limitbreakStr += limitbreakCnt + defaultColor;
			}
			else
			{
				limitbreakStr = "" + limitbreakCnt;
			}

			string spdStr = maxColor;
			if(spdLv >= spdLvMax)
			{
				spdStr += spdLv + defaultColor;
			}
			else
			{
				spdStr = "" + spdLv;
			}

			string skillStr = maxColor;
			if(skillLv >= skillLvMax)
			{
				skillStr += skillLv + defaultColor;
			}
			else
			{
				skillStr = "" + skillLv;
			}

			data.m_message = string.Format(data.m_message, lvStr, lvmax, limitbreakStr, limitbreakMax, spdStr, spdLvMax, skillStr, skillLvMax);
			{
				isDoen = false;
				m_cardSelect.fadeBrack(true, () => isDoen = true);
				while(isDoen == false)
					yield return null;

				Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MATERIAL;

				m_skillRootGO.SetActive(false);
				m_powupResultRoot.gameObject.SetActive(true);
				m_powupResultRoot.SetPointMode(m_cardSelect.m_isSelectMasterPointCard, m_cardSelect.m_isSelectMaterialPointCard, selectmc);

				m_cardSelect.isCenterFinished = false;
				m_cardSelect.NGUCameraON(advtype);
				while(m_cardSelect.isCenterFinished == false)
					yield return null;

				m_masterreset.gameObject.SetActive(true);

				m_cardSelect.fadeBrack(false, () => { });

				int answer = -1;
				MsgDlg.Open(data, (int res) => { answer = res; }, true);
				while(answer < 0)
					yield return null;

				if(answer == 0)
				{
					m_cardSelectMask.SetActive(false);
					isPlayEffect = false;

					yield break;
				}
			}
		}

		// The request uses the last selected card's list position as the point material.
		if(isSelectMaterialPointCard)
		{
			for(int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
			{
				TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[i];
				if(mc.PowerUpIndex > 0)
				{
					pointMaterialIndex = i;
				}
			}
		}

		//合成素材カードの表示変更
		yield return StartCoroutine(_setMaterial(_selectCount, pointMaterialIndex));

		bool isSendDataDone = false;
		StartCoroutine(_SendData(() => { isSendDataDone = true; }));
		while(isSendDataDone == false)
			yield return null;

		// isOK is set by _SendData. Without it, the effect sequence never starts and only the lock
		// is released.
		if(isOK == true)
		{
			ph = PH_INIT;
		}
		else
		{
			m_cardSelectMask.SetActive(false);
			isPlayEffect = false;
		}
	}

	/// <summary>
	/// Posts the combine to one of three endpoints: point exchange for a point-card master, point
	/// combine for a point material, and ordinary combine otherwise. On success with "personas" in
	/// the reply, it applies the reply, records the new values and merges the updated lists into
	/// TeamInfo.jsontext. If "personas" is missing, isOK stays false with no dialog. On failure, it
	/// restores the material view and shows the error. act runs in every case.
	/// </summary>
	IEnumerator _SendData(Action act)
	{
		TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
		string base_card_id = mc.ID;
		string base_card_name = mc.name;
		int base_card_mlv = mc.MaxLevel;

		string[] join_card_array = null;

		int j = 0;
		if(isSelectMaterialPointCard == false)
		{
			// The selected cards are gathered in list order. The array has _selectCount slots,
			// which must cover every card with PowerUpIndex > 0.
			join_card_array = new string[_selectCount];

			for(int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
			{
				mc = _TeamInfo().m_MemberCardList[i];
				if(mc.PowerUpIndex > 0)
				{
					join_card_array[j] = mc.ID;
					j++;
				}
			}
		}
		else
		{
			// pointUpLv is the level chosen in the point window. Recording oldPoint here makes the
			// point-up comparison in PH_INIT use the point card's own Point.
			pointUpLv = window_powuppoint.s_powerUpAbsoluteLv;

			for(int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
			{
				mc = _TeamInfo().m_MemberCardList[i];
				if(mc.PowerUpIndex > 0)
				{
					oldPoint = mc.Point;
					use_point_card = mc.name;
					use_point_card_index = i;
				}
			}
		}

		int st = 0;
		string txt = string.Empty;
		if(isSelectMasterPointCard)
		{
			yield return StartCoroutine(EndPoints.s_inst.ExCall(
				EndPoints.s_inst.pointexchange(base_card_name, join_card_array),
				(int _st, string _txt) => { st = _st; txt = _txt; }));
		}
		else if(isSelectMaterialPointCard)
		{
			yield return StartCoroutine(EndPoints.s_inst.ExCall(
				EndPoints.s_inst.pointcombine(use_point_card, base_card_id, pointUpLv),
				(int _st, string _txt) => { st = _st; txt = _txt; }));
		}
		else
		{
			yield return StartCoroutine(EndPoints.s_inst.ExCall(
				EndPoints.s_inst.cardcombine(base_card_id, join_card_array),
				(int _st, string _txt) => { st = _st; txt = _txt; }));
		}

		isOK = false;

		if(st == 0)
		{
			ParamWatcher.SetData(txt);

			string retjsontext = txt;
			JSONObject retjson = JSONObject.Parse(retjsontext);

			JSONValue personasjsonVal = retjson["personas"];
			if(personasjsonVal != null)
			{
				j = 0;

				// Only ordinary materials are marked -3 (consumed). initSub then excludes them
				// from the count, and j shrinks the owned-card label by the same number.
				if(isSelectMaterialPointCard == false)
				{
					for(int i = 0; i < _TeamInfo().m_MemberCardList.Count; i++)
					{
						mc = _TeamInfo().m_MemberCardList[i];
						if(mc.PowerUpIndex > 0)
						{
							j++;
							mc.PowerUpIndex = -3;
						}
					}

					m_cardSelect.m_isSelectMaterialPointCard = PersonalityInfo.PersonaType.None;
					isSelectMaterialPointCard = false;
				}

				// The backing field is reset, so the buttons keep their state until
				// OnCloseCardDetail refreshes them.
				_selectCount = 0;

				m_hascard.text = "" + (int.Parse(m_hascard.text) - j);

				switch(s_CardPowUpMode)
				{
				case CardPowUpMode.CPM_POWERUP:
					m_needpoint.text = "" + 0;
					m_haspoint.text = ParamWatcher.GetItemCount("gold").ToString();
					break;

				case CardPowUpMode.CPM_TOKUSEIUP:
					m_hasRelic.dispHasCounts();
					break;
				}

				// The list is rebuilt before reading mc again, so the new* values reflect the
				// server's result.
				yield return StartCoroutine(_TeamInfo()._reinit_persona(retjson, base_card_id, use_point_card));

				mc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];

				if(isSelectMasterPointCard == false)
				{
					newLevelMax = mc.MaxLevel;
					newLevel = mc.Level;
					newPower = mc.Power;
					newSpeed = mc.Speed;
					newSpeedExp = mc.SpedExp;
					newEXP = ClampCardExp(mc.Exp, mc.MaxLevel);
					newSkillExp = mc.SkilExp;
					if(isSelectMaterialPointCard)
					{
						newPoint = _TeamInfo().m_MemberCardList[use_point_card_index].Point;
					}
					else
					{
						newPoint = -1;
					}

					m_cardSelect.SkilInfoSet(mc);
				}
				else
				{
					newLevelMax = oldLevelMax;
					newPower = oldPower;
					newLevel = oldLevel;
					newSpeed = oldSpeed;
					newSkill = oldSkill;
					newEXP = oldEXP;
					newSpeedExp = oldSpeedExp;
					newSkillExp = oldSkillExp;
					newPoint = mc.Point;
				}

				// gtCount now selects the limit-break telop. It is 1 when the level limit rose,
				// and forced back to 0 when the base was already at m_lvMax + 10×m_limitbreak
				// before the combine. For example, 50 + 10×4 = 90 with MaxLevel 90 already gives
				// 0.
				gtCount = 0;
				if(newLevelMax > oldLevelMax)
				{
					gtCount++;
				}
				PersonalityInfo pi = PersonalityInfo.Find(base_card_name);
				if(pi.m_limitbreak * 10 + pi.m_lvMax <= base_card_mlv)
				{
					gtCount = 0;
				}

				newSkill = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp(newSkillExp, 1);

				{
					//データ再整理
					JSONObject oldjson = JSONObject.Parse(TeamInfo.jsontext);

					oldjson.Remove("personas");
					oldjson.Add("personas", personasjsonVal);

					JSONValue jv = retjson["point_personas"];
					if(jv != null)
					{
						oldjson.Remove("point_personas");
						oldjson.Add("point_personas", jv);
					}

					//更新データを保存
					TeamInfo.jsontext = oldjson.ToString();
				}

				isOK = true;
			}
		}
		else
		{
			bool isDoen = false;
			m_cardSelect.fadeBrack(true, () => isDoen = true);
			while(isDoen == false)
				yield return null;

			Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MATERIAL;

			m_skillRootGO.SetActive(false);
			m_powupResultRoot.gameObject.SetActive(true);
			TeamInfo.MemberCards selectmc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
			m_powupResultRoot.SetPointMode(m_cardSelect.m_isSelectMasterPointCard, m_cardSelect.m_isSelectMaterialPointCard, selectmc);

			m_cardSelect.isCenterFinished = false;
			m_cardSelect.NGUCameraON(advtype);
			while(m_cardSelect.isCenterFinished == false)
				yield return null;

			m_masterreset.gameObject.SetActive(true);

			m_cardSelect.fadeBrack(false, () => { });

			MsgDlgCore.TextData data;
			// Status 4028 uses its own message key. Every other status uses the default lookup.
			if(st == 4028)
			{
				data = ErrDlg.FindSAErr("sa_error_4028_composite", st);
			}
			else
			{
				data = ErrDlg.FindSAErr(st);
			}
			if(data != null)
			{
				bool waitDlg = true;
				ErrDlg.Open(data, (int ret) => waitDlg = false);
				while(waitDlg)
					yield return null;
			}
		}

		act();
	}

	/// <summary>
	/// Unregisters every widget under the card from the panel it was drawn in, before
	/// ResetCardUIWidget moves the card elsewhere.
	/// </summary>
	private void RemoveCardUIWidget(GameObject crad, GameObject panel)
	{
		UIPanel cardPanel = panel.GetComponent<UIPanel>();

		UIWidget[] widgets = crad.GetComponentsInChildren<UIWidget>();
		for(int i = 0 ; i < widgets.Length ; ++i)
		{
			cardPanel.RemoveWidget(widgets[i]);
		}
	}

	/// <summary>
	/// Deactivating before reparenting and reactivating after makes the card's widgets go through
	/// disable and enable under the new parent. The card is then centered with a uniform scale.
	/// </summary>
	private void ResetCardUIWidget(GameObject card, Transform newt, float scale = 1.0f)
	{
		card.SetActive(false);
		card.transform.parent = newt;
		card.gameObject.transform.localPosition = Vector3.zero;
		card.gameObject.transform.localScale = new Vector3(scale, scale, scale);
		card.SetActive(true);
	}

	/// <summary>
	/// True while any TweenCtrl under go is still running. With no tweens it returns false, so
	/// waits on it end at once.
	/// </summary>
	public bool IsExecTween(GameObject go)
	{
		bool ret = false;

		TweenCtrl[] tws = go.GetComponentsInChildren<TweenCtrl>();
		if(tws != null)
		{
			foreach(var tw in tws)
			{
				ret |= tw.IsExec();
			}
		}

		return ret;
	}

	int rareRank = 0;
	int oldLevelMax = 0;
	int newLevelMax = 0;

	int oldPoint = 0;
	int newPoint = 0;

	/// <summary>
	/// UpdateFX idles for values without a case: -1 and PH_DONE before and after an effect, 14
	/// while waiting for the cut-in callback, PH_LATE0 while waiting for a background click, and
	/// PH_CARDDETAIL_WAIT and 53 while waiting on the card detail screen.
	/// </summary>
	public int ph = -1;
	int effectindex = -1;

	const int PH_DONE					= 0;
	const int PH_INIT					= 10;
	const int PH_BACK_FADEIN			= 11;
	const int PH_BACK_FADEIN_COMPLETED	= 12;
	const int PH_RANK_FADEIN_COMPLETED	= 13;
	const int PH_NEXT					= 20;
	const int PH_WAIT					= 21;
	const int PH_WAIT2					= 22;
	const int PH_WAIT3					= 23;
	const int PH_WAIT4					= 24;
	const int PH_NEXT2					= 25;
	const int PH_NEXT2_COMPLETED		= 26;
	const int PH_NEXT3_COMPLETED		= 27;
	const int PH_SUCCESS				= 28;
	const int PH_SUCCESS_COMPLETED		= 29;
	const int PH_SUCCESS_LB				= 30;
	const int PH_SUCCESS_LB_COMPLETED	= 31;
	const int PH_POOR_PANDA				= 34;
	const int PH_NEXT4_COMPLETED		= 35;
	const int PH_NEXT5_COMPLETED		= 36;
	const int PH_LATE0					= 37;
	const int PH_LATE1					= 40;
	const int PH_LATE2					= 48;
	const int PH_LATE3_COMPLETED		= 49;
	const int PH_CARDDETAIL_WAIT		= 50;
	const int PH_LATE4					= 52;
	const int PH_LATE5					= 58;
	const int PH_LATE6_COMPLETED		= 59;
	const int PH_LATE7					= 60;

	/// <summary>
	/// Records which part of the effect is playing, so a background click can cancel the matching
	/// sound or cut-in.
	/// </summary>
	const int EI_BACK	= 0;
	const int EI_CUTIN	= 1;
	const int EI_EXP	= 2;
	const int EI_CUTIN2	= 3;
	const int EI_FADE	= 4;

	/// <summary>
	/// Indices handed to TweenCtrl.Play and EffectAttach. Each selects a tween group configured on
	/// the objects. TWEEN_SKIP puts tweens in their completed state.
	/// </summary>
	const int TWEEN_SKIP	= 0;
	const int TWEEN_START	= 1;
	const int TWEEN_END		= 2;
	const int TWEEN_LAST	= 3;
	const int TWEEN_LAST2	= 4;
	const int TWEEN_END2	= 5;

	/// <summary>
	/// The effect runs one step per frame while ph is at or above PH_INIT. The main chain is 10,
	/// 11, 12 and 13, then the cut-in, then 20, 21 and 22. The loop 22, 23, 24 runs once per level
	/// gained. After that come 25, 26, 27 and 28, then 29 and 30 when gtCount &gt; 0, then 34, 35
	/// and 36. The sequence ends through PH_LATE2, card detail, PH_LATE4, then 58 to 60 and
	/// PH_DONE. A background click, checked after the step, can jump ahead.
	/// </summary>
	void UpdateFX()
	{
		switch(ph)
		{
			case PH_INIT:
				{
					foreach (var cam in pwCameras)
					{
						cam.depth += 57;
					}

					seqcancel = false;

					isLevelUp = false;
					isPointLevelUp = false;

					// A rise in level, power, speed EXP or skill EXP counts as a level-up. A rise
					// in Point counts separately as a point level-up.
					if(oldLevel < newLevel)			isLevelUp = true;
					if(oldPower < newPower)			isLevelUp = true;
					if(oldSpeedExp < newSpeedExp)	isLevelUp = true;
					if(oldSkillExp < newSkillExp)	isLevelUp = true;
					if(oldPoint < newPoint)			isPointLevelUp = true;

					m_level.m_valOld.text = "" + oldLevel;
					m_level.m_valNew.text = "" + newLevel;

					m_power.m_valOld.text = "" + oldPower;
					m_power.m_valNew.text = "" + newPower;
					
					m_speed.m_valOld.text = "" + oldSpeed;
					m_speed.m_valNew.text = "" + newSpeed;
					
					m_skill.m_valOld.text = "" + oldSkill;
					m_skill.m_valNew.text = "" + newSkill;

					// Points are shown divided by 10 with integer division, so 37 displays as 3.
					m_point.m_valOld.text = "" + oldPoint / 10;
					m_point.m_valNew.text = "" + newPoint / 10;

					m_hitBG.SetActive(true);
					m_InBGGUI.SetActive(true);
					m_InMainGUI.SetActive(true);
					m_InSubGUI.SetActive(true);

					// The cards leave the m_CardGUI panel and move to the effect anchors.
					RemoveCardUIWidget(m_CardMastor.gameObject, m_CardGUI);
					ResetCardUIWidget(m_CardMastor.gameObject, m_CardMastorTransform);

					for(int i = 0; i < m_CardSources.Length; i++)
					{
						RemoveCardUIWidget(m_CardSources[i].gameObject, m_CardGUI);
						ResetCardUIWidget(m_CardSources[i].gameObject, m_CardSourceTransforms[i]);
					}

					ph++;
				}
				break;

			case PH_BACK_FADEIN:
				BUtil.PlayTweensInChildren(m_InBGGUI, TWEEN_START);
				effectindex = EI_BACK;
				ph++;
				break;
			case PH_BACK_FADEIN_COMPLETED:
				{
					if(IsExecTween(m_InBGGUI) == false)
					{
						// 宝箱が開くのでカードを常設しているオブジェクトを隠す

						m_cardSelect.m_GUIRoot.transform.localPosition = new Vector3(2000, 0, 0);

						m_SelectGUI.SetActive(false);

						BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BM, TWEEN_START);
						EffectAttach.PlayInChildren(m_rankGOs[rareRank].BM, TWEEN_START);
						BUtil.PlayTweensInChildren(m_InMainGUI, TWEEN_START);
						ph++;
					}
				}
				break;
			case PH_RANK_FADEIN_COMPLETED:
				{
					if(IsExecTween(m_InMainGUI) == false)
					{
						m_InBGGUI.SetActive(false);

						BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BM, TWEEN_END);
						EffectAttach.PlayInChildren(m_rankGOs[rareRank].BM, TWEEN_END);

						BUtil.PlayTweensInChildren(m_InSubGUI, TWEEN_END);
						BUtil.PlayTweensInChildren(m_InMainGUI, TWEEN_END);

						SEADMan.Play("team_card_kyouka1", 0, SEADMan.soundType.ETC);
						
						// The cut-in callback restarts the chain at PH_NEXT unless a click has
						// already cancelled it. Until then, ph waits at 14.
						ADVGacha.s_inst.PlayCutIn(() => { if(seqcancel == false) ph = PH_NEXT; });

						effectindex = EI_CUTIN;

						ph++;
					}
				}
				break;

			case PH_NEXT:
				{
					// Unchanged EXP skips the bar animation entirely.
					if(newEXP == oldEXP)
					{
						ph = PH_NEXT2;
					}
					else
					{
						PlayAmbSe();
						PlayAmbSe2();

						effectindex = EI_EXP;

						// upoff cancels the starting fill so the text begins at 0. For a fill of
						// 0.5, upoff is 50 and the text is 0.5×100+0-50 = 0.
						expval = m_exp_bar;
						upoff = expval * 100.0f;
						upval = 0.0f;

						m_EXPbar.fillAmount = m_exp_bar;
						m_EXPtex.text = "0";
						m_EXP.SetActive(true);

						BUtil.PlayTweensInChildren(m_EXP, TWEEN_START);

						ph++;
					}
				}
				break;

			case PH_WAIT:
				{
					if(IsExecTween(m_EXP) == false)
					{
						levelOffset = 0;
						m_levelUP.gameObject.SetActive(true);

						iMillisecond = DateTime.Now;
						dts = m_EXPmaxTime * 1000.0;
						
						ph++;
					}
				}
				break;
				
			// Animates one level segment per pass, with the whole bar taking dts milliseconds.
			// With old EXP 150 and new EXP 250, and thresholds at 100, 200 and 300, the first
			// segment runs from 0.5 to 1.0 in half of dts and triggers the level-up tween. The
			// second segment starts at 0 with upval 100, ends at 0.5 showing 100, and does not
			// reach 1. Then oldLevel+2 exceeds newLevel and the chain moves to PH_NEXT2.
			case PH_WAIT2:
				if(oldLevel + levelOffset > newLevel)
				{
					ph = PH_NEXT2;
				}
				else
				{
					int lvMin = ParamWatcher.mst_lvup_persona_array.GetExpInLv(oldLevel + levelOffset);
					int lvMax = ParamWatcher.mst_lvup_persona_array.GetExpInLv(oldLevel + levelOffset + 1);
					int lo = (int)oldEXP;
					int no = (int)newEXP;
					if(lo < lvMin) lo = lvMin;
					if(no > lvMax) no = lvMax;

					double dif = no-lo;
					dif /= (lvMax - lvMin);
					double dtsub = dts * dif;
					double ssec = (DateTime.Now.Subtract(iMillisecond)).TotalMilliseconds;
					
					if(ssec < dtsub)
					{
						m_EXPbar.fillAmount = (float)(ssec / dts) + expval;
						m_EXPtex.text = "" + (int)(m_EXPbar.fillAmount * 100.0f + upval - upoff);
					}
					else
					{
						m_EXPbar.fillAmount = (float)dif + expval;
						m_EXPtex.text = "" + (int)(m_EXPbar.fillAmount * 100.0f + upval - upoff);
						expval = 0.0f;
						upval += 100.0f;
						levelOffset++;
						
						// Only a full bar plays the level-up tween through PH_WAIT3 and PH_WAIT4.
						// A partial segment restarts the timer, and the next pass checks whether
						// any levels remain.
						if(m_EXPbar.fillAmount == 1)
						{
							ph++;
						}
						else
						{
							iMillisecond = DateTime.Now;
						}
					}
				}
				break;

			case PH_WAIT3:
				SEADMan.Play("team_card_levelup", 0, SEADMan.soundType.ETC);
				m_levelUP.Play(TWEEN_START);
				ph++;
				break;

			case PH_WAIT4:
				if(m_levelUP.IsExec() == false)
				{
					iMillisecond = DateTime.Now;

					ph = PH_WAIT2;
				}
				break;
			// Redraws the master with the new stats. When a point card was the material, -1 is
			// passed instead of newPoint.
			case PH_NEXT2:
				if(isSelectMaterialPointCard)
				{
					m_CardMastor.ResetInfo(newSpeed, newLevel, newPower, -1);
				}
				else
				{
					m_CardMastor.ResetInfo(newSpeed, newLevel, newPower, newPoint);
				}
				m_OutBGGUI.SetActive(true);
				BUtil.PlayTweensInChildren(m_OutBGGUI, TWEEN_START);
				ph++;
				break;

			// Once the background-out tweens finish, the cut-in and both sounds stop and the rank
			// objects play their closing groups.
			case PH_NEXT2_COMPLETED:
				if(IsExecTween(m_OutBGGUI) == false)
				{
					// カットインfxを止める

					ADVGacha.s_inst.DestCutIn();

					StopAmbSe2();
					StopAmbSe();

					m_EXP.SetActive(false);

					if(isLevelUp || isPointLevelUp)
					{
						m_UpBG.SetActive(true);
						BUtil.PlayTweensInChildren(m_UpBG, TWEEN_START);
					}
					else
					{
					}

					m_rankGOs[rareRank].BG.SetActive(true);
					BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BG, TWEEN_START);
					m_rankGOs[rareRank].BM.SetActive(true);
					BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BM, TWEEN_LAST);
					EffectAttach.PlayInChildren(m_rankGOs[rareRank].BM, TWEEN_LAST);
					BUtil.PlayTweensInChildren(m_InMainGUI, TWEEN_LAST);

					m_OutBGGUI.SetActive(false);

					ph++;
				}
				break;

			case PH_NEXT3_COMPLETED:
				if(IsExecTween(m_InMainGUI) == false)
				{
					BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BG, TWEEN_END);
					BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BM, TWEEN_LAST2);
					EffectAttach.PlayInChildren(m_rankGOs[rareRank].BM, TWEEN_LAST2);
					BUtil.PlayTweensInChildren(m_InMainGUI, TWEEN_LAST2);

					ph++;
				}
				break;

			case PH_SUCCESS:
				m_telopPowup.gameObject.SetActive(true);
				m_telopPowup.Play(TWEEN_START);
				SEADMan.Play("team_card_kyoukasuccess01", 0, SEADMan.soundType.ETC);
				ph++;
				break;

			// gtCount, set in _SendData, chooses the extra limit-break telop before continuing at
			// PH_POOR_PANDA.
			case PH_SUCCESS_COMPLETED:
				if(m_telopPowup.IsExec() == false)
				{
					m_telopPowup.gameObject.SetActive(false);
					if(gtCount > 0)
					{
						ph++;
					}
					else
					{
						ph = PH_POOR_PANDA;
					}
				}
				break;
			case PH_SUCCESS_LB:
				m_telopLimitoff.gameObject.SetActive(true);
				m_telopLimitoff.Play(TWEEN_START);
				SEADMan.Play("team_card_kyoukasuccess01", 0, SEADMan.soundType.ETC);
				ph++;
				break;

			case PH_SUCCESS_LB_COMPLETED:
				if(m_telopLimitoff.IsExec() == false)
				{
					m_telopLimitoff.gameObject.SetActive(false);
					ph = PH_POOR_PANDA;
				}
				break;
			
			// Entered from both the normal chain and a click skip, so it redraws the master and
			// replays the closing tweens itself.
			case PH_POOR_PANDA:
				effectindex = EI_FADE;
				if(isSelectMaterialPointCard)
				{
					m_CardMastor.ResetInfo(newSpeed, newLevel, newPower, -1);
				}
				else
				{
					m_CardMastor.ResetInfo(newSpeed, newLevel, newPower, newPoint);
				}

				if(isLevelUp || isPointLevelUp)
				{
					m_UpBG.SetActive(true);
					BUtil.PlayTweensInChildren(m_UpBG, TWEEN_START);
				}
				else
				{
				}

				m_rankGOs[rareRank].BG.SetActive(true);
				BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BG, TWEEN_END2);
				m_rankGOs[rareRank].BM.SetActive(true);
				BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BM, TWEEN_END2);
				EffectAttach.PlayInChildren(m_rankGOs[rareRank].BM, TWEEN_END2);
				BUtil.PlayTweensInChildren(m_InMainGUI, TWEEN_END2);

				ph++;
				break;

			case PH_NEXT4_COMPLETED:
				if(IsExecTween(m_InMainGUI) == false)
				{
					ph++;
				}
				break;

			// The stat panels whose values rose are revealed, and the sequence waits at PH_LATE0
			// for a background click. With no rise at all, it fades and jumps straight to
			// PH_LATE2.
			case PH_NEXT5_COMPLETED:
				if(isLevelUp)
				{
					if(isSelectMaterialPointCard)
					{
						m_point.gameObject.SetActive(true);
						BUtil.PlayTweensInChildren(m_point.gameObject, TWEEN_START);
					}
					if(oldLevel < newLevel)
					{
						m_level.gameObject.SetActive(true);
						BUtil.PlayTweensInChildren(m_level.gameObject, TWEEN_START);
					}
					if(oldPower < newPower)
					{
						m_power.gameObject.SetActive(true);
						BUtil.PlayTweensInChildren(m_power.gameObject, TWEEN_START);
					}
					if(oldSpeedExp < newSpeedExp)
					{
						m_speed.gameObject.SetActive(true);
						BUtil.PlayTweensInChildren(m_speed.gameObject, TWEEN_START);
					}
					if(oldSkillExp < newSkillExp)
					{
						m_skill.gameObject.SetActive(true);
						BUtil.PlayTweensInChildren(m_skill.gameObject, TWEEN_START);
					}
					ph++;
				}
				else if(isPointLevelUp)
				{
					if(oldPoint < newPoint)
					{
						m_point.gameObject.SetActive(true);
						BUtil.PlayTweensInChildren(m_point.gameObject, TWEEN_START);
					}
					ph++;
				}
				else
				{
					SceneLoader.s_inst.FadeOut(0.0f);

					ph = PH_LATE2;
				}
				break;

			case PH_LATE0:
				break;

			case PH_LATE1:
				isClickBG = true;
				ph++;
				break;

			// Removes the cut-in character and leaves one of three ways. With a rise, it plays the
			// up panel's last tween and waits in PH_LATE3_COMPLETED. Without one, an ordinary
			// master opens card detail, while a point-card master jumps directly to PH_LATE4.
			case PH_LATE2:
				ADVGacha.s_inst.DelChar("imoto");
				effectindex = EI_FADE;

				if(isSelectMaterialPointCard)
				{
					m_CardMastor.ResetInfo(newSpeed, newLevel, newPower, -1);
				}
				else
				{
					m_CardMastor.ResetInfo(newSpeed, newLevel, newPower, newPoint);
				}

				if(isLevelUp || isPointLevelUp)
				{
					BUtil.PlayTweensInChildren(m_UpBG, TWEEN_LAST);
					ph++;
				}
				else
				if(isSelectMasterPointCard == false)
				{
					//開いた宝箱をクリックしたらカード詳細画面を表示
					CallBackFXDone();

					ph = PH_CARDDETAIL_WAIT;
				}
				else
				{
					OnLodeEndCardDetail(0.0f);
				}
				break;

			case PH_LATE3_COMPLETED:
				if(IsExecTween(m_UpBG) == false)
				{
					m_UpBG.SetActive(false);

					if(isSelectMasterPointCard == false)
					{
						//開いた宝箱をクリックしたらカード詳細画面を表示
						CallBackFXDone();
						ph++;
					}
					else
					{
						OnLodeEndCardDetail(0.0f);
					}
				}
				break;

			// Tears down the effect. Cards return to the L anchors and their panels, material
			// slots are cleared, and the card list moved off-screen in PH_BACK_FADEIN_COMPLETED
			// comes back to the origin. The master is snapshotted again so a second combine starts
			// from the new values. ph then idles at 53 until OnCloseCardDetail, which is called at
			// once for a point-card master.
			case PH_LATE4:
				{
					m_hitBG.SetActive(false);

					ADVGacha.s_inst.DestCutIn();

					RemoveCardUIWidget(m_CardMastor.gameObject, m_InMainGUI);
					m_InMainGUI.SetActive(false);

					for(int i = 0; i < m_CardSources.Length; i++)
					{
						RemoveCardUIWidget(m_CardSources[i].gameObject, m_InSubGUI);
					}
					m_InSubGUI.SetActive(false);

					ResetCardUIWidget(m_CardMastor.gameObject, m_CardMastorTransformL);

					for(int i = 0; i < m_CardSources.Length; i++)
					{
						ResetCardUIWidget(m_CardSources[i].gameObject, m_CardSourceTransformsL[i]);
						m_CardSources[i].destroyTexture();
						m_CardSources[i].SetElementType(null, string.Empty, string.Empty);
					}

					m_InBGGUI.SetActive(false);
					m_OutBGGUI.SetActive(false);

					m_rankGOs[rareRank].BM.SetActive(false);

					m_level.gameObject.SetActive(false);
					m_power.gameObject.SetActive(false);
					m_speed.gameObject.SetActive(false);
					m_skill.gameObject.SetActive(false);
					m_point.gameObject.SetActive(false);
					m_levelUP.gameObject.SetActive(false);

					m_EXP.SetActive(false);
					m_cardSelect.CheckedCashClear();

					Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_MATERIAL;

					m_skillRootGO.SetActive(false);
					m_powupResultRoot.gameObject.SetActive(true);
					TeamInfo.MemberCards selectmc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];
					TeamInfo.MemberCards selectmcpoint = null;
					if(isSelectMaterialPointCard)
					{
						selectmcpoint = _TeamInfo().m_MemberCardList[use_point_card_index];
					}
					m_powupResultRoot.SetPointMode(m_cardSelect.m_isSelectMasterPointCard, m_cardSelect.m_isSelectMaterialPointCard, selectmc);
					m_powupResultRoot.SetPointVal(m_cardSelect.m_isSelectMasterPointCard, m_cardSelect.m_isSelectMaterialPointCard, selectmc, selectmcpoint);

					m_cardSelect.NGUCameraON(advtype);
					m_cardSelect.m_GUIRoot.transform.localPosition = new Vector3(0, 0, 0);

					StartCoroutine(_setMasterInfo());
					m_masterreset.gameObject.SetActive(true);

					m_SelectGUI.SetActive(true);

					m_cardSelectMask.SetActive(false);

					ph++;

					if(isSelectMasterPointCard)
					{
						OnCloseCardDetail();
					}
				}
				break;

			// The last three states play and wait for the rank background's final tween, then hide
			// it. They undo the camera depth change and release isPlayEffect, which re-enables the
			// buttons.
			case PH_LATE5:
				m_rankGOs[rareRank].BG.SetActive(true);
				BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BG, TWEEN_LAST);
				ph++;
				break;

			case PH_LATE6_COMPLETED:
				if(IsExecTween(m_rankGOs[rareRank].BG) == false)
				{
					ph++;
				}
				break;

			case PH_LATE7:
				m_rankGOs[rareRank].BG.SetActive(false);

				foreach (var cam in pwCameras)
				{
					cam.depth -= 57;
				}

				isPlayEffect = false;
				ph = PH_DONE;
				break;
		}

		// ナゾの背景ボタンのクリック判定
		if(isClickBG)
		{
			isClickBG = false;

			//演出中
			if      (PH_INIT <= ph && ph < PH_POOR_PANDA)
			{
				// Set before cancelling the cut-in, so its completion callback does not send ph
				// back to PH_NEXT.
				seqcancel = true;

				switch(effectindex)
				{
				case EI_BACK:
					break;
				case EI_CUTIN:
					ADVGacha.s_inst.CancelCutIn();
					break;
				case EI_EXP:
					ADVGacha.s_inst.DestCutIn();

					StopAmbSe2();
					StopAmbSe();
					break;
				case EI_CUTIN2:
					ADVGacha.s_inst.DestCutIn();
					SceneLoader.s_inst.FadeOut(0.0f);
					break;
				default:
					return;
				}

				EffectAttach.StopInChildren(gameObject);
				BUtil.PlayTweensInChildren(gameObject, TWEEN_SKIP);

				ph = PH_POOR_PANDA;
			}
			else if(PH_POOR_PANDA <= ph && ph < PH_LATE2)
			{
				ADVGacha.s_inst.DestCutIn();

				// FXを全て削る
				EffectAttach.StopInChildren(gameObject);

				// 全てのtweenを完了状態にする
				BUtil.PlayTweensInChildren(gameObject, TWEEN_SKIP);
				
				SceneLoader.s_inst.FadeOut(0.0f);
				ph = PH_LATE2;//遷移の終了待ち
			}

			effectindex = EI_FADE;
		}
	}

	/// <summary>
	/// Caps EXP at the threshold of max_lv, so a card at its level limit shows a full bar instead
	/// of overflowing. If that threshold is 10000, an EXP of 12000 returns 10000.
	/// </summary>
	int ClampCardExp(int exp, int max_lv)
	{
		int lvMax = ParamWatcher.mst_lvup_persona_array.GetExpInLv(max_lv);
		if(exp > lvMax)
		{
			exp = lvMax;
		}
		return exp;
	}

	/// <summary>
	/// Stops any sound it already tracks first, so only one id is held at a time. StopAmbSe fades
	/// it out and clears the id.
	/// </summary>
	void PlayAmbSe()
	{
		StopAmbSe();
		m_ambSePlayId = SEADMan.Play("sys_cardget_back", 0, SEADMan.soundType.ETC);
	}
	void StopAmbSe()
	{
		if(!string.IsNullOrEmpty(m_ambSePlayId))
		{
			SEADMan.Stop(m_ambSePlayId, 100);

			m_ambSePlayId = string.Empty;
		}
	}
	void PlayAmbSe2()
	{
		StopAmbSe2();
		m_ambSePlayId2 = SEADMan.Play("team_card_kyouka2", 0, SEADMan.soundType.ETC);
	}
	void StopAmbSe2()
	{
		if(!string.IsNullOrEmpty(m_ambSePlayId2))
		{
			SEADMan.Stop(m_ambSePlayId2, 100);

			m_ambSePlayId2 = string.Empty;
		}
	}

	bool m_IsClickBG = false;
	/// <summary>
	/// Set by OnClickBG and by PH_LATE1. UpdateFX consumes it at the end of the same frame's step.
	/// </summary>
	public bool isClickBG
	{
		get { return m_IsClickBG; }
		set { m_IsClickBG = value; }
	}
	public void OnClickBG()
	{
		isClickBG = true;
	}

	// 開いた宝箱がクリックされた時の処理
	public void CallBackFXDone()
	{
		if(_selectPersonaIDIndex != -1)
		{
			TeamInfo.MemberCards mc = _TeamInfo().m_MemberCardList[_selectPersonaIDIndex];

			Character_CardDetail.SelectIDInfo.cname = mc.name;
			Character_CardDetail.SelectIDInfo.cID = mc.ID;
			Character_CardDetail.SelectIDInfo.clv = mc.Level;
			Character_CardDetail.SelectIDInfo.power = mc.Power;
			Character_CardDetail.SelectIDInfo.speed = mc.Speed;
			Character_CardDetail.SelectIDInfo.tlv = mc.TokuseiLevel;

			Character_CardDetail.s_DisableTutorial = true;
			Character_CardDetail.SelectIDInfo.tutoOther = Character_CardDetail.CardDetailTutorialMode.CTM_NONE;

			Character_CardDetail.s_CardDetailMode = Character_CardDetail.CardDetailMode.CM_LVUP;
			Character_CardDetail.SelectIDInfo.inst.DispCardDetail();
		}
	}

	/// <summary>
	/// Stores the bar fill it is given and hides both card cameras before teardown starts.
	/// OnCloseCardDetail turns them back on.
	/// </summary>
	public void OnLodeEndCardDetail(float expfillAmount)
	{
		m_exp_bar = expfillAmount;

		m_SelectCam.SetActive(false);
		m_CardCum.SetActive(false);
		ph = PH_LATE4;
	}

	/// <summary>
	/// Closes the detail view, restores the cameras and buttons, and resumes the effect at PH_LATE5
	/// for its last steps.
	/// </summary>
	public void OnCloseCardDetail()
	{
		Character_CardDetail.SelectIDInfo.inst.HideCardDetail();

		m_SelectCam.SetActive(true);
		m_CardCum.SetActive(true);

		setButtonEnable();
		ph = PH_LATE5;
	}

	/// <summary>
	/// Leaves the screen after the same guards as the other buttons plus an open detail view or
	/// dialog. It clears every selection and point-card state, marks the return mode and starts a
	/// 0.2 s fade. Update then loads s_returnSceneName once the fade ends.
	/// </summary>
	public void OnClickReturn()
	{
		if(Character_CardDetail.SelectIDInfo.inst.m_CardDetaiRoot.activeSelf == true)
		{
			return;
		}
		if(MsgDlg.IsBgOpening())
		{
			return ;
		}
		if(m_cardSelect.isOpenCardSort)
		{
			return;
		}
		if(isReturnOK)
		{
			return;
		}
		if(m_cardSelect.m_fadeMask.activeSelf)
		{
			return;
		}
		if(isPlayEffect)
		{
			return;
		}

		Character_CardSelect.isCardUpdateOK = false;
		m_cardSelect._isListViewPosition = false;

		m_cardSelect.m_skillRoot = null;

		m_cardSelect.CheckedCashClear();
		m_cardSelect.PowerUpMasterClear();
		m_cardSelect.returnFromCardSelect(false);
		m_cardSelect.returnPowUp();

		m_cardSelect.m_isSelectMasterPointCard = PersonalityInfo.PersonaType.None;
		m_cardSelect.m_isSelectMaterialPointCard = PersonalityInfo.PersonaType.None;
		_TeamInfo().ClearNormalSelect();

		Character_CardDetail.SelectIDInfo.inst.HideProperty();

		Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN;
		sname = s_returnSceneName;
		isReturnOK = true;

		SceneLoader.s_inst.FadeOut(0.2f);
	}

	/// <summary>
	/// Installed as the card list's shortcut check. It allows a shortcut only when no tutorial,
	/// dialog, sort, return, fade or effect is in progress.
	/// </summary>
	bool CheckSC()
	{
		if(prog != null)
		{
			return false;
		}
		if(MsgDlg.IsBgOpening())
		{
			return false;
		}
		if(m_cardSelect.isOpenCardSort)
		{
			return false;
		}
		if(isReturnOK)
		{
			return false;
		}
		if(m_cardSelect.m_fadeMask.activeSelf)
		{
			return false;
		}
		if(isPlayEffect)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Prepares a shortcut return to Character_TopDumy. No fade is started here, so Update loads
	/// the scene as soon as SceneLoader reports no fade running.
	/// </summary>
	void NotifySC()
	{
		m_cardSelect.returnPowUp();
		_TeamInfo().ClearNormalSelect();
		Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN_SC;
		sname = "Character_TopDumy";
		isReturnOK = true;
	}

	/// <summary>
	/// Both shortcut entry points end the same way, in NotifySC.
	/// </summary>
	void ReturnFromCardSelectSC()
	{
		NotifySC();
	}

	void OnCloseCardDetailSC(GameObject go)
	{
		NotifySC();
	}
}
