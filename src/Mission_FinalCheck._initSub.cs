using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public partial class Mission_FinalCheck
{
	/// <summary>
	/// Shows the current deck (decksArray[deckNo]) in slot block index (five slots: positions 1-4,
	/// then the support): each character's small model and its graph (level, element, dere, rule
	/// check), the chosen support, the deck level, the chosen deck ability, and whether the deck meets
	/// the quest's rule (isConditionOK). isOn marks the slots it filled.
	/// The deck ability is the one last chosen for this deck ("MFCTokusei" + deckNo), else the first
	/// character that has one.
	/// </summary>
	private IEnumerator _initSub(int index)
	{
		for (int i = 0; i < isOn.Length; i++)
		{
			isOn[i] = false;
		}

		JSONValue deckJson = decksArray[deckNo];
		JSONArray charas = deckJson.Obj["charas"].Array;

		m_deckLv.text = "" + JsonUtil.GetInt(deckJson.Obj, "deck_lv", 0);

		// Which character carries the deck ability; _SetGraphPara fills the selection statics for it.
		deckTokuseiSelectPostion = int.MaxValue;
		deckTokuseiSelectCID = null;
		deckTokuseiSelectPID = null;
		tokuseiInfo = null;
		string saved = PlayerPrefs.GetString("MFCTokusei" + deckNo, string.Empty);
		string first = null;
		deckTokuseiSelectID = null;
		foreach (JSONValue v in charas)
		{
			PersonalityInfo pi = PersonalityInfo.Find(JsonUtil.GetString(v.Obj, "mst_persona_id", string.Empty));
			if (pi == null || !pi.IsHaseProperty())
			{
				continue;
			}
			string id = JsonUtil.GetString(v.Obj, "persona_id", string.Empty);
			if (first == null)
			{
				first = id;
			}
			if (id == saved)
			{
				deckTokuseiSelectID = id;
			}
		}
		if (deckTokuseiSelectID == null)
		{
			deckTokuseiSelectID = first;
		}

		deckMaxLv = 0;
		foreach (JSONValue v in charas)
		{
			int pos = JsonUtil.GetInt(v.Obj, "position", -1);
			int slot = pos - 1 + 5 * index;
			// Slots the scene does not hold are left out.
			if (pos < 1 || pos > 4 || slot >= m_Graphs.Length || slot >= m_GraphBGs.Length || slot >= m_SDCHPostions.Length)
			{
				continue;
			}
			string cID = JsonUtil.GetString(v.Obj, "mst_persona_id", string.Empty);
			string pID = JsonUtil.GetString(v.Obj, "mst_chara_id", string.Empty);
			string ID = JsonUtil.GetString(v.Obj, "persona_id", string.Empty);
			PersonalityInfo pi = PersonalityInfo.Find(cID);
			int lv = ParamWatcher.GetPersonaLvInExp(JsonUtil.GetInt(v.Obj, "persona_exp", 0), 1);
			int tlv = JsonUtil.GetInt(v.Obj, "tokusei_lv", 0);
			int dp = JsonUtil.GetInt(v.Obj, "dp", 0);
			int element = pi != null ? (int)pi.m_element : 0;
			bool condition = GetConditionDeckNoPostion(conditionJsonObj, deckNo, pos, pID, cID);
			deckMaxLv = Mathf.Max(deckMaxLv, lv);

			chara_data._SetGraphPara(pos, pID, cID, ID, lv, tlv, dp, element, condition, m_Graphs[slot], playerrank, pos == 1, false, false);
			chara_data._SetGraphPara(pos, pID, cID, ID, lv, tlv, dp, element, condition, m_GraphBGs[slot], playerrank, pos == 1, false, true);
			isOn[pos - 1] = true;

			string cos = GetChengeCostume(pID, false);
			MstCostume mc = ParamWatcher.GetCostumeSetFromPersonalID(string.IsNullOrEmpty(cos) ? cID : cos);
			if (mc != null)
			{
				yield return StartCoroutine(_SetCharaOnTransform2(mc.sdmodel_id, m_SDCHPostions[slot], m_Graphs[slot], index));
			}
		}

		// The chosen support takes the fifth slot.
		int hslot = 4 + 5 * index;
		if (supportsArray != null && hslot < m_Graphs.Length && hslot < m_GraphBGs.Length && hslot < m_SDCHPostions.Length)
		{
			foreach (JSONValue v in supportsArray)
			{
				if (JsonUtil.GetInt(v.Obj, "user_id", 0) != TeamInfo.s_selectSupport)
				{
					continue;
				}
				string cID = JsonUtil.GetString(v.Obj, "mst_persona_id", string.Empty);
				string pID = JsonUtil.GetString(v.Obj, "mst_chara_id", string.Empty);
				PersonalityInfo pi = PersonalityInfo.Find(cID);
				int lv = ParamWatcher.GetPersonaLvInExp(JsonUtil.GetInt(v.Obj, "persona_exp", 0), 1);
				int tlv = JsonUtil.GetInt(v.Obj, "tokusei_lv", 0);
				int dp = JsonUtil.GetInt(v.Obj, "dp", 0);
				int element = pi != null ? (int)pi.m_element : 0;
				bool condition = GetConditionDeckNoPostion(conditionJsonObj, deckNo, 5, pID, cID);

				chara_data._SetGraphPara(5, pID, cID, null, lv, tlv, dp, element, condition, m_Graphs[hslot], playerrank, false, true, false);
				chara_data._SetGraphPara(5, pID, cID, null, lv, tlv, dp, element, condition, m_GraphBGs[hslot], playerrank, false, true, true);
				isOn[4] = true;

				string cos = GetChengeCostume(pID, true, v.Obj);
				MstCostume mc = ParamWatcher.GetCostumeSetFromPersonalID(string.IsNullOrEmpty(cos) ? cID : cos);
				if (mc != null)
				{
					yield return StartCoroutine(_SetCharaOnTransform2(mc.sdmodel_id, m_SDCHPostions[hslot], m_Graphs[hslot], index));
				}
				break;
			}
		}

		if (deckTokuseiSelectCID != null)
		{
			yield return StartCoroutine(_initSubProperty(index, deckTokuseiSelectCID, deckTokuseiSelectPID, tokuseiLv));
		}

		// Decks used together are judged as one.
		isConditionOK = GetConditionDeckNo(conditionJsonObj, Mission_Top2.s_selectUseDecksCount != 0 ? MakeAllDeckCharas() : deckJson);

		yield return null;
	}
}
