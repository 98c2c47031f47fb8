using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene BattleLoad: reads the quest the final check stored in BattleInfo2, builds the party
/// (deck, support and the other decks of a multi-deck quest), plays the quest's opening talk once,
/// then goes to the battle scene.
/// </summary>
public class BattleLoader2 : MonoBehaviour
{
	public const string BATTLE_SCENE = "Battle";
	public const string COMMU_SCENE = "CommuMain";

	static string s_talkPlayedBattleId = null;		// talk1を再生したクエスト

	IEnumerator Start()
	{
		BattleInfo2 bi = BattleInfo2.s_inst;
		// A tutorial battle is the step's own data file, not a server battle.
		Tutorial.Progress tp = Tutorial.GetProgress();
		bi.SetTutorialMode(tp != null);
		if(tp != null) {
			yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tp.m_json1Path));
			BattleInfo2.QuestInitParam param = new BattleInfo2.QuestInitParam();
			param.m_jsonObj = SceneLoader.s_inst.m_loadedJson;
			bi.SetQuestIdFromChapter(param);
		}
		if(bi.questInfo == null) {
			bi.InitQuest(QuestInfo.ReadJson(bi.questJson));
		}
		QuestInfo qinfo = bi.questInfo;

		string talk = qinfo.talk1;
		if(!string.IsNullOrEmpty(talk) && s_talkPlayedBattleId != qinfo.battle_id) {
			s_talkPlayedBattleId = qinfo.battle_id;
			GotoCommuScene(talk, "BattleLoad");
			yield break;
		}

		bi.stageIndex = 0;
		BattleInfo2.Character friend = MakeFriend(qinfo.support);
		bi.m_player = MakePlayers(qinfo.deck);
		bi.m_friend = friend;
		if(qinfo.decks != null && qinfo.decks.Length > 0) {
			bi.m_decks = new BattleInfo2.Deck[qinfo.decks.Length];
			for(int i = 0 ; i < qinfo.decks.Length ; i++) {
				bi.m_decks[i] = new BattleInfo2.Deck();
				bi.m_decks[i].m_charas = MakePlayers(qinfo.decks[i]);
				bi.m_decks[i].m_friend = friend;
				bi.BuildPlayerParams(bi.m_decks[i].m_charas, null, false);
			}
		}
		bi.BuildPlayerParams(bi.m_player, friend, true);

		SceneManager.LoadScene(BATTLE_SCENE);
	}

	static BattleInfo2.Character[] MakePlayers(QuestInfo.Deck deck)
	{
		List<BattleInfo2.Character> lst = new List<BattleInfo2.Character>();
		if(deck != null && deck.m_charas != null) {
			for(int i = 0 ; i < deck.m_charas.Length ; i++) {
				QuestInfo.DeckChara dc = deck.m_charas[i];
				if(dc == null || string.IsNullOrEmpty(dc.m_charaId)) {
					continue;
				}
				BattleInfo2.Character c = new BattleInfo2.Character();
				c.m_id = dc.m_charaId;
				c.m_exp = dc.m_charaExp;
				c.positionNo = lst.Count;
				c.dp = dc.m_dp;
				c.dpMax = dc.m_dpMax;
				c.InitPersonality(dc);
				lst.Add(c);
			}
		}
		return lst.ToArray();
	}

	static BattleInfo2.Character MakeFriend(SupportInfo sup)
	{
		BattleInfo2.Character c = new BattleInfo2.Character();
		if(sup == null || string.IsNullOrEmpty(sup.m_mst_chara_id)) {
			return c;
		}
		c.m_id = sup.m_mst_chara_id;
		c.m_exp = sup.m_chara_exp;
		c.m_memberType = sup.m_is_friend ? BattleInfo2.Character.MemberType.Guest_Friend : BattleInfo2.Character.MemberType.Guest_Passerby;
		c.m_cardId = sup.m_mst_persona_id;
		c.m_cardExp = sup.m_persona_exp;
		c.m_spdExp = sup.m_persona_spd_exp;
		c.m_skillExp = sup.m_persona_skill_exp;
		c.SetMainPersonality(c.m_cardId, null, 0);
		return c;
	}

	/// <summary>
	/// Adds the asset bundles a character needs in battle (its skills' sequence prefabs), each once.
	/// </summary>
	public static void AddCharacterAssetBundleName(List<string> list, BattleInfo2.Character bc)
	{
		if(bc == null) {
			return;
		}
		PersonalityInfo pinfo = bc.GetPersonality(string.Empty);
		AddMagicAssets(list, pinfo);
		MetamorInfo minfo = bc.GetMetamorInfo();
		if(minfo != null && !string.IsNullOrEmpty(minfo.m_cardId)) {
			AddMagicAssets(list, BattleInfo2.GetPersonalityInfo(minfo.m_cardId));
		}
	}

	static void AddMagicAssets(List<string> list, PersonalityInfo pinfo)
	{
		if(pinfo == null) {
			return;
		}
		AddMagicAsset(list, pinfo.m_normalMagic, "N_");
		AddMagicAsset(list, pinfo.m_specialMagic, "S_");
		AddMagicAsset(list, pinfo.m_synchroMagic, "S_");
		AddMagicAsset(list, pinfo.m_partnerMagic, "S_");
	}

	static void AddMagicAsset(List<string> list, PersonalityInfo.Magic magic, string emptyName)
	{
		// An id-less skill, or a sequence name that is only the prefix ("N_", "S_", "JS_"), has no bundle.
		if(magic == null || string.IsNullOrEmpty(magic.m_id) || string.IsNullOrEmpty(magic.m_seqAssetName)) {
			return;
		}
		string name = magic.m_seqAssetName;
		if(name == emptyName || name == "JS_" || list.Contains(name)) {
			return;
		}
		list.Add(name);
	}

	/// <summary>
	/// Plays a story script in the talk scene, which then goes on to nextScene.
	/// </summary>
	public static void GotoCommuScene(string talk, string nextScene)
	{
		SEADMan.StopBGM();
		ADVCtrl.SetUrl(talk);
		ADVCtrl.nextScene = nextScene;
		ADVCtrl.skip_btn_on = true;
		SceneManager.LoadScene(COMMU_SCENE);
	}
}
