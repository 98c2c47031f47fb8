/*
 * Shows one character's detail screen: level, experience bar, stats, speed pips, three booster
 * card slots with their total boost HP, and a 3D model plus an SD model loaded from asset bundles.
 * The static SelectIDInfo fields pick the character: a pID of -1 means the player's own character,
 * read from the "charas" list and BoosterDeck, while any other pID reads another user's entry from
 * "support" or "friends" into m_otherBooster. Awake captures the mode, and Start waits for ADVStd
 * to initialise before running initSub, which fills everything in and then sets isInitProcEnd.
 * Model touch, return, booster selection and shortcuts are ignored until init has ended, ph is 0
 * and no booster reload is pending.
 */
using System;
using System.Collections;
using UnityEngine;
using Boomlagoon.JSON;

public class Character_CharaDetail2 : MonoBehaviour
{
	/// <summary>
	/// Only Deck and Direct let the booster slots be changed, and Direct also fades the scene in
	/// once init ends. Awake resets the static mode to Etc after reading it.
	/// </summary>
	public enum Mode
	{
		Etc,
		Deck,
		Direct,
	}

	/// <summary>
	/// Static fields that callers fill before opening the screen. pname is used as the chara id and
	/// cname as the persona id passed to PersonalityInfo.Find.
	/// </summary>
	[System.Serializable]
	public struct SelectIDInfo
	{
		public static string pname;
		public static string cname;

		public static int plv;
		public static int clv;

		public static int dpoint;

		public static bool leader;

		public static int pexp;
		public static int cexp;

		public static int pID;
		public static string cID;

		public static float power;
		public static int speed;

		public static int tutoOther;
		/// <summary>
		/// Read once in Awake and then reset, so a mode applies only to the next screen opened.
		/// </summary>
		public static Mode mode;
		public static int teamMemberIndex = -1;
	}

	/// <summary>
	/// Handled in ReturnFromBoosterCardSelectCor. Only a result that is not cancelled and has a
	/// non-empty position refreshes its slot and the boost total, and the costume position also
	/// reloads the model.
	/// </summary>
	public class BoosterCardSelectResult
	{
		public bool m_cancel;
		public string m_mst_chara_id = string.Empty;
		public string m_position = string.Empty;
		public string m_persona_id = string.Empty;
	}

	public GameObject m_CharaRoot;
	public GameObject m_CharaPostion;
	public GameObject m_CharaCameraRoot;
	public Camera m_CharaCamera;

	public GameObject m_Chara2DRoot;
	public GameObject m_Chara2DPostion;
	public Camera m_Chara2DCamera;

	public UISprite m_exp_bar;
	public UILabel m_name;
	public UILabel m_lv;
	public UILabel m_lvmax;
	public UILabel m_hp;
	public UILabel m_Sattack;
	public UILabel m_Nattack;
	public UILabel m_defence;
	public speed_parts m_speedBar;

	public dere_mode m_dereMode;
	public GameObject m_derebase;

	/// <summary>
	/// One booster slot in the UI. m_position is matched against the BoosterDeck positions, and
	/// m_touch marks an empty slot of the player's own character.
	/// </summary>
	[System.Serializable]
	public class Booster
	{
		public string m_position;
		public Card m_card;
		public UISprite m_touch;

		~Booster()
		{
			m_card = null;
			m_touch = null;
		}
	}
	public Booster[] m_boosters;
	public UILabel m_boosterPowerLabel;

	[SerializeField]
	private Mode m_mode;

	/// <summary>
	/// Copies of the SelectIDInfo levels, truncated to int wherever they are used.
	/// </summary>
	private float clv;
	private float plv;
	/// <summary>
	/// JSON entry of the shown character, sent as "data" to the ADV script when the model is
	/// touched.
	/// </summary>
	private JSONObject charajsonObj;
	/// <summary>
	/// 0 for the player's own character, 2 for the "support" list and 3 for the "friends" list.
	/// Sent as "type" to the ADV script.
	/// </summary>
	private int charaType;
	/// <summary>
	/// Request id of the bundle load in progress, or null when none is pending, so return, booster
	/// selection and shortcuts unload only a live request.
	/// </summary>
	private string ldReqId;

