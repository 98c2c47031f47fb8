/*
 * Stores one wave of a stage: its wave id and an array of Enemy records. Each record holds level,
 * position, card levels, boss and captain markers, escape settings, shield ids and optional
 * booster cards. The finalizer goes through these arrays and sets their elements to null.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;

[Serializable]
public class StageInfo
{

	[Serializable]
	public class Enemy
	{
		public string m_id;
		public string m_uid;
		public int m_lv;
		public int m_pos;
		public string m_cardId;
		public int m_cardLv;
		public int m_cardLvMax;
		public int m_spdLv;
		public int m_skillLv;
		public int m_isTokusei;
		public int m_tokuseiLv;
		public int m_spUse;
		public string m_charaTypeStr;
		// 上に入っているtypeの文字列をCharaTypeにしたもの
		public CharaInfo.Type m_charaType;
		public int m_isBoss;
		public int m_isRaidBoss;
		public string m_growType;
		public int m_reward;
		public string m_escape;
		public int m_escape_percent;
		public string m_dead_atk;
		public string m_cosCardId;
		public string[] m_shield_id;
		public int m_isCaptain; //>0 なら キャプテン.
		public BoosterCard[] m_boosterCards;

	 	[Serializable]
		public class BoosterCard : BoosterDeck.Persona
		{
			public int m_lv;
			public int m_lvMax;
			public int m_spdLv;
			public int m_skillLv;
		}
	}


	public string m_mst_wave_id;
	public int m_id;
	public Enemy[] m_enemy;
	~StageInfo()
	{
		if(m_enemy != null)
		{
			for( int i = 0; i < m_enemy.Length; i++)
			{
				if(m_enemy[i].m_boosterCards != null)
				{
					for(int k = 0; k < m_enemy[i].m_boosterCards.Length; k++) 
					{
						m_enemy[i].m_boosterCards[k] = null;
					}
					m_enemy[i].m_boosterCards = null;
					m_enemy[i].m_shield_id = null;
				}
				m_enemy[i] = null;
			}
			m_enemy = null;
		}
	}
}
