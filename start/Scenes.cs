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
		"BootLoader2/m_firstDlg:TweenCtrl", "BootLoader2/m_firstDlg:window_invitationcode", "BootLoader2/m_firstDlg/m_search:UIButton", "BootLoader2/m_firstDlg/m_search:BtnOpe",
		"BootLoader2/m_downloadPrefab:downloading_root", "BootLoader2/m_downloadPrefab:ADVLoading", "BootLoader2/m_downloadPrefab/m_progress:TweenCtrl", 
		"DontDestroyOnLoadObjects", "DontDestroyOnLoadObjects/SceneLoader", "DontDestroyOnLoadObjects/SceneLoader/m_LoadingGUI2:loading_root", "DontDestroyOnLoadObjects/SceneLoader/m_LoadingGUI2/m_progress:TweenCtrl",
		"DontDestroyOnLoadObjects/NetworkConfig",
		"DontDestroyOnLoadObjects/CrashWatch", "DontDestroyOnLoadObjects/SEADMan",
		"DontDestroyOnLoadObjects/EndPoints", "DontDestroyOnLoadObjects/ParamWatcher", "DontDestroyOnLoadObjects/TeamInfo",
		"DontDestroyOnLoadObjects/AssetBundleMan", "DontDestroyOnLoadObjects/ShortCutCtrl", "DontDestroyOnLoadObjects/MsgDlg",
		"DontDestroyOnLoadObjects/ShortCutCtrl/btns/001:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/002:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/003:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/004:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/005:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/006:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/007:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/008:ShortCutBtn",
		"DontDestroyOnLoadObjects/ShortCutCtrl/btns/009:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/010:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/011:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/012:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/013:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/014:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/015:ShortCutBtn", "DontDestroyOnLoadObjects/ShortCutCtrl/btns/016:ShortCutBtn",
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
		new[] { "MyPageV2", "MyPageV2", "MyPageV2/presentIcon/newicon:UISprite", "MyPageV2/presentIcon/num:UILabel", "ADVMPS2", "ADVMPS2/guideWinTwCtrl:TweenCtrl", "ADVMPS2/guideWinTwCtrl/guideBtn:UIButton", "ADVMPS2/guideWinTwCtrl/guideBtn:BtnOpe", "MainMenuMain", "StatusBar" },
		new[] { "LoginBonus", "LIBonus", "ADVLIBonus", "LIBPanel" },
		new[] { "Webbase", "Webbase", "Webbase/m_autojoinRoot:autojoin_root3" },
		new[] { "MenuTop2", "MenuTop", "MenuTop/m_changename:window_changename", "MenuTop/m_changename/m_search:UIButton", "MenuTop/m_changename/m_search:BtnOpe",
			"MenuTop/m_inputcode:window_inputcode", "MenuTop/m_inputcode/m_search:UIButton", "MenuTop/m_inputcode/m_search:BtnOpe" },
		new[] { "GachaTop3", "GachaTop", "GachaTopGUI", "ADVGacha", "GachaSheet", "GachaBanner" },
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
		foreach (var scene in Table) {
			string[] objs = scene[0] == "Boot" ? Boot : scene[1..];
			var list = new System.Collections.Generic.List<(string, Type)>();
			foreach (var obj in objs) {
				string[] parts = obj.Split(':');
				string cls = parts.Length > 1 ? parts[1] : parts[0].Substring(parts[0].LastIndexOf('/') + 1);
				var t = Type.GetType(cls + ", Game") ?? Type.GetType(cls + ", Stubs");
				if (t != null) list.Add((parts[0], t));
			}
			Engine.AddScene(scene[0], list.ToArray());
		}
	}
}
