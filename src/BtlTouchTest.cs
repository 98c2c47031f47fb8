/*
 * Test battle controller that registers itself as the battle singleton, switches the touch
 * controller on a frame after starting and disables every character. Players get position ids P1,
 * P2… and enemies W1E1, W1E2…, and number keys toggle player readiness.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BtlTouchTest:BattleCtrl2
{
	public CASequence[] spSeqs;

	/**
	 * Awake
	 */
	override public void Awake()
	{
		BattleCtrl2.s_inst=this;
	}
	/**
	 * Start
	 */
	override public IEnumerator Start()
	{
		yield return 0;
		BtlTouchCtrl btc=FindObjectOfType<BtlTouchCtrl>();
		btc.On(true);
		for(int i=0;i<m_player.Length;i++)
		{
			m_player[i].enabled=false;
			m_player[i].m_posIdStr="P"+(i+1);
			// Only players with a sequence at the same index in spSeqs get a MagicData holding it
			// as their special.
			if(i<spSeqs.Length && spSeqs[i]!=null)
			{
				MagicData md=m_player[i].gameObject.AddComponent<MagicData>();
				md.seq=spSeqs[i];
				m_player[i].SetSpecialMagicForTest(md);
			}
		}
		for(int i=0;i<m_enemy.Length;i++)
		{
			m_enemy[i].enabled=false;
			m_enemy[i].m_posIdStr="W1E"+(i+1);
		}
	}
	/**
	 * Update
	 */
	override public void Update()
	{
		KeyCode[] keys={KeyCode.Keypad1,KeyCode.Keypad2,KeyCode.Keypad3,KeyCode.Keypad4,KeyCode.Keypad5};
		KeyCode[] keys2={KeyCode.Alpha1,KeyCode.Alpha2,KeyCode.Alpha3,KeyCode.Alpha4,KeyCode.Alpha5};
		for(int i=0;i<keys.Length;i++)
		{
			// Keypad or top-row key i toggles player i's active time between 100 and 0; the break
			// handles at most one key per frame.
			if(Input.GetKeyUp(keys[i]) || Input.GetKeyUp(keys2[i]))
			{
				if(BattleCtrl2.s_inst.m_player[i].m_activeTime<100)
				{
					BattleCtrl2.s_inst.m_player[i].m_activeTime=100;
				}
				else
				{
					BattleCtrl2.s_inst.m_player[i].m_activeTime=0;
				}
				break;
			}
		}
	}
	/**
	 * LateUpdate
	 */
	override public void LateUpdate()
	{
	}

	/**
	 * 入力を受けた際のコールバック
	 */
	override public void SetTouchResult(BtlTouchCtrl.TouchInfo info)
	{
		if(info.type!=BtlTouchCtrl.ActType.Special)
		{
			foreach(string key in info.lst)
			{
			}
		}
		else
		{
			foreach(string key in info.lst)
			{
			}
		}
	}
}
