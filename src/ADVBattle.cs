/*
 * Runs battle scenes on top of the ADV script runner. It swaps in battle-specific script commands,
 * fills the battle JSON with master data, loads character and SD models into the shared cast
 * dictionary, and plays the screen-capture, fade and cut-in effects around special attacks. The
 * game calls SetData and LoadCharas first, then a Start* or SelectActionTarget method; that method
 * stores a callback in endAct, sends a command object through ADVCore.JsCall and turns on TOWatch.
 * The script then runs commands from cmdDic, and commands such as end, returnTarget or
 * beforeCutinEnd pass the result JSON back through endAct. Handlers that must wait set waitFunc
 * and return false, and the wait lasts while waitFunc keeps returning true. Capture state
 * (capture_fl, fadestate, lstCam, the two capture cameras) is shared between those commands and
 * the ph state machine in Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// Battle variant of ADVCmds; s_inst points at the live instance from Awake until that same
/// instance is destroyed.
/// </summary>
[System.Serializable]
public class ADVBattle : ADVCmds {
  /// <summary>
  /// Capture target: a power-of-two texture large enough for the screen, or an 8x8 black texture
  /// when special-magic effects are skipped.
  /// </summary>
  private Texture2D tex;
  /// <summary>
  /// uiTex0 shows the frozen frame dimmed to 35% grey as a backdrop; uiTex1 shows the same frame at
  /// full brightness and is faded through fadeCaptCtrl.
  /// </summary>
  public UITexture uiTex0, uiTex1;
  /// <summary>
  /// Cameras that CorCapture(true) switched off; they are switched back on and the list cleared by
  /// endCapture, end, the special-magic fade-out and cut-in phase 13.
  /// </summary>
  private List<Camera> lstCam = new List<Camera>();
  /// <summary>
  /// Cameras found above uiTex0 and uiTex1 in Awake; index 0 draws the dimmed backdrop, index 1 the
  /// fading copy.
  /// </summary>
  private Camera[] capCam = new Camera[2];
  /// <summary>
  /// TweenCtrl on uiTex1: group 1 is played for fade-in and group 2 for fade-out, and fadestate
  /// tracks which one is running.
  /// </summary>
  private TweenCtrl fadeCaptCtrl;
  /// <summary>
  /// 0 idle, 1 fade-in running, 2 fade-in finished, 3 fade-out running; CBFadeIO moves 1 to 2 and 3
  /// to 0.
  /// </summary>
  private int fadestate;
  //
  public Transform charInstPos;
  //
  public bool isInitOk = false;
  /// <summary>
  /// Battle data built by SetData, holding the decks, stage waves and the added cards, magics,
  /// metamor and event keys; getBattleData returns it to the script.
  /// </summary>
  public JSONObject btldat;
  /// <summary>
  /// Result data set by SetResultData and returned by the getBattleResult command.
  /// </summary>
  public JSONObject btlresultdat;
  /// <summary>
  /// Callback of the current request; set by each Start* method, PlayCutIn and SelectActionTarget,
  /// and called by end, returnTarget, relayStageInitEnd or beforeCutinEnd.
  /// </summary>
  Action<JSONObject> endAct;
  public ADVBtlSkillLabel skillLabel;
  public ADVBtlCard2     card2;
  /// <summary>
  /// Maps a position id such as "P1" or "W2E3" to the speaker name shown by text commands.
  /// </summary>
  public Dictionary<string, string> spnameDic = new Dictionary<string, string>();
  string posid_atk;
  /// <summary>
  /// Copy of the data from sendAttackResult or sendContinueResult; end passes it to endAct and then
  /// clears it, or passes an empty object when none was sent.
  /// </summary>
  [HideInInspector]public JSONObject jo_RetResult;
  //
  int curStg = -1;
  /// <summary>
  /// Maps a position id to the chara JSON it was loaded from; StartBtlScr reads the attacker's
  /// persona id from here.
  /// </summary>
  Dictionary<string, JSONObject>  posid2Dat = new Dictionary<string, JSONObject>();
  /// <summary>
  /// True from a finished capture until the capture is released; a second capture command is
  /// ignored while it is set.
  /// </summary>
  bool capture_fl;
  [HideInInspector] public EffectSetForShuriken shurikenSet;
  //
  public static ADVBattle s_inst = null;
  //
  // battlescrip only
  //
  int ph = 0;   //effect,capture,change,cutin,change
  /// <summary>
  /// Called once in phase 14 when the cut-in has faded out, then cleared.
  /// </summary>
  Action cbAct = null;
  /// <summary>
  /// Position list of the pending cut-in; cleared and dropped in phase 10 after its sequences
  /// start.
  /// </summary>
  CutInPlayList cutinPLst = null;
  public ADVPlayerLvMeterB playerLvMeter;
  //
  //spmode
  bool spMagicMode = false;
  //
  public GameObject card3_top;
  public Card card3;
  public GameObject retryWin;
  public GameObject telop_continuation;
  public GameObject telop_withdrawal;
  /// <summary>
  /// Last telop spawned by telopContinuation or telopWithdrawal; the command's wait ends once this
  /// object is destroyed, because Unity compares destroyed objects equal to null.
  /// </summary>
  GameObject goEF = null;
  public GameObject[] specialBG;
  //
  string devURL = string.Empty;
  //
  int camDepthBack;
  /// <summary>
  /// scw and sch hold the screen size, txw and txh the texture size used by the last CreateCapTex,
  /// so an unchanged screen reuses the texture.
  /// </summary>
  int scw;
  int sch;
  int txw;
  int txh;
  /// <summary>
  /// Parent panel for textures and prefabs shown by dispExTex and dispExAsset.
  /// </summary>
  public UIPanel exPanel;
  /// <summary>
  /// Assets loaded by loadExAsset, keyed by the name in the command.
  /// </summary>
  Dictionary<string, UnityEngine.Object> dicExAsset;
  /// <summary>
  /// Instances shown from those assets, keyed "name@num".
  /// </summary>
  Dictionary<string, GameObject> dicExGO;
  /// <summary>
  /// Depth given to the next dispExTex texture so later ones draw on top; end resets it to 0.
  /// </summary>
  int exDepth;
  Camera ldAsCam;
  Camera exBgCam;
  Camera pvpFlipCam;
  /// <summary>
  /// Set by PlayCutIn; when true, phase 10 uses one synchro sequence for the lead and partner
  /// sequences for the others.
  /// </summary>
  bool isSynchro;
  /// <summary>
  /// The SD background is stopped while either the capture flag or the script's stopBG flag is set;
  /// UpdateSDBGStop applies the OR.
  /// </summary>
  bool bSDBGStop_cap;
  bool bSDBGStop_scr;
  /// <summary>
  /// Player models loaded this battle, keyed by model, talk animator and blend shape, so a repeated
  /// combination is shared as an alias.
  /// </summary>
  Dictionary<string, CModelHolder.CharModelInfo> dicPlayersModel;
  /// <summary>
  /// Same table for enemy models; it is cleared whenever the wave changes.
  /// </summary>
  Dictionary<string, CModelHolder.CharModelInfo> dicEnemysModel;
  public ADVSel2Ctrl sel2Ctrl;
  /// <summary>
  /// SD model ids preloaded for the current wave's enemies; ids not needed by the next wave are
  /// sent to SDDestPool.
  /// </summary>
  HashSet<string> hsSDModelID = new HashSet<string>();
  /// <summary>
  /// SD ids of the enemies' metamor costumes; released together with hsSDModelID on a wave change.
  /// </summary>
  HashSet<string> hsSDModelIDMetamor = new HashSet<string>();
  /// <summary>
  /// Every SD id already preloaded or registered, so a metamor model is preloaded only once per
  /// battle.
  /// </summary>
  HashSet<string> hsSDModelIDMetamorCash = new HashSet<string>();
  /// <summary>
  /// SD ids of player deck costumes; they are taken out of the release sets so a wave change never
  /// pools them.
  /// </summary>
  HashSet<string> hsSDModelIDPlayer = new HashSet<string>();
  //
  public class CutInPlayList {
    public List<string> posIdLst = new List<string>();            //combination position list
  }
  /// <summary>
  /// Options sent with battle_end by StartBtlResult.
  /// </summary>
  public class BtlResultParam {
    public bool m_result_skip = false;
    public bool m_win = true;
    public List<string> m_lvup_charas = new List<string>();

    public bool m_lvup_player = false;

    /// <summary>
    /// Finalizer that empties and drops the level-up list.
    /// </summary>
    ~BtlResultParam()
    {
      if( m_lvup_charas != null)
      {
        m_lvup_charas.Clear();
        m_lvup_charas = null;
      }
    }
  }
 
  //
  //
  bool b_skipSPMagic;
  //
  void EpAct(int _st, string _txt)
  {
    epSt=_st;epTxt=_txt;
  }
  //
  public override void Awake ()
  {
    s_inst = this;

    // PlayerPrefs key "SkipSPMagic" set to 1 switches off captures, fades and cut-ins; the
    // matching commands then return at once.
    b_skipSPMagic = (PlayerPrefs.GetInt("SkipSPMagic",0) == 1);

    //
    CreateCapTex();
    //
    capCam[0] = SeekParentCam(uiTex0.transform);
    if (capCam[0] != null) {
      //
      capCam[0].enabled = false;
    }
    capCam[1] = SeekParentCam(uiTex1.transform);
    if (capCam[1] != null) {
      //
      capCam[1].enabled = false;
    }
    // Cameras above the load-asset and extra panels; StartSPMagic adds CamFlip to them when the
    // special attack is mirrored.
    ldAsCam = SeekParentCam(LdASPanel.transform);
    exBgCam = SeekParentCam(exPanel.transform);
    fadeCaptCtrl = uiTex1.gameObject.GetComponent<TweenCtrl>();
    // Text windows write into labelTextArea and start from its colour and font size.
    textFuncWin.area = labelTextArea;
    textFuncWin.textCol = labelTextArea.color;
    textFuncWin.textSize = labelTextArea.fontSize;
    textDispWin.area = labelTextArea;
    // 200 is the "no depth saved" marker checked by camera, end and OnDestroy.
    camDepthBack = 200;
    dicExAsset = new Dictionary<string, UnityEngine.Object>();
    dicExGO    = new Dictionary<string, GameObject>();
    exDepth = 0;
    bSDBGStop_cap = false;
    bSDBGStop_scr = false;
    dicPlayersModel = new Dictionary<string, CModelHolder.CharModelInfo>();
    dicEnemysModel  = new Dictionary<string, CModelHolder.CharModelInfo>();
    //
    base.Awake ();
  }
  
  
  /// <summary>
  /// Walks up from t's parent, never testing t itself, and returns the first Camera found or null
  /// at the root.
  /// </summary>
  Camera SeekParentCam(Transform t) {
    while (t.parent != null) {
      t = t.parent;
      Camera cam = t.gameObject.GetComponent<Camera>();
      if (cam != null) {
        return cam;
      }
    }
    return null;
  }
  //
  //
  //
  void CreateCapTex() {
    // Width and height grow separately from 512 by doubling until they cover the screen, and the
    // height is raised to half the width if lower. For a 1334x750 screen, th goes 512, 1024, 2048
    // and tw goes 512, 1024; 2048>>1 = 1024 is not above 1024, so the texture is 2048x1024.
    if (b_skipSPMagic == false) {
      // Screen unchanged since the last call, so the existing texture still fits.
      if (scw == Screen.width && sch == Screen.height && tex != null) {
        return;
      }
      int th = 512;
      while (th < Screen.width) {
        th = th << 1;
      }
      int tw = 512;
      while (tw < Screen.height) {
        tw = tw << 1;
      }
      if ((th>>1) > tw) {
        tw = th >> 1;
      }
      //
      if (txw == th && txh == tw && tex != null) {
        return;
      }
      if (tex != null) {
        UnityEngine.Object.Destroy(tex);
      }
      //
      tex = new Texture2D(th, tw, TextureFormat.RGB24, false);
      // ReadPixels fills only the lower-left screen-sized block, so both UI textures crop to it:
      // for 1334x750 on 2048x1024, uv width is 1334/2048, about 0.651, and uv height 750/1024,
      // about 0.732.
      uiTex1.uvRect = (uiTex0.uvRect = new Rect(0f, 0f, (float)Screen.width/(float)th, (float)Screen.height/(float)tw));
      //
      scw = Screen.width;
      sch = Screen.height;
      txw = th;
      txh = tw;
    }
    else {
      // Skip mode: a tiny black texture on uiTex0 at 65% alpha dims the scene in place of a real
      // capture.
      tex = new Texture2D(8, 8, TextureFormat.RGB24, false);
      //
      for (int yy=0;yy<8;yy++) {
        for (int xx=0;xx<8;xx++) {
          tex.SetPixel(xx, yy, Color.black);
        }
      }
      tex.Apply(false, false);
      //
      uiTex0.mainTexture = tex;
      // The width is fixed at 1136 units and the height keeps the screen aspect: 750 * 1136 / 1334
      // = 638.6, plus 0.5 truncates to 639.
      uiTex0.width  = 1136;
      uiTex0.height = (int)((Screen.height * (1136f/Screen.width))+0.5f);
      uiTex0.color = new Color(1f,1f,1f,0.65f);
    }
  }

  //コマンドセットの差し替え
  public void SetCmdSet() {
    // Runs once per set name; a second call would try to Add keys that already exist.
    string setName = GetType().Name;
    if (curSet==setName) {
      return;
    }
    curSet = GetType().Name;
    //
    SetDefaultCmdSet();
    //
    cmdDic.Remove("camera");
    cmdDic.Remove("text");
    cmdDic.Remove("text2");
    cmdDic.Remove("fadein");
    cmdDic.Remove("fadeout");
    cmdDic.Remove("setpos");
    // Plain fades do nothing in battle; capture fades use fadeInBTL and fadeOutBTL.
    cmdDic.Add("fadein", CmdFunc_Dummy);
    cmdDic.Add("fadeout", CmdFunc_Dummy);
    cmdDic.Add("setpos", CmdFunc_SetPosBtl);
    cmdDic.Add("camera", CmdFunc_CameraBtl);
    cmdDic.Add("capture", CmdFunc_Capture);
    cmdDic.Add("endCapture", CmdFunc_EndCapture);
    cmdDic.Add("fadeInBTL", CmdFunc_FadeInCapt);
    cmdDic.Add("fadeOutBTL", CmdFunc_FadeOutCapt);
    cmdDic.Add("dispCaptureBg", CmdFunc_DispCaptBG);
    cmdDic.Add("end", CmdFunc_End);
    cmdDic.Add("text", CmdFunc_TextBTL);
    cmdDic.Add("text2", CmdFunc_TextBTL);
    cmdDic.Add("getBattleData", CmdFunc_SendBattleData);
    cmdDic.Add("dispMagicListS", CmdFunc_DispMagicListS);
    cmdDic.Add("undispMagicListS", CmdFunc_UndispMagicList);
    cmdDic.Add("dispMagicList", CmdFunc_DispMagicList);
    cmdDic.Add("selectMagicList", CmdFunc_SelectMagicList);
    cmdDic.Add("undispMagicList", CmdFunc_UndispMagicList);
    cmdDic.Add("dispSpMoveName", CmdFunc_DispSpMoveLabel);
    cmdDic.Add("undispSpMoveName", CmdFunc_UndispSpMoveLabel);
    cmdDic.Add("dispSpMoveBtn", CmdFunc_DispSpMoveBtn);
    cmdDic.Add("undispSpMoveBtn", CmdFunc_UndispSpMoveBtn);
    cmdDic.Add("cutin", CmdFunc_PlaySpMove);
    cmdDic.Add("dispSkillName", CmdFunc_DispSkillName);
    cmdDic.Add("undispSkillName", CmdFunc_UndispSkillName);
    // Both result commands share one handler that stores the data for end to return.
    cmdDic.Add("sendAttackResult", CmdFunc_SetStrRetResult);            //action
    cmdDic.Add("sendContinueResult", CmdFunc_SetStrRetResult);          //action
    cmdDic.Add("returnTarget", CmdFunc_ReturnTarget);
    cmdDic.Add("beforeCutinEnd", CmdFunc_BeforCutinEnd);
    //
    cmdDic.Add("getBattleResult", CmdFunc_SendBtlResult);
    //
    cmdDic.Add("dispContinueUI", CmdFunc_ContinueSeq);
    cmdDic.Add("dispMissionAccomplish", CmdFunc_MissionAccomp);
    cmdDic.Add("dispPlayerExp", CmdFunc_DispPExp);
    cmdDic.Add("setBackColor", CmdFunc_SetBackColor);
    //
    cmdDic.Add("dispCard", CmdFunc_DispCard);
    cmdDic.Add("undispCard", CmdFunc_UndispCard);
    cmdDic.Add("setCardPos", CmdFunc_SetCardPos);
    //
    cmdDic.Add("telopContinuation", CmdFunc_TelopContinue);
    cmdDic.Add("telopWithdrawal", CmdFunc_TelopWithdrawal);
    cmdDic.Add("specialBg", CmdFunc_SpecialBG);
    //
    cmdDic.Add("loadExAsset", CmdFunc_loadExAsset);
    cmdDic.Add("unloadExAsset", CmdFunc_unloadExAsset);
    cmdDic.Add("dispExTex", CmdFunc_dispExTex);
    cmdDic.Add("undispExTex", CmdFunc_undispExTex);
    cmdDic.Add("dispExAsset", CmdFunc_dispExAsset);
    cmdDic.Add("undispExAsset", CmdFunc_UndispExAsset);
    cmdDic.Add("waitExAsset", CmdFunc_WaitExAsset);
    //
    cmdDic.Add("stopBG", CmdFunc_StopSDBG);
    //
    cmdDic.Add("sel2", CmdFunc_Sel2);
    cmdDic.Add("sel2A",CmdFunc_Sel2A);
    //
    cmdDic.Add("dispBoostCard", CmdFunc_DispBstCard);
    // Boost cards reuse the V2 card handlers of the base class; dispBoostCard only adds the boost
    // effect flag.
    cmdDic.Add("undispBoostCard", CmdFunc_UndispCardV2);
    cmdDic.Add("waitBoostCard", CmdFunc_WaitCardV2);
    cmdDic.Add("setBoostCardPos", CmdFunc_SetCardV2Pos);

    cmdDic.Add("relayStageInitEnd", CmdFunc_RelayStageInitEndEnd);
  }
  
  /// <summary>
  /// Shortcut controls are off while a battle scene exists; OnDestroy turns them back on.
  /// </summary>
  void Start() {
    //
    ShortCutCtrl.SetActive(false);
  }
  //
  protected override void OnDestroy() {
    //
    ShortCutCtrl.SetActive(true);
    //
    if (camDepthBack != 200 && curCam != null) {
      curCam.depth = camDepthBack;
      camDepthBack = 200;
    }
    // Removes the mirroring that CmdFunc_CameraBtl may have added to the current camera.
    if (curCam != null) {
      CamFlip camflip = curCam.gameObject.GetComponent<CamFlip>();
      if (camflip != null) {
        UnityEngine.Object.Destroy(camflip);
      }
    }
    //
    spnameDic.Clear();
    posid2Dat.Clear();
    // Clears the static pointer only when it still refers to this instance.
    if (s_inst == this) {
      s_inst = null;
    }
    //
    DelCharAll();
    DelStage();
    // Drops any flip state the stage object still holds.
    if (stg != null) {
      stg.RemoveCamFlip();
    }
    //
    UnityEngine.Object.Destroy(tex);
    tex = null;
    lstCam = null;
    uiTex0 = null;
    uiTex1 = null;
    capCam = null;
    fadeCaptCtrl = null;
    spnameDic = null;
    charInstPos = null;
    btldat = null;
    btlresultdat = null;
    posid2Dat = null;
    endAct = null;
    skillLabel = null;
    card2 = null;
    panel = null;
    jo_RetResult = null;
    shurikenSet = null;
    cbAct = null;
    cutinPLst = null;
    playerLvMeter = null;
    card3 = null;
    card3_top = null;
    retryWin = null;
    telop_continuation = null;
    telop_withdrawal = null;
    goEF = null;
    //
    for (int ii = 0; ii < specialBG.Length; ii++) {
      specialBG[ii] = null;
    }
    specialBG = null;
    //
    if (dicExGO != null) {
      foreach (KeyValuePair<string, GameObject> kvp in dicExGO) {
        if (kvp.Value != null) {
          GameObject.Destroy(kvp.Value);
        }
      }
      dicExGO.Clear();
      dicExGO = null;
    }
    if (dicExAsset != null) {
      foreach (KeyValuePair<string, UnityEngine.Object> kvp2 in dicExAsset) {
        if (kvp2.Value != null) {
          // DestroyImmediate with allowDestroyingAssets true is required to destroy loaded assets,
          // not just scene objects.
          GameObject.DestroyImmediate(kvp2.Value, true);
        }
      }
      dicExAsset.Clear();
      dicExAsset = null;
    }
    exPanel = null;
    ldAsCam = null;
    exBgCam = null;
    pvpFlipCam = null;
    //
    UIDrawCall.ReleaseInactive();
    //
    Resources.UnloadUnusedAssets();
    //
    dicPlayersModel.Clear();
    dicPlayersModel = null;
    dicEnemysModel.Clear();
    dicEnemysModel = null;
    //
    sel2Ctrl = null;
    //
    hsSDModelID.Clear();
    hsSDModelID = null;
    hsSDModelIDMetamor.Clear();
    hsSDModelIDMetamor = null;
    hsSDModelIDMetamorCash.Clear();
    hsSDModelIDMetamorCash = null;
    hsSDModelIDPlayer.Clear();
    hsSDModelIDPlayer = null;
    //
    base.OnDestroy();
  }
  //
  public void Init(Action act) {
    //
    GuideWin.SetTextArea(guideLabel);
    GuideWin.SetIconParam(guideIcon, guideIconCam);
    // isInitOk turns true only after the guide character is set up; CorInit2 then loads effects
    // and calls act.
    GuideWin.SetUpChara(()=>{
      isInitOk = true;
      StartCoroutine(CorInit2(act));
    });
    // Keeps the guide character camera above the glow camera.
    GuideWin.s_inst.winCharCam.depth = 56f;     //glowcam 55
  }
  /// <summary>
  /// Downloads the shuriken effect set, parents it under this object with an identity local
  /// transform, and keeps its EffectSetForShuriken; when the download yields null, shurikenSet
  /// stays null and act still runs.
  /// </summary>
  System.Collections.IEnumerator CorInit2(Action act) {
    UnityEngine.Object obj = null;
    yield return StartCoroutine(Download("BtlShurikenEffects2", (UnityEngine.Object o) => {
      obj = o;
    }, false));
    if (obj != null){
      var go = (GameObject)GameObject.Instantiate(obj);
      go.transform.parent = this.transform;
      go.transform.localPosition = Vector3.zero;
      go.transform.localRotation = Quaternion.identity;
      go.transform.localScale = Vector3.one;
      shurikenSet = go.GetComponent<EffectSetForShuriken>();
    }
    if (act != null) {
      act();
    }
  }
  //
  //
  public void SetData(JSONObject jo) {
    // ParamWatcher gets the raw battle data before the master lookups below.
    ParamWatcher.SetData(jo);
    // cards maps persona id to master JSON and metamors maps metamor id to metamor JSON;
    // ContainsKey checks keep each id once across all decks and waves.
    JSONObject cards = new JSONObject();
    JSONObject metamors = new JSONObject();
    // Collects cards, special-magic metamor targets, metamors and boosters for one deck; a null
    // deck is skipped.
    Action<JSONObject> addCard = (deckJson)=>{
      if (deckJson == null) {
        return;
      }

      var charas = deckJson.GetArray("charas");
      for(int ii=0,iiE=charas.Length; ii<iiE; ii++) {
        // Deck characters are looked up in the player persona master, while boosters and enemies
        // go through GetPersonality.
        string cardID = charas[ii].Obj.GetString("mst_persona_id");
        if (!cards.ContainsKey(cardID)) {
          JSONObject jobj = ParamWatcher.mst_persona_array.GetJsonObject(cardID);
          cards.Add(cardID, jobj);
          //→特殊技のメタモルを追加
          SetMetamorData(jobj, cards);
        }
        //メタモル対応
        JSONObject metamorjson = ParamWatcher.GetMetamor(cardID);
        if (metamorjson != null) {
          string metamorm_id = metamorjson.GetString("mst_metamor_id");
          if (!metamors.ContainsKey(metamorm_id)) {
            metamors.Add(metamorm_id, metamorjson);
          }
        }

        //助っ人対象もする
        JSONValue boostersVal = charas[ii].Obj["boosters"];
        if(boostersVal != null && boostersVal.Type == JSONValueType.Array)
        {
            for (int jj = 0, jjE = boostersVal.Array.Length; jj < jjE; jj++)
            {
                JSONObject boosterDataObj = boostersVal.Array[jj].Obj;
                string cardIDBooster = boosterDataObj.GetString("mst_persona_id");
                // Boosters with no persona id are skipped.
                if (string.IsNullOrEmpty(cardIDBooster)) { continue; }

                if (!cards.ContainsKey(cardIDBooster))
                {
                    JSONObject jobjBooster = ParamWatcher.GetPersonality(cardIDBooster);
                    cards.Add(cardIDBooster, jobjBooster);
                    //→特殊技のメタモルを追加
                    SetMetamorData(jobjBooster, cards);
                }

                //メタモル対応
                JSONObject metamorjsonBooster = ParamWatcher.GetMetamor(cardIDBooster);
                if (metamorjsonBooster != null)
                {
                    string metamorm_id = metamorjsonBooster.GetString("mst_metamor_id");
                    if (!metamors.ContainsKey(metamorm_id))
                    {
                      metamors.Add(metamorm_id, metamorjsonBooster);
                    }
                }
            }
        }
      }
    };

    // Sources are read in order: the main deck, every deck in "decks", the opponent deck, then
    // each wave's enemies.
    addCard(jo.GetObject("deck"));
    JSONValue jvalUlt = jo["decks"];
    if (jvalUlt!=null &&jvalUlt.Type== JSONValueType.Array) {
      for (int ii=0, iiE=jvalUlt.Array.Length; ii<iiE; ii++) {
        addCard(jvalUlt.Array[ii].Obj);
      }
    }
    addCard(jo.GetObject("vs_deck"));

    // The stage and its wave array are read without null checks, so jo must carry them.
    var stage = jo.GetObject("stage");
    var wave = stage.GetArray("wave");
    for(int iw=0, iwE=wave.Length; iw<iwE; iw++) {
      var encarr = wave[iw].Obj.GetArray("enemy");
      for(int ie=0,ieE=encarr.Length; ie<ieE; ie++) {
        string cardID = encarr[ie].Obj.GetString("persona_id");
        if (!cards.ContainsKey(cardID)) {
          JSONObject jobj = ParamWatcher.GetPersonality(cardID);
          cards.Add(cardID, jobj);
          //→特殊技のメタモルを追加
          SetMetamorData(jobj, cards);
        }
        //メタモル対応
        JSONObject metamorjson = ParamWatcher.GetMetamor(cardID);
        if (metamorjson != null) {
          string metamorm_id = metamorjson.GetString("mst_metamor_id");
          if (!metamors.ContainsKey(metamorm_id)) {
            metamors.Add(metamorm_id, metamorjson);
          }
        }

        //助っ人対象もする
        JSONValue boostersVal = encarr[ie].Obj["boosters"];
        if(boostersVal != null && boostersVal.Type == JSONValueType.Array)
        {
            for (int jj = 0, jjE = boostersVal.Array.Length; jj < jjE; jj++)
            {
                JSONObject boosterDataObj = boostersVal.Array[jj].Obj;
                string cardIDBooster = boosterDataObj.GetString("mst_persona_id");
                if (string.IsNullOrEmpty(cardIDBooster)) { continue; }

                if (!cards.ContainsKey(cardIDBooster))
                {
                    JSONObject jobjBooster = ParamWatcher.GetPersonality(cardIDBooster);
                    cards.Add(cardIDBooster, jobjBooster);
                    //→特殊技のメタモルを追加
                    SetMetamorData(jobjBooster, cards);
                }

                //メタモル対応
                JSONObject metamorjsonBooster = ParamWatcher.GetMetamor(cardIDBooster);
                if (metamorjsonBooster != null)
                {
                    string metamorm_id = metamorjsonBooster.GetString("mst_metamor_id");
                    if (!metamors.ContainsKey(metamorm_id))
                    {
                      metamors.Add(metamorm_id, metamorjsonBooster);
                    }
                }
            }
        }
      }
    }

    // Metamor entries go into the data before their target cards are added below.
    jo.Add("metamor", metamors);
    //
    //メタモル対象のデッキカードを追加する
    foreach (KeyValuePair<string, JSONValue> kvp in metamors) {
      string mcard_id = kvp.Value.Obj.GetString("mst_persona_id");
      if (!(string.IsNullOrEmpty(mcard_id) || cards.ContainsKey(mcard_id))) {
        JSONObject pd = ParamWatcher.GetPersonality(mcard_id);
        cards.Add(mcard_id, pd);
      }
    }
    jo.Add("cards", cards);

    //extend magic data
    JSONObject magics = new JSONObject();
    // Each card's normal and special magic ids are resolved once into "magics"; empty ids are
    // skipped.
    foreach (KeyValuePair<string, JSONValue> kvp in cards) {
      string magic_id = kvp.Value.Obj.GetString("normal_id");
      if (!string.IsNullOrEmpty(magic_id) && !magics.ContainsKey(magic_id)) {
        magics.Add(magic_id, ParamWatcher.mst_magic_array.GetJsonObject(magic_id));
      }
      magic_id = kvp.Value.Obj.GetString("special_id");
      if (!string.IsNullOrEmpty(magic_id) && !magics.ContainsKey(magic_id)) {
        magics.Add(magic_id, ParamWatcher.mst_magic_array.GetJsonObject(magic_id));
      }
    }
    jo.Add("magics", magics);

    //ext param
    SetData_AddParam(jo);
    //
    if (BattleInfo2.s_inst.GetEventCondition() != null) {
      jo.Add("event", BattleInfo2.s_inst.GetEventCondition());
    }
    else {
      jo.Add("event", new JSONValue(JSONValueType.Null));
    }
    btldat = jo;
    //
    inPVP = false;
    string type_str;
    // inPVP comes from the stage type; LoadCharasCor tests the event type separately for name
    // choice.
    if (stage.TryGetString("type", out type_str)) {
      inPVP = (type_str == "pvp");
    }
    // A disabled helper camera with CamFlip; CmdFunc_CameraBtl copies the scene camera into it so
    // it draws only the flipped layer 15. Each SetData call creates another one.
    GameObject go_pvpFlipCam = new GameObject("pvpFlipCam");
    pvpFlipCam = go_pvpFlipCam.AddComponent<Camera>();
    CamFlip camflip = go_pvpFlipCam.AddComponent<CamFlip>();
    camflip.flip = true;
    pvpFlipCam.enabled = false;
  }
  //SPアタック
  private void SetMetamorData(JSONObject jobj, JSONObject cards) {
    // Finds the card's special magic, follows it to its metamor and adds the metamor's card: the
    // player persona master is tried first, then the enemy persona master, and at most one entry
    // is added.
    PersonalityInfo pinfo = PersonalityInfo.ReadJson(jobj);
    if (pinfo.m_specialMagic != null && string.IsNullOrEmpty(pinfo.m_specialMagic.m_id) == false) {
      MagicInfo magic = MagicInfo.Find(pinfo.m_specialMagic.m_id);
      if (magic != null && string.IsNullOrEmpty(magic.m_metamorId) == false) {
        MetamorInfo meta = MetamorInfo.Find(magic.m_metamorId);
        JSONObject sobj_per = ParamWatcher.mst_persona_array.GetJsonObject(meta.m_cardId);
        if (sobj_per != null) {
          cards.Add(meta.m_cardId, sobj_per);
          return;
        }
        JSONObject enemy_per = ParamWatcher.mst_enemy_persona_array.GetJsonObject(meta.m_cardId);
        if (enemy_per != null) {
          cards.Add(meta.m_cardId, enemy_per);
          return;
        }
      }
    }
  }
  //
  public void SetResultData(JSONObject jo) {
    // Result data gets the same levels, names and skill texts as the battle data before it is
    // stored.
    SetData_AddParam(jo);
    btlresultdat = jo;
  }
  //
  void SetData_AddParam(JSONObject jo) {
    // Character level derived from accumulated experience; the second argument is 1.
    Action<JSONObject> add_chara_data = (JSONObject obj) => {
      int chara_exp = (int)obj.GetNumber("chara_exp");
      int chara_lv = ParamWatcher.GetCharaLvInExp(chara_exp, 1);
      obj.Add("chara_lv", (double)chara_lv);
    };

    // Reads the master chara id from the named property and adds name, short name and sex from the
    // chara master, falling back to the enemy master; nothing is added when neither has it.
    Action<JSONObject, string> add_mst_chara_data = (JSONObject dst, string cid_prop) => {
      string mst_chara_id;
      if (dst.TryGetString(cid_prop, out mst_chara_id)) {
        MstChara mst_chara = (MstChara)ParamWatcher.mst_chara_array.GetMaster(mst_chara_id);
        if (mst_chara == null) {
          mst_chara = (MstChara)ParamWatcher.mst_enemy_array.GetMaster(mst_chara_id);
        }
        if (mst_chara != null) {
          dst.Add("name", mst_chara.name);
          dst.Add("shortName", mst_chara.shortName);
          dst.Add("sex", mst_chara.sex);
        }
      } 
    };
    
    // Levels are only derived when the data lacks them: card_lv from persona_exp, spd_lv from
    // persona_spd_exp and skill_lv from persona_skill_exp.
    Action<JSONObject> add_card_data = (JSONObject obj) => {
      if (!obj.ContainsKey("card_lv")) {
        double num;
        if (obj.TryGetNumber("persona_exp", out num)) {
          int card_exp = (int)num;
          int card_lv = ParamWatcher.GetPersonaLvInExp(card_exp, 1);
          obj.Add("card_lv", (double)card_lv);
        }
      }
      if (!obj.ContainsKey("spd_lv")) {
        double num;
        if (obj.TryGetNumber("persona_spd_exp", out num)) {
          int spd_exp = (int)num;
          int spd_lv = ParamWatcher.GetPersonaSpeedLvInExp(spd_exp, 1);
          obj.Add("spd_lv", (double)spd_lv);
        }
      }
      // skill_lv defaults to 1 when neither the level nor its experience is present.
      int skill_lv;
      {
        double num;
        if (!(obj.TryGetNumber("skill_lv", out num))) {
          if (obj.TryGetNumber("persona_skill_exp", out num)) {
            int skill_exp = (int)num;
            skill_lv = ParamWatcher.GetPersonaSkillLvInExp(skill_exp, 1);
            obj.Add("skill_lv", (double)skill_lv);
          }
          else {
            skill_lv = 1;
          }
        }
        else {
          skill_lv = (int)num;
        }
      }
      // tokusei_lv defaults to 1; it is only used to clamp and format trait texts below.
      int tokusei_lv;
      {
        double num;
        if (!(obj.TryGetNumber("tokusei_lv", out num))) {
          tokusei_lv = 1;
        }
        else {
          tokusei_lv = (int)num;
        }
      }
      // Players carry mst_persona_id, enemies persona_id.
      string mst_persona_id = string.Empty;
      if (!obj.TryGetString("mst_persona_id", out mst_persona_id)) {
        obj.TryGetString("persona_id", out mst_persona_id);
      }
      if (string.IsNullOrEmpty(mst_persona_id) == false) {
        JSONObject persona_data = ParamWatcher.GetPersonality(mst_persona_id);
        if (persona_data != null) {
          string skill_id = persona_data.GetString("mst_skill_id");
          if (!string.IsNullOrEmpty(skill_id) && ParamWatcher.mst_skill_array.ContainsKey(skill_id)) {
            // A copy of the master skill gets the level-formatted text, so the master entry keeps
            // its template.
            JSONObject tmp_skill = new JSONObject(ParamWatcher.mst_skill_array.GetJsonObject(skill_id));
            // This writes into a copy of the master skill object, so the master entry keeps its
            // text.
            tmp_skill["text"].Str = PersonalityInfo.GetCardSkilFomatedText(skill_id, skill_lv);
            obj.Add("skill", tmp_skill);
          }
          // limitbreak_num stays 0 unless both the card's max level and the master's base max
          // level exist; the special skill text is formatted at limitbreak_num + 1, so an unbroken
          // card shows level 1.
          int limitbreak_num = 0;
          {
            double num;
            if (obj.TryGetNumber("persona_max_level", out num)) {
              int persona_max_lv = (int)num;
              if (persona_data.TryGetNumber("lv_max", out num)) {
                int base_max_lv = (int)num;
                limitbreak_num = ParamWatcher.GetPersonaLimitbreakCount(base_max_lv, persona_max_lv);
                obj.Add("limitbreak_num", (double)limitbreak_num);
              }
            }
          }
          skill_id = string.Empty;
          // The special skill id is read from sp_mst_skill_id, else from mst_spskill_id.
          if (!persona_data.TryGetString("sp_mst_skill_id", out skill_id)) {
            persona_data.TryGetString("mst_spskill_id", out skill_id);
          }
          if (!string.IsNullOrEmpty(skill_id)) {
            JSONObject tmp_skill = ParamWatcher.mst_skill_array.GetJsonObject(skill_id);
            if (tmp_skill != null) {
              JSONObject tmp2 = new JSONObject(tmp_skill);
              tmp2["text"].Str = PersonalityInfo.GetCardSkilFomatedText(skill_id, limitbreak_num + 1);
              obj.Add("special_skill", tmp2);
            }
          }
          string tokusei_id = persona_data.GetString("mst_tokusei_id");
          if (!string.IsNullOrEmpty(tokusei_id)) {
            JSONObject tokusei = ParamWatcher.mst_tokusei_array.GetJsonObject(tokusei_id);
            if (tokusei != null) {
              // Only traits with a growth table get formatted texts; entry 0 of the table drives
              // text1 and entry 1 drives text2.
              string grow_id = JsonUtil.GetString(tokusei, "tokusei_grow_id", string.Empty);
              if (!string.IsNullOrEmpty(grow_id)) {
                List<TokuseiInfo.TokuseiGrowInfo> grow_infos = TokuseiInfo.CalcTokuseiGrow(grow_id);
                JSONObject tmp2 = new JSONObject(tokusei);
                if (tmp2.ContainsKey("tokusei_text1") && grow_infos != null && grow_infos.Count > 0) {
                  int tlv = tokusei_lv;
                  // The trait level is clamped to the growth entry's max: level 7 with m_max 5
                  // formats at 5.
                  if (tlv > grow_infos[0].m_max) {
                    tlv = grow_infos[0].m_max;
                  }
                  tmp2["tokusei_text1"].Str = PersonalityInfo.GetCardTokuseiFomatedText(tokusei, 1, tlv, grow_infos[0].m_min);
                }
                if (tmp2.ContainsKey("tokusei_text2") && grow_infos != null && grow_infos.Count > 1) {
                  int tlv = tokusei_lv;
                  if (tlv > grow_infos[1].m_max) {
                    tlv = grow_infos[1].m_max;
                  }
                  tmp2["tokusei_text2"].Str = PersonalityInfo.GetCardTokuseiFomatedText(tokusei, 2, tlv, grow_infos[1].m_min);
                }
                obj.Add("tokusei", tmp2);
              }
            }
          }
        }
      }
    };
    
    // Applies the card fields to each booster that has a persona id.
    Action<JSONObject> add_boosters_data = (JSONObject obj) => {
        JSONValue boostersVal = obj["boosters"];
        if(boostersVal != null && boostersVal.Type == JSONValueType.Array)
        {
            for (int ii = 0, iiE = boostersVal.Array.Length; ii < iiE; ii++)
            {
                JSONObject boosterDataObj = boostersVal.Array[ii].Obj;
                string boosterCardID = boosterDataObj.GetString("mst_persona_id");
                if (string.IsNullOrEmpty(boosterCardID)) { continue; }

                add_card_data(boosterDataObj);
            }
        }
    };

    // Each deck character gets level, names, card fields and booster fields.
    Action<JSONObject> add_deck_data = (JSONObject jubj) => {
      JSONValue val = jubj["charas"];
      if (val != null && val.Type == JSONValueType.Array) {
        JSONArray arr = val.Array;
        for (int kk = 0; kk < arr.Length; kk++) {
          JSONObject cobj = arr[kk].Obj;
          add_chara_data(cobj);
          add_mst_chara_data(cobj, "mst_chara_id");
          add_card_data(cobj);
          add_boosters_data(cobj);
        }
      }
    };
    //
    {
      JSONValue val;
      //deck
      val = jo["deck"];
      // Same sources as SetData, plus the top-level "charas" and "support" entries found in result
      // data.
      if (val != null) {
        add_deck_data(val.Obj);
      }
      //decks
      val = jo["decks"];
      if (val != null && val.Type == JSONValueType.Array) {
        for (int ii = 0;ii < val.Array.Length; ii++) {
          add_deck_data(val.Array[ii].Obj);
        }
      }
      //vs_deck
      val = jo["vs_deck"];
      if (val != null) {
        add_deck_data(val.Obj);
      }
      //stage
      val = jo["stage"];
      if (val != null) {
        // Enemies take names from mst_enemy_id and get no chara_lv.
        val = val.Obj["wave"];
        if (val != null && val.Type == JSONValueType.Array) {
          JSONArray arr = val.Array;
          for (int ii = 0; ii < arr.Length; ii++) {
            JSONArray arr2 = arr[ii].Obj.GetArray("enemy");
            for (int jj = 0; jj < arr2.Length; jj++) {
              add_mst_chara_data(arr2[jj].Obj, "mst_enemy_id");
              add_card_data(arr2[jj].Obj);
              add_boosters_data(arr2[jj].Obj);
            }
          }
        }
      }
      //charas
      val = jo["charas"];
      if (val != null && val.Type == JSONValueType.Array) {
        JSONArray arr = val.Array;
        for (int jj = 0; jj < arr.Length; jj++) {
          JSONObject cobj = arr[jj].Obj;
          add_chara_data(cobj);
          add_mst_chara_data(cobj, "mst_chara_id");
          add_card_data(cobj);
          add_boosters_data(cobj);
        }
      }
      //support
      val = jo["support"];
      // support is processed only when it is a single object.
      if (val != null && val.Type == JSONValueType.Object) {
        JSONObject obj = val.Obj;
        add_chara_data(obj);
        add_mst_chara_data(obj, "mst_chara_id");
        add_card_data(val.Obj);
        add_boosters_data(val.Obj);
      }
    }
  }
  //
  public void UpdateDeck(int stg, bool multiDeck) {
    // Writes the wave's deck under the "deck" key, which LoadCharasCor and DeleteCharAll read, and
    // refreshes ParamWatcher with the changed data.
    if (multiDeck) {
      JSONObject deck = GetDeck(stg, multiDeck);
      btldat.Add("deck", deck);
      ParamWatcher.SetData(btldat);       //fire param watcher renewal
    }
  }
  //
  public override void SetURL(string url) {
    // A non-empty devURL takes the place of the requested URL.
    if (!string.IsNullOrEmpty(devURL)) {
      url = devURL;
    }
    base.SetURL(url);
  }
  //
  public void LoadCharas(int stg, bool multiDeck, Action halfway_func, Action end_func, bool multiInstance=true) {
    // Starts the loader; halfway_func runs after the enemy models and end_func after the player
    // models.
    StartCoroutine(LoadCharasCor(stg, multiDeck, halfway_func, end_func, multiInstance));
  }
  //
  System.Collections.IEnumerator LoadCharasCor(int stg, bool multiDeck, Action halfway_func, Action end_func, bool multiInstance=false) {
    // Waits one frame before any loading.
    yield return 0;
    //
    bool isMonolithCode = false;
    // Stage types containing "monolithcode" make the player at position 4 use its monolith card
    // for the SD model.
    if (btldat.ContainsKey("stage")) {
      string typeStr = string.Empty;
      if (btldat["stage"].Obj.TryGetString("type", out typeStr)) {
        isMonolithCode = (typeStr.IndexOf("monolithcode") >= 0);
      }
    }
    bool isPvp = false;
    // Event type "pvp" selects short names for enemies instead of full names.
    if (btldat.ContainsKey("event") && btldat["event"].Type == JSONValueType.Object) {
      isPvp = (btldat["event"].Obj.GetString("type") == "pvp");
    }
    //
    if (curStg != stg) {
      // On a wave change in multi-deck battles, the previous deck's players are removed and their
      // alias keys dropped so the new deck loads fresh models.
      if (multiDeck && curStg >= 0) {
        JSONArray ja1 = GetCharaArray(curStg, multiDeck);
        JSONArray ja2 = GetCharaArray(stg, multiDeck);
        if (ja1 != null && ja2 != null) {
          for (int jj = 0; jj < ja1.Length; jj++) {
            string posid = "P" + (int)ja1[jj].Obj.GetNumber("position");
            CModelHolder.CharModelInfo cmi;
            if (ADVCmds.castDic.TryGetValue(posid, out cmi)) {
              string str = cmi.model + cmi.talkAnim + cmi.blendShape;
              if (dicPlayersModel.ContainsKey(str)) {
                dicPlayersModel.Remove(str);
              }
            }
            DeleteChar(posid);
          }
        }
      }
      //
      DeleteEnemys();
      // Enemy alias table is reset because DeleteEnemys removed all enemy models.
      dicEnemysModel.Clear();
    }
    // Enemy list of wave stg; the loops below expect that wave to exist.
    JSONArray ja0 = GetEnemyArray(stg);
    //after load 2 models
    for (int ii = 0; ii < ja0.Length; ii++) {
      // All three enemy passes use the same filter: a special magic and, outside the tutorial, a
      // non-zero use_sp_rate; enemies without the rate are skipped.
      if (ParamWatcher.haveSpecialMagic(ja0[ii].Obj.GetString("persona_id")) == false) {
        continue;
      }
      if (!BattleInfo2.s_inst.isTutorial) {
        double num;
        if (ja0[ii].Obj.TryGetNumber("use_sp_rate", out num)) {
          if ((int)num == 0) {
            continue;
          }
        }
        else {
          continue;
        }
      }
      string mst_chara_id = ja0[ii].Obj.GetString("mst_enemy_id");
      if (string.IsNullOrEmpty(mst_chara_id)) {
        continue;
      }
      string mst_persona_id = BoosterDeck.GetCostumePersonaIDFromCharaData(ja0[ii].Obj);
      if (string.IsNullOrEmpty(mst_persona_id)) {
        continue;
      }
      // Enemy position ids join wave and slot: wave 2, position 3 gives "W2E3".
      string posid = "W" + stg + "E" + (int)ja0[ii].Obj.GetNumber("position");
      //
      bool existfl = false;
      // First pass registers only models already held by CModelHolder, so those are set up before
      // any new load.
      yield return StartCoroutine(LoadCharaCor_Exist(mst_chara_id, posid, mst_persona_id, (bool fl)=>{
        existfl = fl;
      }, multiInstance));
      if (existfl) {
        posid2Dat.Add(posid, ja0[ii].Obj);
      }
    }
    //
    for (int ii = 0; ii < ja0.Length; ii++) {
      if (ParamWatcher.haveSpecialMagic(ja0[ii].Obj.GetString("persona_id")) == false) {
        continue;
      }
      if (!BattleInfo2.s_inst.isTutorial) {
        double num;
        if (ja0[ii].Obj.TryGetNumber("use_sp_rate", out num)) {
          if ((int)num == 0) {
            continue;
          }
        }
        else {
          continue;
        }
      }
      string mst_chara_id = ja0[ii].Obj.GetString("mst_enemy_id");
      if (string.IsNullOrEmpty(mst_chara_id)) {
        continue;
      }
      string mst_persona_id = BoosterDeck.GetCostumePersonaIDFromCharaData(ja0[ii].Obj);
      if (string.IsNullOrEmpty(mst_persona_id)) {
        continue;
      }
      string posid = "W" + stg + "E" + (int)ja0[ii].Obj.GetNumber("position");
      // Second pass loads the rest, skipping positions the first pass already registered.
      if (posid2Dat.ContainsKey(posid)) {
        continue;
      }
      yield return StartCoroutine(LoadCharaCor(mst_chara_id, posid, mst_persona_id, multiInstance));
      posid2Dat.Add(posid, ja0[ii].Obj);
    }
    //
    for (int ii = 0; ii < ja0.Length; ii++) {
      if (ParamWatcher.haveSpecialMagic(ja0[ii].Obj.GetString("persona_id")) == false) {
        continue;
      }
      if (!BattleInfo2.s_inst.isTutorial) {
        double num;
        if (ja0[ii].Obj.TryGetNumber("use_sp_rate", out num)) {
          if ((int)num == 0) {
            continue;
          }
        }
        else {
          continue;
        }
      }
      string posid = "W"  + stg + "E" + (int)ja0[ii].Obj.GetNumber("position");
      // Third pass gives each enemy its display name, full or short by isPvp.
      if (spnameDic.ContainsKey(posid)) {
        continue;
      }
      string cn = isPvp ? ParamWatcher.GetShortName(ja0[ii].Obj.GetString("mst_enemy_id")) : ParamWatcher.GetName(ja0[ii].Obj.GetString("mst_enemy_id"));
      spnameDic.Add(posid, cn);
    }
    //
    //後方底面敵ローカルに登録されているメタモルカードを一時登録解除
    for (int i = 0; i < ja0.Length; i++) {
      // SD models used by the new wave are taken out of the release sets so they stay loaded.
      MstCostume costSet = ParamWatcher.GetCostumeSetFromPersonalID(BoosterDeck.GetCostumePersonaIDFromCharaData(ja0[i].Obj));
      if (costSet != null) {
        string sdmodel_id = costSet.sdmodel_id;
        if (string.IsNullOrEmpty(sdmodel_id) == false) {
          hsSDModelID.Remove(sdmodel_id);
          hsSDModelIDMetamor.Remove(sdmodel_id);
        }
      }
    }
    //プレイヤーのsdmodel_idを除外
    foreach (string s in hsSDModelIDPlayer) {
      // Player SD models are never released on a wave change.
      hsSDModelID.Remove(s);
      hsSDModelIDMetamor.Remove(s);
    }
    //因数sdmodel_id格納ローカルを除外
    foreach (string s in hsSDModelID) {
      // What remains belonged only to the previous wave and is returned to the pool when it still
      // exists.
      if (CModelHolder.s_inst.IsExistSD(s)) {
        CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
        smi.sdmodel_id = s;
        CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDDestPool, smi);
      }
    }
    hsSDModelID.Clear();
    //因数メタモルsdmodel_id格納ローカルを除外
    foreach (string s in hsSDModelIDMetamor) {
      if (CModelHolder.s_inst.IsExistSD(s)) {
        CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
        smi.sdmodel_id = s;
        CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDDestPool, smi);
      }
    }
    hsSDModelIDMetamor.Clear();
    //後方デッキのロード
    for (int i = 0; i < ja0.Length; i++) {
      // Each enemy costume SD model is preloaded once, waiting frame by frame until the holder
      // marks the command finished.
      MstCostume costSet = ParamWatcher.GetCostumeSetFromPersonalID(BoosterDeck.GetCostumePersonaIDFromCharaData(ja0[i].Obj));
      if (costSet != null) {
        string sdmodel_id = costSet.sdmodel_id;
        if (string.IsNullOrEmpty(sdmodel_id) == false) {
          if (!hsSDModelID.Contains(sdmodel_id)) {
            CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
            smi.sdmodel_id = sdmodel_id;
            CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDPreload, smi);
            while (!cmdtag.fin) {
              yield return 0;
            }
            hsSDModelID.Add(sdmodel_id);
            hsSDModelIDMetamorCash.Add(sdmodel_id);
            hsSDModelIDMetamor.Remove(sdmodel_id);
          }
        }
      }
      //
      costSet = ParamWatcher.GetMetamorCostumeSetFromPersonalID(ja0[i].Obj.GetString("persona_id"));
      // Metamor costume SD models are noted for release on the next wave and preloaded once per
      // battle, then pooled at once.
      if (costSet != null) {
        string sdmodel_id = costSet.sdmodel_id;
        if (string.IsNullOrEmpty(sdmodel_id) == false) {
          if (!hsSDModelID.Contains(sdmodel_id)) {
            hsSDModelIDMetamor.Add(sdmodel_id);
            if (!hsSDModelIDMetamorCash.Contains(sdmodel_id)) {
              hsSDModelIDMetamorCash.Add(sdmodel_id);
              CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
              smi.sdmodel_id = sdmodel_id;
              CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDPreload, smi);
              while (!cmdtag.fin) {
                yield return 0;
              }
              //Preloadしただけならメッシュごと読み込む、この行がないとsdmodel_idののnoishow_00がPlayerのmodel_00の下でヒエラルキー記録される
              smi = new CModelHolder.SDModelInfo();
              smi.sdmodel_id = sdmodel_id;
              CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDDestPool, smi);
            }
          }
        }
      }
    }
    // Called between the enemy and player loads.
    if (halfway_func != null) {
      halfway_func();
    }
    //
    ja0 = btldat["deck"].Obj["charas"].Array;
    // From here ja0 holds the player deck; characters missing a chara or persona id are skipped.
    for (int ii = 0; ii < ja0.Length; ii++) {
      int posno = (int)ja0[ii].Obj.GetNumber("position");
      string posid = "P" + posno;
      string mst_chara_id = ja0[ii].Obj.GetString("mst_chara_id");
      string mst_persona_id = ja0[ii].Obj.GetString("mst_persona_id");
      string mst_persona_id_4c = BoosterDeck.GetCostumePersonaIDFromCharaData(ja0[ii].Obj);
      //
      if (string.IsNullOrEmpty(mst_chara_id)) {
        continue;
      }
      if (string.IsNullOrEmpty(mst_persona_id)) {
        continue;
      }
      // Only positions not yet cast are loaded, so players kept from the previous wave are not
      // reloaded.
      if (!ADVCmds.castDic.ContainsKey( posid)) {
        yield return StartCoroutine(LoadCharaCor(mst_chara_id, posid, mst_persona_id_4c, multiInstance));
        spnameDic.Add(posid, ParamWatcher.GetShortName(mst_chara_id));
        posid2Dat.Add(posid, ja0[ii].Obj);
      }
      //
      //sdmodel_id格納
      string sd0 =null;
      string sd1 = null;
      // The costume persona id is saved and restored at the end of the iteration, because the
      // monolith case overwrites it for the SD lookup.
      string cos_persona_id_org = mst_persona_id_4c;
      //モノコード
      if (isMonolithCode && posno == 4) {
        mst_persona_id_4c = PersonalityInfo.GetMonolithCardId(mst_chara_id, mst_persona_id);
      }
      //
      MstCostume costSet = ParamWatcher.GetCostumeSetFromPersonalID(mst_persona_id_4c);
      if (costSet != null) {
        sd0 = costSet.sdmodel_id;
      }
      costSet = ParamWatcher.GetMetamorCostumeSetFromPersonalID(mst_persona_id);
      if (costSet != null) {
        sd1 = costSet.sdmodel_id;
      }
      // The player's costume SD model is preloaded if the holder lacks it and is recorded so wave
      // changes keep it.
      if (!string.IsNullOrEmpty(sd0)) {
        if (!CModelHolder.s_inst.IsExistSD(sd0)) {
          CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
          smi.sdmodel_id = sd0;
           CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDPreload, smi);
            while (!cmdtag.fin) {
              yield return 0;
            }
        }
        hsSDModelIDPlayer.Add(sd0);
        hsSDModelIDMetamorCash.Add(sd0);
      }
      // The player's metamor SD model is preloaded once per battle and pooled straight away.
      if (!string.IsNullOrEmpty(sd1) && !hsSDModelIDMetamorCash.Contains(sd1)) {
        hsSDModelIDMetamorCash.Add(sd1);
        CModelHolder.SDModelInfo smi = new CModelHolder.SDModelInfo();
        smi.sdmodel_id = sd1;
        CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDPreload, smi);
        while (!cmdtag.fin) {
          yield return 0;
        }
        //Preloadしただけならメッシュごと読み込む、この行がないとsdmodel_idののnoishow_00がPlayerのmodel_00の下でヒエラルキー記録される
        smi = new CModelHolder.SDModelInfo();
        smi.sdmodel_id = sd1;
        CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.SDDestPool, smi);
      }
      mst_persona_id_4c = cos_persona_id_org;
    }
    // Frees draw calls and unused assets left over from the models removed above.
    UIDrawCall.ReleaseInactive();
    Resources.UnloadUnusedAssets();
    //
    curStg = stg;
    // curStg now names the loaded wave, so a later DeleteEnemys removes this wave's models.
    end_func();
  }
  //
  System.Collections.IEnumerator LoadCharaCor(string cid, string name, string persona_id, bool multiInstance) {
    yield return 0;
    // Writes the shared ch_* fields; GetAlias reads ch_talkAnimatorCtrl and ch_blendShape, so it
    // must run before another load overwrites them.
    ParamWatcher.GetModelNameFromPersonalID(persona_id, out ch_modelId, out ch_animatorCtrl, out ch_talkAnimatorCtrl, out ch_blendShape, out ch_modulateCol);
    //ロード
    if (string.IsNullOrEmpty(ch_modelId)) {
      // A persona without a model id registers nothing at this position.
      yield break;
    }
    CModelHolder.CharModelInfo cmi = new CModelHolder.CharModelInfo();
    cmi.model = ch_modelId;
    cmi.talkAnim = ch_talkAnimatorCtrl;
    cmi.blendShape = ch_blendShape;
    {
      // An alias reuses the earlier GameObject and skips the Load command.
      if (!GetAlias(cmi, name)) {
        CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Load, cmi);
        while (!cmdtag.fin) {
          yield return 0;
        }
      }
    }
    // Only real models get a "name_move" holder under charInstPos; DeleteChar later destroys that
    // holder through the model's parent.
    if (!cmi.alias) {
      ADVMovePos2 amp = new GameObject(name + "_move").AddComponent<ADVMovePos2>();
      amp.transform.parent = charInstPos;
      amp.transform.localPosition = Vector3.zero;
      amp.transform.localRotation = Quaternion.identity;
      GameObject go = cmi.go;
      go.name = name;
      amp.SetChara(go);
      // The model's CAD is set to the persona's cad_id, and that id is kept as the default that
      // end restores.
      CADSetlist cadset = go.GetComponent<CADSetlist>();
      if(cadset != null)
      {
        JSONObject pjo = ParamWatcher.GetPersonality(persona_id);
        string cadid;
        pjo.TryGetString("cad_id", out cadid);
        cadset.Set(cadid);
        cadset.defaultid = cadid;
      }
    }
    // Replacing a cast entry sends the old model to Dest first.
    if (ADVCmds.castDic.ContainsKey(name)) {
      
      CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, ADVCmds.castDic[name]);
      ADVCmds.castDic[name] = cmi;
    }
    else {
      ADVCmds.castDic.Add(name, cmi);
    }
    //
    if (!string.IsNullOrEmpty(ch_modulateCol)) {
      // The modulate colour is stored per position; setpos and cut-ins apply it, with "255 255
      // 255" when none is stored.
      if (ADVCmds.dicChangeColor.ContainsKey(name)) {
        ADVCmds.dicChangeColor[name] = ch_modulateCol;
      }
      else {
        ADVCmds.dicChangeColor.Add(name, ch_modulateCol);
      }
    }
  }
  //ローカル内で同じモデル、アニメーションならエイリアスにする
  bool GetAlias(CModelHolder.CharModelInfo cmi, string name) {
    // Players (ids starting with 'P') and enemies keep separate tables. The first model for a key
    // is recorded and returns false so it gets loaded; later ones copy its GameObject and are
    // flagged used and alias.
    string key = cmi.model + ch_talkAnimatorCtrl + ch_blendShape;
    if (name[0] == 'P') {   //native
      if (!dicPlayersModel.ContainsKey(key)) {
        dicPlayersModel.Add(key, cmi);
        return false;
      }
      else {
        CModelHolder.CharModelInfo olddat = dicPlayersModel[key];
        cmi.go = olddat.go;
        cmi.used = true;
        cmi.alias = true;
        return true;
      }
    }
    else {                //enemy
      if (!dicEnemysModel.ContainsKey(key)) {
        dicEnemysModel.Add(key, cmi);
        return false;
      }
      else {
        CModelHolder.CharModelInfo olddat = dicEnemysModel[key];
        cmi.go = olddat.go;
        cmi.used = true;
        cmi.alias = true;
        return true;
      }
    }
  }
  System.Collections.IEnumerator LoadCharaCor_Exist(string cid, string name, string persona_id, Action<bool> act, bool multiInstance) {
    yield return 0;
    ParamWatcher.GetModelNameFromPersonalID(persona_id, out ch_modelId, out ch_animatorCtrl, out ch_talkAnimatorCtrl, out ch_blendShape, out ch_modulateCol);
    //ロード
    if (string.IsNullOrEmpty(ch_modelId)) {
      yield break;
    }
    CModelHolder.CharModelInfo cmi = new CModelHolder.CharModelInfo();
    cmi.model = ch_modelId;
    cmi.talkAnim = ch_talkAnimatorCtrl;
    cmi.blendShape = ch_blendShape;
    // Same steps as LoadCharaCor, but a model not already held reports false and loads nothing;
    // act is not called when the persona has no model id.
    if (!CModelHolder.s_inst.IsExist(cmi)) {
      act(false);
      yield break;
    }
    {
      if (!GetAlias(cmi, name)) {
        CModelHolder.CmdTag cmdtag = CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Load, cmi);
        while (!cmdtag.fin) {
          yield return 0;
        }
      }
    }
    if (!cmi.alias) {
      ADVMovePos2 amp = new GameObject(name + "_move").AddComponent<ADVMovePos2>();
      amp.transform.parent = charInstPos;
      amp.transform.localPosition = Vector3.zero;
      amp.transform.localRotation = Quaternion.identity;
      GameObject go = cmi.go;
      go.name = name;
      amp.SetChara(go);
      CADSetlist cadset = go.GetComponent<CADSetlist>();
      if(cadset != null)
      {
        JSONObject pjo = ParamWatcher.GetPersonality(persona_id);
        string cadid;
        pjo.TryGetString("cad_id", out cadid);
        cadset.Set(cadid);
        cadset.defaultid = cadid;
      }
    }
    if (ADVCmds.castDic.ContainsKey(name)) {
      CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, ADVCmds.castDic[name]);
      ADVCmds.castDic[name] = cmi;
    }
    else {
      ADVCmds.castDic.Add(name, cmi);
    }
    //
    if (!string.IsNullOrEmpty(ch_modulateCol)) {
      if (ADVCmds.dicChangeColor.ContainsKey(name)) {
        ADVCmds.dicChangeColor[name] = ch_modulateCol;
      }
      else {
        ADVCmds.dicChangeColor.Add(name, ch_modulateCol);
      }
    }
    //
    act(true);
  }
  //シーン描画終了時の呼び出し
  public void DeleteCharAll(bool fl) {
    // Removes every player position of the "deck" entry, then the current wave's enemies.
    JSONArray ja = btldat["deck"].Obj["charas"].Array;
    //キャラモデル削除ループ
    for (int ii = 0; ii < ja.Length; ii++) {
      string posid = "P" + (int)ja[ii].Obj.GetNumber("position");
      DeleteChar(posid);
    }
    DeleteEnemys();
  }
  //
  JSONObject GetDeck(int stg, bool multiDeck) {
    // Falls back to the "deck" entry; with multiDeck, the first deck whose deck_num matches
    // BattleInfo2.GetMultiDeckNo(stg) is used.
    JSONObject deck = btldat["deck"].Obj;
    //
    if (multiDeck) {
      JSONArray decks = btldat["decks"].Array;
      int deck_no = BattleInfo2.GetMultiDeckNo(stg);
      for (int ii = 0; ii < decks.Length; ii++) {
        if (deck_no == (int)decks[ii].Obj.GetNumber("deck_num")) {
          deck = decks[ii].Obj;
          break;
        }
      }
    }
    return deck;
  }
  JSONArray GetCharaArray(int stg, bool multiDeck) {
    JSONObject deck = GetDeck(stg, multiDeck);
    JSONArray  ja = null;
    //
    if (deck != null) {
      ja = deck["charas"].Array;
    }
    return ja;
  }
  //
  JSONArray GetEnemyArray(int stg) {
    // Returns the enemies of the wave whose id equals stg, or null if none matches.
    JSONArray ja0 = btldat["stage"].Obj["wave"].Array;
    //
    for (int ii=0, iiE=ja0.Length; ii<iiE; ii++) {
      if (stg == (int)ja0[ii].Obj.GetNumber("id")) {
        return ja0[ii].Obj["enemy"].Array;
      }
    }
    return null;
  }
  //
  public void DeleteEnemys() {
    // Does nothing when no wave is loaded; otherwise it removes the special-magic enemies
    // (use_sp_rate is not checked) and marks no wave loaded.
    if (curStg == -1) {
      return;
    }
    JSONArray ja0 = GetEnemyArray(curStg);
    for (int ii = 0;ii < ja0.Length; ii++) {
      if (ParamWatcher.haveSpecialMagic(ja0[ii].Obj.GetString("persona_id")) == false) {
        continue;
      }
      string posid = "W" + curStg + "E" + (int)ja0[ii].Obj.GetNumber("position");
      DeleteChar(posid);
    }
    curStg = -1;
  }
  //
  //キャラクターのポジション削除
  public void DeleteChar(string posid) {
    // Name and data entries are cleared even when no model is cast at the position.
    if (spnameDic.ContainsKey(posid)) {
      spnameDic.Remove(posid);
    }
    if (posid2Dat.ContainsKey(posid)) {
      posid2Dat.Remove(posid);
    }
    CModelHolder.CharModelInfo cmi;
    if (!ADVCmds.castDic.TryGetValue(posid, out cmi)) {
      return;
    }
    ADVCmds.castDic.Remove(posid);
    //
    if (!cmi.alias) {
      GameObject parentGO = cmi.go.transform.parent.gameObject;
      //
      CModelHolder.s_inst.SetActive(cmi.go, false);
      UnityEngine.Object.Destroy(parentGO);
      CModelHolder.s_inst.CmdEntry(CModelHolder.Cmd.Dest, cmi);
    }
  }
  //位置の設定
  bool CmdFunc_SetPosBtl() {
    // Takes "posid", or "name" when posid is absent; an empty or uncast id fails the script
    // callback.
    string posid;
    if (jsonCmd.ContainsKey("posid")) {
      jsonCmd.TryGetString("posid", out posid);
    }
    else {
      jsonCmd.TryGetString("name", out posid);
    }
    if (string.IsNullOrEmpty(posid)) {
      ExecJSCallBackFalse();
      return true;
    }
    if (!castDic.ContainsKey(posid)) {
      _Log(posid + " is not found");
      ExecJSCallBackFalse();
      return true;
    }
    GameObject go = castDic[posid].go;
    // During an interval skill, an enemy ('W') in PVP or marked flipped by its CharCtrl2 moves
    // with all children to layer 15, which only pvpFlipCam renders.
    if (inIntervalSkill && posid[0] == 'W') {       //敵
      bool flip = inPVP;
      if (!flip) {
        CharCtrl2 chctrl = BattleCtrl2.s_inst.GetCharacterByPosId(posid);
        if (chctrl != null) {
          flip = chctrl.GetFlipFlag();
        }
      }
      if (flip) {
        Transform[] tfs = go.GetComponentsInChildren<Transform>();
        foreach (Transform tf in tfs) {
          tf.gameObject.layer = 15;     //PVPFlip
        }
      }
    }
    // Applies the stored modulate colour, white when none is stored.
    CharaColor ccol = go.GetComponent<CharaColor>();
    if (ccol != null) {
      string col;
      if (!dicChangeColor.TryGetValue(posid, out col)) {
        col = "255 255 255";
      }
      ccol.CharaColor_Set(col);
    }
    //
    CmdFunc_SetPos();
    return true;
  }
  //カメラの設定
  protected bool CmdFunc_CameraBtl() {
    // Restores and unflips the previous camera before the base command picks a new curCam.
    if (camDepthBack != 200 && curCam != null) {
      curCam.depth = camDepthBack;
      camDepthBack = 200;
    }
    if (curCam != null) {
      CamFlip camflip = curCam.gameObject.GetComponent<CamFlip>();
      if (camflip != null) {
        UnityEngine.Object.Destroy(camflip);
      }
    }
    //
    CmdFunc_Camera();
    if (curCam != null) {
      // The old depth is saved and the camera raised to 53; clearing bit 0 removes the Default
      // layer from its culling mask.
      camDepthBack = (int) curCam.depth;
      curCam.depth = 53;
      curCam.cullingMask = curCam.cullingMask & ~1;
      // flip is set by StartSPMagic and cleared in end's deferred step.
      if (flip) {
        CamFlip camflip = curCam.gameObject.AddComponent<CamFlip>();
        camflip.flip = true;
      }
      else {
        CamFlip camflip = curCam.gameObject.GetComponent<CamFlip>();
        if (camflip != null) {
          UnityEngine.Object.Destroy(camflip);
        }
      }
    }
    if (curCam != null) {
      // The helper copies the camera, renders only layer 15 and sits one depth higher, e.g. 54
      // over 53, so flipped enemies draw on top.
      pvpFlipCam.CopyFrom(curCam);
      pvpFlipCam.cullingMask = 1 << 15;     //PVPFlip

      pvpFlipCam.depth = curCam.depth + 1;
      pvpFlipCam.enabled = true;
    }
    else {
      pvpFlipCam.enabled = false;
    }
    return true;
  }
  //キャプチャ
  bool CmdFunc_Capture() {
    // Ignored while a capture is held or effects are skipped; otherwise the script waits one poll
    // while CorCapture runs at end of frame.
    if (capture_fl) {
      return true;
    }
    if (b_skipSPMagic) {
      return true;
    }
    //
    StartCoroutine(CorCapture(true));
    waitFunc = ()=> {
      return false;
    };
    return false;
  }
  System.Collections.IEnumerator CorCapture(bool fl) {
    // We should only read the screen after all rendering is complete
    yield return new WaitForEndOfFrame();
    //
    if (fl) {
      // With fl true, every enabled camera not tagged "CaptCam" is switched off and remembered so
      // the frozen frame replaces the live scene.
      foreach (Camera cam in Camera.allCameras) {
        if (cam.enabled && cam.tag != "CaptCam") {
          cam.enabled = false;
          lstCam.Add(cam);
        }
      }
    }
    //
    CreateCapTex();
    // Reads the finished frame into the lower-left of the texture; the uvRect set in CreateCapTex
    // crops to it.
    tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
    tex.Apply(false, false);
    //
    uiTex0.mainTexture = tex;
    uiTex0.width = 1136;
    uiTex0.height = (int)((Screen.height * (1136f/Screen.width))+0.5f);
    uiTex0.color = new Color(0.35f,0.35f,0.35f,1f);
    capCam[0].enabled = true;
    //
    uiTex1.mainTexture = tex;
    uiTex1.width  = uiTex0.width;
    uiTex1.height = uiTex0.height;
    uiTex1.color = new Color(1f,1f,1f,1f);
    capCam[1].enabled = true;
    //
    capture_fl = true;
    // The SD background is paused while the frozen frame is shown.
    bSDBGStop_cap = true;
    UpdateSDBGStop();
  }
  //
  bool CmdFunc_EndCapture() {
    // In skip mode only the dim overlay is hidden.
    if (b_skipSPMagic == true) {
      capCam[0].enabled = false;
      return true;
    }
    //
    foreach (Camera cam in lstCam) {
      // Cameras may have been destroyed since the capture, so null entries are skipped.
      if (cam != null) {
        cam.enabled = true;
      }
    }
    lstCam.Clear();
    capCam[0].enabled = false;
    capCam[1].enabled = false;
    //
    capture_fl = false;
    bSDBGStop_cap = false;
    UpdateSDBGStop();
    return false;
  }
  //
  bool CmdFunc_FadeInCapt() {
    // Skip mode shows the black overlay instead of fading.
    if (b_skipSPMagic) {
      capCam[0].enabled = true;
      return true;
    }
    //
    if (fadestate != 0) {
      return true;
    }
    float duration = 0.5f;
    double dnum;
    // "frame" counts 30 fps frames: 15 frames give 15 * 0.0333 = 0.5 s.
    if (jsonCmd.TryGetNumber("frame", out dnum)) {
      duration = (float)dnum * 0.033333335f;
    }
    fadestate = 1;
    fadeCaptCtrl.Play(1, duration, null);
    return false;
  }
  bool CmdFunc_FadeOutCapt() {
    if (b_skipSPMagic) {
      capCam[0].enabled = false;
      return true;
    }
    // Fade-out needs a finished fade-in (state 2); otherwise the command continues at once.
    if (fadestate != 2) {
      return true;
    }
    // Special-attack mode uses a 0.25 s default instead of 0.5 s.
    float duration = spMagicMode ? 0.25f : 0.5f;
    double dnum;
    if (jsonCmd.TryGetNumber("frame", out dnum)) {
      duration = (float)dnum * 0.033333335f;
    }
    // Normal case plays the fade-out and waits until CBFadeIO returns fadestate to 0.
    if (spMagicMode == false) {
      fadestate = 3;
      fadeCaptCtrl.Play(2, duration, null);
      waitFunc = () => {
        return fadestate != 0;
      };
    }
    else {
      // Special-attack case grabs a new frame without switching cameras off again, then the wait
      // step tears the scene down and fades.
      StartCoroutine(CorCapture(false));
      waitFunc = ()=> {
        if (curCam != null) {
          if (camDepthBack != 200) {
            curCam.depth = camDepthBack;
            camDepthBack = 200;
          }
          curCam.enabled = false;
          curCam = null;
          pvpFlipCam.enabled = false;
        }
        foreach (KeyValuePair<string, CModelHolder.CharModelInfo> kvp in castDic) {
          // Models moved out of their holder during the attack are put back under charInstPos with
          // identity transforms.
          if (kvp.Value.go.transform.parent.parent != charInstPos) {
            kvp.Value.go.transform.parent.parent = charInstPos;
            kvp.Value.go.transform.parent.localPosition = Vector3.zero;
            kvp.Value.go.transform.parent.localRotation = Quaternion.identity;
            kvp.Value.go.transform.parent.localScale = Vector3.one;
          }
        }
        //
        textWinTwCtrl.Play(0, null);
        textDispWin.Clear();
        guideWinTwCtrl.Play(0, null);
        GuideWin.s_inst.winText.Clear();
        //
        skillLabel.Init();
        //
        foreach (Camera cam in lstCam) {
          if (cam != null) {
            cam.enabled = true;
          }
        }
        lstCam.Clear();
        // Live cameras are back on and the dim layer hidden, so only the fading uiTex1 covers the
        // scene.
        capCam[0].enabled = false;
        //
        fadestate = 1;
        fadeCaptCtrl.Play(1, duration, null);
        // Chained wait: holds until the fade-in reaches state 2, then hides the copy and releases
        // the capture and background stop.
        waitFunc = () => {
          if (fadestate != 2) {
            return true;
          }
          capCam[1].enabled = false;
        
          capture_fl = false;
          bSDBGStop_cap = false;
          UpdateSDBGStop();
          fadestate = 0;
          return false;
        };
        return true;
      };
    }
    return false;
  }
  
  public void CBFadeIO() {
    // Called when a capture fade completes: fade-in 1 becomes 2 and fade-out 3 becomes 0; other
    // states are left alone.
    if (fadestate == 1) {
      fadestate = 2;
    }
    else if (fadestate == 3) {
      fadestate = 0;
    }
  }
  //
  //Capt背景表示・非表示
  bool CmdFunc_DispCaptBG() {
    bool fl = true;
    // "on" defaults to true, so the bare command shows the backdrop.
    if (!jsonCmd.TryGetBoolean("on", out fl)) {
      fl = true;
    }
    uiTex0.enabled = fl;
    return true;
  }
  //
  //
  //
  bool CmdFunc_End() {
    // Stops the watch that the Start* methods turned on.
    TOWatch(false);
    if (curCam != null) {
      if (camDepthBack != 200) {
        curCam.depth = camDepthBack;
        camDepthBack = 200;
      }
      CamFlip camflip = curCam.gameObject.GetComponent<CamFlip>();
      if (camflip != null) {
        UnityEngine.Object.Destroy(camflip);
      }
      curCam.enabled = false;
      curCam = null;
      pvpFlipCam.enabled = false;
    }
    //
    foreach (KeyValuePair<string, CModelHolder.CharModelInfo> kvp in castDic) {
      // Models parented away from their holder are returned to charInstPos, except those sitting
      // in the holder's pool; models on layer 15 go back to layer 8.
      if (kvp.Value.go.transform.parent.parent != charInstPos) {
        if (kvp.Value.go.transform.parent == CModelHolder.s_inst.pool) {
          continue;
        }
        kvp.Value.go.transform.parent.parent = charInstPos;
        kvp.Value.go.transform.parent.localPosition = Vector3.zero;
        kvp.Value.go.transform.parent.localRotation = Quaternion.identity;
        kvp.Value.go.transform.parent.localScale = Vector3.one;
        //PVPFlip
        if (kvp.Value.go.layer == 15) {
          Transform[] tfs = kvp.Value.go.GetComponentsInChildren<Transform>();
          foreach (Transform tf in tfs) {
            tf.gameObject.layer = 8;    //char layer
          }
        }
      }
      //
      CADSetlist cadset = kvp.Value.go.GetComponent<CADSetlist>();
      // Resets the CAD when a script changed it from the default set at load time.
      if(cadset != null)
      {
        if(cadset.curid != cadset.defaultid)
        {
          cadset.Reset();
        }
      }
    }
    textWinTwCtrl.Play(0, null);
    textDispWin.Clear();
    guideWinTwCtrl.Play(0, null);
    GuideWin.s_inst.winText.Clear();
    // The deferred step re-enables cameras, releases the capture, removes the special-attack
    // CamFlips, and calls endAct once with the stored result or an empty object before clearing
    // both.
    waitFunc = ()=> {
      foreach (Camera cam in lstCam) {
        if (cam != null) {
          cam.enabled = true;
        }
      }
      lstCam.Clear();
      capCam[0].enabled = false;
      capCam[1].enabled = false;
      capture_fl = false;
      bSDBGStop_cap = false;
      UpdateSDBGStop();
      fadestate = 0;
      //PVPFlip
      if (flip) {
        Destroy(ldAsCam.GetComponent<CamFlip>());
        Destroy(exBgCam.GetComponent<CamFlip>());
        flip = false;
      }
      //
      if (endAct != null) {
        if (inIntervalSkill) {
          inIntervalSkill = false;
        }
        if (jo_RetResult == null) {
          endAct(new JSONObject());
        }
        else {
          endAct(jo_RetResult);
          jo_RetResult = null;
        }
        endAct = null;
      }
      return false;
    };
    // These clean-ups run at once when end executes, before the deferred step.
    skillLabel.Init();
    //
    EffectDest();
    CASeqMan.DestSeq();
    // Undoes StartSPMagic: the backdrop shows again and capCam[0] clears depth only.
    if (spMagicMode) {
      spMagicMode = false;
      //
      uiTex0.enabled = true;
      capCam[0].clearFlags = CameraClearFlags.Depth;
      spMagicMode = false;
    }
    foreach (GameObject go in specialBG) {
      go.SetActive(false);
    }
    if (dicExGO != null) {
      foreach (KeyValuePair<string, GameObject> kvp in dicExGO) {
        if (kvp.Value != null) {
          GameObject.Destroy(kvp.Value);
        }
      }
      dicExGO.Clear();
    }
    // Draw calls and unused assets are released only when something was loaded.
    if (dicExAsset != null && dicExAsset.Count != 0) {
      foreach (KeyValuePair<string, UnityEngine.Object> kvp in dicExAsset) {
        if (kvp.Value != null) {
          GameObject.DestroyImmediate(kvp.Value, true);
        }
      }
      dicExAsset.Clear();
      //
      UIDrawCall.ReleaseInactive();
      //
      Resources.UnloadUnusedAssets();
    }
    exDepth = 0;
    //
    foreach (KeyValuePair<string, GameObject> kvp in dic2DP) {
      // 2D parts created by the base commands are destroyed as well.
      UnityEngine.Object.Destroy(kvp.Value);
    }
    dic2DP.Clear();
    forcused2DP = null;
    //
    return false;
  }
  //
  //テキスト
  bool CmdFunc_TextBTL() {
    // Stops the previous speaker's mouth animation before a new line.
    if (talkGO != null) {
      talkGO.SendMessage("FacialMouthStop", SendMessageOptions.DontRequireReceiver);
      talkGO = null;
    }
    string nameStr = string.Empty;
    string tmp;
    //アイコン
    if (jsonCmd.TryGetString("icon", out tmp)) {
      // "icon" names the speaker by id: the short name, else the name in spnameDic.
      CModelHolder.CharModelInfo cmi;
      if (castDic.TryGetValue(tmp, out cmi)) {
        talkGO = cmi.go;
      }
      nameStr = ParamWatcher.GetShortName(tmp);
      if (string.IsNullOrEmpty(nameStr)) {
        spnameDic.TryGetValue(tmp, out nameStr);
      }
    }
    //名前
    if (jsonCmd.TryGetString("posid", out tmp)) {
      // "posid" sets the speaker model and takes the name from spnameDic, replacing any name from
      // icon.
      CModelHolder.CharModelInfo cmi;
      if (castDic.TryGetValue(tmp, out cmi)) {
        talkGO = cmi.go;
      }
      spnameDic.TryGetValue(tmp, out nameStr);
    }
    //
    if (jsonCmd.ContainsKey("nameStr")) {
      // An explicit "nameStr" overrides both.
      nameStr = jsonCmd.GetString("nameStr");
    }
    labelNameArea.text = nameStr;
    // Kept so sel2 and sel2A can reuse the last speaker name.
    name_str0 = nameStr;
    //テキスト本体
    JSONValue vals;
    // "str" may be a string or an array of strings; anything else fails the script callback.
    if (!jsonCmd.TryGetValue("str", out vals)) {
      ExecJSCallBackFalse();
      return true;
    }
    if (vals.Type == JSONValueType.String) {
      textFuncWin.SetText(vals.Str);
    }
    else if (vals.Type == JSONValueType.Array) {
      List<object> lst = new List<object>();
      for (int ii = 0; ii < vals.Array.Length; ii++) {
        lst.Add(vals.Array[ii].Str);
      }
      textFuncWin.SetText(lst);
    }
    else {
      ExecJSCallBackFalse();
      return true;
    }
    textDispWin.Clear();
    // A line with voice stops the previous dialog voice and streams the new one.
    if (!string.IsNullOrEmpty(textFuncWin.voicefn)) {
      if (!string.IsNullOrEmpty(seidDialog)) {
        SEADMan.Stop(seidDialog);
      }
      seidDialog = SEADMan.Play(textFuncWin.voicefn, SEADMan.PlayOpt.Streaming, SEADMan.soundType.ETC);
    }
    textFuncWin.TextOut(false, false);
    //
    if (talkGO != null) {
      // Mouth movement lasts the character count times lipTimePC.
      talkGO.SendMessage("FacialMouth", textFuncWin.CountChar() * lipTimePC, SendMessageOptions.DontRequireReceiver);
    }
    //
    textDispWin.CreateUILabels(textFuncWin.lineLst);
    ADVTextFunc.ClearLineLst(textFuncWin.lineLst);

    return true;
  }
  
  //戦闘シーン処理
  
  bool CmdFunc_SendBattleData() {
    // Replies to the script with the full battle data.
    writer2.Add("data", btldat);
    return true;
  }
  //
  bool CmdFunc_DispMagicListS() {
    bool wait;
    jsonCmd.TryGetBoolean("wait", out wait);
    double frame;
    jsonCmd.TryGetNumber("frame", out frame);
    // With wait, the outer step swaps itself for one that ends, so the script waits one extra
    // poll; without it, the first poll ends the wait.
    if (wait) {
      waitFunc = ()=> {
        waitFunc = ()=>{
          return false;
        };
        return true;
      };
    }
    else {
      waitFunc = ()=> {
        return false;
      };
    }
    return false;
  }
  //
  bool CmdFunc_DispMagicList() {
    bool wait;
    jsonCmd.TryGetBoolean("wait", out wait);
    if (wait) {
      waitFunc = ()=>{
        waitFunc = ()=>{
          return false;
        };
        return true;
      };
    }
    else {
      waitFunc = ()=> {
        return false;
      };
    }
    return false;
  }
  //
  bool CmdFunc_SelectMagicList() {
    bool wait;
    jsonCmd.TryGetBoolean("wait", out wait);
    // With wait the script pauses one poll; without it the command continues at once.
    if (wait) {
      waitFunc = ()=>{
        return false;
      };
        return false;
    }
    else {
      return true;
    }
  }
  //
  bool CmdFunc_UndispMagicList() {
    bool wait;
    jsonCmd.TryGetBoolean("wait", out wait);
    if (wait) {
      waitFunc = ()=>{
        return false;
      };
      return false;
    }
    else {
      return true;
    }
  }
  //
  bool CmdFunc_DispSpMoveLabel() {
    // Accepted and ignored, so scripts using these commands continue.
    return true;
  }
  bool CmdFunc_UndispSpMoveLabel() {
    return true;
  }
  bool CmdFunc_DispSpMoveBtn() {
    return true;
  }
  bool CmdFunc_UndispSpMoveBtn() {
    return true;
  }
  bool CmdFunc_PlaySpMove() {
    // Plays the special magic sequence of "posid" on its cast model and waits while CASeqMan runs;
    // a missing id, sequence or model continues at once.
    EffectDest();
    CASequence seq = null;
    string posid;
    //
    if (!jsonCmd.TryGetString("posid", out posid)) {
      return true;
    }
    if (BattleCtrl2.s_inst != null) {
      seq = BattleCtrl2.GetSpecialMagicSeq(posid);
    }
    if (seq == null) {
      return true;
    }
    CModelHolder.CharModelInfo cmi;
    if (!ADVCmds.castDic.TryGetValue(posid, out cmi)) {
      return true;
    }
    CASeqMan.StartAction2(seq, cmi.go, false, false);
    waitFunc = ()=> {
      return CASeqMan.IsExec();
    };
    return false;
  }
  bool CmdFunc_DispSkillName() {
    // side is 1 only for "R"; any other value or none means left.
    int side = 0;   //0-left, 1-right
    string stmp;
    if (jsonCmd.TryGetString("side", out stmp)) {
      side = stmp == "R" ? 1 : 0;
    }
    string skillname, skillinfo;
    jsonCmd.TryGetString("name", out skillname);
    jsonCmd.TryGetString("info", out skillinfo);
    skillLabel.SetData(side, skillinfo, skillname);
    bool fl;
    jsonCmd.TryGetBoolean("wait", out fl);
    // With wait, the script holds until the In animation's callback clears execfl.
    if (fl) {
      bool execfl = true;
      skillLabel.Action(ADVBtlSkillLabel.ActID.In, side, ()=> {execfl = false;});
      waitFunc = ()=> {
        return execfl;
      };
      return false;
    }
    else {
      skillLabel.Action(ADVBtlSkillLabel.ActID.In, side, null);
    }
    return true;
  }
  bool CmdFunc_UndispSkillName() {
    int side = 0;   //0-left, 1-right
    string stmp;
    if(jsonCmd.TryGetString("side", out stmp)) {
      side = stmp == "R" ? 1 : 0;
    }
    bool fl;
    jsonCmd.TryGetBoolean("wait", out fl);
    if (fl) {
      bool execfl = true;
      // Same wait pattern for the Out animation.
      skillLabel.Action(ADVBtlSkillLabel.ActID.Out, side, ()=> {execfl = false;});
      waitFunc = ()=> {
        return execfl;
      };
      return false;
    }
    else {
      skillLabel.Action(ADVBtlSkillLabel.ActID.Out, side, null);
    }
    return true;
  }
  //戦闘結果をセット
  bool CmdFunc_SetStrRetResult() {
    // Stores a copy of "data" for end to pass to endAct.
    JSONObject jo;
    jsonCmd.TryGetObject("data", out jo);
    jo_RetResult = new JSONObject(jo);
    return true;
  }
  //戦闘結果をゲームへ送る
  bool CmdFunc_SendBtlResult() {
    writer2.Add("data", btlresultdat);
    return true;
  }
  //攻防選択の終了
  bool CmdFunc_ReturnTarget() {
    // Passes a copy of the whole command to endAct; endAct stays set.
    if (endAct != null) {
      endAct(new JSONObject(jsonCmd));
    }
    return true;
  }
  //
  bool CmdFunc_DispReward() {
    // Accepted and ignored.
    return true;
  }
  //フレンド申請
  bool CmdFunc_FrendRequest() {
    return true;
  }
  //カード表示
  bool CmdFunc_CardIn() {
    string name;
    // Reached through dispCard; the script waits until the card is built, then the element type is
    // set and the card moved to the origin.
    if (!jsonCmd.TryGetString("name", out name)) {
      ExecJSCallBackFalse();
      return true;
    }
    bool fl = true;
    StartCoroutine(CardInit(name, 0, 1, 0, ()=> {
      card3.SetElementType(name, false);
      card3.gameObject.transform.localPosition = Vector3.zero;
      fl = false;
    }));
    waitFunc = ()=> {
      return fl;
    };
    return false;
  }
  System.Collections.IEnumerator CardInit(string persona_id, int speed, int level, int power, Action act) {
    // Speed comes from the master default and power from GetPersonaBoost at the given level.
    JSONObject jo = ParamWatcher.mst_persona_array.GetJsonObject(persona_id);
    int spd = (int)jo.GetNumber("spd_default");
    int pwr = ParamWatcher.GetPersonaBoost(persona_id, level);
    yield return StartCoroutine(card3.InitSync2(persona_id, spd, level, pwr, -1, Card.ThumbTypeClass.ThumbType.FULL));
    act();
  }
  //カード消去
  bool CmdFunc_CardOut() {
    // Hides the card by moving it 10000 units up, out of view.
    card3.gameObject.transform.localPosition = new Vector3(0f, 10000f, 0f);
    return false;
  }
  //
  bool CmdFunc_DispCard() {
    return CmdFunc_CardIn();
  }
  bool CmdFunc_UndispCard() {
    card3.gameObject.transform.localPosition = new Vector3(0f, 10000f, 0f);
    return true;
  }
  //カード位置の設定
  bool CmdFunc_SetCardPos() {
    // Starts from the current transform; "x" and "y" replace single coordinates and "trans" is
    // applied through GetTrans afterwards.
    Vector3 pos    = card3_top.transform.localPosition;
    Quaternion rot = card3_top.transform.localRotation;
    Vector3 scale  = card3_top.transform.localScale;
    double dnum;
    if (jsonCmd.TryGetNumber("x", out dnum)) {
      pos.x = (float)dnum;
    }
    if (jsonCmd.TryGetNumber("y", out dnum)) {
      pos.y = (float)dnum;
    }
    JSONObject trans;
    if (jsonCmd.TryGetObject("trans", out trans)) {
      GetTrans(trans, ref pos, ref rot, ref scale);
    }
    card3_top.transform.localPosition = pos;
    card3_top.transform.localRotation = rot;
    card3_top.transform.localScale    = scale;
    return true;
  }
  //任務達成
  bool CmdFunc_MissionAccomp() {
    return true;
  }
  //プレイヤー経験値表示
  bool CmdFunc_DispPExp() {
    float time;
    // The meter is filled from btlresultdat, so SetResultData must run first.
    playerLvMeter.SetValue(btlresultdat);
    double dnum;
    if (jsonCmd.TryGetNumber("frame", out dnum)) {
      // frame / 30 gives seconds; the default 1.5 s equals 45 frames.
      time = (float)dnum / 30.0f;
    }
    else {
      time = 1.5f;
    }
    playerLvMeter.gameObject.SetActive(true);
    // The first poll starts the counter; the chained step waits until it stops, then hides the
    // meter.
    waitFunc = ()=> {
      playerLvMeter.StartCounter(time);
      waitFunc = ()=>{
        if (playerLvMeter.IsExec() == false) {
          playerLvMeter.gameObject.SetActive(false);
          return false;
        }
        return true;
      };
      return true;
    };
    return false;
  }
 
  //バトルシーン使用カメラの背景色の設定
  bool CmdFunc_SetBackColor() {
    string colStr;
    // "col" is "#RRGGBB", read as hex pairs from index 1, 3 and 5: "#FF8000" gives 255, 128, 0,
    // i.e. (1, 0.502, 0). Only the backdrop camera changes.
    if (jsonCmd.TryGetString("col", out colStr)) {
      int r = Convert.ToInt32(colStr.Substring(1, 2), 16);
      int g = Convert.ToInt32(colStr.Substring(3, 2), 16);
      int b = Convert.ToInt32(colStr.Substring(5, 2), 16);
      Color col = new Color(r / 255.0f, g / 255.0f, b / 255.0f, 1.0f);
      capCam[0].backgroundColor = col;
    }
    return true;
  }
  //コンティニュー処理
  bool CmdFunc_ContinueSeq() {
    InitContinueSeq();
    // The script waits until ExecContinueSeq reaches phase 999.
    waitFunc = ()=> {
      return ExecContinueSeq();
    };
    return false;
  }
  //
  int contPh;
  int contRet;
  /// <summary>
  /// Answer of the continue flow, sent to the script as "yes".
  /// </summary>
  public bool contFl = false;
  //
  void InitContinueSeq() {
    contPh = 0;
    contFl = false;
  }
  //
  bool ExecContinueSeq() {
    // Continue flow run once per poll; it returns false only in phase 999. Phases with no case
    // (12, 16, 23) keep waiting for a callback to set the next phase.
    switch (contPh) {
    case 0:
      // Phase 0 opens the dialog background.
      MsgDlg.OpenBg();
      contPh ++;
      break;
    case 1:
      {
        // Phase 1 spawns the retry window under the dialog root, keeping its own local transform;
        // answer 0 goes to 10, any other to 15.
        GameObject go = UnityEngine.Object.Instantiate(retryWin) as GameObject;
        //
        BtlRetryWindow con = go.GetComponent<BtlRetryWindow>();
        con.Init((int ret) => {
          if (ret == 0) {
            contPh = 10;
          }
          else {
            contPh = 15;        //remove shop button
          }
        });
        //
        Vector3 vec = go.transform.localPosition;
        Quaternion q = go.transform.localRotation;
        Vector3 sc = go.transform.localScale;
        go.transform.parent = MsgDlg.s_inst.m_core.m_rootObj.transform;
        go.transform.localPosition = vec;
        go.transform.localRotation = q;
        go.transform.localScale = sc;
        //
        contPh ++;
      }
      break;
    case 10:
      // Phase 10 asks "battle_cont_0": answer 0 returns to the retry window, any other ends with
      // contFl false.
      MsgDlg.Open("battle_cont_0", (int ret) => {
        MsgDlg.Close();
        if (ret == 0) {
          contPh = 1;
        }
        else {
          contPh = 999;
        }
      });
      contPh ++;
      break;
    case 15:
      // Phase 15 without enough continue items asks "battle_cont_1": 0 returns to phase 1, other
      // opens the shop through phase 20.
      if (!ParamWatcher.IsUseItemSuffice("continue")) {
        MsgDlg.Open("battle_cont_1", (int ret) => {
          MsgDlg.Close();
          if (ret == 0) {
            contPh = 1;
          }
          else {
            contPh = 20;
          }
        });
        //
        contPh ++;
      }
      else {
        contPh++;
        // With enough items the item is used; an error shows its dialog and returns to phase 1,
        // success sets contFl and ends.
        StartCoroutine(ContinueSA(() => {
          if (epSt != 0) {
            MsgDlgCore.TextData dat = ErrDlg.FindSAErr(epSt);
            ErrDlg.Open(dat, (int ret) => {
              contPh= 1;
            });
          }
          else {
            contFl = true;
            contPh = 999;
          }
        }));
      }
      break;
    case 20:
      // Phases 20 to 22 fade out, hide "DisableInShop" objects, pause the replay, load the Shop
      // scene additively and fade in; the shop's end callback jumps to 25.
      SceneLoader.s_inst.FadeOut(0.2f);
      contPh ++;
      break;
    case 21:
      if (SceneLoader.s_inst.IsFadeExec()) {
        break;
      }
      MsgDlg.CloseBg();
      //
      contGOS = GameObject.FindGameObjectsWithTag("DisableInShop");
      foreach (GameObject go in contGOS) {
        go.SetActive(false);
      }
      //
      ReplayVideo.Pause();
      Shop.s_endAct = (Shop shop)=>{
        contPh = 25;
        goShop = shop.gameObject;
      };
      Shop.s_inpIgnore = true;
      Application.LoadLevelAdditive("Shop");
      SceneLoader.s_inst.FadeIn(0.2f);
      contPh ++;
      break;
    case 22:
      if (SceneLoader.s_inst.IsFadeExec()) {
        break;
      }
      Shop.s_inpIgnore = false;
      contPh ++;
      break;
    case 25:
      // Phases 25 to 27 fade out, destroy the shop, restore the hidden objects and replay, fade
      // in, and return to the retry window.
      SceneLoader.s_inst.FadeOut(0.2f);
      MsgDlg.OpenBg();
      Shop.s_inpIgnore = true;
      contPh ++;
      break;
    case 26:
      if (SceneLoader.s_inst.IsFadeExec()) {
        break;
      }
      Shop.s_inpIgnore = false;
      Destroy(goShop); goShop = null;
      foreach (GameObject go in contGOS) {
        go.SetActive(true);
      }
      contGOS = null;
      SceneLoader.s_inst.FadeIn(0.2f);
      ReplayVideo.Resume();
      contPh ++;
      break;
    case 27:
      if (SceneLoader.s_inst.IsFadeExec()) {
        break;
      }
      contPh = 1;
      break;
    case 999:
      MsgDlg.CloseBg();
      // Reports the final answer to the script.
      writer2.Add("yes", contFl);
      return false;
    }
    return true;
  }
  /// <summary>
  /// Objects hidden while the shop is open, restored in phase 26.
  /// </summary>
  GameObject[] contGOS;
  GameObject   goShop=null;
  //
  System.Collections.IEnumerator ContinueSA(Action act) {
    // Calls the item_use endpoint for "continue"; on status 0 the response refreshes ParamWatcher,
    // and act runs in every case.
    yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.item_use("continue", null, null), EpAct,true));
    if (epSt == 0) {
      ParamWatcher.SetData(epTxt);
    }
    act();
  }
  int epSt;
  string epTxt = string.Empty;
  //挫折処理Start
  //コンティニューテロップ
  bool CmdFunc_TelopContinue() {
    // Spawns the continue telop under the panel with its prefab local transform, plays its
    // effects, tween group 1 and sound, and waits until it is destroyed.
    GameObject go = UnityEngine.Object.Instantiate(telop_continuation) as GameObject;
    //
    Vector3 vec   = go.transform.localPosition;
    Quaternion q  = go.transform.localRotation;
    Vector3 scale = go.transform.localScale;
    go.transform.parent = panel.transform;
    go.transform.localScale    = scale;
    go.transform.localRotation = q;
    go.transform.localPosition  = vec;
    EffectAttach[] eas = go.GetComponentsInChildren<EffectAttach>();
    foreach (EffectAttach ea in eas) {
      ea.Play(false, null);
    }
    TweenCtrl2 dtw = go.GetComponent<TweenCtrl2>();
    dtw.PlayGroup(1);
    SEADMan.Play("bt_continue_again", 0, SEADMan.soundType.ETC);
    //
    goEF = go;
    waitFunc = ()=> {
      return goEF != null;
    };
    return false;
  }
  //ギブアップテロップ
  bool CmdFunc_TelopWithdrawal() {
    // Same as telopContinuation with the withdrawal prefab and sound.
    GameObject go = UnityEngine.Object.Instantiate(telop_withdrawal) as GameObject;
    //
    Vector3 vec   = go.transform.localPosition;
    Quaternion q  = go.transform.localRotation;
    Vector3 scale = go.transform.localScale;
    go.transform.parent = panel.transform;
    go.transform.localScale    = scale;
    go.transform.localRotation = q;
    go.transform.localPosition  = vec;
    EffectAttach[] eas = go.GetComponentsInChildren<EffectAttach>();
    foreach (EffectAttach ea in eas) {
      ea.Play(false, null);
    }
    TweenCtrl2 dtw = go.GetComponent<TweenCtrl2>();
    dtw.PlayGroup(1);
    SEADMan.Play("bt_continue_quit", 0, SEADMan.soundType.ETC);
    //
    goEF = go;
    waitFunc = ()=> {
      return goEF != null;
    };
    return false;
  }
  //背景演出再生
  bool CmdFunc_SpecialBG() {
    bool fl;
    // "on" defaults to false and "type" to 0; type indexes specialBG.
    if (!jsonCmd.TryGetBoolean("on", out fl)) {
      fl = false;
    }
    int type = 0;
    double dtmp;
    if (jsonCmd.TryGetNumber("type", out dtmp)) {
      type = (int)dtmp;
    }
    specialBG[type].SetActive(fl);
    return true;
  }
  //AssetBundleロード
  bool CmdFunc_loadExAsset() {
    string name;
    // Nothing happens without a name or when the asset is already loaded; otherwise the script
    // waits until the download callback stores the asset.
    if (!jsonCmd.TryGetString("name", out name)) {
      return true;
    }
    if (dicExAsset.ContainsKey(name)) {
      return true;
    }
    bool fl = true;
    StartCoroutine(Download(name, (UnityEngine.Object obj)=> {
      dicExAsset.Add(name, obj);
      fl = false;
    }, false));
    //
    waitFunc = ()=> {
      return fl;
    };
    return false;
  }
  //AssetBundleアンロード
  bool CmdFunc_unloadExAsset() {
    // Destroys the loaded asset and frees unused resources; an unknown name is ignored.
    string name;
    if (!jsonCmd.TryGetString("name", out name)) {
      return true;
    }
    UnityEngine.Object uobj;
    if (dicExAsset.TryGetValue(name, out uobj)) {
      GameObject.DestroyImmediate(uobj, true);
      dicExAsset.Remove(name);
      //
      UIDrawCall.ReleaseInactive();
      //
      Resources.UnloadUnusedAssets();
    }
    return true;
  }
  //テクスチャの表示
  bool CmdFunc_dispExTex() {
    // The instance key is name plus "@" plus num, e.g. "bg" and num 2 give "bg@2", so one asset
    // can be shown several times; a key in use fails the callback.
    string name;
    if (!jsonCmd.TryGetString("name", out name)) {
      _Log("name is not exist");
      ExecJSCallBackFalse();
      return true;
    }
    UnityEngine.Object uobj;
    if (!dicExAsset.TryGetValue(name, out uobj)) {
      _Log(name + " is not loaded");
      ExecJSCallBackFalse();
      return true;
    }
    //
    int num = 0;
    double dtmp;
    if (jsonCmd.TryGetNumber("num", out dtmp)) {
      num = (int)dtmp;
    }
    string aid = name + "@" + num;
    GameObject go;
    if (dicExGO.TryGetValue(aid, out go)) {
      _Log(name + " is already exsist");
      ExecJSCallBackFalse();
      return true;
    }
    //
    go = new GameObject(aid);
    go.transform.parent = exPanel.transform;
    go.transform.localRotation = Quaternion.identity;
    go.transform.localScale = Vector3.one;
    //
    UITexture ut = go.AddComponent<UITexture>();
    Texture tex = uobj as Texture;
    ut.mainTexture = tex;
    ut.color = Color.white;
    // Each new texture gets the next depth, so later textures draw on top.
    ut.depth = exDepth++;
    JSONArray jarr;
    // "size" is [width, height]; without it the texture's own size is used.
    if (jsonCmd.TryGetArray("size", out jarr)) {
      ut.width  = (int)jarr[0].Number;
      ut.height = (int)jarr[1].Number;
    }
    else {
      ut.width  = tex.width;
      ut.height = tex.height;
    }
    //
    if (jsonCmd.TryGetArray("pos", out jarr)) {
      // "pos" is [x, y]; without it the texture sits at the panel origin.
      go.transform.localPosition  = new Vector3((float)jarr[0].Number, (float)jarr[1].Number, 0);
    }
    else {
      go.transform.localPosition  = Vector3.zero;
    }
    dicExGO.Add(aid, go);
    //
    return true;
  }
  //
  //テクスチャ消去
  bool CmdFunc_undispExTex() {
    string name;
    if (!jsonCmd.TryGetString("name", out name)) {
      _Log("name is not exist");
      ExecJSCallBackFalse();
      return true;
    }
    int num = 0;
    double dtmp;
    if (jsonCmd.TryGetNumber("num", out dtmp)) {
      num = (int)dtmp;
    }
    string aid = name + "@" + num;
    GameObject go;
    // Destroys the instance at once; a missing or already destroyed instance fails the callback.
    if (dicExGO.TryGetValue(aid, out go)) {
      if (go != null) {
        GameObject.Destroy(go);
        //
        dicExGO.Remove(aid);
        return true;
      }
    }
    _Log(aid + " is not exist");
    ExecJSCallBackFalse();
    return true;
  }
  //アセット表示
  bool CmdFunc_dispExAsset() {
    string name;
    if (!jsonCmd.TryGetString("name", out name)) {
      _Log("name is not exist");
      ExecJSCallBackFalse();
      return true;
    }
    UnityEngine.Object uobj;
    if (!dicExAsset.TryGetValue(name, out uobj)) {
      _Log(name + " is not loaded");
      ExecJSCallBackFalse();
      return true;
    }
    //
    int num = 0;
    double dtmp;
    if (jsonCmd.TryGetNumber("num", out dtmp)) {
      num = (int)dtmp;
    }
    string aid = name + "@" + num;
    GameObject go;
    if (dicExGO.TryGetValue(aid, out go)) {
      _Log(name + " is already exsist");
      ExecJSCallBackFalse();
      return true;
    }
    //
    go = UnityEngine.Object.Instantiate(uobj as GameObject) as GameObject;
    go.name = aid;
    Vector3 vec = go.transform.localPosition;
    Quaternion q = go.transform.localRotation;
    Vector3 sc = go.transform.localScale;
    go.transform.parent = exPanel.transform;
    go.transform.localRotation = q;
    go.transform.localScale = sc;
    //
    JSONArray jarr;
    if (jsonCmd.TryGetArray("pos", out jarr)) {
      go.transform.localPosition  = new Vector3((float)jarr[0].Number, (float)jarr[1].Number, 0);
    }
    else {
      go.transform.localPosition  = vec;
    }
    //
    go.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);
    dicExGO.Add(aid, go);
    //
    bool fl;
    // "wait" defaults to true, but the script only waits when the instance has a TweenCtrl2.
    if (!jsonCmd.TryGetBoolean("wait", out fl)) {
      fl = true;
    }
    if (fl) {
      TweenCtrl2 tw2 = go.GetComponent<TweenCtrl2>();
      if (tw2 != null) {
        waitFunc = ()=> {
          return tw2.IsExec();
        };
        return false;
      }
    }
    return true;
  }
  //アセット消去
  bool CmdFunc_UndispExAsset() {
    string name;
    if (!jsonCmd.TryGetString("name", out name)) {
      _Log("name is not exist");
      ExecJSCallBackFalse();
      return true;
    }
    int num = 0;
    double dtmp;
    if (jsonCmd.TryGetNumber("num", out dtmp)) {
      num = (int)dtmp;
    }
    string aid = name + "@" + num;
    GameObject go;
    if (!dicExGO.TryGetValue(aid, out go)) {
      _Log(aid + " is not found");
      return true;
    }
    if (go != null) {
      // Group 3 starts; with wait (the default) the entry is removed once the instance has been
      // destroyed.
      go.SendMessage("PlayGroup", 3, SendMessageOptions.DontRequireReceiver);
      bool fl;
      if (!jsonCmd.TryGetBoolean("wait", out fl)) {
        fl = true;
      }
      if (fl) {
        waitFunc = ()=> {
          if (go == null) {
            dicExGO.Remove(aid);
            return false;
          }
          return true;
        };
        return false;
      }
    }
    else {
      // An already destroyed instance just loses its entry.
      dicExGO.Remove(aid);
    }
    return true;
  }
  //アセット終了まち
  bool CmdFunc_WaitExAsset() {
    string name;
    if (!jsonCmd.TryGetString("name", out name)) {
      _Log("name is not exist");
      ExecJSCallBackFalse();
      return true;
    }
    int num = 0;
    double dtmp;
    if (jsonCmd.TryGetNumber("num", out dtmp)) {
      num = (int)dtmp;
    }
    string aid = name + "@" + num;
    GameObject go;
    // Waits on the instance's tween, or until the instance is destroyed, which also removes its
    // entry.
    if (!dicExGO.TryGetValue(aid, out go)) {
      _Log(aid + " is not found");
      return true;
    }
    if (go == null) {
      dicExGO.Remove(aid);
      return true;
    }
    TweenCtrl2 tw2 = go.GetComponent<TweenCtrl2>();
    if (tw2 == null) {
      return true;
    }
    waitFunc = ()=> {
      if (go == null) {
        dicExGO.Remove(aid);
        return false;
      }
      return tw2.IsExec();
    };
    return false;
  }
  //背景停止
  //
  bool CmdFunc_StopSDBG() {
    bool fl;
    // The script's stop flag is combined with the capture flag in UpdateSDBGStop.
    if (jsonCmd.TryGetBoolean("fl", out fl)) {
      bSDBGStop_scr = fl;
      UpdateSDBGStop();
    }
    return true;
  }
  //挫折処理End
  bool CmdFunc_Sel2() {
    JSONValue val, answer;
    // "answer" is required; "question" may be a string or an array of strings and is shown before
    // the choices.
    if (!jsonCmd.TryGetValue("answer", out answer)) {
      _Log("'answer' is not exist");
      ExecJSCallBackFalse();
      return true;
    }
    //
    List<object> lv = null;
    if (jsonCmd.TryGetValue("question", out val)) {
      if (val.Type == JSONValueType.String) {
        lv = new List<object>();
        lv.Add(val.Str);
      }
      else if (val.Type == JSONValueType.Array) {
        lv = new List<object>();
        for (int ii = 0; ii < val.Array.Length; ii++) {
          lv.Add(val.Array[ii].Str);
        }
      }
      else {
        ExecJSCallBackFalse();
        return true;
      }
    }
    //
    string icon;
    jsonCmd.TryGetString("icon", out icon);
    if (lv != null) {
      textFuncWin.SetText(lv);
      textFuncWin.TextOut(false, false);
      //最後のテキストは保持
      textDispWin.CreateUILabels(textFuncWin.lineLst);
      // The question lines go into the backlog.
      backLog.Add(textFuncWin.lineLst);
      //名前
      string nm = string.Empty;
      string id;
      // The name comes from the icon's short name, else from "nameStr", else from the last text
      // speaker.
      if (jsonCmd.TryGetString("icon", out id)) {
        nm = ParamWatcher.GetShortName(id);
      }
      else if (jsonCmd.ContainsKey("nameStr")) {
        nm = jsonCmd.GetString("nameStr");
      }
      else {
        nm = name_str0;
      }
      labelNameArea.text = nm;
    }
    JSONValue transVal = null;
    if (!jsonCmd.TryGetValue("trans", out transVal)) {
      transVal = null;
    }
    bool _finishFl = false;
    // The choice callback clears the text, stores the chosen index and writes it as "select"; the
    // wait then empties the name label.
    if (!sel2Ctrl.Set(answer, transVal, (int no)=> {
      textFuncWin.Init();
      textDispWin.Clear();
      select = no;
      writer2.Add("select", new JSONValue(select));
      _finishFl = true;
    })) {
      _Log("Set Answer failed");
      return true;
    }
    waitFunc = ()=> {
      if (_finishFl) {
        labelNameArea.text = string.Empty;
        return false;
      }
      return true;
    };
    return false;
  }
  bool CmdFunc_Sel2A() {
    string sel_asset;
    // Like sel2, but the selection and return assets named in the command, found through dicLdAS,
    // are passed to the choice control.
    if (!jsonCmd.TryGetString("selectasset", out sel_asset)) {
      sel_asset = null;
    }
    string ret_asset;
    if (!jsonCmd.TryGetString("returnasset", out ret_asset)) {
      ret_asset = null;
    }
    JSONValue val, answer;
    if (!jsonCmd.TryGetValue("answer", out answer)) {
      _Log("'answer' is not exist");
      ExecJSCallBackFalse();
      return true;
    }
    //
    List<object> lv = null;
    if (jsonCmd.TryGetValue("question", out val)) {
      if (val.Type == JSONValueType.String) {
        lv = new List<object>();
        lv.Add(val.Str);
      }
      else if (val.Type == JSONValueType.Array) {
        lv = new List<object>();
        for (int ii = 0; ii < val.Array.Length; ii++) {
          lv.Add(val.Array[ii].Str);
        }
      }
      else {
        ExecJSCallBackFalse();
        return true;
      }
    }
    //
    if (lv != null) {
      textFuncWin.SetText(lv);
      textFuncWin.TextOut(false, false);
      //最後のテキストは保持
      textDispWin.CreateUILabels(textFuncWin.lineLst);
      backLog.Add(textFuncWin.lineLst);
      //名前
      string nm = string.Empty;
      string id;
      if (jsonCmd.TryGetString("icon", out id)) {
        nm = ParamWatcher.GetShortName(id);
      }
      else if (jsonCmd.ContainsKey("nameStr")) {
        nm = jsonCmd.GetString("nameStr");
      }
      else {
        nm = name_str0;
      }
      labelNameArea.text = nm;
    }
    JSONValue transVal = null;
    if (!jsonCmd.TryGetValue("trans", out transVal)) {
      transVal = null;
    }
    bool _finishFl = false;
    if (!sel2Ctrl.SetA(answer, transVal, dicLdAS, sel_asset, ret_asset, (int no) => {
      textFuncWin.Init();
      textDispWin.Clear();
      select = no;
      writer2.Add("select", new JSONValue(select));
      _finishFl = true;
    })) {
      _Log("Set Answer failed");
      return true;
    }
    waitFunc = ()=> {
      if (_finishFl) {
        labelNameArea.text = string.Empty;
        return false;
      }
      return true;
    };
    return false;
  }
  //ブーストカード表示
  bool CmdFunc_DispBstCard() {
    // Adds the boost effect to the command, then runs the V2 card display.
    jsonCmd.Add("effect", "boost");
    return CmdFunc_DispCardV2();
  }
  //
  //
  //

  //攻撃ターゲット選択
  //for inteval
  public void StartBtlScr(string attack, string[] target, string magic, string skill, bool spOn, Action<JSONObject> act) {
    // posid2Dat must hold the attacker, so its model must have been loaded by LoadCharas.
    endAct         = act;
    posid_atk      = attack;
    //
    string mst_persona_id;
    string spmagic_id;
    // Player positions read the special magic from the persona master, enemy positions from the
    // enemy persona master.
    if (posid_atk[0] == 'P') {
      mst_persona_id = posid2Dat[posid_atk].GetString("mst_persona_id");
      spmagic_id = ParamWatcher.mst_persona_array.GetMaster(mst_persona_id).special_id;
    }
    else {
      mst_persona_id = posid2Dat[posid_atk].GetString("persona_id");
      spmagic_id = ParamWatcher.mst_enemy_persona_array.GetMaster(mst_persona_id).special_id;
    }
    //
    JSONObject sendJson = new JSONObject();
    // Sends the attack request; "skill" is only included when given.
    sendJson.Add("com", "battle");
    sendJson.Add("stage", (double)curStg);
    sendJson.Add("offence", attack);
    JSONArray ja        = new JSONArray();
    foreach (string str in target) {
      ja.Add(str);
    }
    sendJson.Add("defence", ja);
    sendJson.Add("magic", magic);
    sendJson.Add("spMagic", spmagic_id);
    sendJson.Add("spUse", spOn);
    if (!string.IsNullOrEmpty(skill)) {
      sendJson.Add("skill", skill);
    }
    //
    ADVCore.JsCall(sendJson);
    // The watch stays on until end turns it off.
    ADVCmds.TOWatch(true);
  }
  //バトルリザルトを呼び出す
  public void StartBtlResult(BtlResultParam param, Action<JSONObject> act) {
    // Any earlier result is dropped so end returns only what this run sends.
    endAct = act;
    jo_RetResult = null;
    JSONObject jsonobj = new JSONObject();
    jsonobj.Add("com", "battle_end");
    if (param.m_win) {
      jsonobj.Add("state", "win");
    }
    else {
      jsonobj.Add("state", "lose");
    }
    jsonobj.Add("result_skip", param.m_result_skip);
    jsonobj.Add("lvup_player", param.m_lvup_player);
    JSONArray lvup_charas = new JSONArray();
    // Level-up ids are sent as an array; a null list sends an empty one.
    if (param.m_lvup_charas != null) {
      foreach (string v in param.m_lvup_charas) {
        lvup_charas.Add(v);
      }
    }
    jsonobj.Add("lvup_charas", lvup_charas);
    //
    ADVCore.JsCall(jsonobj);
    ADVCmds.TOWatch(true);
  }
  //
  //
  public void StartRaidResult(Action<JSONObject> act) {
    endAct = act;
    jo_RetResult = null;
    //
    ADVCore.JsCall(new JSONObject {
      { "com", "battle_raid_end" },
    });
    ADVCmds.TOWatch(true);
  }
  //
  public void StartPVPResult(bool win, Action<JSONObject> act) {
    endAct = act;
    jo_RetResult = null;
    JSONObject jsonobj = new JSONObject();
    jsonobj.Add("com", "battle_pvp_end");
    if (win) {
      jsonobj.Add("state", "win");
    }
    else {
      jsonobj.Add("state", "lose");
    }
    //
    ADVCore.JsCall(jsonobj);
    ADVCmds.TOWatch(true);
  }
  //
  public void SendDead(string[] pids, bool revive = false) {
    // Only notifies the script of dead positions; no callback or watch is set.
    JSONObject jobj = new JSONObject();
    jobj.Add("com", "battle_dead");
    JSONArray arr = new JSONArray();
    foreach (string v in pids) {
      arr.Add(v);
    }
    jobj.Add("pos", arr);
    jobj.Add("revive",revive);
    ADVCore.JsCall(jobj);
  }
  //
  public void StartContinue(Action<JSONObject> act) {
    endAct = act;
    jo_RetResult = null;
    JSONObject jsonobj = new JSONObject();
    jsonobj.Add("com", "battle_continue");
    ADVCore.JsCall(jsonobj);
    ADVCmds.TOWatch(true);
  }
  //
  //stage_chara_data:new stage enemy data
  public void StartMultiDeckWaveInit(int wave, JSONObject stage_chara_data, Action<JSONObject> act) {
    endAct = act;
    jo_RetResult = null;
    JSONObject jsonobj = new JSONObject();
    jsonobj.Add("com", "battle_multi_deck");
    jsonobj.Add("wave", (double)wave);
    // The new wave's enemy data is sent only when given.
    if (stage_chara_data != null) {
      jsonobj.Add("stage_charas", new JSONValue(stage_chara_data));
    }
    ADVCore.JsCall(jsonobj);
    ADVCmds.TOWatch(true);
  }
  //
  //
  public void StartRelayStageInit(Action<JSONObject> act) {
    endAct = act;
    jo_RetResult = null;
    JSONObject jsonobj = new JSONObject();
    jsonobj.Add("com", "battle_relay_stage");
    // Sends the whole battle data; relayStageInitEnd answers through endAct.
    jsonobj.Add("data", btldat);
    ADVCore.JsCall(jsonobj);
    ADVCmds.TOWatch(true);
  }
  bool CmdFunc_RelayStageInitEndEnd() {
    // Called with null; endAct stays set.
    if (endAct != null) {
      endAct(null);
    }
    return true;
  }
  //
  //
  //
  public void StartIntervalSkill(int commandVer, JSONObject battleStatus, Action<JSONObject> act) {
    endAct       = act;
    jo_RetResult = null;
    JSONObject jsonobj = new JSONObject();
    // Version 1 or lower sends the living players only; higher versions add living enemies, the
    // wave index and the battle status.
    if (commandVer <= 1) {
      jsonobj.Add("com", "battle_skill");
      JSONArray ja  = new JSONArray();
      if (BattleCtrl2.s_inst != null) {
        ja = new JSONArray();
        foreach (CharCtrl2 cha in BattleCtrl2.s_inst.m_player) {
          if (!cha.IsDead()) {
            ja.Add(cha.m_posIdStr);
          }
        }
      }
      jsonobj.Add("charas", ja);
    }
    //
    else {
      jsonobj.Add("com", "battle_skill2");
      JSONArray ja  = new JSONArray();
      if (BattleCtrl2.s_inst != null) {
        ja = new JSONArray();
        foreach (CharCtrl2 cha in BattleCtrl2.s_inst.m_player) {
          if (!cha.IsDead()) {
            ja.Add(cha.m_posIdStr);
          }
        }
      }
      jsonobj.Add("charas", ja);
      ja = new JSONArray();
      if (BattleCtrl2.s_inst != null) {
        foreach (CharCtrl2 cha in BattleCtrl2.s_inst.m_enemy) {
          if (!cha.IsDead()) {
            ja.Add(cha.m_posIdStr);
          }
        }
      }
      jsonobj.Add("enemies", ja);
      int waveNo = 0;
      if (BattleInfo2.s_inst != null) {
        waveNo = BattleInfo2.s_inst.stageIndex;
      }
      jsonobj.Add("wave", (double)waveNo);
      if (battleStatus != null) {
        jsonobj.Add("battleStatus", new JSONValue(battleStatus));
      }
    }
    //
    inIntervalSkill = true;
    ADVCore.JsCall(jsonobj);
    ADVCmds.TOWatch(true);
  }
  /// <summary>
  /// Set by StartIntervalSkill and cleared when end hands back the result; while set, setpos may
  /// move enemy models to the flip layer.
  /// </summary>
  bool inIntervalSkill = false;
  /// <summary>
  /// Set by SetData from the stage type; makes setpos flip enemies during interval skills.
  /// </summary>
  bool inPVP = false;
  
  //攻防選択画面へ（書き下しファイル対応）
  public void SelectActionTarget(string script, string posid, string[] targets, string requireTarget, string magic_id, JSONObject battleStatus, JSONObject tranceStatus, Action<JSONObject> act) {
    // Sends the target choice request; the script answers through returnTarget, which passes its
    // command to endAct.
    endAct = act;
    jo_RetResult = null;
    JSONArray ja  = new JSONArray();
    foreach (string str in targets) {
      ja.Add(str);
    }
    JSONObject jsonobj = new JSONObject();
    jsonobj.Add("com", "battle_target");
    jsonobj.Add("magic", script);
    jsonobj.Add("posid", posid);
    jsonobj.Add("charas", ja);
    jsonobj.Add("targetsight", requireTarget);
    jsonobj.Add("sp_magic", magic_id);
    if (battleStatus != null) {
      jsonobj.Add("battleStatus", new JSONValue(battleStatus));
    }
    if (tranceStatus != null) {
      jsonobj.Add("tranceStatus", new JSONValue(tranceStatus));
    }
    ADVCore.JsCall(jsonobj);
    ADVCmds.TOWatch(true);
  }
  //
  bool flip = false;
  public void StartSPMagic(string posid, string magic, JSONObject battleStatus, JSONObject tranceStatus, Action<JSONObject> act, bool _flip = false) {
    // In skip mode the callback runs at once with an empty result and no script is started.
    if (b_skipSPMagic) {
      if (act != null) {
        act(new JSONObject());
      }
      return;
    }
    //SpSeqをフリップ
    flip = _flip;
    // The load-asset and extra-panel cameras mirror the sequence; end's deferred step removes
    // these CamFlips.
    if (flip) {
      CamFlip camflip = ldAsCam.gameObject.AddComponent<CamFlip>();
      camflip.flip = true;
      camflip = exBgCam.gameObject.AddComponent<CamFlip>();
      camflip.flip = true;
    }
    //
    endAct = act;
    jo_RetResult = null;
    // Special-attack mode makes fadeOutBTL recapture and tear down, hides the backdrop and clears
    // capCam[0] to black.
    spMagicMode = true;
    uiTex0.enabled = false;
    //
    capCam[0].clearFlags = CameraClearFlags.SolidColor;
    capCam[0].backgroundColor = Color.black;
    //
    JSONObject jsonobj = new JSONObject();
    jsonobj.Add("com", "battle_special");
    jsonobj.Add("posid", posid);
    jsonobj.Add("magic", magic);
    if (battleStatus != null) {
      jsonobj.Add("battleStatus", new JSONValue(battleStatus));
    }
    if (tranceStatus != null) {
      jsonobj.Add("tranceStatus", new JSONValue(tranceStatus));
    }
    ADVCore.JsCall(jsonobj);
    ADVCmds.TOWatch(true);
  }
  //カットイン再生
  public void PlayCutIn(CutInPlayList lst, bool callBeforeScript, bool synchro, Action act) {
    // In skip mode the callback runs at once.
    if (b_skipSPMagic) {
      if (act != null) {
        act();
      }
      return;
    }
    //
    cbAct = act;
    cutinPLst     = lst;
    isSynchro     = synchro;
    //
    if (callBeforeScript) {
      // Phase 9 waits until beforeCutinEnd calls endAct, which moves to phase 10; the script gets
      // the first space-separated token of up to three entries, e.g. "P2 flip" sends "P2".
      ph = 9;
      JSONArray arr = new JSONArray();
      for (int ii = 0; ii < cutinPLst.posIdLst.Count; ii ++) {
        if (ii >= 3) {
          break;
        }
        string tmps = cutinPLst.posIdLst[ii];
        if (string.IsNullOrEmpty(tmps)) {
          continue;
        }
        string[] tmpsp = tmps.Split(new char[]{' '});
        string posid = tmpsp[0].Trim();
        arr.Add(posid);
      }
      ADVCore.JsCall(new JSONObject {
        { "com", "battle_before_cutin" },
        { "posid", arr }
      }
      );
      // Replaces endAct, so any earlier callback is no longer reached.
      endAct = (JSONObject jsonObj) => {
        ph = 10;
      };
    }
    else {
      ph = 10;
    }
  }
  //
  bool CmdFunc_BeforCutinEnd() {
    if (endAct != null) {
      endAct(null);
    }
    return true;
  }
  //
  //0
  //9	waiting for the script before the cut-in
  //10effect,capture,change,cutin,change
  protected override void Update () {
    // Drives the cut-in each frame; phases 0 and 9 do nothing here.
    switch (ph) {
    case 9:
      break;
    case 10:
      ph ++;
      // Phase 10 starts one sequence per listed position, at most three; "flip" after the id
      // mirrors it.
      EffectDest();
      //
      // set SP to cutin positions
      string leadPosid = string.Empty;
      JSONArray posarr = new JSONArray();
      for (int ii = 0; ii < cutinPLst.posIdLst.Count; ii ++) {
        if (ii >= 3) {
          break;
        }
        CASequence seq = null;
        //キャラ毎のシーケンスをセット
        string tmps = cutinPLst.posIdLst[ii];
        if (string.IsNullOrEmpty(tmps)) {
          continue;
        }
        string[] tmpsp = tmps.Split(new char[]{' '});
        string posid = tmpsp[0].Trim();
        bool flip = false;
        if ((tmpsp.Length > 1) && tmpsp[1].Trim() == "flip") {
          flip = true;
        }
        // Synchro: the first listed position is the lead with the synchro sequence, the rest get
        // the lead's partner sequence.
        if (isSynchro) {
          if (BattleCtrl2.s_inst != null) {
            if (ii == 0) {
              leadPosid = posid;
              seq = BattleCtrl2.GetSynchroMagicSeq(leadPosid);
            }
            else {
              seq = BattleCtrl2.GetPartnerMagicSeq(leadPosid);
            }
          }
        }
        else {
          if (BattleCtrl2.s_inst != null) {
            seq = BattleCtrl2.GetSpecialMagicSeq(posid);
          }
        }
        if (seq == null) {
          continue;
        }
        CModelHolder.CharModelInfo cmi;
        castDic.TryGetValue(posid, out cmi);
        if (cmi != null) {
          // Toggling the model off and on restarts it before the animation kicker starts and its
          // colour is applied.
          cmi.go.SetActive(false);
          cmi.go.SetActive(true);
          cmi.go.SendMessage("InitAnimKicker_StartExec", SendMessageOptions.DontRequireReceiver);
          CharaColor chaCol = cmi.go.GetComponent<CharaColor>();
          if (chaCol != null) {
            string col;
            if (!dicChangeColor.TryGetValue(posid, out col)) {
              col = "255 255 255";
            }
            chaCol.CharaColor_Set(col);
          }
          CASeqMan.StartAction2(seq, cmi.go, flip, isSynchro);
          posarr.Add(posid);
        }
      }
      cutinPLst.posIdLst.Clear();
      cutinPLst = null;
      capCam[0].enabled = false;
      fadestate = 0;
      // The copy layer is played with a near-zero duration while fadestate is 0.
      fadeCaptCtrl.Play(1, 0.001f, null);
      break;
    case 11:
      // wait animation
      if (CASeqMan.IsExec() == false) {
        ph ++;
        StartCoroutine(CorCapture(true));
      }
      break;
    case 12:
      // Phase 12 waits for the capture to finish, then resets eyes.
      if (capture_fl) {
        CASeqMan.ResetEye();
        ph ++;
      }
      break;
    case 13:
      // wait animation
      if (CASeqMan.IsResetEye()) {
        if (curCam != null) {
          curCam.enabled = false;
          curCam = null;
        }
        foreach (KeyValuePair<string, CModelHolder.CharModelInfo> kvp in castDic) {
          if (kvp.Value.go.transform.parent.parent != charInstPos) {
            kvp.Value.go.transform.parent.parent = charInstPos;
            kvp.Value.go.transform.parent.localPosition = Vector3.zero;
            kvp.Value.go.transform.parent.localRotation = Quaternion.identity;
            kvp.Value.go.transform.parent.localScale = Vector3.one;
            kvp.Value.go.SendMessage("InitAnimKicker_EndExec", SendMessageOptions.DontRequireReceiver);
          }
        }
        foreach (Camera cam in lstCam) {
          if (cam != null) {
            cam.enabled = true;
          }
        }
        lstCam.Clear();
        EffectDest();
        CASeqMan.DestSeq();
        capCam[0].enabled = false;
        fadestate = 1;
        fadeCaptCtrl.Play(1, 0.25f, null);
        
        ph ++;
      }
      break;
    case 14:
      // Phase 14 waits for the fade to reach state 2, releases the capture, calls cbAct once and
      // returns to idle.
      if (fadestate == 2) {
        capCam[1].enabled = false;
        
        capture_fl = false;
        bSDBGStop_cap = false;
        UpdateSDBGStop();
        cbAct();
        cbAct = null;
        fadestate = 0;
        ph = 0;
      }
      break;
    }
    // Base update runs after the cut-in step each frame.
    base.Update();
  }
  void UpdateSDBGStop() {
    // The SD background is looked up on each call; without one nothing happens.
    SDBGCtrl sdbg = FindObjectOfType<SDBGCtrl>();
    if (sdbg == null) {
      return;
    }
    sdbg.bStop = (bSDBGStop_cap || bSDBGStop_scr);
  }
}
