/*
 * Drives a heart-gauge popup through None, In, Idle and Out from Update, using countdown timers.
 * In starts the enter tween and clears the pending gauge values. When the In timer runs out, the
 * popup switches to Idle and may move the gauge. Out plays the exit tween and returns to None
 * after 0.2 seconds.
 */
using UnityEngine;

public class CharaHeartUI : MonoBehaviour
{
    public enum State
    {
        None,
        In,
        Idle,
        Out,
    }

    public TweenCtrl m_baseTw = null;

    public BattleGauge m_gauge = null;  //元気ゲージ

    private State m_state = State.None;

    private float m_inWait = 0f;
    private float m_idleWait = 0f;
    private float m_outWait = 0f;

    private int m_gaugeFrom = -1;//現在の元気
    private int m_gaugeTo = -1;//ターゲット元気

    void Start()
    {
        
    }
	
	void Update ()
    {
	    switch ( m_state )
        {
            case State.None:
	            break;
            case State.In:
                m_inWait -= Time.deltaTime;
                if ( m_inWait <= 0f)
                {
                    this.Idle();

                    // A value of -1 means there is no target. With a known start value the gauge
                    // animates from m_gaugeFrom; otherwise it is set to the target alone. Both
                    // values are then reset, so this update happens only once.
                    if (m_gaugeTo >= 0)
                    {
                        int ret = 0;
                        if (m_gaugeFrom >= 0)
                        {
                            ret = m_gauge.Set(m_gaugeFrom, m_gaugeTo);
                        }
                        else
                        {
                            ret = m_gauge.Set(m_gaugeTo);
                        }

                        m_gaugeFrom = -1;
                        m_gaugeTo = -1;

                        //動きなし　Idle短くしときます
                        if (ret == 0) m_idleWait = 1f;
                    }
                }
                break;
            case State.Idle:
                // Idle() zeroes m_idleWait, so Idle lasts until Out is called, unless a zero gauge
                // result set the wait to 1 second.
                if (m_idleWait > 0f)
                {
                    m_idleWait -= Time.deltaTime;
                    if (m_idleWait <= 0f)
                    {
                        this.Out();
                    }
                }
                break;
            case State.Out:
                m_outWait -= Time.deltaTime;
	            if ( m_outWait <= 0f)
                {
                    m_state = State.None;
                }
	            break;
        }
	}

    public State state { get { return m_state; } }

    public void Init()
    {
        m_gauge.Init(100, 100, 1);
        m_gauge.ShowEffect(false);
    }

    public void In()
    {
        // Calls are ignored while the popup is In or Idle, so repeated calls don't restart the
        // tween.
        if (m_state == State.None || m_state == State.Out)
        {
            m_baseTw.Play(TweenCtrl.State.In);
            
            m_gaugeTo=m_gaugeFrom=-1;
            m_gauge.ShowEffect(true);

            m_state = State.In;
        }
    }

    void Idle()
    {
        m_idleWait = 0f;
        m_state = State.Idle;
    }

    public void Out()
    {
        m_baseTw.Play(TweenCtrl.State.Out);
        m_gauge.ShowEffect(false);

        m_outWait = 0.2f;
        m_state = State.Out;
    }
}