	private bool isInitProcEnd;

	/// <summary>
	/// Set when card selection opens and cleared by the fade callback after returning. It blocks
	/// the other inputs in between.
	/// </summary>
	private bool m_boosterReloading;

	private BoosterDeck.Chara m_otherBooster;

	private Tutorial.Progress tutoProg;
	private bool m_isADVInitDone;

	/// <summary>
	/// State of the touch script in Update. 0 is idle, 10 starts the script, 11 runs it, and 12
	/// goes back to idle. Escape sets 13, which stays until the script's end callback sets 12.
	/// </summary>
	private int ph;

	public GameObject[] m_DestroyObjects;
	public UIButton m_retrun;

	private bool m_BtnElem3dModelTouchEnabled = true;

	/// <summary>
	/// After dropping the references, it releases inactive draw calls and unloads unused assets so
	/// the released models and textures can be freed.
	/// </summary>
	private void OnDestroy()
	{
		m_CharaRoot = null;
		m_CharaPostion = null;
		m_CharaCameraRoot = null;
		m_CharaCamera = null;
		m_Chara2DRoot = null;
		m_Chara2DPostion = null;
		m_Chara2DCamera = null;
		m_exp_bar = null;
		m_name = null;
		m_lv = null;
		m_lvmax = null;
		m_hp = null;
		m_Sattack = null;
		m_Nattack = null;
		m_defence = null;
		m_speedBar = null;
		m_dereMode = null;
		m_derebase = null;
		charajsonObj = null;
		if (m_boosters != null)
		{
			for (int i = 0; i < m_boosters.Length; i++)
			{
				m_boosters[i] = null;
			}
		}
		m_boosters = null;
		m_boosterPowerLabel = null;
		m_otherBooster = null;
		m_DestroyObjects = null;
		m_retrun = null;
		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
	}

