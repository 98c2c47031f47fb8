using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The hub scene every shortcut and the boot pass through. It shows the login bonus first when the
/// server sent one, then goes to the screen named by PlayerPrefs "mv2kNext" (none: my page).
/// When "mv2kBack" is also set, it becomes the next "mv2kNext", so the screen reached here comes
/// back through the hub to the screen it was opened from.
/// </summary>
public class MyPageV2Kicker : MonoBehaviour
{
	void Start()
	{
		string bgm = PlayerPrefs.GetString("mv2kBGM", string.Empty);
		PlayerPrefs.DeleteKey("mv2kBGM");
		if (!string.IsNullOrEmpty(bgm)) {
			SEADMan.PlayBGMDirect("sounds/bgm/" + bgm);
		}

		// A crashed battle that the boot has agreed to resume goes back into the battle.
		if (CrashWatch.jo0 != null) {
			ResumeBattle(CrashWatch.jo0);
			return;
		}
		// A running tutorial step of another screen goes on there.
		Tutorial.Progress tp = Tutorial.GetProgress();
		if (tp != null && tp.m_scene != "MyPageV2Kicker") {
			ADVCore.SetUp();
			TutorialADV.GoScene(tp);
			return;
		}
		if (!HasLoginBonus()) {
			GoToNext();
			return;
		}
		// The login bonus script decides whether the bonus screen is shown.
		if (ADVMPV2K.s_inst != null) {
			ADVMPV2K adv = ADVMPV2K.s_inst;
			adv.Init(() => {
				adv.StartJSCheck(ParamWatcher.loginBonus, (bool show) => {
					adv.endAct = null;
					if (show) {
						SceneLoader.s_inst.GoLoginBonus();
					} else {
						GoToNext();
					}
				});
			});
		} else {
			SceneLoader.s_inst.GoLoginBonus();
		}
	}

	// jo is what Mission_FinalCheck saved when the battle started (CrashWatch.SetData0): the battle's answer, the
	// quest, the support and the deck.
	static void ResumeBattle(JSONObject jo)
	{
		JSONObject data = jo.GetObject("data");
		ParamWatcher.SetData(data);
		BattleInfo2.QuestInitParam param = new BattleInfo2.QuestInitParam();
		param.m_jsonObj = data;
		param.m_questId = jo.GetString("questId");
		param.m_supportUserId = (int)jo.GetNumber("supportUserId");
		param.m_tokuseiSelectId = jo.GetString("tokuseiSelectId");
		param.m_questType = jo.GetString("questType");
		param.m_deckNo = (int)jo.GetNumber("deckNo");
		param.m_backToSceneName = "Mission_Top3";
		param.m_pvpTactics = BattleInfo2.GetNpcCmdType(jo.GetString("pvpTactics"));
		BattleInfo2.s_inst.SetQuestIdFromChapter(param);
		BattleInfo2.s_inst.SetSelectedSupportData(jo.GetObject("support"));
		BattleInfo2.s_inst.startTime = new System.DateTime((long)jo.GetNumber("lastaccesstime"));
		Mission_Top2.s_selectQuest = jo.GetString("selectQuest");
		Mission_Top2.s_selectBP = (int)jo.GetNumber("selectBP");
		Mission_Top2.s_selectUseDecksCount = (int)jo.GetNumber("selectUseDecksCount");
		Kickoff("BattleLoad");
	}

	static bool HasLoginBonus()
	{
		JSONObject lb = ParamWatcher.loginBonus != null ? ParamWatcher.loginBonus.GetObject("login_bonus") : null;
		return lb != null && lb.GetArray("current_rewards") != null && lb.GetArray("current_rewards").Length > 0;
	}

	public static void GoToNext()
	{
		string next = PlayerPrefs.GetString("mv2kNext", string.Empty);
		string back = PlayerPrefs.GetString("mv2kBack", string.Empty);
		PlayerPrefs.DeleteKey("mv2kBack");
		if (string.IsNullOrEmpty(back)) {
			PlayerPrefs.DeleteKey("mv2kNext");
		} else {
			PlayerPrefs.SetString("mv2kNext", back);
		}
		PlayerPrefs.Save();
		Go(next);
	}

	static void Go(string key)
	{
		SceneLoader sl = SceneLoader.s_inst;
		switch (key) {
		case "GachaTop":			sl.GoGachaTop(); break;
		case "MissionTop":			sl.GoMission_Top(); break;
		case "EventTop":			sl.GoEvent_Top(); break;
		case "MissionSel":
			if (ShortCutCtrl.location == ShortCutCtrl.Location.Event) {
				sl.GoEvent_Top();
			} else {
				sl.GoMission_Top();
			}
			break;
		case "SupportSel":			Kickoff("Mission_SupportSelect"); break;
		case "FinalCheck":			Kickoff("Mission_FinalCheck"); break;
		case "TrainingSelect":		sl.GoTrainingSelect(); break;
		case "CommentInpSelect":	sl.GoCommentInpSelect(); break;
		case "CommuEventSelect":	sl.GoCommuEventSelect(CommuSelCtrl3.eventInfo, CommuSelCtrl3.eventInfo2); break;
		case "CommuSelect":			sl.GoCommuSelect(); break;
		case "Ranking":				Kickoff("Ranking"); break;
		case "Character_TopDumy":	Kickoff("Character_TopDumy"); break;
		case "Notice":				Kickoff("Webbase"); break;
		case "MenuTop":				Kickoff("MenuTop2"); break;
		// keys only ever written as mv2kBack
		case "FriendTop":			Kickoff("FriendTop"); break;
		case "ShopLoader":			Kickoff("ShopLoader"); break;
		case "DeckTop":				sl.GoCharacter_Top("MyPageV2Kicker"); break;
		case "DepotTop":			sl.GoCharacterDepot_Top("MyPageV2Kicker"); break;
		default:					sl.GoMyPage(); break;
		}
	}

	static void Kickoff(string scene)
	{
		SceneLoader sl = SceneLoader.s_inst;
		sl.SceneName = null;
		sl.AssetBundleNames = null;
		sl.AdditionBuiltinScene = null;
		sl.KickoffBuiltinScene = scene;
		sl.Go();
	}
}
