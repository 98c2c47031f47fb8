using UnityEngine;

/// <summary>
/// The battle's formulas, in one place.
/// - Damage: (attack + card power) × random(dmgMin..dmgMax) − defense / 2, at least 1, then × element merit.
///   attack = offense × offense status coef × script coef; defense = defense × defense status coef × script coef / trait DefDown.
///   card power = magic power × CARD_POW.
/// - Element: Magic beats Military, Military beats Spirit, Spirit beats Magic; Light and Darkness beat each other.
///   An advantage multiplies by the quest's element-up ratio (default 1.5), a disadvantage by its element-down ratio (default 0.75).
/// - Recovery: healer's offense × magic power × random(dmgMin..dmgMax).
/// - SP: a hit gives the attacker's side damage / target max HP of one gauge unit, +10% per link after the first.
/// - Active time: fills by agility × AT_PER_AGI per second; a stage starts at half the gauge scaled by agility / fastest agility.
/// - A hit of at least a quarter of max HP is critical; HP at or below 30% is a pinch.
/// </summary>
public static class BattleCtrlParam2
{
	public const float CARD_POW = 100f;				// 威力1.0あたりの攻撃力
	public const float AT_PER_AGI = 0.6f;			// 素早さ1あたり毎秒のATゲージ増加
	public const float AT_FULL = 100f;				// ATゲージ満タン
	const float ELEMENT_UP_DEFAULT = 1.5f;
	const float ELEMENT_DOWN_DEFAULT = 0.75f;

	static float s_elementUp = ELEMENT_UP_DEFAULT;
	static float s_elementDown = ELEMENT_DOWN_DEFAULT;

	// クエストの属性倍率 (0以下は既定値)
	public static void SetElementDamageUpRatio(float ratio) {
		s_elementUp = (ratio > 0f) ? ratio : ELEMENT_UP_DEFAULT;
	}
	public static void SetElementDamageDownRatio(float ratio) {
		s_elementDown = (ratio > 0f) ? ratio : ELEMENT_DOWN_DEFAULT;
	}