	private IEnumerator initSub()
	{
		// The cameras stay off until the models are placed, so a half-built scene is not rendered.
		m_CharaCamera.enabled = false;
		m_Chara2DCamera.enabled = false;

		clv = SelectIDInfo.clv;
		plv = SelectIDInfo.plv;

		// An unknown persona ends init early and leaves isInitProcEnd false, so return and booster
		// selection stay blocked.
		PersonalityInfo pi = PersonalityInfo.Find(SelectIDInfo.cname);
		if (pi == null)
		{
			yield break;
		}
		JSONObject jsonObj = JSONObject.Parse(TeamInfo.jsontext);
		float pexp = 0.0f;
		JSONValue charasjsonVal;

		// For another user's character, the "support" list is checked first and "friends" is the
		// fallback when it is absent.
		if (SelectIDInfo.pID != -1)
		{
			charasjsonVal = jsonObj["support"];

			charaType = 2;

			if (charasjsonVal == null)
			{
				charaType = 3;
				charasjsonVal = jsonObj["friends"];
			}

			JSONArray charasArray = charasjsonVal.Array;

			for (int i = 0; i < charasArray.Length; i++)
			{
				// Matches on user_id. If several entries match, the last one wins.
				if (SelectIDInfo.pID == JsonUtil.GetInt(charasArray[i].Obj, "user_id", 0))
				{
					charajsonObj = charasArray[i].Obj;
					pexp = JsonUtil.GetInt(charasArray[i].Obj, "chara_exp", 0);

					m_otherBooster = new BoosterDeck.Chara();
					m_otherBooster.m_mst_chara_id = SelectIDInfo.pname;
					m_otherBooster.m_personas = BoosterDeck.ReadBoosters(charasArray[i].Obj);
				}
			}

			pexp = SelectIDInfo.pexp;
		}
		else
		{
			m_dereMode.gameObject.SetActive(true);
			m_derebase.SetActive(true);

			charasjsonVal = jsonObj["charas"];

			JSONArray charasArray = charasjsonVal.Array;

			for (int i = 0; i < charasArray.Length; i++)
			{
				if (SelectIDInfo.pname == JsonUtil.GetString(charasArray[i].Obj, "mst_chara_id", ""))
				{
					charajsonObj = charasArray[i].Obj;
					pexp = JsonUtil.GetInt(charasArray[i].Obj, "chara_exp", 0);
					int dp = JsonUtil.GetInt(charasArray[i].Obj, "dp", 0);
					int dpm = JsonUtil.GetInt(charasArray[i].Obj, "max_dp", 0);
					// Turns dp into a percentage with integer division. For example, dp 30 with
					// max_dp 120 gives 30*100/120 = 25.
					dp = dp * 100 / dpm;
					m_dereMode.SetDere(dp);
				}
			}
			charaType = 0;
		}

		m_lv.text = "" + (int)(plv);

		// Falls back to 60 when the settings hold no max_chara_lv.
		int maxlv = 60;
		double dmaxlv;
		if (ParamWatcher.settings.TryGetNumber("max_chara_lv", out dmaxlv))
		{
			maxlv = (int)dmaxlv;
		}
		m_lvmax.text = "" + maxlv;

		if (m_speedBar.m_speedParts.Length > 0)
		{
			for (int i = 0; i < m_speedBar.m_speedParts.Length; i++)
			{
				// Lights the first speed parts, all with one sprite chosen by the speed. For
				// example, speed 3 on five parts enables parts 0 to 2 and disables 3 and 4.
				if (i < SelectIDInfo.speed) {
					m_speedBar.m_speedParts[i].enabled = true;
					m_speedBar.m_speedParts[i].spriteName = CardNum.GetBarErementBySpeed(SelectIDInfo.speed);
				}
				else {
					m_speedBar.m_speedParts[i].enabled = false;
				}
			}
		}

		int minexp = ParamWatcher.mst_lvup_chara_array.GetExpInLv((int)(plv));
		int maxexp = ParamWatcher.mst_lvup_chara_array.GetExpInLv((int)(plv) + 1);
		// Progress within the current level, as a fraction of 0 to 1. For example, minexp 100,
		// maxexp 200 and pexp 150 give 50*100/100/100 = 0.5.
		m_exp_bar.fillAmount = (float)(pexp - minexp) * 100.0f / (float)(maxexp - minexp) / 100.0f;

		string charaname = "";
		float hp = 0;
		float Sattack = 0;
		float Nattack = 0;
		float defence = 0;
		// Base stats are taken at plv, and both attacks add persona bonuses at clv. If cinfo is
		// null, the labels show an empty name and zeros.
		CharaInfo cinfo = ParamWatcher.CulcCharaParam(pi.m_cid, (int)plv, "");
		if (cinfo != null) {
			charaname = cinfo.m_name;
			hp = cinfo.m_hp;
			defence = cinfo.m_defense;
			Sattack = cinfo.m_offense + pi.GetSAttack((int)clv);
			Nattack = cinfo.m_offense + pi.GetNAttack((int)clv);
		}

		m_name.text = charaname;
		m_hp.text = "" + (int)hp;
		m_defence.text = "" + (int)defence;
		m_Sattack.text = ""+(int)Sattack;
		m_Nattack.text = ""+(int)Nattack;

		// Each slot finishes loading before the next starts. The boost total is computed after all
		// three, then the model is loaded.
		yield return StartCoroutine(InitBoostCardCor(BoosterDeck.POS_COSTUME));
		yield return StartCoroutine(InitBoostCardCor(BoosterDeck.POS_HP1));
		yield return StartCoroutine(InitBoostCardCor(BoosterDeck.POS_HP2));
		UpdateBoostPower();

		yield return StartCoroutine(InitCharaModelCor());

		m_CharaCamera.enabled = true;
		m_Chara2DCamera.enabled = true;

		// Waits for the ADV init flag set in Start, then runs the tutorial steps. When it ends,
		// progress is saved, top mode is restored, and the buttons and return are re-enabled.
		if (tutoProg != null)
		{
			while(!m_isADVInitDone)
			{
				yield return null;
			}

			ADVCore.ChangeMode(
				ADVCore.Mode.TUTORIAL,
				()=>{
					TutorialADV.s_endAct = ()=> {

						Tutorial.SaveSoloProgress(tutoProg.m_no, 1);
						tutoProg = null;

						ADVCore.ChangeMode(
							ADVCore.Mode.TOP, ()=> {
								BtnHolder.SetActiveAll(true);
								if(m_retrun != null)	m_retrun.isEnabled = true;
								PlayerPrefs.DeleteKey("SupportSelectScroll");
							}
						);
					};

					TutorialADV.Step(tutoProg.m_no);
				}
			);
		}

		if( tutoProg == null ){
			if(m_retrun != null)	m_retrun.isEnabled = true;
		}

		if( m_mode == Mode.Direct ){
			SceneLoader.s_inst.FadeIn(0.2f);
		}

		// From here on, return, touch, booster selection and shortcuts are accepted.
		isInitProcEnd = true;

		yield return true;
	}

