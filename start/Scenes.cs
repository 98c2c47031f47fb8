// The scene table that Unity's build settings and scene files would give: each scene's name and the objects it holds.
using System;
using UnityEngine;

public static class Scenes
{
	// Each object is "[Parent/…/]Name[:Class]": the class is Name when not given. "A/B" makes B a child of A, or,
	// where B is a GameObject field of A named …Prefab, the prefab that field holds;
	// in scene 0, the boot/title scene, the singletons hang under DontDestroyOnLoadObjects.
	static readonly string[] Boot = {
		"BootLoader2", "BootLoader2:SoundPRIDELORTypeSet", "BootLoader2:SoundPRIDELORSet",
		"BootLoader2/m_titleBG:TweenCtrl", "BootLoader2/m_titleBG:UIButton>BootLoader2.OnClickBG", "BootLoader2/m_titleRoot:TweenCtrl", "BootLoader2/m_titleRoot/button_info:UIButton>BootLoader2.OnClickOpenURL",
		"BootLoader2/m_titleRoot/button_cache:UIButton>BootLoader2.OnClickCache", "BootLoader2/m_titleBuckup/button_regist:UIButton>BootLoader2.OnClickRegist",
		"BootLoader2/m_changephone:window_changephone", "BootLoader2/m_changephone/button_codegen:UIButton>BootLoader2/m_changephone.OnClickCodeGen", "BootLoader2/m_changephone/button_close:UIButton>BootLoader2/m_changephone.OnClickReturn2",
		"BootLoader2/m_firstB1:TweenCtrl", "BootLoader2/m_firstB1/button_new:UIButton>BootLoader2.OnClickNew", "BootLoader2/m_firstB2:TweenCtrl", "BootLoader2/m_firstB2/button_continue:UIButton>BootLoader2.OnClickContinue",
		"BootLoader2/m_firstDlg:TweenCtrl", "BootLoader2/m_firstDlg:window_invitationcode", "BootLoader2/m_firstDlg/m_search:UIButton>BootLoader2/m_firstDlg.OnClickCreateUser", "BootLoader2/m_firstDlg/m_search:BtnOpe", "BootLoader2/m_firstDlg/m_search.m_autoDisable=true",
		"BootLoader2/m_firstDlg/m_searchID:UIInput",
		"BootLoader2/m_downloadPrefab:downloading_root", "BootLoader2/m_downloadPrefab:ADVLoading", "BootLoader2/m_downloadPrefab/m_progress:TweenCtrl", "BootLoader2/m_downloadPrefab.sndFiles={\"files\":[\"voice_0001\"]}",
		"DontDestroyOnLoadObjects", "DontDestroyOnLoadObjects/SceneLoader", "DontDestroyOnLoadObjects/SceneLoader/m_LoadingGUI2:loading_root", "DontDestroyOnLoadObjects/SceneLoader/m_LoadingGUI2/m_progress:TweenCtrl",
		"DontDestroyOnLoadObjects/NetworkConfig",
		"DontDestroyOnLoadObjects/CrashWatch", "DontDestroyOnLoadObjects/SEADMan",
		"DontDestroyOnLoadObjects/EndPoints", "DontDestroyOnLoadObjects/ParamWatcher", "DontDestroyOnLoadObjects/TeamInfo",
		"DontDestroyOnLoadObjects/AssetBundleMan", "DontDestroyOnLoadObjects/ShortCutCtrl", "DontDestroyOnLoadObjects/MsgDlg",
		"DontDestroyOnLoadObjects/ShortCutCtrl/btns/001:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/001:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/002:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/002:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/003:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/003:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/004:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/004:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/005:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/005:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/006:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/006:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/007:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/007:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/008:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/008:BtnOpe",
		"DontDestroyOnLoadObjects/ShortCutCtrl/btns/009:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/009:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/010:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/010:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/011:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/011:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/012:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/012:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/013:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/013:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/014:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/014:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/015:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/015:BtnOpe", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/016:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/016:BtnOpe",
		"DontDestroyOnLoadObjects/MsgDlg/m_core:MsgDlgCore", "DontDestroyOnLoadObjects/MsgDlg/m_core/m_windowBPRecover:MsgDlgWindowBPRecover",
		"DontDestroyOnLoadObjects/MsgDlg/m_core/m_windowBPRecover/m_button1Base:UIButton", "DontDestroyOnLoadObjects/MsgDlg/m_core/m_windowBPRecover/m_button1Base:BtnOpe",
		"DontDestroyOnLoadObjects/ErrDlg", "DontDestroyOnLoadObjects/GuideWin",
		"DontDestroyOnLoadObjects/GuideWin:Win3DChar", "DontDestroyOnLoadObjects/GuideWin:WinText", "DontDestroyOnLoadObjects/CModelHolder",
		"DontDestroyOnLoadObjects/ADVCore", "DontDestroyOnLoadObjects/BattleInfo2", "DontDestroyOnLoadObjects/LoadingTC",
		"DontDestroyOnLoadObjects/sysakb:SoundPRIDELORTypeSet", "DontDestroyOnLoadObjects/sysakb:SoundPRIDELORSet",
	};

