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
		"BootLoader2/m_downloadPrefab:downloading_root", "BootLoader2/m_downloadPrefab:ADVLoading", "BootLoader2/m_downloadPrefab/m_progress:TweenCtrl", 
		"DontDestroyOnLoadObjects", "DontDestroyOnLoadObjects/SceneLoader", "DontDestroyOnLoadObjects/NetworkConfig",
		"DontDestroyOnLoadObjects/CrashWatch", "DontDestroyOnLoadObjects/SEADMan",
		"DontDestroyOnLoadObjects/EndPoints", "DontDestroyOnLoadObjects/ParamWatcher", "DontDestroyOnLoadObjects/TeamInfo",
		"DontDestroyOnLoadObjects/AssetBundleMan", "DontDestroyOnLoadObjects/ShortCutCtrl", "DontDestroyOnLoadObjects/MsgDlg",
		"DontDestroyOnLoadObjects/ErrDlg", "DontDestroyOnLoadObjects/GuideWin",
		"DontDestroyOnLoadObjects/GuideWin:Win3DChar", "DontDestroyOnLoadObjects/GuideWin:WinText", "DontDestroyOnLoadObjects/CModelHolder",
		"DontDestroyOnLoadObjects/ADVCore", "DontDestroyOnLoadObjects/BattleInfo2", "DontDestroyOnLoadObjects/LoadingTC",
		"DontDestroyOnLoadObjects/sysakb:SoundPRIDELORTypeSet", "DontDestroyOnLoadObjects/sysakb:SoundPRIDELORSet",
	};

	static readonly string[][] Table = {
		new[] { "Boot" },
		new[] { "MyPageV2Kicker", "MyPageV2Kicker", "ADVMPV2K" },
		new[] { "MyPageV2", "MyPageV2", "MyPageV2/presentIcon/newicon:UISprite", "ADVMPS2", "MainMenuMain", "StatusBar" },
		new[] { "LoginBonus", "LIBonus", "ADVLIBonus", "LIBPanel" },
		new[] { "Webbase", "Webbase" },
		new[] { "MenuTop2", "MenuTop" },
		new[] { "GachaTop3", "GachaTop", "GachaTopGUI", "ADVGacha", "GachaSheet", "GachaBanner" },
		new[] { "ShopLoader", "ShopLoader" },
		new[] { "ShopTop", "ShopTop" },
		new[] { "Shop", "Shop", "ShopInfo" },
		new[] { "Mission_Top3", "Mission_Top2" },
		new[] { "Mission_SupportSelect", "Mission_SupportSelect2" },
		new[] { "Pvp_EnemySelect", "Mission_enemySelect:Mission_SupportSelect2" },
		new[] { "Mission_FinalCheck", "Mission_FinalCheck" },
		new[] { "BattleLoad", "BattleLoader2" },
		new[] { "Battle", "BattleCtrl2", "BattleCtrl2/m_funcObj:BattleCtrl2_Main", "BattleUI2", "ADVBattle", "BtlTouchCtrl", "BattlePVP" },
		new[] { "BattleResult", "BattleResultCtrl" },
		new[] { "BtlNext", "BtlNextSc" },
		new[] { "SceneRelay", "SceneRelay" },
		new[] { "CharaGet", "CharaGetCtrl" },
		new[] { "CommuSelect3", "CommuSelCtrl3", "ADVComuSel" },
		new[] { "CommuEventSelect", "CommuEventSelCtrl" },
		new[] { "TrainingSelect", "TrainingSelCtrl" },
		new[] { "CommentInpSelect", "CommentSelCtrl" },
		new[] { "CommuMain", "ADVCtrl" },
		new[] { "CommuExTelop", "CommuExTelop" },
		new[] { "CommuEventResult", "CommuEventResult" },
		new[] { "InputComment", "InputComment", "window_inputcomment" },
		new[] { "Changename", "Changename", "window_changename" },
		new[] { "Character_Top", "Character_Top" },
		new[] { "Character_TopDumy", "Character_TopDumy" },
		new[] { "Character_CardSelect", "Character_CardSelect", "CardDepotManager" },
		new[] { "Character_CardDetail", "Character_CardDetail" },
		new[] { "Character_CharaDetail3", "Character_CharaDetail2", "Character_CADEdit" },
		new[] { "Character_DepotEdit", "Character_DepotEdit" },
		new[] { "CharacterCardPowUp", "CharacterCardPowUp", "CharacterCardPowUpGUI" },
		new[] { "CharacterCardSale", "CharacterCardSale" },
		new[] { "CardSort", "CardSort" },
		new[] { "CardFilter", "CardFilter" },
		new[] { "Card_Collection", "Card_Collection" },
		new[] { "FriendTop", "FriendTop" },
		new[] { "FriendSearch", "FriendSearch" },
		new[] { "FriendData", "FriendData" },
		new[] { "Ranking", "Ranking" },
		new[] { "PresentBox", "PresentBox" },
		new[] { "UseScriptsInAssetBundle" },
	};

	// Hands the table to the engine stand-in. Classes that are not in the build yet are left out of their scene.
	public static void Register()
	{
		foreach (var scene in Table) {
			string[] objs = scene[0] == "Boot" ? Boot : scene[1..];
			var list = new System.Collections.Generic.List<(string, Type)>();
			foreach (var obj in objs) {
				string[] parts = obj.Split(':');
				var t = Type.GetType((parts.Length > 1 ? parts[1] : parts[0].Substring(parts[0].LastIndexOf('/') + 1)) + ", Game");
				if (t != null) list.Add((parts[0], t));
			}
			Engine.AddScene(scene[0], list.ToArray());
		}
	}
}