	private IEnumerator InitCharaModelCor()
	{
		string mst_chara_id = SelectIDInfo.pname;
		string mst_persona_id = SelectIDInfo.cname;

		PersonalityInfo pi = PersonalityInfo.Find(mst_persona_id);
		if (pi == null)
		{
			yield break;
		}
		string cosId = pi.m_cosId;
		string boosterCosId = string.Empty;
		if (SelectIDInfo.pID != -1)
		{
			if( m_otherBooster != null ){
				boosterCosId = m_otherBooster.GetCostumeId();
			}
		}
		else
		{
			boosterCosId = BoosterDeck.GetCostumeId(mst_chara_id);
		}
		// A costume from the booster deck overrides the persona's default costume whenever it is
		// non-empty.
		if (!string.IsNullOrEmpty(boosterCosId))
		{
			cosId = boosterCosId;
		}

		MstCostume mstcos = ParamWatcher.mst_costume_array.GetMaster(cosId);
		string modelName = mstcos.model_id;
		string modelNameSD = mstcos.sdmodel_id;

		AssetBundleContainer ac = null;

		bool end = false;
		bool loadSkip = false;

		// An existing model with the same name is kept. Otherwise it is destroyed immediately,
		// before the new one is loaded.
		Animator modelAnim = m_CharaPostion.GetComponentInChildren<Animator>();
		if (modelAnim != null)
		{
			if (modelName == modelAnim.gameObject.name)
			{
				loadSkip = true;
			}
			else
			{
				modelAnim.gameObject.transform.parent = null;
				UnityEngine.Object.DestroyImmediate(modelAnim.gameObject);
			}
		}

		if (loadSkip == false)
		{
			// The talk animation controller is loaded first and assigned to the model's Animator
			// after instantiation.
			yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<RuntimeAnimatorController>(mstcos.anime_talk_ctrl, mstcos.anime_talk_ctrl));
			RuntimeAnimatorController talkAnim = SceneLoader.s_inst.loadedAsset as RuntimeAnimatorController;

			ldReqId = AssetBundleMan.s_inst.Load(
			modelName, delegate( AssetBundleContainer p ) {

				ac = p;
				end = true;
			} );

			// Polls each frame until the bundle callback fires. If ac is still null afterwards, no
			// model is created.
			while (end == false) {
				yield return null;
			}

			GameObject go3D = null;
			if (ac != null) {

				yield return ac.LoadAsset<GameObject>(modelName);
				go3D = GameObject.Instantiate(ac.AssetObj) as GameObject;
			}

			// The bundle request is released once the model is instantiated or has failed.
			AssetBundleMan.s_inst.Unload(ldReqId);
			ldReqId = null;

			if (go3D != null)
			{
				Transform[] ts = go3D.GetComponentsInChildren<Transform>();
				foreach( Transform t in ts ){
					t.gameObject.layer = 10;
				}
			}

			if (go3D != null)
			{
				go3D.tag = "CharaRoot";
				go3D.name = modelName;

				BUtil.MoveToLayer(go3D.transform, "pvp_flipX");
				go3D.transform.parent = m_CharaPostion.transform;
				go3D.transform.localPosition = Vector3.zero;
				go3D.transform.localRotation = Quaternion.Euler(0f,0f,0f);

				if (talkAnim != null)
				{
					Animator at = (Animator)go3D.GetComponent(typeof(Animator));
					at.runtimeAnimatorController = talkAnim;
				}

				CADSetlist cadset = (CADSetlist)go3D.GetComponent(typeof(CADSetlist));
				if (cadset != null) {
					cadset.Set("CADoff");
				}
			}

			m_CharaCameraRoot.SetActive(true);

			CameraPostion cpcomp = (CameraPostion)m_CharaCameraRoot.GetComponent(typeof(CameraPostion));
			if (cpcomp != null)
			{
				// Points the camera component at the scene object named CH_Top.
				cpcomp.m_charaTop = GameObject.Find("CH_Top");
			}
		}