	// 1: atk has the advantage, -1: the disadvantage, 0: neither
	static int ElementRelation(int atk, int def) {
		PersonalityInfo.Element a = (PersonalityInfo.Element)atk;
		PersonalityInfo.Element d = (PersonalityInfo.Element)def;
		if((a == PersonalityInfo.Element.Light && d == PersonalityInfo.Element.Darkness) || (a == PersonalityInfo.Element.Darkness && d == PersonalityInfo.Element.Light)) {
			return 1;
		}
		if(atk < (int)PersonalityInfo.Element.Magic || atk > (int)PersonalityInfo.Element.Spirit || def < (int)PersonalityInfo.Element.Magic || def > (int)PersonalityInfo.Element.Spirit) {
			return 0;
		}
		if(atk % 3 + 1 == def) {		// Magic→Military→Spirit→Magic
			return 1;
		}
		if(def % 3 + 1 == atk) {
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Element multiplier of an attack. elementUp/elementDown are the attacker's own factors (1 unless a skill changed them);
	/// the reinforce values of attacker and defender are added to the ratio.
	/// </summary>
	public static float GetElementMerits(int atkElement, int defElement, float elementUp, float elementDown, PersonalityInfo.ElementReinforce atkReinforce, PersonalityInfo.ElementReinforce defReinforce) {
		int rel = ElementRelation(atkElement, defElement);
		float ratio = 1f;
		if(rel > 0) {
			ratio = s_elementUp * elementUp;
			if(atkReinforce != null) { ratio += atkReinforce.advantage_atk; }
			if(defReinforce != null) { ratio -= defReinforce.disadvantage_def; }
		}
		else if(rel < 0) {
			ratio = s_elementDown * elementDown;
			if(atkReinforce != null) { ratio += atkReinforce.disadvantage_atk; }
			if(defReinforce != null) { ratio -= defReinforce.advantage_def; }
		}
		return Mathf.Max(0f, ratio);
	}

	public static float GetCardPow(MagicData magic) {
		return magic.m_power * CARD_POW;
	}

	static float RandomRate(MagicData magic) {
		if(magic.m_damageMax <= magic.m_damageMin) {
			return (magic.m_damageMin > 0f) ? magic.m_damageMin : 1f;
		}
		return Random.Range(magic.m_damageMin, magic.m_damageMax);
	}

	/// <summary>
	/// atk_replace >= 0 replaces the attacker's offense (metamorphosis). dispelCheck: the hit dispels, so the
	/// target's defense status is not counted.
	/// </summary>
	public static int CalcDamage(MagicData magic, CharCtrl2 exe, CharCtrl2 target, bool dispelCheck, float atk_replace) {
		float atk = (atk_replace >= 0f) ? atk_replace : exe.offense;
		atk *= exe.GetOffenseStatusCoef() * exe.js_atk;
		float def = target.defense * target.js_def;
		if(!dispelCheck) {
			def *= target.GetDefenseStatusCoef();
		}
		if(target.tokuseiDefDown > 0f) {
			def /= target.tokuseiDefDown;
		}
		float dmg = (atk + GetCardPow(magic)) * RandomRate(magic) - def / 2f;
		if(dmg < 1f) {
			dmg = 1f;
		}
		PersonalityInfo.ElementReinforce ert = (exe.param != null) ? exe.param.GetPersonality(string.Empty).m_element_reinforce : null;
		PersonalityInfo.ElementReinforce tert = (target.param != null) ? target.param.GetPersonality(string.Empty).m_element_reinforce : null;
		dmg *= GetElementMerits((int)exe.element, (int)target.element, exe.elementUp, exe.elementDown, ert, tert);
		return (int)dmg;
	}

	public static int CalcRecovery(MagicData magic, CharCtrl2 exe, CharCtrl2 target) {
		float val = exe.offense * exe.js_atk * magic.m_power * RandomRate(magic);
		return Mathf.Max(0, (int)val);
	}

	/// <summary>
	/// The status strength: for Poison and Regene the HP per tick (magic percent of the target's max HP),
	/// for NowHpSet and the rest the magic's percent.
	/// </summary>
	public static int CalcStatusPercent(MagicData magic, CharCtrl2 exe, CharCtrl2 target) {
		if(magic.m_status == CharaInfo.Status.Poison || magic.m_status == CharaInfo.Status.Regene) {
			return (int)(target.hpmax * magic.m_percent / 100f);
		}
		return magic.m_percent;
	}

	// 1フレームあたりのAT増加
	public static float CalcActiveTimeSpeed(CharCtrl2 cc) {
		return cc.agi * cc.GetAgiStatusCoef() * cc.js_spd * AT_PER_AGI * Time.deltaTime;
	}

	public static float CalcInitialActiveTime(CharCtrl2 cc) {
		int fastest = 0;
		foreach(bool side in new bool[] { true, false }) {
			CharCtrl2[] ccs = BattleCtrl2.GetPlayers(side);
			if(ccs == null) {
				continue;
			}
			foreach(CharCtrl2 c in ccs) {
				if(c != null && c.agi > fastest) {
					fastest = c.agi;
				}
			}
		}
		if(fastest <= 0) {
			return 0f;
		}
		return AT_FULL * 0.5f * Mathf.Clamp01((float)cc.agi / fastest);
	}

	// 与ダメージで攻撃側に入るSPゲージ (ゲージ1本 = 1.0)
	public static float CalcSpGaugePoint(int damage, int hpmax, int linkCount) {
		if(damage <= 0 || hpmax <= 0) {
			return 0f;
		}
		float rate = Mathf.Min(damage, hpmax) / (float)hpmax;
		return rate * (1f + 0.1f * Mathf.Max(0, linkCount - 1));
	}

	// SP吸収で防御側に入るSPゲージ
	public static float CalcAbsorbSpGaugePoint(int damage, int hpmax, float percent) {
		if(damage <= 0 || hpmax <= 0) {
			return 0f;
		}
		return Mathf.Min(damage, hpmax) / (float)hpmax * percent;
	}

	// リンク(連携)の段数ごとのダメージ倍率 (0: 単発)
	public static float GetLinkDamageRatio(int index) {
		return 1f + 0.1f * Mathf.Max(0, index);
	}

	public static float GetCriticalDamageRatio() {
		return 0.25f;
	}

	public static float GetPinchBorder() {
		return 0.3f;
	}

	// 敵のAT満タン後の行動待ちフレーム数
	public static int GetEnemyActionDelay() {
		return 10;
	}

	// 状態異常の既定の持続秒数
	public static float GetStatusKeepTime() {
		return 10f;
	}

	// 毒・リジェネの既定の間隔秒数
	public static float GetStatusInterval() {
		return 3f;
	}
}
