/*
 * Shows battle experience results. Awake in the manager clones an exp panel under each pos_exp
 * anchor and a level-up panel under each pos_lvup anchor, and per-slot calls are forwarded by
 * index n. Each panel keeps start and end exp, animates a bar and labels between them over a given
 * time, and asks the manager to show the same slot's level-up panel when the level changed. AutoOn
 * runs a timed sequence: wait for the show tween, pause, count up, wait for level-up, pause, hide.
 * Callers can poll the manager's IsExec until every panel is idle.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

[Serializable]
public class ADVBtlExpResultMan : MonoBehaviour
{
  public GameObject exp_result_v3;
  public GameObject levelup_root_v3;
  /// <summary>
  /// The index of each anchor becomes the slot number n used by the per-slot methods.
  /// </summary>
  public Transform[] pos_exp;
  public Transform[] pos_lvup;

  [HideInInspector]
  public ADVBtlExpResultV3[] exps;
  [HideInInspector]
  public ADVBtlLevelUpRootV3[] lvups;

  void OnDestroy() {
    exp_result_v3 = null;
    levelup_root_v3 = null;
    pos_exp = null;
    pos_lvup = null;
    exps = null;
    lvups = null;
  }

  /// <summary>
  /// The slot arrays are built here, so every per-slot method and IsExec need Awake to have run,
  /// and n must be within the matching anchor array.
  /// </summary>
  void Awake() {
    //exp
    exps = new ADVBtlExpResultV3[pos_exp.Length];
    for (int i = 0; i < pos_exp.Length; ++i) 
    {
      GameObject expitem = GameObject.Instantiate(exp_result_v3) as GameObject;
      // The clone's local transform is read before reparenting and written back after, because
      // assigning parent keeps the world transform and would change the local values.
      Vector3 pos = expitem.transform.localPosition;
      Quaternion rot = expitem.transform.localRotation;
      Vector3 scl = expitem.transform.localScale;

      expitem.transform.parent = pos_exp[i];
      expitem.transform.localPosition = pos;
      expitem.transform.localRotation = rot;
      expitem.transform.localScale = scl;
      exps[i] = expitem.GetComponent<ADVBtlExpResultV3>();
      // m_id lets a panel read m_man.lvups[m_id], so exp slots and level-up slots pair by index.
      exps[i].m_man = this;
      exps[i].m_id = i;
    }

    //lvup
    lvups = new ADVBtlLevelUpRootV3[pos_lvup.Length];
    for (int i = 0; i < pos_lvup.Length; ++i)
    {
      GameObject lvupitem = GameObject.Instantiate(levelup_root_v3) as GameObject;
      Vector3 pos = lvupitem.transform.localPosition;
      Quaternion rot = lvupitem.transform.localRotation;
      Vector3 scl = lvupitem.transform.localScale;

      lvupitem.transform.parent = pos_lvup[i];
      lvupitem.transform.localPosition = pos;
      lvupitem.transform.localRotation = rot;
      lvupitem.transform.localScale = scl;
      lvups[i] = lvupitem.GetComponent<ADVBtlLevelUpRootV3>();
    }
  }

  public void SetExpPos(int n, Vector3 v) {
    pos_exp[n].localPosition = v;
  }

  public void SetExpValues(int n, string _name, int current, int reward)
  {
    // If no name is given, slot n maps to deck position n+1 (slot 0 is position 1), and the first
    // chara there supplies the id and short name. When a name is passed, cid stays empty.
    string cid = string.Empty;
    if(string.IsNullOrEmpty(_name)){
      int pos = n + 1;
      var charas = ParamWatcher.player["deck"].Obj["charas"].Array;
      foreach( JSONValue jv in charas){
        if((int)jv.Obj["position"].Number == pos){
          cid = jv.Obj["mst_chara_id"].Str;
          _name = ParamWatcher.GetShortName(cid);
          break;
        }
      }
    }
    exps[n].SetValues(_name, current, reward, cid);
  }

  public void DispExp(int n, bool on) {
    exps[n].Disp(on);
  }

  public void DispMVP(int n, bool on) {
    exps[n].DispMVP(on);
  }

  public void StartCounter(int n, float time) {
    exps[n].StartCounter(time);
  }

  public void SetLevelUpPos(int n, Vector3 v) {
    pos_lvup[n].localPosition = v;
  }

  public void DispLevelUp(int n, bool on) {
    lvups[n].Disp(on);
  }

  /// <summary>
  /// Returns true as soon as any exp panel or level-up panel reports isExec.
  /// </summary>
  public bool IsExec() {
    for (int i = 0; i < exps.Length; ++i) {
      if (exps[i].isExec) {
        return true;
      }
    }

    for (int i = 0; i < lvups.Length; ++i) {
      if (lvups[i].isExec) {
        return true;
      }
    }

    return false;
  }

  public void AutoOn(int n, float t) {
    exps[n].AutoOn(t);
  }
}

/// <summary>
/// A variant of the exp panel with an int reward and one timer shared by the phases and the
/// count-up. The manager's Awake creates only V3 panels.
/// </summary>
[Serializable]
public class ADVBtlExpResultV2 : MonoBehaviour 
{
  [HideInInspector]
  public ADVBtlExpResultMan m_man;

  [HideInInspector]
  public int m_id;

  public TweenCtrl m_base;
  public UISprite m_bar;
  public UILabel m_level;
  public UILabel m_name;
  public UILabel m_exp;
  public UILabel m_plus;
  public GameObject m_mvpRoot;
  public TweenCtrl m_mvpFx;

  double exp0;
  double exp1;
  int reward;

  int lv;
  int lv0;
  float countUpTime;
  float tc;
  bool isCountUp;

  bool isPlayer;

  [HideInInspector]
  public bool isExec;

  bool bAuto;
  int ph;

  void OnDestroy(){
    m_man = null;
    m_base = null;
    m_bar = null;
    m_level = null;
    m_name = null;
    m_base = null;
    m_plus = null;
    m_mvpRoot = null;
    m_mvpFx = null;
  }

  /// <summary>
  /// Starts hidden. Disp(true) activates the object.
  /// </summary>
  void Awake(){
    m_mvpRoot.SetActive(false);
    gameObject.SetActive(false);
  }

  public void SetValues(string _name, int _current, int _reward)
  {
    if (_name == "player") {
      _name = ParamWatcher.player["nickname"].Str;
      isPlayer = true;
    }

    m_name.text = _name;

    // The bar starts from the value before the reward. With current 150 and reward 50 it counts
    // from 100 to 150.
    exp0 = _current - _reward;
    exp1 = _current;
    reward = _reward;

    m_plus.text = "+" + reward;

    // lv is reset to 1 because the Culc functions take it by ref. The value they leave in lv is
    // shown, and lv0 keeps the starting level for the level-up check.
    lv = 1;
    SetExp(exp0);
    lv0 = lv;
  }

  public void SetExp(double exp)
  {
    if (isPlayer) {
      m_bar.fillAmount = (float)ParamWatcher.CulcFillAmountPlayer(ref lv, exp);
    } else {
      m_bar.fillAmount = (float)ParamWatcher.CulcFillAmountChar(ref lv, exp);
    }

    // Exp is floored for display, so 149.7 shows as 149.
    m_exp.text = string.Empty + (int)Math.Floor(exp);
    m_level.text = string.Empty + lv;
  }

  public void Disp(bool on) {
    // Setting isExec at once lets a caller polling IsExec see the panel as busy in the same frame,
    // before Update recomputes it.
    isExec = true;

    if (on) {
      bAuto = false;
      ph = 0;

      gameObject.SetActive(true);
      m_base.Play(1);
      if (m_mvpRoot.activeInHierarchy &&
          m_mvpFx.curGN != 2) {

        m_mvpFx.Play(2);
      }
    } else {
      if (m_base.curGN != 0) {
        m_base.Play(3);
      }
    }
  }

  public void DispMVP(bool on) {
    m_mvpRoot.SetActive(on);
  }

  public void StartCounter(float time) {
    isExec = true;
    countUpTime = time;
    tc = 0;
    isCountUp = true;
  }

  public void AutoOn(float t) {
    bAuto = true;
    countUpTime = t;
  }

  /// <summary>
  /// ph steps through the auto sequence. Phase 0 waits for the base tween. Phase 1 waits 0.5 s,
  /// then counts. Phase 2 waits for the count and this slot's level-up panel. Phase 3 waits 0.5 s,
  /// then hides. Phase 4 waits for the hide tween.
  /// </summary>
  void Update()
  {
    if (bAuto) {
      switch (ph) {
        case 0:
          if (!m_base.IsExec()) {
            tc = 0;
            ph++;
          }
          break;

        case 1:
          tc += Time.deltaTime;
          if (tc >= 0.5f) {
            isCountUp = true;
            ph++;
          }
          break;


        case 2:
          // This reads m_man.lvups[m_id], so auto mode needs a manager with a level-up panel at
          // this index.
          if (!isCountUp && !m_man.lvups[m_id].isExec) {
            tc = 0;
            ph++;
          }
          break;

        case 3:
          tc += Time.deltaTime;
          if (tc >= 0.5f) {
            Disp(false);
            ph++;
          }
          break;

        case 4:
          if (!m_base.IsExec()) {
            bAuto = false;
          }
          break;
      }
    }

    // Group 3 is what Disp(false) plays. When it ends, the tweens go back to group 0 and the
    // object is deactivated.
    if (m_base.curGN == 3 &&
        !m_base.IsExec()) {
      m_base.Play(0);
      m_mvpFx.Play(0);
      gameObject.SetActive(false);
    }

    if (isCountUp) {
      tc += Time.deltaTime;
      // f is elapsed time over countUpTime, capped at 1. With 2 s, after 1 s the shown exp is 100
      // + 50 × 0.5 = 125.
      float f = tc / countUpTime;

      if (f >= 1.0f) {
        f = 1.0f;
        isCountUp = false;

        if (lv0 != lv) {
          m_man.DispLevelUp(m_id, true);
        }

      }

      double exp = exp0 + (exp1 - exp0) * f;
      SetExp(exp);
    }

    // Update stops running once the object is inactive, so this branch clears isExec in the same
    // frame the hide finishes above.
    if (!gameObject.activeInHierarchy) {
      isExec = false;
    } else {

      isExec = isCountUp || m_base.IsExec() || bAuto;
    }
  }
}

[Serializable]
public class ADVBtlExpResultV3 : MonoBehaviour
{
    [HideInInspector]
    public ADVBtlExpResultMan m_man;

    [HideInInspector]
    public int m_id;

    public TweenCtrl m_base;
    public UISprite m_bar;
    public UILabel m_level;
    public UILabel m_name;
    public UILabel m_exp;
    public UILabel m_plus;
    public GameObject m_mvpRoot;
    public TweenCtrl2 m_mvpFx;
    /// <summary>
    /// Sound 1 is played when counting starts and sound 0 when it ends.
    /// </summary>
    public TWCSoundCtrlIDs m_twcsnd;

    double exp0;
    double exp1;
    double reward;

    int lv;
    int lv0;
    float countUpTime;
    float tc;

    /// <summary>
    /// tc2 is the count-up clock, kept apart from the phase timer tc.
    /// </summary>
    float tc2;
    bool isCountUp;

    bool isPlayer;

    [HideInInspector]
    public bool isExec;

    bool bAuto;
    int ph;

    void OnDestroy()
    {
        m_man = null;
        m_base = null;
        m_bar = null;
        m_level = null;
        m_name = null;
        m_base = null;
        m_plus = null;
        m_mvpRoot = null;
        m_mvpFx = null;
        m_twcsnd = null;
    }

    void Awake()
    {
        m_mvpRoot.SetActive(false);
        gameObject.SetActive(false);
    }

    public void SetValues(string _name, int _current, int _reward, string cid)
    {
        if (_name == "player")
        {
            _name = ParamWatcher.player["nickname"].Str;
            isPlayer = true;
        }
        m_name.text = _name;

        exp0 = _current - _reward;
        exp1 = _current;

        // When the chara record exists, both ends are clamped into the range from chara_exp minus
        // dChara_exp up to chara_exp, and reward is recomputed. For example, chara_exp 1000,
        // dChara_exp 200, current 1100 and reward 300 give exp0 800, exp1 1000, shown as +200.
        JSONObject chara;
        if(ParamWatcher.charas.TryGetObject(cid, out chara)){
            double mexp = chara.GetNumber("chara_exp");
            double dexp = mexp - chara.GetNumber("dChara_exp");

            if(exp1 < dexp){
                exp1 = dexp;
            }else if(exp1 > mexp){
                exp1 = mexp;
            }

            if(exp0 < dexp){
                exp0 = dexp;
            }else if(exp0 > mexp){
                exp0 = mexp;
            }
        }

        reward = exp1 - exp0;

        m_plus.text = "+" + (int)Math.Floor(reward);

        lv = 1;
        SetExp(exp0);
        lv0 = lv;
    }

    public void SetExp(double exp)
    {
        if (isPlayer)
        {
            m_bar.fillAmount = (float)ParamWatcher.CulcFillAmountPlayer(ref lv, exp);
        }
        else
        {
            m_bar.fillAmount = (float)ParamWatcher.CulcFillAmountChar(ref lv, exp);
        }

        m_exp.text = string.Empty + (int)Math.Floor(exp);
        m_level.text = string.Empty + lv;
    }

    public void Disp(bool on)
    {
        isExec = true;

        if (on)
        {
            bAuto = false;
            ph = 0;

            gameObject.SetActive(true);
            m_base.Play(1);
            if (m_mvpRoot.activeInHierarchy &&
                m_mvpFx.curGN != 2)
            {

                m_mvpFx.Play(1);
            }
        }
        else
        {
            if (m_base.curGN != 0)
            {
                m_base.Play(3);
            }
        }
    }

    public void DispMVP(bool on)
    {
        m_mvpRoot.SetActive(on);
    }

    public void StartCounter(float time)
    {
        isExec = true;
        countUpTime = time;
        tc2 = 0;
        isCountUp = true;

        // The count sound plays only when the integer parts differ, so a zero reward stays silent.
        if ((int)exp0 != (int)exp1)
        {
            m_twcsnd.PlaySound(1);
        }
    }

    public void AutoOn(float t)
    {
        bAuto = true;
        countUpTime = t;
    }

    void Update()
    {
        if (bAuto)
        {
            switch (ph)
            {
                case 0:
                    if (!m_base.IsExec())
                    {
                        tc = 0;
                        ph++;
                    }
                    break;

                case 1:
                    tc += Time.deltaTime;
                    if (tc >= 0.5f)
                    {     
                        // The count-up restarts tc2 from 0 instead of reusing the 0.5 s left in
                        // tc.
                        tc2 = 0;
                        isCountUp = true;

                        if ((int)exp0 != (int)exp1)
                        {   
                            m_twcsnd.PlaySound(1);
                        }

                        ph++;
                    }
                    break;


                case 2:
                    if (!isCountUp && !m_man.lvups[m_id].isExec)
                    {
                        tc = 0;
                        ph++;
                    }
                    break;

                case 3:
                    tc += Time.deltaTime;
                    if (tc >= 0.5f)
                    {
                        Disp(false);
                        ph++;
                    }
                    break;

                case 4:
                    if (!m_base.IsExec())
                    {
                        bAuto = false;
                    }
                    break;
            }
        }

        if (m_base.curGN == 3 &&
            !m_base.IsExec())
        {
            m_base.Play(0);
            m_mvpFx.Play(0);
            gameObject.SetActive(false);
        }



        if (isCountUp)
        {
            tc2 += Time.deltaTime;
            double f = tc2 / countUpTime;


            // f is capped before SetExp so the last frame lands exactly on exp1. The level check
            // then runs after that final SetExp.
            if (f >= 1.0d)
            {
                f = 1.0d;
            }

            double exp = exp0 + (exp1 - exp0) * f;
            SetExp(exp);

            if (f >= 1.0d)
            {
                isCountUp = false;
                // The end sound plays whenever counting finishes, even with no gain.
                m_twcsnd.PlaySound(0);

                if (lv0 != lv)
                {
                    m_man.DispLevelUp(m_id, true);
                }

            }


        }

        if (!gameObject.activeInHierarchy)
        {
            isExec = false;
        }
        else
        {

            // Unlike V2, the base tween is not counted here, so a visible panel is idle once
            // counting and auto mode stop.
            isExec = isCountUp || bAuto;
        }
    }
}
