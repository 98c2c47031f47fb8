/*
 * Shows quest progress as a "current/max" label and a BattleGauge. Init must run first: it caches
 * the optional TweenCtrl, starts the gauge and stores the max that SetText appends. Values are
 * multiplied by 100 before they reach the gauge, so 3 of 5 becomes 300 of 500.
 */
using UnityEngine;

public class QuestProgressUI2 : MonoBehaviour {

    public UILabel m_progressLabel;
    public BattleGauge m_gauge;
    private int m_max;

    private TweenCtrl m_inout;

    private void OnDestroy()
    {
        m_progressLabel = null;
        m_gauge = null;
        m_inout = null;
    }

    void Awake () {}

	void Start () {}

    void Update() {}

    public void Init(int current, int max) {
        m_inout = GetComponent<TweenCtrl>();
        if(m_inout != null) { m_inout.Init(); }
        m_gauge.Init(current * 100, max * 100, 1);
        m_gauge.SetSpeedScale(10);
        m_max = max;
        SetText(current);
    }

    public void In() {
        gameObject.SetActive(true);
        if(m_inout != null) { m_inout.Play((int)InOut.IN); }
    }

    public void Out() {
        // With a TweenCtrl only the OUT tween is played and the object stays active here; without
        // one the object is hidden directly.
        if(m_inout != null) { m_inout.Play((int)InOut.OUT); }
        else { gameObject.SetActive(false); }
    }
    
    public void Set(int v) {
        m_gauge.Set(v * 100);
        SetText(v);
    }

    private void SetText(int v) {
        string str = v.ToString() + "/" + m_max;
        m_progressLabel.text = str;
    }
}