		// Reset so the SD model gets its own reuse check.
		loadSkip = false;

		// 2D側
		modelAnim = m_Chara2DPostion.GetComponentInChildren<Animator>();
		if (modelAnim != null)
		{
			if (modelNameSD == modelAnim.gameObject.name)
			{
				loadSkip = true;
			}
			else
			{
				modelAnim.gameObject.transform.parent = null;
				UnityEngine.Object.DestroyImmediate(modelAnim.gameObject);
			}
		}

		if( loadSkip ){
		}else{
			end = false;

			ldReqId = AssetBundleMan.s_inst.Load(
				modelNameSD, delegate( AssetBundleContainer p ) {

					ac = p;
					end = true;
				} );

			while (end == false) {
				yield return null;
			}

			// go2D is set from the bundle asset when the bundle loaded, and stays null otherwise.
			GameObject go2D = null;
			if (ac != null) {
				yield return ac.LoadAsset<GameObject>(modelNameSD);
				go2D = GameObject.Instantiate(ac.AssetObj) as GameObject;
			}

			AssetBundleMan.s_inst.Unload(ldReqId);
			ldReqId = null;

			// Without an SD model, the coroutine ends here.
			if (go2D == null) {
				yield break;
			}

			BUtil.MoveToLayer(go2D.transform, "char_sd");
			go2D.name = modelNameSD;
			go2D.transform.localPosition = Vector3.zero;
			go2D.transform.localScale = Vector3.one;
			BUtil.Nest(m_Chara2DPostion, go2D);
			m_Chara2DPostion.transform.rotation = Quaternion.Euler(30f, 180f, 0f);
		}
	}

	/// <summary>
	/// Called once, from the ADVStd init callback set up in Start.
	/// </summary>
	public void init()
	{
		StartCoroutine(initSub());
	}

	// Use this for initialization
	void Awake()
	{
		if(m_retrun != null) m_retrun.isEnabled = false;

		m_dereMode.gameObject.SetActive(false);
		m_derebase.SetActive(false);
		if (m_speedBar.m_speedParts.Length > 0)
		{
			for (int i = 0; i < m_speedBar.m_speedParts.Length; i++)
			{
				m_speedBar.m_speedParts[i].enabled = false;
			}
		}

		ShowBoostTouch(false);

		// Takes the mode for this screen and resets the static value to Etc.
		m_mode = SelectIDInfo.mode;
		SelectIDInfo.mode = Mode.Etc;
	}

	// Use this for initialization
	void Start()
	{
		// CheckSC decides whether a shortcut may run now, and NotifySC tells the parent screens.
		// This is registered again after returning from card selection.
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);

		tutoProg = Tutorial.GetSoloProgress("charadetail");
		// During the tutorial for the player's own character, all buttons are hidden until the
		// tutorial's end callback shows them again.
		if( SelectIDInfo.pID == -1 && tutoProg != null ){
			BtnHolder.SetActiveAll(false);
		}

		ADVStd.s_inst.Init(
			delegate() {
				init();
				if( tutoProg != null ){
					ADVStd.s_inst.camDepth = 30;
					TutorialADV.AddCmds();
				}
				m_isADVInitDone = true;
			}
		);
	}

	/// <summary>
	/// When isDef is true, it plays a fixed command list. Otherwise it sends a "charadetail" call
	/// carrying charaType and charajsonObj. In both cases act runs as ADVStd's end action.
	/// </summary>
	void StartCharaDetailScript(bool isDef, System.Action act)
	{
		ADVStd.s_inst.endAct = act;

		if (isDef)
		{
			ADVCore.EntryCmdJson("[{ \"command\":\"stage\",\"file\":\"stage_0\" },{ \"command\":\"dispGuideWin\" },{ \"command\":\"end\" }]");
		}
		else
		{
			JSONObject com = new JSONObject();
			com.Add("com", "charadetail");
			com.Add("type", (double)this.charaType);
			com.Add("data",charajsonObj);

			ADVCore.JsCall(com);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (tutoProg == null)
		{
			switch (ph)
			{
			case 0:
				// A click starts the script only when ADV touch is not ignored, no dialog is
				// opening, model touch is enabled, the camera is on and the click hits a
				// character.
				if(!ADVCmds.touchIgnore)
				if( !MsgDlg.IsBgOpening() )
				if( m_BtnElem3dModelTouchEnabled )
				if( m_CharaCamera != null)
				if (m_CharaCamera.enabled)
				if (Input.GetMouseButtonDown(0))
				{
					string touchCharaName = null;
					if (ADVCmds.GetTouchChara(m_CharaCamera, ref touchCharaName) != null)
					{
						ph = 10;
					}
				}
				break;

			case 10:
				// ph becomes 11 in the same frame, and the end callback later sets 12, which
				// Update turns back into 0.
				StartCharaDetailScript(false, () => ph = 12);
				ph++;
				break;

			case 11:
				if (Input.GetKeyUp(KeyCode.Escape))
				{
					ADVStd.s_inst.nextBtn.Click();
					ph = 13;
				}
				break;

			case 12:
				ph = 0;
				break;
			}
		}
	}

	/// <summary>
	/// Uses the same guards as booster selection. It unloads any pending bundle, tells the parent
	/// screens it found by name, and destroys the screen.
	/// </summary>
	public void OnClickReturn()
	{
		if( MsgDlg.IsBgOpening() )
		{
			return;
		}

		if (!isInitProcEnd)
		{
			return;
		}

		if (ph != 0)
		{
			return;
		}

		if( m_boosterReloading ){
			return;
		}

		if (ldReqId != null)
			AssetBundleMan.s_inst.Unload(ldReqId);

		GameObject support = GameObject.Find("Mission_SupportSelectSub");
		if (support != null)
		{
			support.SendMessage("OnCloseCardDetail", gameObject);
		}

		GameObject cad = GameObject.Find("Character_CADEdit");
		if (cad != null)
		{
			cad.SendMessage("OnCloseCardDetail", gameObject);
		}

		DestroySelf();
	}

	/// <summary>
	/// Destroys each listed extra object, then this object. OnDestroy clears the remaining
	/// references.
	/// </summary>
	private void DestroySelf()
	{
		m_CharaRoot = null;
		m_Chara2DRoot = null;

		foreach (GameObject go in m_DestroyObjects)
		{
			Destroy(go);
		}
		m_DestroyObjects = null;

		Destroy(gameObject);
	}

	void SetBtnElem3dModelTouchEnabled(bool flg)
	{
		m_BtnElem3dModelTouchEnabled = flg;
	}

	/// <summary>
	/// Takes boost HP from m_otherBooster for another user's character, or from BoosterDeck for the
	/// player's own. It shows 0 when m_otherBooster is null.
	/// </summary>
	private void UpdateBoostPower()
	{
		int power = 0;

		if (SelectIDInfo.pID != -1) {
			if (m_otherBooster != null) {
				power = m_otherBooster.GetBoostHP();
			}
		}
		else {
			power = BoosterDeck.GetBoostHP(SelectIDInfo.pname);
		}

		m_boosterPowerLabel.text = power.ToString();
	}

	/// <summary>
	/// Uses the card of the last slot whose position matches, and does nothing if there is none. An
	/// empty persona hides the card and, for the player's own character, shows the touch marker.
	/// Otherwise it derives the level, power and speed level from experience and reloads the
	/// texture only when the persona changed.
	/// </summary>
	private IEnumerator InitBoostCardCor(string position)
	{
		Card card = null;
		if (m_boosters != null)
		{
			foreach (Booster booster in m_boosters)
			{
				if (booster == null)	continue;
				if (booster.m_position == position)
				{
					card = booster.m_card;
				}
			}
		}

		if (card != null)
		{
			BoosterDeck.Persona persona = null;

			if (SelectIDInfo.pID != -1) {
				if (m_otherBooster != null) {
					persona = m_otherBooster.GetPersona(position);
				}
			}
			else {
				persona = BoosterDeck.GetPersona(SelectIDInfo.pname, position);
			}

			if (persona == null || string.IsNullOrEmpty(persona.m_mst_persona_id))
			{
				card.gameObject.SetActive(false);
				if (SelectIDInfo.pID == -1) {
					ShowBoostTouch(true, position);
				}
			}
			else
			{
				card.gameObject.SetActive(true);
				int lv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(persona.m_exp, 1);
				int pow = (int)TeamInfo.GetCardPower(persona.m_mst_persona_id, lv);
				int spd = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(persona.m_spd_exp, 1);

				if (card.m_mst_persona_id != persona.m_mst_persona_id)
				{
					card.destroyTexture();
					yield return StartCoroutine(card.InitSync2(persona.m_mst_persona_id, spd, lv, pow, -1, Card.ThumbTypeClass.ThumbType.MID));

					card.m_new.enabled = false;
					card.SetNewSpriteName(false, false, RewardInfo.AutoActioin.None, Card.ThumbTypeClass.ThumbType.MID);
					card.SetElementType(persona.m_mst_persona_id, false);
				}
				else
				{
					card.InitInfo2(persona.m_mst_persona_id, spd, lv, pow, -1, false);
				}

				if (SelectIDInfo.pID == -1) {
					ShowBoostTouch(false, position);
				}
			}
		}
	}

	private void InitBoostCard(string position)
	{
		StartCoroutine(InitBoostCardCor(position));
	}
	/// <summary>
	/// An empty position applies flg to every slot, and a given position applies it only to
	/// matching slots.
	/// </summary>
	private void ShowBoostTouch(bool flg, string position="")
	{
		if (m_boosters != null)
		{
			foreach (Booster booster in m_boosters)
			{
				if (!string.IsNullOrEmpty(position) && booster.m_position != position)	continue;
				if (booster.m_touch != null)
				{
					booster.m_touch.enabled = flg; 
				}
			}
		}
	}


	public void OnClickBoosterCard_Costume()
	{
		OnClickBoosterCardImpl(BoosterDeck.POS_COSTUME);
	}

	public void OnClickBoosterCard_HP1()
	{
		OnClickBoosterCardImpl(BoosterDeck.POS_HP1);
	}

	public void OnClickBoosterCard_HP2()
	{
		OnClickBoosterCardImpl(BoosterDeck.POS_HP2);
	}

	/// <summary>
	/// Opens card selection only if a Character_CardSelect object exists. It passes the slot, hides
	/// both model roots and sets m_boosterReloading until the return finishes.
	/// </summary>
	private void OnClickBoosterCardImpl(string position)
	{
		if (m_mode != Mode.Deck &&
			m_mode != Mode.Direct) {
			return;
		}

		if (MsgDlg.IsBgOpening()) {
			return;
		}

		if (!isInitProcEnd) {
			return;
		}

		if (ph != 0) {
			return;
		}

		if (m_boosterReloading) {
			return;
		}

		if (ldReqId != null)
			AssetBundleMan.s_inst.Unload(ldReqId);

		GameObject cardSelect = GameObject.Find("Character_CardSelect");
		if (cardSelect != null)
		{
			m_boosterReloading = true;

			Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_BOOSTERDECK;
			Character_CardSelect.BoosterParam arg = new Character_CardSelect.BoosterParam();
			arg.m_teamMemberIndex = SelectIDInfo.teamMemberIndex;
			arg.m_mst_chara_id = SelectIDInfo.pname;
			arg.m_position = position;
			cardSelect.SendMessage("SetBoosterParam", arg);
			cardSelect.SendMessage("NGUCameraON", 1);

			if (m_CharaRoot != null)
			{
				m_CharaRoot.SetActive(false);
			}
			if (m_Chara2DRoot != null)
			{
				m_Chara2DRoot.SetActive(false);
			}
		}
	}

	private void ReturnFromBoosterCardSelect(BoosterCardSelectResult result)
	{
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		// Re-registers this screen's shortcut handlers before refreshing the slots.
		StartCoroutine(ReturnFromBoosterCardSelectCor(result));
	}

	private IEnumerator ReturnFromBoosterCardSelectCor(BoosterCardSelectResult result)
	{
		if (m_CharaRoot != null)
		{
			m_CharaRoot.SetActive(true);
		}
		if (m_Chara2DRoot != null)
		{
			m_Chara2DRoot.SetActive(true);
		}

		// Waits one frame after reactivating the model roots before reloading anything.
		yield return null;

		if (result != null)
		{
			if (!result.m_cancel && !string.IsNullOrEmpty(result.m_position))
			{
				if (result.m_position == BoosterDeck.POS_COSTUME)
				{
					yield return StartCoroutine(InitCharaModelCor());
				}
				yield return StartCoroutine(InitBoostCardCor(result.m_position));
				UpdateBoostPower();
			}
		}

		yield return null;

		// The reload flag is cleared only once the fade-in completes, so input stays blocked
		// during the fade.
		SceneLoader.s_inst.SetFadeCallBack(delegate() {
			m_boosterReloading = false;
		});
		SceneLoader.s_inst.FadeIn(0.2f);
	}

	/// <summary>
	/// Allows a shortcut only after init, while idle, with no booster reload pending and outside
	/// the tutorial.
	/// </summary>
	bool CheckSC()
	{
		if( !isInitProcEnd ){
			return false;
		}

		if (ph != 0) {
			return false;
		}

		if (m_boosterReloading) {
			return false;
		}

		if (tutoProg != null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Unloads any pending bundle and tells the parent screens, but unlike OnClickReturn it does
	/// not destroy this screen.
	/// </summary>
	void NotifySC()
	{
		if (ldReqId != null)
			AssetBundleMan.s_inst.Unload(ldReqId);

		GameObject support = GameObject.Find("Mission_SupportSelectSub");
		if (support != null)
		{
			support.SendMessage("OnCloseCardDetailSC", gameObject);
		}

		GameObject cad = GameObject.Find("Character_CADEdit");
		if (cad != null)
		{
			cad.SendMessage("OnCloseCardDetailSC", gameObject);
		}
	}

	void ReturnFromCardSelectSC()
	{
		NotifySC();
	}
}

public class Character_DepotEdit : MonoBehaviour {
	void Start () {

	}

	void Update () {

	}
}