	static readonly string[][] Table = {
		new[] { "Boot" },
		new[] { "MyPageV2Kicker", "MyPageV2Kicker", "ADVMPV2K" },
		new[] { "MyPageV2", "MyPageV2", "MyPageV2/presentIcon:UIButton>MyPageV2.OnClickPresent", "MyPageV2/presentIcon/newicon:UISprite", "MyPageV2/presentIcon/num:UILabel", "MyPageV2/goBanner:UIButton>MyPageV2.CBBannerBtn",
			"ADVMPS2", "ADVMPS2/guideWinTwCtrl:TweenCtrl", "ADVMPS2/guideWinTwCtrl/guideBtn:UIButton>MyPageV2.CBGuideBtn", "ADVMPS2/guideWinTwCtrl/guideBtn:BtnOpe",
			"StatusBar", "StatusBar/button_bp:UIButtonMessage>MyPageV2.OnClick", "StatusBar/button_bp:BtnOpe", "StatusBar/button_level:UIButtonMessage>MyPageV2.OnClick",
			"StatusBar/button_cp:UIButtonMessage>MyPageV2.OnClick", "StatusBar/button_cp:UIButton", "StatusBar/button_cp:BtnOpe", "StatusBar/button_cp:BtnElem", "StatusBar/button_cp:ShortCutKicker",
			"MainMenuMain", "MainMenuMain/grid:UIGrid",
			"MainMenuMain/grid/01_button_gacha_root:MainMenuItem", "MainMenuMain/grid/01_button_gacha_root/button_gacha:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/02_button_event_root:MainMenuItem", "MainMenuMain/grid/02_button_event_root/button_event:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/03_button_duty_root:MainMenuItem", "MainMenuMain/grid/03_button_duty_root/button_duty:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/04_button_commu_root:MainMenuItem", "MainMenuMain/grid/04_button_commu_root/button_commu:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/05_button_deck_root:MainMenuItem", "MainMenuMain/grid/05_button_deck_root/button_deck:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/06_button_depot_root:MainMenuItem", "MainMenuMain/grid/06_button_depot_root/button_depot:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root:MainMenuItem", "MainMenuMain/grid/07_button_menu_root/button_menu:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/09_button_shop_root:MainMenuItem", "MainMenuMain/grid/09_button_shop_root/button_shop:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/10_button_freind_root:MainMenuItem", "MainMenuMain/grid/10_button_freind_root/button_friend:UIButtonMessage>MyPageV2.OnClick",
			"MainMenuMain/grid/01_button_gacha_root/count/number:UILabel", "MainMenuMain/grid/10_button_freind_root/count/number:UILabel",
			"MainMenuMain/grid/07_button_menu_root/menu_items/menu_cardcollection:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_presentitem:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_playerinformation:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_stoneinformation:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_ranking:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_changename:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_changephone:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_help:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_policy:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_credit:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_inquiry:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_input:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_version:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_option:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_autojoin:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_twitter:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_every:UIButtonMessage>MyPageV2.OnClick", "MainMenuMain/grid/07_button_menu_root/menu_items/menu_google:UIButtonMessage>MyPageV2.OnClick" },
		new[] { "LoginBonus", "LIBonus", "ADVLIBonus", "LIBPanel",
			"LIBPanel/twc2Item/day1:TweenCtrl2", "LIBPanel/twc2Item/day2:TweenCtrl2", "LIBPanel/twc2Item/day3:TweenCtrl2", "LIBPanel/twc2Item/day4:TweenCtrl2", "LIBPanel/twc2Item/day5:TweenCtrl2", "LIBPanel/twc2Item/day6:TweenCtrl2", "LIBPanel/twc2Item/day7:TweenCtrl2",
			"LIBPanel/texItem/day1:UITexture", "LIBPanel/texItem/day2:UITexture", "LIBPanel/texItem/day3:UITexture", "LIBPanel/texItem/day4:UITexture", "LIBPanel/texItem/day5:UITexture", "LIBPanel/texItem/day6:UITexture", "LIBPanel/texItem/day7:UITexture" },
		new[] { "Webbase", "Webbase", "Webbase/m_autojoinRoot:autojoin_root3" },
		new[] { "MenuTop2", "MenuTop", "MenuTop/m_changename:window_changename", "MenuTop/m_changename/m_search:UIButton", "MenuTop/m_changename/m_search:BtnOpe",
			"MenuTop/m_inputcode:window_inputcode", "MenuTop/m_inputcode/m_search:UIButton", "MenuTop/m_inputcode/m_search:BtnOpe" },
		// the gacha is left through the shortcut menu: its kicker opens it on a hold in the game, and on a tap here
		new[] { "GachaTop3", "GachaTop", "GachaTopGUI", "ADVGacha", "GachaSheet", "GachaBanner",
			"GachaTopGUI/button_cp:UIButton", "GachaTopGUI/button_cp:ShortCutKicker", "GachaTopGUI/button_cp:UIButtonMessage>GachaTopGUI/button_cp.Kick" },
		new[] { "ShopLoader", "ShopLoader", "ShopInfo" },
		new[] { "ShopTop", "ShopTop", "ADVStd" },
		new[] { "Shop", "Shop", "Shop/m_ListGrid:UIGrid", "Shop/m_ListCellPrefab:button_root", "Shop/m_buying:window_buying", "Shop/m_normal:window_normal",
			"Shop/m_agecheck:window_root_agecheck", "Shop/m_registration:window_root_registration", "Shop/m_registselect:window_root_registselect", "Shop/m_request:window_root_request" },
		new[] { "Mission_Top3", "Mission_Top2" },
		new[] { "Mission_SupportSelect", "Mission_SupportSelectSub:Mission_SupportSelect2", "ADVStd",
			"Mission_SupportSelectSub/m_ListGrid:UIGrid", "Mission_SupportSelectSub/m_ListGrid:UICenterOnChildEx", "Mission_SupportSelectSub/m_ListCellPrefab:chararoot",
			"Mission_SupportSelectSub/m_ListCellPrefab/m_cardBase:Card", "Mission_SupportSelectSub/m_ListCellPrefab/m_cardBase/m_speed:CardNum", "Mission_SupportSelectSub/m_ListCellPrefab/m_cardBase/m_level:CardNum", "Mission_SupportSelectSub/m_ListCellPrefab/m_cardBase/m_power:CardNum" },
		new[] { "Pvp_EnemySelect", "Mission_enemySelect:Mission_SupportSelect2" },
		new[] { "Mission_FinalCheck", "Mission_FinalCheck", "ADVStd" },
		new[] { "BattleLoad", "BattleLoader2" },
		new[] { "Battle", "BattleCtrl2", "BattleCtrl2/m_funcObj:BattleCtrl2_Main", "BattleUI2",
			"BattleUI2/m_waveProgressPrefab:WaveProgressUI", "BattleUI2/m_waveProgressPrefab:TweenCtrl", "BattleUI2/m_charaUIPrefab:CharaUIBase2",
			"BattleUI2/m_playerGaugePrefab:HPGauge", "BattleUI2/m_playerGaugePrefab:ATGauge", "BattleUI2/m_enemyGaugePrefab:HPGauge", "BattleUI2/m_enemyGaugePrefab:ATGauge", "BattleUI2/m_popupRootPrefab:PopupRoot", "BattleUI2/m_recoverPrefab:PopupRecover",
			"ADVBattle", "ADVBattle:UnityEngine.Camera", "ADVBattle/retryWin:BtlRetryWindow", "BtlTouchCtrl", "BtlTouchCtrl:SwipeDetector",
			"BtlTouchCtrl/link_point/1:UnityEngine.Transform", "BtlTouchCtrl/link_point/2:UnityEngine.Transform", "BtlTouchCtrl/link_point/3:UnityEngine.Transform",
			"BtlTouchCtrl/link_point/4:UnityEngine.Transform", "BtlTouchCtrl/link_point/5:UnityEngine.Transform", "BattlePVP" },
		new[] { "BattleResult", "_ResultCtrl:BattleResultCtrl" },
		new[] { "BtlNext", "BtlNextSc" },
		new[] { "SceneRelay", "SceneRelay" },
		new[] { "CharaGet", "CharaGetCtrl" },
		new[] { "CommuSelect3", "CommuSelCtrl3", "CommuSelCtrl3/gift_button:UIButton", "CommuSelCtrl3/gift_button:BtnElem", "CommuSelCtrl3/boost_button:UIButton", "CommuSelCtrl3/boost_button:BtnElem", "ADVComuSel",
			"CommuSelCtrl3/infobar_title/commu:UILabel", "CommuSelCtrl3/infobar_title/gift:UILabel", "CommuSelCtrl3/infobar_title/training:UILabel",
			"CommuSelCtrl3/infobar_title/comment:UILabel", "CommuSelCtrl3/infobar_title/event:UILabel", "CommuSelCtrl3/infobar_title/boost:UILabel" },
		new[] { "CommuEventSelect", "CommuEventSelCtrl" },
		new[] { "TrainingSelect", "TrainingSelCtrl" },
		new[] { "CommentInpSelect", "CommentSelCtrl" },
		new[] { "CommuMain", "ADVCtrl" },
		new[] { "CommuExTelop", "CommuExTelop" },
		new[] { "CommuEventResult", "CommuEventResult", "CommuEventResult/event_root:BattleEventResultUI", "CommuEventResult/event_root:TweenCtrl",
			"CommuEventResult/event_root/m_targetCountLabel:UILabel", "CommuEventResult/event_root/m_targetCountLabel:TweenCtrl",
			"CommuEventResult/event_root/m_totalCountLabel:UILabel", "CommuEventResult/event_root/m_totalCountLabel:TweenCtrl",
			"CommuEventResult/event_root/m_itemPrefab:BattleEventResultUI_Item", "CommuEventResult/event_root/m_itemPrefab:TweenCtrl",
			"CommuEventResult/event_root/m_itemPrefab/m_nameLabel/point:UILabel", "CommuEventResult/event_root/m_itemPrefab/m_nameLabel/chance:UILabel",
			"CommuEventResult/event_root/m_itemPrefab/m_countLabel/point:UILabel", "CommuEventResult/event_root/m_itemPrefab/m_countLabel/chance:UILabel" },
		new[] { "InputComment", "InputComment", "window_inputcomment", "window_inputcomment/m_search:UIButton", "window_inputcomment/m_search:BtnOpe" },
		new[] { "Changename", "Changename", "window_changename" },
		new[] { "Character_Top", "Character_Top", "ADVStd" },
		new[] { "Character_TopDumy", "Character_TopDumy" },
		new[] { "Character_CardSelect", "Character_CardSelect", "Character_CardSelect:CardDepotManager",
			"Character_CardSelect/m_execut:UIButton", "Character_CardSelect/m_execut:UISprite", "Character_CardSelect/m_reset:UIButton",
			"Character_CardSelect/touchBox:UIWidget", "Character_CardSelect/m_ListView:UIScrollView", "Character_CardSelect/m_ListView/horizontalScrollBar:UIScrollBar",
			"Character_CardSelect/m_skillRootGO:skill_root" },
		new[] { "Character_CardDetail", "Character_CardDetail" },
		new[] { "Character_CharaDetail3", "Character_CharaDetail2", "Character_CADEdit" },
		new[] { "Character_DepotEdit", "Character_DepotEdit" },
		new[] { "CharacterCardPowUp", "CharacterCardPowUp", "CharacterCardPowUpGUI", "ADVGacha", "CharacterCardPowUpGUI/m_skillRootGO:skill_root" },
		new[] { "CharacterCardSale", "CharacterCardSale", "ADVStd", "CharacterCardSale/m_saleRoot:TweenCtrl", "CharacterCardSale/m_exchageRoot:TweenCtrl" },
		new[] { "CardSort", "CardSort" },
		new[] { "CardFilter", "CardFilter" },
		new[] { "Card_Collection", "Card_Collection" },
		new[] { "FriendTop", "FriendTop", "ADVStd" },
		new[] { "FriendSearch", "FriendSearch" },
		new[] { "FriendData", "FriendData" },
		new[] { "Ranking", "Ranking", "ADVStd", "Ranking/m_SelectRankingsN:UIButton", "Ranking/m_SelectRankingsN:BtnOpe", "Ranking/m_SelectRankingsB:UIButton", "Ranking/m_SelectRankingsB:BtnOpe",
			"Ranking/m_ListGrid:UIGridEx", "Ranking/m_ListGrid_IE:UIGridEx", "Ranking/m_ListGrid_IL:UIGridEx", "Ranking/m_ListGrid_AC:UIGridEx",
			"Ranking/m_ListCellPrefabArticleT:article_button", "Ranking/m_ListCellPrefabArticleN:article_button", "Ranking/m_ListCellPrefabArticleP:article_button_pvp",
			"Ranking/m_ListCellPrefabCaption:caption_root", "Ranking/m_ListCellPrefabArticleIE:exchange_button", "Ranking/m_ListCellPrefab:giftbase",
			"Ranking/m_ListCellPrefabArticleAchievement:achievement_button", "Ranking/m_ListCellPrefabArticleAchievementDaily:achievement_button" },
		new[] { "PresentBox", "PresentBox" },
		new[] { "UseScriptsInAssetBundle" },
	};

