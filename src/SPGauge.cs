/*
 * Extends the battle gauge with SP segment effects. Whenever the fill amount changes, it makes
 * sure a flash effect exists at each of the first N gauge positions, with N taken from
 * BattleCtrl2.GetSpGaugeCount, and plays the out tween on flashes beyond N. Separately, it counts
 * full segments as GetFrom() divided by the per-segment size. When that count rises, it plays the
 * reached segment's tween and a sound.
 */
using UnityEngine;

public class SPGauge : BattleGauge
{
	public GameObject[] m_gaugePosition;
	public GameObject m_sp_bar_flashPrefab;
	public GameObject[] m_sp_miss;

	public GameObject m_rootObj;

	private TweenCtrl[] flash_tw = null;
	private float fill_bf = 0f;

	public GameObject m_dbgObjectsRoot;
	public UILabel m_dbgSpGauge;
	bool m_playerSide;
	public bool playerSide
	{
		set { m_playerSide = value; }
	}
	override protected void OnDestroy ()
	{
		base.OnDestroy ();

		m_rootObj = null;
		m_gaugePosition = null;
		m_sp_bar_flashPrefab = null;
		m_sp_miss = null;
		flash_tw = null;
		m_dbgObjectsRoot = null;
		m_dbgSpGauge = null;
	}


	protected override void Awake()
	{
		// The flash array is sized before base.Awake runs, with one slot per gauge position.
		flash_tw = new TweenCtrl[m_gaugePosition.Length];
		fill_bf = 0;
		base.Awake();
		m_dbgObjectsRoot.SetActive (false);
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start ();
	}

	/// <summary>
	/// A value of -1 means not yet sampled. The first Update adopts the current count without
	/// playing the max effect.
	/// </summary>
	int m_spCount = -1;

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

		if (fill_bf != m_gauge.fillAmount)
		{
			int count = BattleCtrl2.s_inst.GetSpGaugeCount(m_playerSide);
			int idx = 0;
			// idx carries over, so the second loop handles only the positions after the first
			// count.
			for (; idx < count; ++idx)
			{
				if (flash_tw[idx] == null)
				{
					GameObject flash = GameObject.Instantiate(m_sp_bar_flashPrefab) as GameObject;
					BUtil.Nest(m_gaugePosition[idx], flash, false);
					flash_tw[idx] = flash.GetComponent<TweenCtrl>();
					flash_tw[idx].Play(1);	// Start
				}
			}
			for (; idx < m_gaugePosition.Length; ++idx)
			{
				if (flash_tw[idx] != null)
				{
					flash_tw[idx].Play(3);	// Out
				}
			}
		}

		fill_bf = m_gauge.fillAmount;

		int one = BattleCtrl2.s_inst.GetSpGaugeOne();
		// Example: with a segment size of 100 and GetFrom() at 250, nowCount is 2. Rising from 1
		// to 2 plays the tween on m_gaugePosition[1].
		int nowCount = GetFrom() / one;
		if (m_spCount < 0)
		{
			m_spCount = nowCount;
		}
		// The range check keeps nowCount - 1 inside m_gaugePosition.
		if (nowCount > m_spCount && 1 <= nowCount && nowCount <= m_gaugePosition.Length)
		{
			GameObject obj = m_gaugePosition[nowCount - 1];
			if (obj != null)
			{
				TweenCtrl2 tw = obj.GetComponentInChildren<TweenCtrl2>();
				if (tw != null)
				{
					tw.Play(1);
					SEADMan.Play("bt_spmax");
				}
			}
		}
		m_spCount = nowCount;
	}

	public void ShowRoot(bool flg)
	{
		if (m_rootObj != null)
		{
			m_rootObj.SetActive(flg);
		}
	}
}
