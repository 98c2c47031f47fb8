/*
 * A BattleGauge for a raid enemy that also shows the enemy name and HP numbers. The HP labels are
 * refreshed on Init, on every Set, and each frame in Update. m_show tracks visibility, so In, Out
 * and Vanish each act only from the matching state, and Show sets it together with the object's
 * active flag.
 */
using UnityEngine;

public class RaidGauge : BattleGauge {
	
	public UILabel m_nameLabel;
    public UILabel m_hpNowLabel;
    public UILabel m_hpMaxLabel;

    public GameObject m_vanishEffectRoot;//敵を倒した演出エフェクトを格納したオブジェクト
    public GameObject m_damageEffectRoot;//ゲージ減算時のエフェクトを格納したオブジェクト
    public GameObject m_dbgObjectsRoot;

    // スコア更新専用
    public UILabel m_scoreLabel;

    //--

    private bool m_show;

    //--

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_nameLabel = null;
        m_hpNowLabel = null;
        m_hpMaxLabel = null;
    }

    protected override void Awake () {
        base.Awake();
    }

	protected override void Start () {
        base.Start();
        // Start hides the debug objects, so m_dbgObjectsRoot must be assigned.
        m_dbgObjectsRoot.SetActive(false);
    }
	
	protected override void Update () {
        base.Update();

        UpdateValueText();
    }

    public override void Init(int val, int max, int cycle = 1) {
        SetDispMin(0.015f);
        base.Init(val, max, cycle);
        UpdateValueText();
    }

    public override int Set(int v) {
        int ret = base.Set(v);

        UpdateValueText();

        return ret;
    }

    private void UpdateValueText() {
        // {0,7} right-aligns to width 7, so 1234 becomes three spaces then 1234 and the text width
        // stays fixed as HP falls.
        m_hpNowLabel.text = string.Format("{0,7}", GetFrom());//ぶれないように固定長で書き出し
        m_hpMaxLabel.text = string.Format("/{0,7}", GetMax());
    }

    public void SetName(string str) {
        m_nameLabel.text = str;
    }

	public override void Show(bool show) {
		gameObject.SetActive(show);
		m_show = show;
	}

    public void In() {
        if (m_show == true) {
            return;
        }
        Show(true);
        BUtil.PlayTween2(gameObject, (int)InOut.IN);
    }
    public void Out() {
        // Out plays the OUT tween but leaves the object active. Clearing m_show lets a following
        // In call Show and replay IN.
        if (m_show == false) {
            return;
        }
        BUtil.PlayTween2(gameObject, (int)InOut.OUT);
        m_show = false;
    }
    public void Vanish() { //倒した時の演出
        if (m_show == false) {
            return;
        }
        // Plays tween group 4 instead of IN or OUT, then the vanish effects using the UI camera,
        // then sound 0 in the children. Afterwards the gauge counts as hidden.
        BUtil.PlayTween2(gameObject, 4);//enemy.smdにあるゲージ消去アニメ
        if(m_vanishEffectRoot != null) {
            EffectAttach.PlayInChildren(m_vanishEffectRoot, -1, true, BattleUI2.s_inst.m_uiCam.gameObject);
        }
        
        SoundAttach.PlayInChildren(gameObject, 0);
        m_show = false;
    }
}