	// Hands the table to the engine stand-in. Classes that are not in the build yet are left out of their scene.
	// Beyond "Path[:Class]", an entry may wire or set what the scene file holds:
	//   "Path:UIButtonMessage>Target.Function"   the button sends Function (with itself) to the object at Target;
	//   "Path:UIButton>Target.Method(arg)"       the button's onClick calls Target's Method, with the argument if given;
	//   "Path.field=value"                       a serialized value (string, number, bool, enum, text asset).
	// Target is a path of the same scene, or the name of an object already loaded (the singletons).
	public static void Register()
	{
		// What the asset bundles would hold: the commu and training effect sets are data assets; an SD model (the master's
		// sdmodel ids, sd_*) holds its top node, which SDModel.Init takes as its anchor, and the capsule collider that a
		// touch on a battle character hits; the rank badge reads a number from its sprites' names, so blank art holds it bare.
		Engine.AddAsset("CommuSel_FxSet", typeof(CommuSel_FxSet));
		Engine.AddAsset("TrainingSel_FxSet", typeof(CommuSel_FxSet));
		Engine.AddAssetPart("sd_", "SDCH_Top");
		Engine.AddAssetComponent("sd_", typeof(CapsuleCollider));
		Engine.AddBareScript(typeof(playerrank_assets2));
		// What the code sets when it runs, or loads from a bundle, is empty in the scene.
		Engine.LeaveEmpty("MsgDlgCore.m_current", "FriendData.playerrank");
		foreach (var scene in Table) {
			string[] objs = scene[0] == "Boot" ? Boot : scene[1..];
			var list = new System.Collections.Generic.List<(string, Type)>();
			var sets = new System.Collections.Generic.List<string>();
			foreach (var obj in objs) {
				if (obj.Contains('=') || obj.Contains('>')) sets.Add(obj);
				if (obj.Contains('=')) continue;
				string[] parts = obj.Split('>')[0].Split(':');
				string cls = parts.Length > 1 ? parts[1] : parts[0].Substring(parts[0].LastIndexOf('/') + 1);
				var t = Type.GetType(cls + ", Game") ?? Type.GetType(cls + ", Stubs");
				if (t != null) list.Add((parts[0], t));
			}
			Engine.AddScene(scene[0], list.ToArray());
			Builds.TryGetValue(scene[0], out var build);
			Engine.AddSceneBuild(scene[0], at => {
				foreach (var set in sets) Set(at, set);
				build?.Invoke(at);
			});
		}
	}

	static void Set(Func<string, GameObject> at, string entry)
	{
		int eq = entry.IndexOf('=');
		if (eq > 0) {
			string left = entry.Substring(0, eq), value = entry.Substring(eq + 1);
			int dot = left.LastIndexOf('.');
			GameObject go = at(left.Substring(0, dot));
			string name = left.Substring(dot + 1);
			foreach (var c in go.GetComponents<Component>()) {
				var f = c.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (f == null) continue;
				Type ft = f.FieldType;
				f.SetValue(c, ft == typeof(TextAsset) ? new TextAsset(value.Replace("\\n", "\n")) : ft.IsEnum ? Enum.Parse(ft, value) : Convert.ChangeType(value, ft, System.Globalization.CultureInfo.InvariantCulture));
				return;
			}
			throw new ArgumentException("no field " + name + " at " + entry);
		}
		string[] wire = entry.Split('>');
		string[] src = wire[0].Split(':');
		string call = wire[1], arg = null;
		if (call.EndsWith(")")) {
			arg = call.Substring(call.IndexOf('(') + 1).TrimEnd(')');
			call = call.Substring(0, call.IndexOf('('));
		}
		int d = call.LastIndexOf('.');
		GameObject target = at(call.Substring(0, d)), button = at(src[0]);
		string method = call.Substring(d + 1);
		var msg = button.GetComponent<UIButtonMessage>();
		if (msg != null && src[1] == "UIButtonMessage") {
			msg.target = target;
			msg.functionName = method;
			return;
		}
		foreach (var mb in target.GetComponents<MonoBehaviour>()) {
			if (!Array.Exists(mb.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic), m => m.Name == method)) continue;
			var list = (System.Collections.Generic.List<EventDelegate>)button.GetComponent(src[1]).GetType().GetField("onClick").GetValue(button.GetComponent(src[1]));
			list.Add(arg == null ? new EventDelegate(mb, method) : new EventDelegate(mb, method, arg));
			return;
		}
		throw new ArgumentException("no method " + method + " at " + entry);
	}

	// What a path string can't say: plain object creation and field setting, as the scene file holds it.
	static readonly System.Collections.Generic.Dictionary<string, Action<Func<string, GameObject>>> Builds = new() {
		// The message and error dialogs' windows (one, two and three buttons, plain and with a title, in three sizes):
		// the prefab's buttons carry their BtnOpe.
		// A window is inactive until it opens; its in tween ends in openEnd, its out tween in SetActiveFalse, so only the open
		// window's buttons (m_button1Base…) are active.
		["Boot"] = at => {
			foreach (var w in at("DontDestroyOnLoadObjects").GetComponentsInChildren<MsgDlgWindow>(true)) {
				foreach (var b in new[] { w.m_button1Base, w.m_button2Base, w.m_button3Base }) {
					if (b != null && b.GetComponent<BtnOpe>() == null) b.gameObject.AddComponent<BtnOpe>();
				}
				foreach (var (group, end) in new[] { (1, "openEnd"), (3, "SetActiveFalse") }) {
					var tw = w.m_rootTween.gameObject.AddComponent<TweenColor>();
					tw.tweenGroup = group;
					tw.duration = 0.2f;
					tw.enabled = false;
					tw.onFinished.Add(new EventDelegate(w, end));
				}
				w.gameObject.SetActive(false);
			}
			// the BP recovery window's three messages each under its root
			var bp = at("DontDestroyOnLoadObjects/MsgDlg/m_core/m_windowBPRecover").transform;
			foreach (var k in new[] { "E", "F", "B" }) {
				foreach (var n in new[] { "", "1", "2", "3" }) bp.Find("m_messageBPRecover" + k + n).SetParent(bp.Find("m_messageRoot" + k), false);
			}
			at("BootLoader2/m_changephone").SetActive(false);
		},
		// The status bar's BP and CP buttons; the banner and the fever effect show when the code turns them on.
		["MyPageV2"] = at => {
			var bar = at("StatusBar").GetComponent<StatusBar>();
			bar.BPBtnOpe = at("StatusBar/button_bp").GetComponent<BtnOpe>();
			bar.CPBtnOpe = at("StatusBar/button_cp").GetComponent<BtnOpe>();
			var page = at("MyPageV2").GetComponent<MyPageV2>();
			page.goBanner.SetActive(false);
			page.twcFever.gameObject.SetActive(false);
			page.feverFx.SetActive(false);
		},
	};
}
