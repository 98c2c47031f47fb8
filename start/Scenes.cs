// The scene table that Unity's build settings and scene files would give: each scene's name and the objects it holds.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the whole scene list and builds it in two stages. Register is the only public member. It
/// walks Table, taking the boot row's objects from Boot, and declares each scene's components from
/// its entries. It then gives the engine a build callback that applies the scene's value and wiring
/// entries through Set and after that runs the matching Builds action. Elements, Wired and the
/// small helpers only serve those two stages.
/// </summary>
public static class Scenes
{
	// Each object is "[Parent/…/]Name[:Class]": the class is Name when not given. "A/B" makes B a child of A, or,
	// where B is a GameObject field of A with Prefab in its name, the prefab that field holds;
	// in scene 0, the boot/title scene, the singletons hang under DontDestroyOnLoadObjects.
	static readonly string[] Boot = {
		"BootLoader2", "BootLoader2:SoundPRIDELORTypeSet", "BootLoader2:SoundPRIDELORSet",
		"BootLoader2/m_titleBG:TweenCtrl", "BootLoader2/m_titleBG:UIButton>BootLoader2.OnClickBG", "BootLoader2/m_titleRoot:TweenCtrl", "BootLoader2/m_titleRoot/button_info:UIButton>BootLoader2.OnClickOpenURL",
		"BootLoader2/m_titleRoot/button_cache:UIButton>BootLoader2.OnClickCache", "BootLoader2/m_Bridge:TweenCtrl", "BootLoader2/m_Bridge:UIButton>BootLoader2.OnClickBridge", "BootLoader2/m_titleBuckup/button_regist:UIButton>BootLoader2.OnClickRegist",
		"BootLoader2/m_changephone:window_changephone", "BootLoader2/m_changephone/button_codegen:UIButton>BootLoader2/m_changephone.OnClickCodeGen", "BootLoader2/m_changephone/button_close:UIButton>BootLoader2/m_changephone.OnClickReturn2",
		"BootLoader2/m_firstB1:TweenCtrl", "BootLoader2/m_firstB1/button_new:UIButton>BootLoader2.OnClickNew", "BootLoader2/m_firstB2:TweenCtrl", "BootLoader2/m_firstB2/button_continue:UIButton>BootLoader2.OnClickContinue",
		"BootLoader2/m_firstDlg:TweenCtrl", "BootLoader2/m_firstDlg:window_invitationcode", "BootLoader2/m_firstDlg/m_search:UIButton>BootLoader2/m_firstDlg.OnClickCreateUser", "BootLoader2/m_firstDlg/m_search:BtnOpe", "BootLoader2/m_firstDlg/m_search.m_autoDisable=true",
		"BootLoader2/m_firstDlg/m_searchID:UIInput", "BootLoader2/m_firstDlg/m_searchID:UIInput.onChange>BootLoader2/m_firstDlg.OnChengedInput",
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
		"DontDestroyOnLoadObjects/ErrDlg", "DontDestroyOnLoadObjects/GuideWin", "DontDestroyOnLoadObjects/BtnHolder",
		"DontDestroyOnLoadObjects/GuideWin:Win3DChar", "DontDestroyOnLoadObjects/GuideWin:WinText", "DontDestroyOnLoadObjects/CModelHolder",
		"DontDestroyOnLoadObjects/ADVCore", "DontDestroyOnLoadObjects/BattleInfo2", "DontDestroyOnLoadObjects/LoadingTC",
		"DontDestroyOnLoadObjects/sysakb:SoundPRIDELORTypeSet", "DontDestroyOnLoadObjects/sysakb:SoundPRIDELORSet",
	};

	/// <summary>
	/// Each row is one scene. Element 0 is the scene's name, which is the key for AddScene,
	/// AddSceneBuild and Builds, and the other elements are its object entries. The boot row holds
	/// only its name because Register reads its objects from Boot. Rows are registered in this
	/// order, so the boot row, being first, is the one the Boot comment calls scene 0. A row with
	/// nothing after its name, such as the last one, still registers a scene with no components.
	/// Rows that need computed entries append them with Concat and end in ToArray, because each row
	/// must be a string array.
	/// </summary>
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
			"LIBPanel/texItem/day1:UITexture", "LIBPanel/texItem/day2:UITexture", "LIBPanel/texItem/day3:UITexture", "LIBPanel/texItem/day4:UITexture", "LIBPanel/texItem/day5:UITexture", "LIBPanel/texItem/day6:UITexture", "LIBPanel/texItem/day7:UITexture",
			"ADVLIBonus/labelTextArea.m_width=1000", "ADVLIBonus/nextBtn:ADVNextBtn", "ADVLIBonus/nextBtn/hit:UnityEngine.BoxCollider", "ADVLIBonus/nextBtn/hit:UIButtonMessage>ADVLIBonus/nextBtn.CBNxtBtn", "ADVLIBonus/fadeCtrl:TweenCtrl", "ADVLIBonus/fadeCtrl/in:TweenColor>ADVLIBonus.CBTweenFinish", "ADVLIBonus/fadeCtrl/in.tweenGroup=1", "ADVLIBonus/fadeCtrl/out:TweenColor>ADVLIBonus.CBTweenFinish", "ADVLIBonus/fadeCtrl/out.tweenGroup=2" },
		new[] { "Webbase", "Webbase", "Webbase/button_cp:UIButton", "Webbase/button_cp:ShortCutKicker", "Webbase/m_return:UISprite", "Webbase/m_return:UIButton>Webbase.OnClickReturn", "Webbase/m_autojoinRoot:autojoin_root3", "Webbase/m_autojoinRoot/m_checks/0:UISprite", "Webbase/m_autojoinRoot/m_checks/1:UISprite", "Webbase/m_autojoinRoot/m_checks/2:UISprite", "Webbase/m_autojoinRoot/autojoin0:UIButton>Webbase/m_autojoinRoot.OnClickState(0)", "Webbase/m_autojoinRoot/autojoin1:UIButton>Webbase/m_autojoinRoot.OnClickState(1)", "Webbase/m_autojoinRoot/autojoin2:UIButton>Webbase/m_autojoinRoot.OnClickState(2)" },
		new[] { "MenuTop2", "MenuTop", "MenuTop/button_cp:UIButton>MenuTop.OnClickCP", "MenuTop/button_cp:ShortCutKicker", "MenuTop/m_ListGrid:UIGrid", "MenuTop/m_ListGrid/button_playerinformation:button_item", "MenuTop/m_ListGrid/button_stoneinformation:button_item", "MenuTop/m_ListGrid/button_playerrank:button_item", "MenuTop/m_ListGrid/button_presentitem:button_item", "MenuTop/m_ListGrid/button_cardcollection:button_item", "MenuTop/m_ListGrid/button_depot:button_item", "MenuTop/m_ListGrid/button_ranking:button_item", "MenuTop/m_ListGrid/button_reward:button_item", "MenuTop/m_ListGrid/button_changename:button_item", "MenuTop/m_ListGrid/button_input:button_item", "MenuTop/m_ListGrid/button_changephone:button_item", "MenuTop/m_ListGrid/button_notice:button_item", "MenuTop/m_ListGrid/button_help:button_item", "MenuTop/m_ListGrid/button_policy:button_item", "MenuTop/m_ListGrid/button_credit:button_item", "MenuTop/m_ListGrid/button_inquiry:button_item", "MenuTop/m_ListGrid/button_version:button_item", "MenuTop/m_ListGrid/button_option:button_item", "MenuTop/m_ListGrid/button_option2:button_item", "MenuTop/m_ListGrid/button_autojoin:button_item", "MenuTop/m_ListGrid/button_ cache:button_item", "MenuTop/m_ListGrid/button_twitter:button_item", "MenuTop/m_ListGrid/button_every:button_item", "MenuTop/m_ListGrid/button_google:button_item", "MenuTop/m_return:UIButton>MenuTop.OnClickReturn",
			"MenuTop/m_changename:window_changename", "MenuTop/m_changename/m_search:UIButton>MenuTop/m_changename.OnClickSearch", "MenuTop/m_changename/m_search:BtnOpe", "MenuTop/m_changename/m_search.m_autoDisable=true",
			"MenuTop/m_changename/m_searchID:UIInput", "MenuTop/m_changename/m_searchID:UIInput.onChange>MenuTop/m_changename.OnChengedInput", "MenuTop/m_changename/m_searchID:UIInput.onSubmit>MenuTop/m_changename.OnSubmit", "MenuTop/m_changename/m_searchID.characterLimit=10", "MenuTop/m_changename/button_close:UIButton>MenuTop/m_changename.OnClickReturn",
			"MenuTop/m_inputcode:window_inputcode", "MenuTop/m_inputcode/m_search:UIButton>MenuTop/m_inputcode.OnClickSearch", "MenuTop/m_inputcode/m_search:BtnOpe", "MenuTop/m_inputcode/m_search.m_autoDisable=true",
			"MenuTop/m_inputcode/m_searchID:UIInput", "MenuTop/m_inputcode/m_searchID:UIInput.onChange>MenuTop/m_inputcode.OnChengedInput", "MenuTop/m_inputcode/m_searchID.characterLimit=16", "MenuTop/m_inputcode/button_close:UIButton>MenuTop/m_inputcode.OnClickReturn",
			"MenuTop/m_changephone:window_changephone", "MenuTop/m_changephone/button_codegen:UIButton>MenuTop/m_changephone.OnClickCodeGen", "MenuTop/m_changephone/button_close:UIButton>MenuTop/m_changephone.OnClickReturn",
			"MenuTop/m_playerinformation:window_playerinformation", "MenuTop/m_playerinformation/button_close:UIButton>MenuTop/m_playerinformation.OnClickReturn",
			"MenuTop/m_stoneinformatiocn:window_stoneinformatiocn", "MenuTop/m_stoneinformatiocn/button_close:UIButton>MenuTop/m_stoneinformatiocn.OnClickReturn",
			"MenuTop/m_version:window_versioninfo", "MenuTop/m_version/button_close:UIButton>MenuTop/m_version.OnClickReturn" },
		// the gacha is left through the shortcut menu, which its kicker opens on a hold
		new[] { "GachaTop3", "GachaTop", "GachaTopGUI", "ADVGacha", "GachaBanner",
			"GachaTopGUI/button_cp:UIButton", "GachaTopGUI/button_cp:ShortCutKicker",
			"GachaTopGUI/m_tabNormal:Gacha_TopTab", "GachaTopGUI/m_tabNormal:UIButton>GachaTopGUI/m_tabNormal.OnPressTab", "GachaTopGUI/m_tabEvent:Gacha_TopTab", "GachaTopGUI/m_tabEvent:UIButton>GachaTopGUI/m_tabEvent.OnPressTab",
			"GachaTopGUI/m_tabTicket:Gacha_TopTab", "GachaTopGUI/m_tabTicket:UIButton>GachaTopGUI/m_tabTicket.OnPressTab", "GachaTopGUI/m_tabSpecial:Gacha_TopTab", "GachaTopGUI/m_tabSpecial:UIButton>GachaTopGUI/m_tabSpecial.OnPressTab",
			"GachaTopGUI/m_ticketGrid:UIGrid", "GachaTopGUI/m_ticketBase:gacha_ticketbase", "GachaTopGUI/m_ticketBase:UIButton", "GachaTopGUI/m_ticketBase:UIButtonMessage>GachaTopGUI/m_ticketBase.OnClickItem",
			"GachaTopGUI/m_buttonBase:GachaButton", "GachaTopGUI/m_buttonBase:UIButton", "GachaTopGUI/m_buttonBase:BtnOpe", "GachaTopGUI/m_buttonBase:BtnElem", "GachaTopGUI/m_buttonBase:UIButtonMessage>GachaTopGUI.OnClickGachaButton",
			"GachaBanner/m_infoButton:UIButton", "GachaBanner/m_infoButton:UIButtonMessage>GachaTopGUI.OnClickInfo", "GachaBanner/m_sheetButton:UIButton", "GachaBanner/m_sheetButton:UIButtonMessage>GachaTopGUI.OnClickSheet",
			"GachaTopGUI/m_premium10:window_premiumgacha10play_title", "GachaTopGUI/m_premium10/button_ok:UIButton>GachaTopGUI.OnClickMultiOK", "GachaTopGUI/m_premium10/button_close:UIButton>GachaTopGUI.OnClickMultiClose",
			"GachaTopGUI/m_point10:window_pointgacha10play_title", "GachaTopGUI/m_point10/button_ok:UIButton>GachaTopGUI.OnClickMultiOK", "GachaTopGUI/m_point10/button_close:UIButton>GachaTopGUI.OnClickMultiClose",
			"GachaTopGUI/m_infoPage", "GachaTopGUI/m_infoPage/button_close:UIButton>GachaTopGUI.OnClickInfoClose",
			"ADVGacha/gscom:GachaSheet", "ADVGacha/gscom:TweenCtrl", "ADVGacha/gscom/anim_comp:TweenCtrl2", "ADVGacha/gscom/position1/stamp:TweenCtrl2", "ADVGacha/gscom/position2/stamp:TweenCtrl2",
			"ADVGacha/gscom/position3/stamp:TweenCtrl2", "ADVGacha/gscom/position4/stamp:TweenCtrl2", "ADVGacha/gscom/position5/stamp:TweenCtrl2", "ADVGacha/gscom/position6/stamp:TweenCtrl2",
			"ADVGacha/gscom/changeButton:UIButton", "ADVGacha/nextBtn:ADVNextBtn", "ADVGacha/nextBtn/hit:UnityEngine.BoxCollider", "ADVGacha/nextBtn/hit:UIButtonMessage>ADVGacha/nextBtn.CBNxtBtn", "GachaBanner/m_newIcon:UISprite" },
		new[] { "ShopLoader", "ShopLoader", "ShopInfo" },
		new[] { "ShopTop", "ShopTop", "ADVStd", "ShopTop/button_cp:UIButton>ShopTop.OnClickCP", "ShopTop/button_cp:ShortCutKicker", "ShopTop/button001:UIButton>ShopTop.OnClickButton001", "ShopTop/button002:UIButton>ShopTop.OnClickButton002", "ShopTop/button003:UIButton>ShopTop.OnClickButton003", "ShopTop/button004:UIButton>ShopTop.OnClickButton004", "ShopTop/button005:UIButton>ShopTop.OnClickButton005", "ShopTop/button_return:UIButton>ShopTop.OnClickReturn", "ShopTop/m_Coution:window_normal", "ShopTop/m_Coution/button_no:UIButton>ShopTop.OnClickCoutionNO", "ShopTop/m_Coution/button_yes:UIButton>ShopTop.OnClickCoutionOK", "ShopTop/m_Done:window_normal", "ShopTop/m_Done/button_ok:UIButton>ShopTop.OnClickDONE" },
		new[] { "Shop", "Shop", "ShopInfo", "Shop/button_cp:UIButton>Shop.OnClickCP", "Shop/button_cp:ShortCutKicker", "Shop/m_ListGrid:UIGrid", "Shop/m_ListCellPrefab:button_root", "Shop/m_ListCellPrefab:UnityEngine.BoxCollider", "Shop/m_ListCellPrefab:UIButton", "Shop/m_ListCellPrefab:UIButtonMessage>Shop/m_ListCellPrefab.OnPressItem", "Shop/button_return:UIButton>Shop.OnClickReturn", "Shop/button_tradelaw:UIButton>Shop.OnClickTradelaw", "Shop/m_buying:window_buying", "Shop/m_normal:window_normal", "Shop/m_normal/button_ok:UIButton>Shop.OnClickNormal", "Shop/m_request:window_root_request", "Shop/m_request.m_MethodNameYes=OnClickRequestYES", "Shop/m_request.m_MethodNameNo=OnClickRequestNO", "Shop/m_request/button_yes:UIButton>Shop/m_request.OnClickYES", "Shop/m_request/button_no:UIButton>Shop/m_request.OnClickNO", "Shop/m_registselect:window_root_registselect", "Shop/m_registselect.m_MethodNameYes=OnClickRegistselectYES", "Shop/m_registselect.m_MethodNameNo=OnClickRegistselectNO", "Shop/m_registselect/button_yes:UIButton>Shop/m_registselect.OnClickYES", "Shop/m_registselect/button_no:UIButton>Shop/m_registselect.OnClickNO", "Shop/m_registselect/m_upYear:UIButton", "Shop/m_registselect/m_upYear:UIEventTrigger.onPress>Shop/m_registselect.OnPressUpYear", "Shop/m_registselect/m_upYear:UIEventTrigger.onRelease>Shop/m_registselect.OnReleaseUpYear", "Shop/m_registselect/m_downYear:UIButton", "Shop/m_registselect/m_downYear:UIEventTrigger.onPress>Shop/m_registselect.OnPressDownYear", "Shop/m_registselect/m_downYear:UIEventTrigger.onRelease>Shop/m_registselect.OnReleaseDownYear", "Shop/m_registselect/m_upMonth:UIButton", "Shop/m_registselect/m_upMonth:UIEventTrigger.onPress>Shop/m_registselect.OnPressUpMonth", "Shop/m_registselect/m_upMonth:UIEventTrigger.onRelease>Shop/m_registselect.OnReleaseUpMonth", "Shop/m_registselect/m_downMonth:UIButton", "Shop/m_registselect/m_downMonth:UIEventTrigger.onPress>Shop/m_registselect.OnPressDownMonth", "Shop/m_registselect/m_downMonth:UIEventTrigger.onRelease>Shop/m_registselect.OnReleaseDownMonth", "Shop/m_registration:window_root_registration", "Shop/m_registration.m_MethodNameYes=OnClickRegistrationYES", "Shop/m_registration.m_MethodNameNo=OnClickRegistrationNO", "Shop/m_registration/button_yes:UIButton>Shop/m_registration.OnClickYES", "Shop/m_registration/button_no:UIButton>Shop/m_registration.OnClickNO", "Shop/m_agecheck:window_root_agecheck", "Shop/m_agecheck.m_MethodNameYes=OnClickAgecheckYES", "Shop/m_agecheck.m_MethodNameNo=OnClickAgecheckNO", "Shop/m_agecheck/button_yes:UIButton>Shop/m_agecheck.OnClickYES", "Shop/m_agecheck/button_no:UIButton>Shop/m_agecheck.OnClickNO" },
		new[] { "Mission_Top3", "Mission_Top2", "Mission_Top2/button_cp:UIButton", "Mission_Top2/button_cp:ShortCutKicker", "Mission_Top2/m_chapterCell:MissionSelect_chapterCell", "Mission_Top2/m_chapterCell/button_sub:UIButtonMessage>Mission_Top2/m_chapterCell.OnClickSub" },
		// the quest select that the support select goes back to: the quest list, on the chapter the player came from
		new[] { "Mission_QuestSelect2", "Mission_Top2", "Mission_Top2/m_chapterCell:MissionSelect_chapterCell", "Mission_Top2/m_chapterCell/button_sub:UIButtonMessage>Mission_Top2/m_chapterCell.OnClickSub" },
		new[] { "Mission_SupportSelect", "Mission_SupportSelectSub:Mission_SupportSelect2", "ADVStd",
			"Mission_SupportSelectSub/button_cp:UIButton>Mission_SupportSelectSub.OnClickCP", "Mission_SupportSelectSub/button_cp:ShortCutKicker",
			"Mission_SupportSelectSub/m_arrowLeft/arrowL:UIButtonMessage>Mission_SupportSelectSub.OnClickArrow", "Mission_SupportSelectSub/m_arrowRight/arrowR:UIButtonMessage>Mission_SupportSelectSub.OnClickArrow",
			"Mission_SupportSelectSub/m_ListGrid:UIGrid", "Mission_SupportSelectSub/m_ListGrid:UICenterOnChildEx", "Mission_SupportSelectSub/m_ListCellPrefab:chararoot",
			"Mission_SupportSelectSub/m_ListCellPrefab/m_cardBase:Card", "Mission_SupportSelectSub/m_ListCellPrefab/m_cardBase/m_speed:CardNum", "Mission_SupportSelectSub/m_ListCellPrefab/m_cardBase/m_level:CardNum", "Mission_SupportSelectSub/m_ListCellPrefab/m_cardBase/m_power:CardNum",
			"Mission_SupportSelectSub/m_ListCellPrefab.isPushEnable=true", "Mission_SupportSelectSub/button_return:UIButton>Mission_SupportSelectSub.OnClickReturn",
			"Mission_SupportSelectSub/m_ListCellPrefab:BtnElem_chararoot", "Mission_SupportSelectSub/button_return:BtnElem_UIButton3",
			"Mission_SupportSelectSub/m_decknumber:decknumber_status", "Mission_SupportSelectSub/m_decknumber.m_methodName=OnClickAutoSet", "Mission_SupportSelectSub/m_decknumber/button_autoset:UIButton>Mission_SupportSelectSub/m_decknumber.OnClickAutoSet",
			"Mission_SupportSelectSub/m_freindAllagreement:freind_allagreement", "Mission_SupportSelectSub/m_freindAllagreement.m_methodName=OnClickAllAgreement", "Mission_SupportSelectSub/m_freindAllagreement/m_agreementButton:UIButton>Mission_SupportSelectSub/m_freindAllagreement.OnClickAllAgreement" },
		new[] { "Pvp_EnemySelect", "Mission_enemySelect:Mission_SupportSelect2", "Mission_enemySelect/m_ListGrid:UIGrid", "Mission_enemySelect/m_ListGrid:UICenterOnChildEx", "Mission_enemySelect/m_ListCellPrefab:chararoot", "Mission_enemySelect/m_GUIRoot/button_next:UIButton>Mission_enemySelect.OnClickNext", "Mission_enemySelect/m_GUIRoot/button_back:UIButton>Mission_enemySelect.OnClickReturn",
			"Mission_enemySelect/enemyDeck/0:chararoot", "Mission_enemySelect/enemyDeck/0/m_cardBase:Card", "Mission_enemySelect/enemyDeck/0/m_cardBase/m_speed:CardNum", "Mission_enemySelect/enemyDeck/0/m_cardBase/m_level:CardNum", "Mission_enemySelect/enemyDeck/0/m_cardBase/m_power:CardNum", "Mission_enemySelect/enemyDeck/1:chararoot", "Mission_enemySelect/enemyDeck/1/m_cardBase:Card", "Mission_enemySelect/enemyDeck/1/m_cardBase/m_speed:CardNum", "Mission_enemySelect/enemyDeck/1/m_cardBase/m_level:CardNum", "Mission_enemySelect/enemyDeck/1/m_cardBase/m_power:CardNum", "Mission_enemySelect/enemyDeck/2:chararoot", "Mission_enemySelect/enemyDeck/2/m_cardBase:Card", "Mission_enemySelect/enemyDeck/2/m_cardBase/m_speed:CardNum", "Mission_enemySelect/enemyDeck/2/m_cardBase/m_level:CardNum", "Mission_enemySelect/enemyDeck/2/m_cardBase/m_power:CardNum", "Mission_enemySelect/enemyDeck/3:chararoot", "Mission_enemySelect/enemyDeck/3/m_cardBase:Card", "Mission_enemySelect/enemyDeck/3/m_cardBase/m_speed:CardNum", "Mission_enemySelect/enemyDeck/3/m_cardBase/m_level:CardNum", "Mission_enemySelect/enemyDeck/3/m_cardBase/m_power:CardNum", "Mission_enemySelect/enemyDeck/4:chararoot", "Mission_enemySelect/enemyDeck/4/m_cardBase:Card", "Mission_enemySelect/enemyDeck/4/m_cardBase/m_speed:CardNum", "Mission_enemySelect/enemyDeck/4/m_cardBase/m_level:CardNum", "Mission_enemySelect/enemyDeck/4/m_cardBase/m_power:CardNum" },
		new[] { "Mission_FinalCheck", "Mission_FinalCheck", "ADVStd", "Mission_FinalCheck/button_cp:UIButton", "Mission_FinalCheck/button_cp:ShortCutKicker", "Mission_FinalCheck/m_GoBottan:UIButton>Mission_FinalCheck.OnClickGo", "Mission_FinalCheck/m_Tactics:UIButton>Mission_FinalCheck.OnClickTactics",
			"Mission_FinalCheck/arrowL:UIButton>Mission_FinalCheck.OnClickDeckUp", "Mission_FinalCheck/arrowR:UIButton>Mission_FinalCheck.OnClickDeckDown",
			"Mission_FinalCheck/button_deck:UIButton>Mission_FinalCheck.OnClickGoDeck", "Mission_FinalCheck/button_return:UIButton>Mission_FinalCheck.OnClickReturn",
			"Mission_FinalCheck/m_GoBottan:BtnElem_UIButton3", "Mission_FinalCheck/m_Tactics:BtnElem_UIButton3", "Mission_FinalCheck/arrowL:BtnElem_UIButton3", "Mission_FinalCheck/arrowR:BtnElem_UIButton3", "Mission_FinalCheck/button_deck:BtnElem_UIButton3", "Mission_FinalCheck/button_return:BtnElem_UIButton3",
			"Mission_FinalCheck/m_Graphs/graph0:chara_data", "Mission_FinalCheck/m_Graphs/graph1:chara_data", "Mission_FinalCheck/m_Graphs/graph2:chara_data", "Mission_FinalCheck/m_Graphs/graph3:chara_data", "Mission_FinalCheck/m_Graphs/graph4:chara_data", "Mission_FinalCheck/m_Graphs/graph5:chara_data", "Mission_FinalCheck/m_Graphs/graph6:chara_data", "Mission_FinalCheck/m_Graphs/graph7:chara_data", "Mission_FinalCheck/m_Graphs/graph8:chara_data", "Mission_FinalCheck/m_Graphs/graph9:chara_data",
			"Mission_FinalCheck/m_GraphBGs/graphbg0:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg1:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg2:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg3:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg4:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg5:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg6:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg7:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg8:chara_data", "Mission_FinalCheck/m_GraphBGs/graphbg9:chara_data" }
			.Concat(Enumerable.Range(0, 10).Select(i => "Mission_FinalCheck/m_Graphs/graph" + i + "/m_propertySelect:UIButton>Mission_FinalCheck/m_Graphs/graph" + i + ".OnClickPropertySelect")).ToArray(),
		new[] { "BattleLoad", "BattleLoader2" },
		new[] { "Battle", "BattleCtrl2", "BattleCtrl2/m_funcObj:BattleCtrl2_Main", "BattleUI2",
			"BattleUI2/m_waveProgressPrefab:WaveProgressUI", "BattleUI2/m_waveProgressPrefab:TweenCtrl", "BattleUI2/m_charaUIPrefab:CharaUIBase2",
			"BattleUI2/m_playerGaugePrefab:HPGauge", "BattleUI2/m_playerGaugePrefab:ATGauge", "BattleUI2/m_enemyGaugePrefab:HPGauge", "BattleUI2/m_enemyGaugePrefab:ATGauge", "BattleUI2/m_popupRootPrefab:PopupRoot", "BattleUI2/m_recoverPrefab:PopupRecover",
			"BattleUI2/m_playerGaugePrefab/time:UISprite", "BattleUI2/m_enemyGaugePrefab/time:UISprite",
			"BattleUI2/m_userPanel:BattleUserPanel2", "BattleUI2/m_userPanel:SPGauge", "BattleUI2/m_userPanel:SPGauge", "BattleUI2/m_userPanel/m_sp_bar_flashPrefab:TweenCtrl",
			"BattleUI2/m_userPanel/sp_gauge_r:UISprite", "BattleUI2/m_userPanel/sp_gauge_r/1:UnityEngine.Transform", "BattleUI2/m_userPanel/sp_gauge_r/2:UnityEngine.Transform", "BattleUI2/m_userPanel/sp_gauge_r/3:UnityEngine.Transform", "BattleUI2/m_userPanel/sp_gauge_r/4:UnityEngine.Transform", "BattleUI2/m_userPanel/sp_gauge_r/5:UnityEngine.Transform",
			"BattleUI2/m_userPanel/sp_gauge_l:UISprite", "BattleUI2/m_userPanel/sp_gauge_l/1:UnityEngine.Transform", "BattleUI2/m_userPanel/sp_gauge_l/2:UnityEngine.Transform", "BattleUI2/m_userPanel/sp_gauge_l/3:UnityEngine.Transform", "BattleUI2/m_userPanel/sp_gauge_l/4:UnityEngine.Transform", "BattleUI2/m_userPanel/sp_gauge_l/5:UnityEngine.Transform",
			"BattleUI2/m_userPanel/button_pause:UIButton", "BattleUI2/m_userPanel/button_pause:BtnElem_UIButton",
			"BattleUI2/m_pauseDlgItemsPrefab:BattlePauseDlg_Items", "BattleUI2/m_pauseDlgItemsPrefab/button_resume:UIButtonMessage>BattleUI2/m_pauseDlgItemsPrefab.OnClickYes", "BattleUI2/m_pauseDlgItemsPrefab/button_resume:BtnOpe", "BattleUI2/m_pauseDlgItemsPrefab/button_giveup:UIButtonMessage>BattleUI2/m_pauseDlgItemsPrefab.OnClickNo",
			"BattleUI2/m_pauseDlgConfirmPrefab:BattlePauseDlg_Confirm", "BattleUI2/m_pauseDlgConfirmPrefab/button_yes:UIButtonMessage>BattleUI2/m_pauseDlgConfirmPrefab.OnClickYes", "BattleUI2/m_pauseDlgConfirmPrefab/button_yes:BtnOpe", "BattleUI2/m_pauseDlgConfirmPrefab/button_no:UIButtonMessage>BattleUI2/m_pauseDlgConfirmPrefab.OnClickNo",
			"BattleUI2/m_relayDlgPrefab/relayDlg0:BattleRelayDlg", "BattleUI2/m_relayDlgPrefab/relayDlg0/button_continue:UIButtonMessage>BattleUI2/m_relayDlgPrefab/relayDlg0.OnClickContinue", "BattleUI2/m_relayDlgPrefab/relayDlg0/button_retire:UIButtonMessage>BattleUI2/m_relayDlgPrefab/relayDlg0.OnClickRetire",
			"BattleUI2/m_relayDlgPrefab/relayDlg1:BattleRelayDlg", "BattleUI2/m_relayDlgPrefab/relayDlg1/button_bp:UIButtonMessage>BattleUI2/m_relayDlgPrefab/relayDlg1.OnClickBpSelect", "BattleUI2/m_relayDlgPrefab/relayDlg1/button_retire:UIButtonMessage>BattleUI2/m_relayDlgPrefab/relayDlg1.OnClickRetire",
			"BattleUI2/m_relayDlgPrefab/relayDlg2:BattleRelayDlg", "BattleUI2/m_relayDlgPrefab/relayDlg2/button_continue:UIButtonMessage>BattleUI2/m_relayDlgPrefab/relayDlg2.OnClickContinue", "BattleUI2/m_relayDlgPrefab/relayDlg2/button_retire:UIButtonMessage>BattleUI2/m_relayDlgPrefab/relayDlg2.OnClickRetire",
			"BattleUI2/m_relayDlgPrefab/relayDlg3:BattleRelayDlg", "BattleUI2/m_relayDlgPrefab/relayDlg3/button_bp:UIButtonMessage>BattleUI2/m_relayDlgPrefab/relayDlg3.OnClickBpSelect", "BattleUI2/m_relayDlgPrefab/relayDlg3/button_retire:UIButtonMessage>BattleUI2/m_relayDlgPrefab/relayDlg3.OnClickRetire",
			"BattleUI2/m_recoverPrefab/in:TweenColor", "BattleUI2/m_recoverPrefab/in.tweenGroup=1", "BattleUI2/m_recoverPrefab/in.duration=1",
			"BattleUI2/m_recoverPrefab/out:TweenColor", "BattleUI2/m_recoverPrefab/out.tweenGroup=3", "BattleUI2/m_recoverPrefab/out.duration=0.5",
			"BattleUI2/m_questClearTelopPrefab/in:TweenColor", "BattleUI2/m_questClearTelopPrefab/in.duration=1",
			"ADVBattle/skillLabel:ADVBtlSkillLabel", "ADVBattle/skillLabel/twcR:TweenCtrl", "ADVBattle/skillLabel/twcR/in:TweenColor", "ADVBattle/skillLabel/twcR/in.tweenGroup=1", "ADVBattle/skillLabel/twcR/in.duration=1",
			"ADVBattle/skillLabel/twcR/out:TweenColor", "ADVBattle/skillLabel/twcR/out.tweenGroup=3", "ADVBattle/skillLabel/twcR/out.duration=0.5",
			"ADVBattle/expResultMan:ADVBtlExpResultMan", "ADVBattle/expResultMan/pos_lvup/0:UnityEngine.Transform",
			"ADVBattle/expResultMan/levelup_root_v3:ADVBtlLevelUpRootV3", "ADVBattle/expResultMan/levelup_root_v3/m_base:TweenCtrl",
			"ADVBattle/expResultMan/levelup_root_v3/m_base/in:TweenColor", "ADVBattle/expResultMan/levelup_root_v3/m_base/in.tweenGroup=1", "ADVBattle/expResultMan/levelup_root_v3/m_base/in.duration=0.5",
			"ADVBattle/expResultMan/levelup_root_v3/m_base/out:TweenColor", "ADVBattle/expResultMan/levelup_root_v3/m_base/out.tweenGroup=3", "ADVBattle/expResultMan/levelup_root_v3/m_base/out.duration=0.5",
			"ADVBattle", "ADVBattle:UnityEngine.Camera", "ADVBattle/retryWin:BtlRetryWindow", "ADVBattle/retryWin/button_withdraw:UIButtonMessage>ADVBattle/retryWin.OnClickWithdraw", "ADVBattle/retryWin/button_continue:UIButtonMessage>ADVBattle/retryWin.OnClickContinue", "ADVBattle/playerLvMeter:ADVPlayerLvMeterB",
			// the level-up effect: its group 1 tween's finish destroys it (LinkRoot.Dest), which the meter waits for
			"ADVBattle/playerLvMeter/prefLvUp:LinkRoot", "ADVBattle/playerLvMeter/prefLvUp:TweenCtrl",
			"ADVBattle/playerLvMeter/prefLvUp/in:TweenColor>ADVBattle/playerLvMeter/prefLvUp.Dest", "ADVBattle/playerLvMeter/prefLvUp/in.tweenGroup=1", "ADVBattle/playerLvMeter/prefLvUp/in.duration=1",
			"BattleUI2/m_screenTap:ScreenTap", "BattleUI2/m_screenTap/m_screenTapObj:UIButtonMessage>BattleUI2/m_screenTap.OnScreenTap", "BtlTouchCtrl", "BtlTouchCtrl:SwipeDetector",
			"BtlTouchCtrl/link_point/1:UnityEngine.Transform", "BtlTouchCtrl/link_point/2:UnityEngine.Transform", "BtlTouchCtrl/link_point/3:UnityEngine.Transform",
			"BtlTouchCtrl/link_point/4:UnityEngine.Transform", "BtlTouchCtrl/link_point/5:UnityEngine.Transform", "BattlePVP" },
		// the result's list of the rewards sent to the present box: a row each, a tap on a row or the screen goes on
		new[] { "BattleResult", "_ResultCtrl:BattleResultCtrl", "_ResultCtrl/m_reward:BattleRewardUI3", "_ResultCtrl/m_reward/m_scrollItemPresentPrefab:BattleRewardUI3_Item",
			"_ResultCtrl/m_reward/m_scrollItemPresentPrefab:UIDragScrollView", "_ResultCtrl/m_reward/m_scrollItemPresentPrefab:UIEventTrigger",
			// a support not yet a friend (m_support01, a prefab holding its ResultSupportUI): a friend request offered, or next
			"_ResultCtrl/m_support01/m_requestButton:UIButton>_ResultCtrl/m_support01.OnClickRequest",
			"_ResultCtrl/m_support01/m_nextButton:UIButton>_ResultCtrl/m_support01.OnClickNext" },
		new[] { "BtlNext", "BtlNextSc" },
		new[] { "SceneRelay", "SceneRelay" },
		new[] { "CharaGet", "CharaGetCtrl" },
		new[] { "CommuSelect3", "CommuSelCtrl3", "CommuSelCtrl3/button_cp:UIButton>CommuSelCtrl3.OnClickCP", "CommuSelCtrl3/button_cp:ShortCutKicker", "CommuSelCtrl3/button_change:UIButton", "CommuSelCtrl3/button_change:BtnOpe", "CommuSelCtrl3/button_change:BtnElem_MyPageMenu", "CommuSelCtrl3/button_change:UIButtonMessage>CommuSelCtrl3.CBBtn",
			"CommuSelCtrl3/button_chara:UIButton", "CommuSelCtrl3/button_chara:BtnOpe", "CommuSelCtrl3/button_chara:BtnElem_MyPageMenu", "CommuSelCtrl3/button_chara:UIButtonMessage>CommuSelCtrl3.CBBtn",
			"CommuSelCtrl3/select_root/button_commu:UIButtonMessage>CommuSelCtrl3.CBButton",
			"CommuSelCtrl3/select_root/button_gift:UIButton", "CommuSelCtrl3/select_root/button_gift:BtnElem", "CommuSelCtrl3/select_root/button_gift:UIButtonMessage>CommuSelCtrl3.CBButton",
			"CommuSelCtrl3/select_root/button_boost:UIButton", "CommuSelCtrl3/select_root/button_boost:BtnElem", "CommuSelCtrl3/select_root/button_boost:UIButtonMessage>CommuSelCtrl3.CBButton",
			"CommuSelCtrl3/button_back:UIButtonMessage>CommuSelCtrl3.CBButton",
			"CommuSelCtrl3/charStat0/0:CommuSel_CS", "CommuSelCtrl3/charStat0/0/touch:UIButtonMessage>CommuSelCtrl3.CBBtnCS", "CommuSelCtrl3/charStat1/0:CommuSel_CS", "CommuSelCtrl3/charStat1/0/touch:UIButtonMessage>CommuSelCtrl3.CBBtnCS", "CommuSelCtrl3/charStat1/1:CommuSel_CS", "CommuSelCtrl3/charStat1/1/touch:UIButtonMessage>CommuSelCtrl3.CBBtnCS",
			"CommuSelCtrl3/charStat2/0:CommuSel_CS", "CommuSelCtrl3/charStat2/0/touch:UIButtonMessage>CommuSelCtrl3.CBBtnCS", "CommuSelCtrl3/charStat2/1:CommuSel_CS", "CommuSelCtrl3/charStat2/1/touch:UIButtonMessage>CommuSelCtrl3.CBBtnCS", "CommuSelCtrl3/charStat2/2:CommuSel_CS", "CommuSelCtrl3/charStat2/2/touch:UIButtonMessage>CommuSelCtrl3.CBBtnCS",
			"ADVComuSel", "ADVComuSel/fadeCtrl:TweenCtrl", "ADVComuSel/fadeCtrl/in:TweenColor>ADVComuSel.CBTweenFinish", "ADVComuSel/fadeCtrl/in.tweenGroup=1", "ADVComuSel/fadeCtrl/out:TweenColor>ADVComuSel.CBTweenFinish", "ADVComuSel/fadeCtrl/out.tweenGroup=2",
			"ADVComuSel/telop_chance:LinkRoot", "ADVComuSel/telop_chance:TweenCtrl", "ADVComuSel/telop_chance/in:TweenColor>ADVComuSel/telop_chance.Dest", "ADVComuSel/telop_chance/in.tweenGroup=1", "ADVComuSel/telop_chance/in.duration=1", "ADVComuSel/labelTextArea.m_width=1000",
			"CommuSelCtrl3/infobar_title/commu:UILabel", "CommuSelCtrl3/infobar_title/gift:UILabel", "CommuSelCtrl3/infobar_title/training:UILabel",
			"CommuSelCtrl3/infobar_title/comment:UILabel", "CommuSelCtrl3/infobar_title/event:UILabel", "CommuSelCtrl3/infobar_title/boost:UILabel" },
		new[] { "CommuEventSelect", "CommuEventSelCtrl" },
		new[] { "TrainingSelect", "TrainingSelCtrl" },
		new[] { "CommentInpSelect", "CommentSelCtrl" },
		new[] { "CommuMain", "ADVCtrl", "ADVCtrl/fadeCtrl:TweenCtrl", "ADVCtrl/fadeCtrl/in:TweenColor>ADVCtrl.CBTweenFinish", "ADVCtrl/fadeCtrl/in.tweenGroup=1", "ADVCtrl/fadeCtrl/out:TweenColor>ADVCtrl.CBTweenFinish", "ADVCtrl/fadeCtrl/out.tweenGroup=2",
			"ADVCtrl/nextBtn:ADVNextBtn", "ADVCtrl/nextBtn/hit:UnityEngine.BoxCollider", "ADVCtrl/nextBtn/hit:UIButtonMessage>ADVCtrl/nextBtn.CBNxtBtn",
			"ADVCtrl/sel2Ctrl:ADVSel2Ctrl", "ADVCtrl/sel2Ctrl/selprefab:ADVSel2", "ADVCtrl/sel2Ctrl/selprefab:UnityEngine.BoxCollider", "ADVCtrl/sel2Ctrl/selprefab/label:UILabel", "ADVCtrl/sel2Ctrl/selprefab/label.m_width=500",
			"ADVCtrl/sel2Ctrl/pos1/at0:UnityEngine.Transform", "ADVCtrl/sel2Ctrl/pos2/at0:UnityEngine.Transform", "ADVCtrl/sel2Ctrl/pos2/at1:UnityEngine.Transform",
			"ADVCtrl/sel2Ctrl/pos3/at0:UnityEngine.Transform", "ADVCtrl/sel2Ctrl/pos3/at1:UnityEngine.Transform", "ADVCtrl/sel2Ctrl/pos3/at2:UnityEngine.Transform",
			"ADVCtrl/skip_btn:BtnOpe", "ADVCtrl/skip_btn:UIButton>ADVCtrl.CBSkipBtn", "ADVCtrl/dereMeter:ADVDereMeter", "ADVCtrl/dereMeter/fx/fx_rise:UnityEngine.Transform", "ADVCtrl/dereMeter/fx/fx_full:UnityEngine.Transform",
			"ADVCtrl/charaLvMeter:ADVCharaLvMeter", "ADVCtrl/charaLvMeter/prefLvUp:LinkRoot", "ADVCtrl/charaLvMeter/prefLvUp:TweenCtrl", "ADVCtrl/charaLvMeter/prefLvUp/in:TweenColor>ADVCtrl/charaLvMeter/prefLvUp.Dest", "ADVCtrl/charaLvMeter/prefLvUp/in.tweenGroup=1", "ADVCtrl/charaLvMeter/prefLvUp/in.duration=1",
			"ADVCtrl/labelTextArea.m_width=1000" },
		new[] { "CommuExTelop", "CommuExTelop", "CommuExTelop/telop:LinkRoot", "CommuExTelop/telop:TweenCtrl", "CommuExTelop/telop/in:TweenColor>CommuExTelop/telop.Dest", "CommuExTelop/telop/in.tweenGroup=1", "CommuExTelop/telop/in.duration=1" },
		new[] { "CommuEventResult", "CommuEventResult", "CommuEventResult/event_root:BattleEventResultUI", "CommuEventResult/event_root:TweenCtrl",
			"CommuEventResult/event_root/m_targetCountLabel:UILabel", "CommuEventResult/event_root/m_targetCountLabel:TweenCtrl",
			"CommuEventResult/event_root/m_totalCountLabel:UILabel", "CommuEventResult/event_root/m_totalCountLabel:TweenCtrl",
			"CommuEventResult/event_root/m_itemPrefab:BattleEventResultUI_Item", "CommuEventResult/event_root/m_itemPrefab:TweenCtrl",
			"CommuEventResult/event_root/m_itemPrefab/m_nameLabel/point:UILabel", "CommuEventResult/event_root/m_itemPrefab/m_nameLabel/chance:UILabel",
			"CommuEventResult/event_root/m_itemPrefab/m_countLabel/point:UILabel", "CommuEventResult/event_root/m_itemPrefab/m_countLabel/chance:UILabel" },
		// the comment window is the input's own (m_dlg), gone when the input destroys itself
		new[] { "InputComment", "InputComment", "InputComment/m_dlg:window_inputcomment", "InputComment/m_dlg/m_search:UIButton>InputComment/m_dlg.OnClickSearch", "InputComment/m_dlg/m_search:BtnOpe",
			"InputComment/m_dlg/m_searchID:UIInput", "InputComment/m_dlg/m_searchID:UIInput.onChange>InputComment/m_dlg.OnChengedInput", "InputComment/m_dlg/m_searchID:UIInput.onSubmit>InputComment/m_dlg.OnSubmit", "InputComment/m_dlg/m_searchID.characterLimit=64" },
		new[] { "Changename", "Changename", "window_changename", "window_changename/m_search:UIButton>window_changename.OnClickSearch", "window_changename/m_search:BtnOpe", "window_changename/m_search.m_autoDisable=true", "window_changename/m_searchID:UIInput", "window_changename/m_searchID:UIInput.onChange>window_changename.OnChengedInput", "window_changename/m_searchID:UIInput.onSubmit>window_changename.OnSubmit", "window_changename/m_searchID.characterLimit=10", "window_changename/button_close:UIButton>window_changename.OnClickReturn" },
		new[] { "Character_Top", "Character_Top", "Character_Top/button_cp:UIButton>Character_Top.OnClickCP", "Character_Top/button_cp:ShortCutKicker", "ADVStd", "Character_Top/button_return:UIButton>Character_Top.OnClickReturn",
			"Character_Top/m_deckGameObjects/button_member:UIButton>Character_Top.OnClickMenberSelset", "Character_Top/m_deckGameObjects/button_powerup:UIButton>Character_Top.OnClickCardCat",
			"Character_Top/m_deckGameObjects/button_sale:UIButton>Character_Top.OnClickCardSale", "Character_Top/m_deckGameObjects/button_cadedit:UIButton>Character_Top.OnClickCADEdit",
			"Character_Top/m_deckGameObjects/button_tokusei:UIButton>Character_Top.OnClickCardPropertyUp",
			"Character_Top/button_return:BtnElem_UIButton3", "Character_Top/m_deckGameObjects/button_member:BtnElem_UIButton3", "Character_Top/m_deckGameObjects/button_powerup:BtnElem_UIButton3", "Character_Top/m_deckGameObjects/button_sale:BtnElem_UIButton3", "Character_Top/m_deckGameObjects/button_cadedit:BtnElem_UIButton3", "Character_Top/m_deckGameObjects/button_tokusei:BtnElem_UIButton3",
			"Character_Top/m_depotIn:UIButton>Character_Top.OnClickCardDepotIn", "Character_Top/m_depotOut:UIButton>Character_Top.OnClickCardDepotOut",
			"Character_Top/m_depotGameObjects/button_depotcount:UIButton>Character_Top.OnClickCardDepotCountUp",
			"Character_Top/m_Coution:window_normal", "Character_Top/m_Coution/m_yes:UIButton>Character_Top.OnClickCoutionOK", "Character_Top/m_Coution/m_no:UIButton>Character_Top.OnClickCoutionNO",
			"Character_Top/m_Done:window_normal", "Character_Top/m_Done/m_yes:UIButton>Character_Top.OnClickDONE" },
		new[] { "Character_TopDumy", "Character_TopDumy" },
		new[] { "Character_CardSelect", "Character_CardSelect", "Character_CardSelect/button_cp:UIButton", "Character_CardSelect/button_cp:ShortCutKicker", "Character_CardSelect:CardDepotManager", "Character_CardSelect/m_ADVStd:ADVStd",
			"Character_CardSelect/m_execut:UISprite",
			"Character_CardSelect/touchBox:UIWidget", "Character_CardSelect/m_ListView:UIScrollView", "Character_CardSelect/m_ListView/horizontalScrollBar:UIScrollBar",
			"Character_CardSelect/m_skillRootGO:skill_root", "Character_CardSelect/m_cardcounter:cardcounter_root", "Character_CardSelect/m_cardcounter:TweenCtrl",
			"Character_CardSelect/m_execut:UIButton>Character_CardSelect.OnClickOK", "Character_CardSelect/m_reset:UIButton>Character_CardSelect.OnClickReset",
			"Character_CardSelect/button_cardreturn:UIButton>Character_CardSelect.OnClickReturn", "Character_CardSelect/m_sortItemBottun:UIButton>Character_CardSelect.OnClickSort",
			"Character_CardSelect/m_refinementBottun:UIButton>Character_CardSelect.OnClickSelect", "Character_CardSelect/button_lock:UIButton>Character_CardSelect.OnClickLockMode",
			"Character_CardSelect/m_property:UIButton>Character_CardSelect.OnClickDispProperty",
			"Character_CardSelect/m_depotOutObjectRoot/button_todeck:UIButton>Character_CardSelect.OnClickToDeck", "Character_CardSelect/m_depotInObjectRoot/button_todepot:UIButton>Character_CardSelect.OnClickToDepot",
			"Character_CardSelect/m_cationDepotIn/button_yes:UIButton>Character_CardSelect.OnClickDepotIn", "Character_CardSelect/m_cationDepotIn/button_no:UIButton>Character_CardSelect.OnClickDepotInCancel",
			"Character_CardSelect/m_cationDepotOut/button_yes:UIButton>Character_CardSelect.OnClickDepotOut", "Character_CardSelect/m_cationDepotOut/button_no:UIButton>Character_CardSelect.OnClickDepotOutCancel",
			"Character_CardSelect/m_windowListTitle:window_list_title", "Character_CardSelect/m_windowListTitle/m_ListCellPrefab:depotbase_root",
			"Character_CardSelect/m_ListCellPrefab:card_setting", "Character_CardSelect/m_ListCellPrefab:UIDragScrollViewEx", "Character_CardSelect/m_ListCellPrefab:BtnElem_card_setting",
			"Character_CardSelect/m_execut:BtnElem_UIButton3", "Character_CardSelect/m_reset:BtnElem_UIButton3", "Character_CardSelect/button_cardreturn:BtnElem_UIButton3", "Character_CardSelect/m_sortItemBottun:BtnElem_UIButton3",
			"Character_CardSelect/m_ListCellPrefab/m_cardBase:Card", "Character_CardSelect/m_ListCellPrefab/m_cardBase/m_speed:CardNum", "Character_CardSelect/m_ListCellPrefab/m_cardBase/m_level:CardNum", "Character_CardSelect/m_ListCellPrefab/m_cardBase/m_power:CardNum" },
		new[] { "Character_CardDetail", "Character_CardDetail", "Character_CardDetail/button_cp:UIButton", "Character_CardDetail/button_cp:ShortCutKicker", "Character_CardDetail/m_retrun:UIButton>Character_CardDetail.OnClickReturn",
			"Character_CardDetail/m_Property:property_window", "Character_CardDetail/m_Property/m_bgRoot:UIButton>Character_CardDetail/m_Property.OnClickBG",
			"Character_CardDetail/m_normalAppendIconPos/0:UnityEngine.Transform", "Character_CardDetail/m_normalAppendIconPos/1:UnityEngine.Transform",
			"Character_CardDetail/m_specialAppendIconPos/0:UnityEngine.Transform", "Character_CardDetail/m_specialAppendIconPos/1:UnityEngine.Transform" },
		new[] { "Character_CharaDetail3", "Character_CharaDetail2", "Character_CharaDetail2/button_cp:UIButton", "Character_CharaDetail2/button_cp:ShortCutKicker", "Character_CharaDetail2/button_return:UIButton>Character_CharaDetail2.OnClickReturn" }
			.Concat(new[] { "Costume", "HP1", "HP2" }.SelectMany(p => new[] { "Character_CharaDetail2/booster_" + p.ToLower() + ":UIButton>Character_CharaDetail2.OnClickBoosterCard_" + p,
				"Character_CharaDetail2/booster_" + p.ToLower() + "/m_touch:UISprite", "Character_CharaDetail2/booster_" + p.ToLower() + "/m_card:Card",
				"Character_CharaDetail2/booster_" + p.ToLower() + "/m_card/m_speed:CardNum", "Character_CharaDetail2/booster_" + p.ToLower() + "/m_card/m_level:CardNum", "Character_CharaDetail2/booster_" + p.ToLower() + "/m_card/m_power:CardNum" })).ToArray(),
		new[] { "Character_CADEdit", "Character_CADEdit", "ADVStd" },
		new[] { "Character_DepotEdit", "Character_DepotEdit" },
		new[] { "CharacterCardPowUp", "CharacterCardPowUp", "CharacterCardPowUpGUI", "ADVGacha", "CharacterCardPowUpGUI/m_skillRootGO:skill_root",
			"CharacterCardPowUpGUI/m_CardMastor:Card", "CharacterCardPowUpGUI/m_CardMastor/m_speed:CardNum", "CharacterCardPowUpGUI/m_CardMastor/m_level:CardNum", "CharacterCardPowUpGUI/m_CardMastor/m_power:CardNum",
			"CharacterCardPowUpGUI/m_masterset:UIButton>CharacterCardPowUpGUI.OnClickSelectMastor", "CharacterCardPowUpGUI/m_masterreset:UIButton>CharacterCardPowUpGUI.OnClickReturnMastor", "CharacterCardPowUpGUI/m_execut:UIButton>CharacterCardPowUpGUI.OnClickPowUp", "CharacterCardPowUpGUI/button_return:UIButton>CharacterCardPowUpGUI.OnClickReturn",
			"CharacterCardPowUpGUI/m_hitBG:UIButton>CharacterCardPowUpGUI.OnClickBG", "CharacterCardPowUpGUI/m_windowCationN/button_yes:UIButton>CharacterCardPowUpGUI.OnClickPowUpOK", "CharacterCardPowUpGUI/m_windowCationN/button_no:UIButton>CharacterCardPowUpGUI.OnClickPowUpNO", "CharacterCardPowUpGUI/m_windowCationSR/button_yes:UIButton>CharacterCardPowUpGUI.OnClickPowUpOK",
			"CharacterCardPowUpGUI/m_windowCationSR/button_no:UIButton>CharacterCardPowUpGUI.OnClickPowUpNO", "CharacterCardPowUpGUI/m_windowCationTokusei/button_yes:UIButton>CharacterCardPowUpGUI.OnClickPowUpOK", "CharacterCardPowUpGUI/m_windowCationTokusei/button_no:UIButton>CharacterCardPowUpGUI.OnClickPowUpNO", "CharacterCardPowUpGUI/m_windowPowupPoint/button_yes:UIButton>CharacterCardPowUpGUI.OnClickPowUpOK",
			"CharacterCardPowUpGUI/m_windowPowupPoint/button_no:UIButton>CharacterCardPowUpGUI.OnClickPowUpNO", "CharacterCardPowUpGUI/m_windowPowupPoint:window_powuppoint",
			"CharacterCardPowUpGUI/m_windowPowupPoint/m_up:UIButton", "CharacterCardPowUpGUI/m_windowPowupPoint/m_up:UIEventTrigger.onPress>CharacterCardPowUpGUI/m_windowPowupPoint.OnPressUplv", "CharacterCardPowUpGUI/m_windowPowupPoint/m_up:UIEventTrigger.onRelease>CharacterCardPowUpGUI/m_windowPowupPoint.OnReleaseUplv",
			"CharacterCardPowUpGUI/m_windowPowupPoint/m_down:UIButton", "CharacterCardPowUpGUI/m_windowPowupPoint/m_down:UIEventTrigger.onPress>CharacterCardPowUpGUI/m_windowPowupPoint.OnPressDownlv", "CharacterCardPowUpGUI/m_windowPowupPoint/m_down:UIEventTrigger.onRelease>CharacterCardPowUpGUI/m_windowPowupPoint.OnReleaseDownlv",
			"CharacterCardPowUpGUI/m_windowPowupPoint/m_max:UIButton>CharacterCardPowUpGUI/m_windowPowupPoint.OnClickMaxlv",
			"CharacterCardPowUpGUI/m_property:window_property", "CharacterCardPowUpGUI/m_property/m_execPropertyUp:UIButton>CharacterCardPowUpGUI/m_property.OnClickPropertyUp",
			"CharacterCardPowUpGUI/m_CardGUI:UIPanel", "CharacterCardPowUpGUI/m_InMainGUI:UIPanel", "CharacterCardPowUpGUI/m_InSubGUI:UIPanel" }
			.Concat(Elements("CharacterCardPowUpGUI/m_CardSources", 10, ":Card", "/m_speed:CardNum", "/m_level:CardNum", "/m_power:CardNum"))
			.Concat(Elements("CharacterCardPowUpGUI/m_CardSourceTransforms", 10, ":UnityEngine.Transform")).Concat(Elements("CharacterCardPowUpGUI/m_CardSourceTransformsL", 10, ":UnityEngine.Transform")).ToArray(),
		new[] { "CharacterCardSale", "CharacterCardSale", "ADVStd", "CharacterCardSale/m_saleRoot:TweenCtrl", "CharacterCardSale/m_exchageRoot:TweenCtrl",
			"CharacterCardSale/m_execut:UIButton>CharacterCardSale.OnClickGoSale", "CharacterCardSale/m_exchage:UIButton>CharacterCardSale.OnClickGoExchage", "CharacterCardSale/button_toggle:UIButton>CharacterCardSale.OnClickToggle", "CharacterCardSale/button_return:UIButton>CharacterCardSale.OnClickReturn",
			"CharacterCardSale/m_windowCationN/button_yes:UIButton>CharacterCardSale.OnClickPowUpOK", "CharacterCardSale/m_windowCationN/button_no:UIButton>CharacterCardSale.OnClickPowUpNO", "CharacterCardSale/m_windowCationSR/button_yes:UIButton>CharacterCardSale.OnClickPowUpOK", "CharacterCardSale/m_windowCationSR/button_no:UIButton>CharacterCardSale.OnClickPowUpNO",
			"CharacterCardSale/m_windowCationSRProperty/button_yes:UIButton>CharacterCardSale.OnClickPowUpOK", "CharacterCardSale/m_windowCationSRProperty/button_no:UIButton>CharacterCardSale.OnClickPowUpNO", "CharacterCardSale/m_windowCationExchangeN/button_yes:UIButton>CharacterCardSale.OnClickPowUpOK", "CharacterCardSale/m_windowCationExchangeN/button_no:UIButton>CharacterCardSale.OnClickPowUpNO",
			"CharacterCardSale/m_windowCationExchangeSR/button_yes:UIButton>CharacterCardSale.OnClickPowUpOK", "CharacterCardSale/m_windowCationExchangeSR/button_no:UIButton>CharacterCardSale.OnClickPowUpNO", "CharacterCardSale/m_windowCationExchangeSRProperty/button_yes:UIButton>CharacterCardSale.OnClickPowUpOK", "CharacterCardSale/m_windowCationExchangeSRProperty/button_no:UIButton>CharacterCardSale.OnClickPowUpNO" },
		new[] { "CardSort", "CardSort", "CardSort/button_cp:UIButton", "CardSort/button_cp:ShortCutKicker", "CardSort/m_ListGrid:UIGrid", "CardSort/m_ListGrid:UICenterOnChild", "CardSort/button_return:UIButton>CardSort.OnClickReturn", "CardSort/arw_l:UIButton>CardSort.OnClickArwL", "CardSort/arw_r:UIButton>CardSort.OnClickArwR",
			"CardSort/m_ListCellPrefab:postionsCell",
			"CardSort/m_ListCellPrefab/sortbutton_roots/sort_0:sortbutton_root", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_0:UIButtonMessage>CardSort/m_ListCellPrefab/sortbutton_roots/sort_0.OnPressItem", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_0/m_normal:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_0/m_selected:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_1:sortbutton_root", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_1:UIButtonMessage>CardSort/m_ListCellPrefab/sortbutton_roots/sort_1.OnPressItem", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_1/m_normal:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_1/m_selected:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_2:sortbutton_root", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_2:UIButtonMessage>CardSort/m_ListCellPrefab/sortbutton_roots/sort_2.OnPressItem", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_2/m_normal:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_2/m_selected:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_3:sortbutton_root", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_3:UIButtonMessage>CardSort/m_ListCellPrefab/sortbutton_roots/sort_3.OnPressItem", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_3/m_normal:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_3/m_selected:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_4:sortbutton_root", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_4:UIButtonMessage>CardSort/m_ListCellPrefab/sortbutton_roots/sort_4.OnPressItem", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_4/m_normal:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_4/m_selected:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_5:sortbutton_root", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_5:UIButtonMessage>CardSort/m_ListCellPrefab/sortbutton_roots/sort_5.OnPressItem", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_5/m_normal:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_5/m_selected:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_6:sortbutton_root", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_6:UIButtonMessage>CardSort/m_ListCellPrefab/sortbutton_roots/sort_6.OnPressItem", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_6/m_normal:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_6/m_selected:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_7:sortbutton_root", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_7:UIButtonMessage>CardSort/m_ListCellPrefab/sortbutton_roots/sort_7.OnPressItem", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_7/m_normal:UIButton", "CardSort/m_ListCellPrefab/sortbutton_roots/sort_7/m_selected:UIButton" },
		new[] { "CardFilter", "CardFilter", "CardFilter/button_cp:UIButton", "CardFilter/button_cp:ShortCutKicker", "CardFilter/m_ListGrid:UIGrid", "CardFilter/m_ListCellPrefab:filterbutton_root", "CardFilter/m_ListCellPrefab:UIButtonMessage>CardFilter/m_ListCellPrefab.OnPressItem",
			"CardFilter/m_ListCellPrefab/m_normal:UIButton", "CardFilter/m_ListCellPrefab/m_selected:UIButton",
			"CardFilter/button_filterreset:UIButton>CardFilter.OnClickReset", "CardFilter/button_filterok:UIButton>CardFilter.OnClickReturn" },
		new[] { "Card_Collection", "Card_Collection" },
		new[] { "FriendTop", "FriendTop", "FriendTop/button_cp:UIButton>FriendTop.OnClickCP", "FriendTop/button_cp:ShortCutKicker", "ADVStd", "FriendTop/001/button_friendlist:UIButtonMessage>FriendTop.OnPressItem", "FriendTop/002/button_friendrequest:UIButtonMessage>FriendTop.OnPressItem", "FriendTop/003/button_friendsearch:UIButtonMessage>FriendTop.OnPressItem", "FriendTop/button_return:UIButton>FriendTop.OnClickReturn" },
		new[] { "FriendSearch", "FriendSearch", "FriendSearch/button_cp:UIButton", "FriendSearch/button_cp:ShortCutKicker", "FriendSearch/m_searchID:UIInput", "FriendSearch/m_searchID:UIInput.onChange>FriendSearch.OnChengedInput", "FriendSearch/m_search:UIButton>FriendSearch.OnClickSearch", "FriendSearch/m_findError/message:UILabel", "FriendSearch/button_return:UIButton>FriendSearch.OnClickReturn" },
		new[] { "FriendData", "FriendData", "FriendData/button_cp:UIButton", "FriendData/button_cp:ShortCutKicker", "FriendData/m_charaRoot:chararoot", "FriendData/m_charaRoot/m_cardBase:Card", "FriendData/m_charaRoot/m_cardBase/m_speed:CardNum", "FriendData/m_charaRoot/m_cardBase/m_level:CardNum", "FriendData/m_charaRoot/m_cardBase/m_power:CardNum", "FriendData/m_return:UIButton>FriendData.OnClickReturn", "FriendData/m_friendAgreement:friend_agreement", "FriendData/m_friendAgreement/button_agree:UIButton>FriendData.OnClickAgreement", "FriendData/m_friendAgreement/button_refuse:UIButton>FriendData.OnClickDontAgreement", "FriendData/m_friendRequest:friend_request", "FriendData/m_friendRequest/button_request:UIButton>FriendData.OnClickRequest", "FriendData/m_friendRequestCancel:friend_requestcancel", "FriendData/m_friendRequestCancel/button_requestcancel:UIButton>FriendData.OnClickRequestCancel", "FriendData/m_frinedRemove:frined_remove", "FriendData/m_frinedRemove/button_remove:UIButton>FriendData.OnClickRemove" },
		new[] { "Ranking", "Ranking", "ADVStd", "Ranking/button_cp:UIButton>Ranking.OnClickCP", "Ranking/button_cp:ShortCutKicker", "Ranking/m_SelectRankingsN:UIButton>Ranking.OnclickNextRanking", "Ranking/m_SelectRankingsN:BtnOpe", "Ranking/m_SelectRankingsB:UIButton>Ranking.OnclickPrevRanking", "Ranking/m_SelectRankingsB:BtnOpe", "Ranking/button_top:UIButton>Ranking.OnClickTop", "Ranking/button_top:BtnOpe", "Ranking/button_top/m_GoTop:UILabel", "Ranking/button_top/m_GoMine:UILabel", "Ranking/button_return:UIButton>Ranking.OnClickReturn", "Ranking/m_itemlistObj:UIButton>Ranking.OnClickOpenSelect", "Ranking/m_itemlistObj:BtnOpe", "Ranking/m_itemlistRootObjs/tab_all:UISprite", "Ranking/m_itemlistRootObjs/tab_all:UnityEngine.BoxCollider", "Ranking/m_itemlistRootObjs/tab_all:UIButtonMessage>Ranking.OnPressTab", "Ranking/m_itemlistRootObjs/tab_item:UISprite", "Ranking/m_itemlistRootObjs/tab_item:UnityEngine.BoxCollider", "Ranking/m_itemlistRootObjs/tab_item:UIButtonMessage>Ranking.OnPressTab", "Ranking/m_itemlistRootObjs/tab_exp:UISprite", "Ranking/m_itemlistRootObjs/tab_exp:UnityEngine.BoxCollider", "Ranking/m_itemlistRootObjs/tab_exp:UIButtonMessage>Ranking.OnPressTab", "Ranking/m_itemlistRootObjs/tab_gift:UISprite", "Ranking/m_itemlistRootObjs/tab_gift:UnityEngine.BoxCollider", "Ranking/m_itemlistRootObjs/tab_gift:UIButtonMessage>Ranking.OnPressTab",
			"Ranking/m_ListGrid:UIGridEx", "Ranking/m_ListGrid_IE:UIGridEx", "Ranking/m_ListGrid_IL:UIGridEx", "Ranking/m_ListGrid_AC:UIGridEx",
			"Ranking/m_ListCellPrefabArticleT:article_button", "Ranking/m_ListCellPrefabArticleT:UIButtonMessage>Ranking/m_ListCellPrefabArticleT.OnClickInfo", "Ranking/m_ListCellPrefabArticleT/m_cardBase:Card", "Ranking/m_ListCellPrefabArticleT/m_cardBase/m_speed:CardNum", "Ranking/m_ListCellPrefabArticleT/m_cardBase/m_level:CardNum", "Ranking/m_ListCellPrefabArticleT/m_cardBase/m_power:CardNum", "Ranking/m_ListCellPrefabArticleT/m_ranks/1:UISprite", "Ranking/m_ListCellPrefabArticleT/m_ranks/2:UISprite", "Ranking/m_ListCellPrefabArticleT/m_ranks/3:UISprite",
			"Ranking/m_ListCellPrefabArticleN:article_button", "Ranking/m_ListCellPrefabArticleN:UIButtonMessage>Ranking/m_ListCellPrefabArticleN.OnClickInfo", "Ranking/m_ListCellPrefabArticleN/m_cardBase:Card", "Ranking/m_ListCellPrefabArticleN/m_cardBase/m_speed:CardNum", "Ranking/m_ListCellPrefabArticleN/m_cardBase/m_level:CardNum", "Ranking/m_ListCellPrefabArticleN/m_cardBase/m_power:CardNum", "Ranking/m_ListCellPrefabArticleN/m_ranks/1:UISprite", "Ranking/m_ListCellPrefabArticleN/m_ranks/2:UISprite", "Ranking/m_ListCellPrefabArticleN/m_ranks/3:UISprite",
			"Ranking/m_ListCellPrefabArticleP:article_button_pvp", "Ranking/m_ListCellPrefabArticleP:UIButtonMessage>Ranking/m_ListCellPrefabArticleP.OnPressItem", "Ranking/m_ListCellPrefabArticleP/m_number:UILabel", "Ranking/m_ListCellPrefabArticleP/m_number:TweenColor", "Ranking/m_ListCellPrefabArticleP/m_cardBase:Card", "Ranking/m_ListCellPrefabArticleP/m_cardBase/m_speed:CardNum", "Ranking/m_ListCellPrefabArticleP/m_cardBase/m_level:CardNum", "Ranking/m_ListCellPrefabArticleP/m_cardBase/m_power:CardNum",
			
			"Ranking/m_ListCellPrefabCaption:caption_root", "Ranking/m_ListCellPrefabUpper:bottom_root", "Ranking/m_ListCellPrefabUpper:UIButtonMessage>Ranking/m_ListCellPrefabUpper.OnPressItem", "Ranking/m_ListCellPrefabUpper:BtnOpe", "Ranking/m_ListCellPrefabLower:bottom_root", "Ranking/m_ListCellPrefabLower:UIButtonMessage>Ranking/m_ListCellPrefabLower.OnPressItem", "Ranking/m_ListCellPrefabLower:BtnOpe", "Ranking/m_ListCellPrefabArticleE:exchange_button", "Ranking/m_ListCellPrefabArticleE/m_button:UIButton>Ranking/m_ListCellPrefabArticleE.OnClickExchange", "Ranking/m_ListCellPrefabArticleIE:exchange_button", "Ranking/m_ListCellPrefabArticleIE/m_button:UIButton>Ranking/m_ListCellPrefabArticleIE.OnClickExchange", "Ranking/m_windowExchange:window_powuppoint", "Ranking/m_windowExchange/m_yes:UIButton>Ranking.OnClickExchangeOK", "Ranking/m_windowExchange/m_no:UIButton>Ranking.OnClickExchangeNO", "Ranking/m_windowExchange/m_up:UIButton", "Ranking/m_windowExchange/m_up:UIEventTrigger.onPress>Ranking/m_windowExchange.OnPressUplv", "Ranking/m_windowExchange/m_up:UIEventTrigger.onRelease>Ranking/m_windowExchange.OnReleaseUplv", "Ranking/m_windowExchange/m_down:UIButton", "Ranking/m_windowExchange/m_down:UIEventTrigger.onPress>Ranking/m_windowExchange.OnPressDownlv", "Ranking/m_windowExchange/m_down:UIEventTrigger.onRelease>Ranking/m_windowExchange.OnReleaseDownlv", "Ranking/m_windowExchange/m_max:UIButton>Ranking/m_windowExchange.OnClickMaxlv", "Ranking/m_ListCellPrefab:giftbase",
			"Ranking/m_ListCellPrefabArticleAchievement:achievement_button", "Ranking/m_ListCellPrefabArticleAchievementDaily:achievement_button" },
		new[] { "PresentBox", "PresentBox", "PresentBox/button_cp:UIButton", "PresentBox/button_cp:ShortCutKicker", "PresentBox/m_ListGrid:UIGrid", "PresentBox/m_ListCellPrefab:PresentButton", "PresentBox/m_ListCellPrefab:UIButtonMessage>PresentBox/m_ListCellPrefab.OnPressItem", "PresentBox/m_Tabs/tab_0:PresentBoxTab", "PresentBox/m_Tabs/tab_0:UIButton>PresentBox/m_Tabs/tab_0.OnPressTab", "PresentBox/m_Tabs/tab_1:PresentBoxTab", "PresentBox/m_Tabs/tab_1:UIButton>PresentBox/m_Tabs/tab_1.OnPressTab", "PresentBox/m_TabAll:PresentBoxTab", "PresentBox/m_TabAll:UIButton>PresentBox/m_TabAll.OnPressTab", "PresentBox/m_PageUp:PresentPageButton", "PresentBox/m_PageUp:UIButtonMessage>PresentBox/m_PageUp.OnPressItem", "PresentBox/m_PageDown:PresentPageButton", "PresentBox/m_PageDown.m_type=Down", "PresentBox/m_PageDown:UIButtonMessage>PresentBox/m_PageDown.OnPressItem", "PresentBox/m_Dialog:PresentBoxDialog", "PresentBox/m_Dialog/button_receive:UIButton>PresentBox.OnClickReceive", "PresentBox/m_Dialog/button_close:UIButton>PresentBox.OnClickDialogClose", "PresentBox/button_receiveall:UIButton>PresentBox.OnClickReceiveAll", "PresentBox/button_return:UIButton>PresentBox.OnClickReturn" },
		new[] { "UseScriptsInAssetBundle" },
	};

	// n numbered elements of an array field ("Path/field/0:Class"), each with the same parts.
	static string[] Elements(string field, int n, params string[] parts)
	{
		// The expansion goes element by element, so each element's own entry comes before its
		// children's. Example: Elements("G/m_CardSources", 2, ":Card", "/m_speed:CardNum") gives
		// "G/m_CardSources/0:Card", "G/m_CardSources/0/m_speed:CardNum", "G/m_CardSources/1:Card"
		// and "G/m_CardSources/1/m_speed:CardNum". With n of zero, or with no parts, the result is
		// empty and the row gains nothing.
		return Enumerable.Range(0, n).SelectMany(i => parts.Select(p => field + "/" + i + p)).ToArray();
	}

	// Hands the table to the engine stand-in. Classes that are not in the build yet are left out of their scene.
	// Beyond "Path[:Class]", an entry may wire or set what the scene file holds:
	//   "Path:UIButtonMessage>Target.Function"   the button sends Function (with itself) to the object at Target;
	//   "Path:UIButton>Target.Method(arg)"       the button's onClick calls Target's Method, with the argument if given;
	//   "Path:UIInput.onChange>Target.Method"    another list of delegates of that class (a field's onChange, onSubmit);
	//   "Path.field=value"                       a serialized value (string, number, bool, enum, text asset).
	// Target is a path of the same scene, or the name of an object already loaded (the singletons).
	public static void Register()
	{
		// What the asset bundles would hold: the commu and training effect sets are data assets; an SD model (the master's
		// sdmodel ids, sd_*) holds its top node, which SDModel.Init takes as its anchor, and the capsule collider that a
		// touch on a battle character hits; the rank badge reads a number from its sprites' names, so blank art holds it bare.
		Engine.AddAsset("CommuSel_FxSet", typeof(CommuSel_FxSet));
		// The training effect set is registered under its own name but with the same class as the
		// commu set, so loading either name gives a CommuSel_FxSet.
		Engine.AddAsset("TrainingSel_FxSet", typeof(CommuSel_FxSet));
		// The part and the component are both keyed by the "sd_" prefix, so every SD model
		// registered under it carries both the SDCH_Top node and the capsule collider added on the
		// next line.
		Engine.AddAssetPart("sd_", "SDCH_Top");
		Engine.AddAssetComponent("sd_", typeof(CapsuleCollider));
		// A talk's stage (stage_*) holds its cameras and the places where characters stand; a talk character's model (the
		// master's model ids, model_*) the collider that a touch on it hits.
		Engine.AddAssetPart("stage_", "cams/main", typeof(Camera));
		// The three standing places are added one per loop pass as "ts/left", "ts/center" and
		// "ts/right". They use the same stage_ prefix as the main camera above, so every stage
		// holds all four parts.
		foreach (string at in new[] { "left", "center", "right" }) Engine.AddAssetPart("stage_", "ts/" + at);
		// A talk model is given only the collider and no named part, unlike the sd_ models, which
		// also get a top node.
		Engine.AddAssetComponent("model_", typeof(CapsuleCollider));
		// The rank badge script is registered with no art of its own. Its sprite fields are
		// therefore listed below as left empty, to be found among its children by name.
		Engine.AddBareScript(typeof(playerrank_assets2));
		// The project's script execution order: the model holder takes back the models a screen returns in the same frame.
		Engine.SetExecutionOrder(typeof(CModelHolder), 100);
		// What the code sets when it runs, or loads from a bundle, is empty in the scene.
		Engine.LeaveEmpty("MsgDlgCore.m_current", "FriendData.playerrank", "BattleUserPanel2.m_spR", "BattleUserPanel2.m_spL");
		// The rank badge finds its sprites among its children by name when it wakes.
		Engine.LeaveEmpty("playerrank_assets2.m_spriteetc", "playerrank_assets2.m_spriteflash");
		// The part of a cell last touched, and a list's centring callback, which no list of the game names.
		Engine.LeaveEmpty("chararoot.m_selectGO", "UICenterOnChildEx.RecenterFinishedCallbackTarget");
		// A cut-in's own camera, which its time line's first camera command aims; the blank sequence has neither.
		Engine.LeaveEmpty("CASequence.seqCam");
		// The battle's retry window, the result's support steps, the chance time's notice and the extra talk's telop are prefabs
		// that the code copies; each effect's copy plays its group 1 tween, whose finish destroys it (LinkRoot.Dest).
		Engine.HoldsPrefab("retryWin", "telop_chance", "telop", "m_support01", "m_support02");
		// A list cell's press goes to the scroll view it sits in and, as a tap or a long press, to the cell it names.
		Engine.LeaveEmpty("UIDragScrollViewEx.scrollView", "UIDragScrollViewEx.draggablePanel", "UIDragScrollViewEx.m_MessageTarget", "UIDragScrollViewEx.m_DragTarget");
		// Each scene is handled in two stages. Its components are declared now, and its value and
		// wiring entries are kept in sets. The build callback applies them later, once the objects
		// those entries point at exist.
		foreach (var scene in Table) {
			// Every row except the boot row drops its name through the range scene[1..], which
			// copies the remaining entries into a new array. The boot row has no entries of its
			// own and reads Boot instead.
			string[] objs = scene[0] == "Boot" ? Boot : scene[1..];
			// list pairs each object path with the component class to put on it. sets keeps the
			// raw entries that Set must act on after the scene is built.
			var list = new System.Collections.Generic.List<(string, Type)>();
			var sets = new System.Collections.Generic.List<string>();
			foreach (var obj in objs) {
				// A wired entry (with '>') goes into sets and still falls through to declare its
				// component. A value entry (with '=') only goes into sets, because it names a
				// field of a component that another entry declares. Example:
				// "Shop/m_request.m_MethodNameYes=OnClickRequestYES" is kept for Set and declares
				// nothing.
				if (obj.Contains('=') || obj.Contains('>')) sets.Add(obj);
				if (obj.Contains('=')) continue;
				// Everything after '>' is dropped before splitting at ':', so a target or method
				// name never reaches the class lookup. Example:
				// "StatusBar/button_bp:UIButtonMessage>MyPageV2.OnClick" gives the parts
				// "StatusBar/button_bp" and "UIButtonMessage".
				string[] parts = obj.Split('>')[0].Split(':');
				// When a class is given, Wired strips any delegate list name, so
				// "UIInput.onChange" becomes "UIInput". When none is given, the class is the last
				// path segment: "ADVMPS2/guideWinTwCtrl" would give "guideWinTwCtrl". For
				// "ADVMPS2" itself, LastIndexOf returns -1 and Substring(0) keeps the whole name.
				string cls = parts.Length > 1 ? Wired(parts[1]).cls : parts[0].Substring(parts[0].LastIndexOf('/') + 1);
				// The class is looked up by name in the Game assembly first and then in the Stubs
				// assembly. If neither has it, t is null and the entry adds no component.
				var t = Type.GetType(cls + ", Game") ?? Type.GetType(cls + ", Stubs");
				// a component is made once however many of its lists the entries wire
				if (t != null && !(obj.Contains('>') && list.Contains((parts[0], t)))) list.Add((parts[0], t));
			}
			// The scene is declared under the row's name. AddSceneBuild and the Builds lookup
			// below use the same key, so all three must agree on it.
			Engine.AddScene(scene[0], list.ToArray());
			// Builds is keyed by scene name, not object name. Example: the menu row is keyed
			// "MenuTop2" although its object is "MenuTop". A row without an entry leaves build
			// null, and its callback then only applies sets.
			Builds.TryGetValue(scene[0], out var build);
			// sets and build are declared inside the loop body, so each scene's callback captures
			// its own pair and not the last scene's.
			Engine.AddSceneBuild(scene[0], at => {
				// Value and wiring entries run before the build action, so a build already sees
				// targets, function names and serialized values in place. Set throws on an entry
				// whose field or method it cannot find, which stops the rest of that scene's
				// build.
				foreach (var set in sets) Set(at, set);
				build?.Invoke(at);
			});
		}
	}

	/// <summary>
	/// Applies one kept entry to the built scene, resolving paths through at. A value entry
	/// ("Path.field=value") is handled first. Anything else is read as a wiring entry
	/// ("Path:Class&gt;Target.Method", with an optional "(arg)").
	/// </summary>
	static void Set(Func<string, GameObject> at, string entry)
	{
		// Only the first '=' splits the entry, so the value may itself hold '=' or dots. Example:
		// the JSON text of the m_downloadPrefab sndFiles entry reaches the field whole.
		int eq = entry.IndexOf('=');
		if (eq > 0) {
			string left = entry.Substring(0, eq), value = entry.Substring(eq + 1);
			// The field name comes after the last dot of the left side, so it can hold no dot
			// although the path before it may. Example:
			// "BattleUI2/m_recoverPrefab/in.duration=0.5" gives the path
			// "BattleUI2/m_recoverPrefab/in", the field "duration" and the value "0.5".
			int dot = left.LastIndexOf('.');
			GameObject go = at(left.Substring(0, dot));
			string name = left.Substring(dot + 1);
			// Components are tried in the order the object returns them. The first whose type has
			// a public or non-public instance field of that name takes the value, and the later
			// ones are left alone.
			foreach (var c in go.GetComponents<Component>()) {
				var f = c.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (f == null) continue;
				Type ft = f.FieldType;
				// The value is converted by field type. For a TextAsset, each literal backslash-n
				// in the text becomes a newline. An enum is parsed by member name, as "Down" is
				// for m_PageDown.m_type. Anything else goes through Convert.ChangeType with the
				// invariant culture, so "0.5" parses the same under any locale and "true" becomes
				// a bool. A value that does not convert throws.
				f.SetValue(c, ft == typeof(TextAsset) ? new TextAsset(value.Replace("\\n", "\n")) : ft.IsEnum ? Enum.Parse(ft, value) : Convert.ChangeType(value, ft, System.Globalization.CultureInfo.InvariantCulture));
				return;
			}
			// This is reached only when no component on the object has the field, so a misspelt
			// field name stops the build instead of being skipped.
			throw new ArgumentException("no field " + name + " at " + entry);
		}
		// In a wiring entry, the part before '>' names the source object and its component, and
		// the part after names the target and its method. Value entries never get here, so wire[1]
		// always exists.
		string[] wire = entry.Split('>');
		string[] src = wire[0].Split(':');
		string call = wire[1], arg = null;
		// A trailing "(arg)" is cut off before the method is split at its last dot, so a dotted
		// argument cannot move the split. Example: "Webbase/m_autojoinRoot.OnClickState(0)" gives
		// arg "0" and call "Webbase/m_autojoinRoot.OnClickState".
		if (call.EndsWith(")")) {
			arg = call.Substring(call.IndexOf('(') + 1).TrimEnd(')');
			call = call.Substring(0, call.IndexOf('('));
		}
		// The target path is everything before the last dot and the method everything after it. In
		// the example above these are "Webbase/m_autojoinRoot" and "OnClickState".
		int d = call.LastIndexOf('.');
		GameObject target = at(call.Substring(0, d)), button = at(src[0]);
		string method = call.Substring(d + 1);
		// A UIButtonMessage entry only sets the button's target and function name. Nothing here
		// checks that the target has such a method.
		var msg = button.GetComponent<UIButtonMessage>();
		// Both conditions must hold: the entry's class must be exactly "UIButtonMessage" and the
		// object must carry one. Any other entry is added to a delegate list below.
		if (msg != null && src[1] == "UIButtonMessage") {
			msg.target = target;
			msg.functionName = method;
			return;
		}
		// The target's behaviours are scanned in order. The first one with an instance method of
		// that name, of any visibility, receives the delegate. Overloads and parameters are not
		// compared with arg.
		foreach (var mb in target.GetComponents<MonoBehaviour>()) {
			if (!Array.Exists(mb.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic), m => m.Name == method)) continue;
			// a button's onClick, a tween's onFinished, or the list named after the class (an input's "UIInput.onChange")
			var (cls, named) = Wired(src[1]);
			// The source component is fetched by its class name as a string, so the name in the
			// entry must match the component type declared for that path.
			var comp = button.GetComponent(cls);
			// A named list is read as a public field of that name. Without a name, onClick is
			// tried first and onFinished second, which is how a TweenColor entry reaches its
			// finish list. The field must hold a List<EventDelegate>, or the cast throws.
			var list = (System.Collections.Generic.List<EventDelegate>)(comp.GetType().GetField(named ?? "onClick") ?? comp.GetType().GetField("onFinished")).GetValue(comp);
			// Delegates are appended, so a second entry on the same list keeps the first. An
			// argument selects the three-argument constructor, so "OnClickState(0)" passes "0".
			list.Add(arg == null ? new EventDelegate(mb, method) : new EventDelegate(mb, method, arg));
			return;
		}
		// No behaviour on the target has a method of that name.
		throw new ArgumentException("no method " + method + " at " + entry);
	}

	// A wired entry's class and the delegate list it names, if any: "UIInput.onChange" (a class may hold dots itself).
	static (string cls, string list) Wired(string part)
	{
		// The list name is found by ".on", so a class name with dots keeps them as long as no dot
		// is followed by "on". Example: "UIEventTrigger.onRelease" gives ("UIEventTrigger",
		// "onRelease"), and "UnityEngine.BoxCollider" gives the whole string and null.
		int on = part.IndexOf(".on");
		return on < 0 ? (part, null) : (part.Substring(0, on), part.Substring(on + 1));
	}

	// A profile page holding its labels, the greeting's question and answer in one box and its plain line in another.
	static void Page(GameObject page, params UILabel[] labels)
	{
		// Every label first moves under the page with its local transform kept. Then labels 3 and
		// 4 move on into the greeting box and label 5 into greeting_only. Callers must pass at
		// least six labels in FriendData's order: name, ID, last login, question, comment,
		// comment_only. Any extra labels stay directly under the page.
		foreach (var l in labels) l.transform.SetParent(page.transform, false);
		var box = new GameObject("greeting");
		box.transform.SetParent(page.transform, false);
		labels[3].transform.SetParent(box.transform, false);
		labels[4].transform.SetParent(box.transform, false);
		var only = new GameObject("greeting_only");
		only.transform.SetParent(page.transform, false);
		labels[5].transform.SetParent(only.transform, false);
		// The page is deactivated only after all its children are placed, so it starts hidden.
		page.SetActive(false);
	}

	// What a path string can't say: plain object creation and field setting, as the scene file holds it.
	// A character cell (chararoot): its picture and card area are named as the code reads them, and a tap or a long press
	// on either goes to the cell (OnPressItem, OnLongPressItem); the card sits in its own root, which an empty slot hides;
	// the list's grid sits in its scroll view.
	static void CharaCell(GameObject cell, Transform grid)
	{
		// The cell must carry a chararoot whose m_cardBase, m_icon and m_cardEmpty are already
		// set, because each is used without a check.
		var c = cell.GetComponent<chararoot>();
		var card = new GameObject("card");
		card.transform.SetParent(cell.transform, false);
		c.m_cardBase.transform.SetParent(card.transform, false);
		c.m_icon.name = "texture_chara";
		c.m_cardEmpty.name = "card_empty";
		// The picture and the empty-card mark are typed as Component so that the two fields of
		// different types can share one loop.
		foreach (Component part in new Component[] { c.m_icon, c.m_cardEmpty }) Press(part.gameObject, cell);
		// The order matters here. The view is first placed under the grid's current parent and
		// takes the grid's place. Only then does the grid move into the view. Done the other way
		// round, grid.parent would already be the view.
		var view = new GameObject("m_ListView").AddComponent<UIScrollView>();
		view.transform.SetParent(grid.parent, false);
		grid.SetParent(view.transform, false);
	}

	// A list cell's part whose press a drag scroll view hands to the cell.
	static void Press(GameObject part, GameObject cell)
	{
		// An existing UIDragScrollViewEx is reused, so a part whose entries already declare one,
		// such as Character_CardSelect's list cell, gets no second component.
		var drag = part.GetComponent<UIDragScrollViewEx>() ?? part.AddComponent<UIDragScrollViewEx>();
		// The target may be the part itself. Character_CardSelect passes its cell as both the part
		// and the target.
		drag.m_MessageTarget = cell;
		drag.isClickDragReset = true;
	}

	// The PvP tactics a list offers (keys are BattleInfo2.NPCCmd names).
	static void Tactics(KeyNamePrefab k)
	{
		// Each call makes a new two-entry array, pairing a display name with the key "Manual" or
		// "Auto". The two screens that call it, Pvp_EnemySelect and CardSort, therefore never
		// share one list.
		k.m_KeyNames = new[] { new KeyNamePrefab.keyname { name = "手動", key = "Manual" }, new KeyNamePrefab.keyname { name = "オート", key = "Auto" } };
	}

	/// <summary>
	/// Each action runs once per build of the scene named by its key, after that scene's Set
	/// entries. It receives at, which maps a scene path or a loaded object's name to its
	/// GameObject. The actions make what an entry string can't: arrays of nested objects,
	/// references between components, and the states that start hidden. A key with no matching row
	/// in Table is never read.
	/// </summary>
	static readonly System.Collections.Generic.Dictionary<string, Action<Func<string, GameObject>>> Builds = new() {
		// The final check's places of the two decks' characters (each deck's five under its root, a third root for the deck
		// coming in) and their graphs (four members and the support, twice); a graph's trait button shows by its sprite and
		// tells the screen, and three icons show the traits that reach it.
		["Mission_FinalCheck"] = at => {
			// Places makes n empty children named from the given name plus an index and returns
			// their transforms in index order. Example: Places(t, "sdch", 3) gives sdch0, sdch1
			// and sdch2 under t.
			var fc = at("Mission_FinalCheck").GetComponent<Mission_FinalCheck>();
			Transform[] Places(Transform parent, string name, int n) => Enumerable.Range(0, n).Select(i => {
				var go = new GameObject(name + i);
				go.transform.SetParent(parent, false);
				return go.transform;
			}).ToArray();
			// Of the three roots, only the first two get character places. Places 0 to 4 are deck
			// one's five under sdchroot0, places 5 to 9 are deck two's under sdchroot1, and
			// sdchroot2 is left empty.
			fc.m_SDCHRootPostions = Places(fc.transform, "sdchroot", 3);
			fc.m_SDCHPostions = Places(fc.m_SDCHRootPostions[0], "sdch", 5).Concat(Places(fc.m_SDCHRootPostions[1], "sdch", 5)).ToArray();
			// There are ten graph roots and ten background roots, one for each entry in m_Graphs
			// and m_GraphBGs.
			fc.m_GraphsRootPostions = Places(fc.transform, "graphroot", 10);
			fc.m_GraphsBGRootPostions = Places(fc.transform, "graphbgroot", 10);
			// Each of the twenty graphs, foregrounds then backgrounds, gets a UISprite on its
			// property-select object and the screen as its message target. It also gets three new
			// children, property0 to property2, each holding a UITexture.
			foreach (var g in fc.m_Graphs.Concat(fc.m_GraphBGs)) {
				var cd = g.GetComponent<chara_data>();
				cd.m_propertySelect.gameObject.AddComponent<UISprite>();
				cd.m_sendMassageGO = fc.gameObject;
				cd.m_property = Places(g.transform, "property", 3).Select(t => t.gameObject.AddComponent<UITexture>()).ToArray();
			}
		},
		["Pvp_EnemySelect"] = at => {
			// The enemy list's cell template is prepared like the support list's: its parts are
			// renamed, its presses are forwarded, and its grid is moved into a new scroll view.
			CharaCell(at("Mission_enemySelect/m_ListCellPrefab"), at("Mission_enemySelect/m_ListGrid").transform);
			// The enemy select's tactics list gets the same two keys as the card sort's.
			Tactics(at("Mission_enemySelect").GetComponent<Mission_SupportSelect2>().m_tacticsKeyNames);
		},
		// The filter's tabs (each a tab button that hands itself to OnPressTab) and the keys each list mode offers beside
		// the elements and characters.
		["CardFilter"] = at => {
			// The four tabs are made here because a TabGO is a plain serialized object and not a
			// component, so no entry string can declare one.
			var cf = at("CardFilter").GetComponent<CardFilter>();
			var tabs = new[] { CardFilter.CardFilterTabType.CFT_Chara, CardFilter.CardFilterTabType.CFT_Element, CardFilter.CardFilterTabType.CFT_Rarity, CardFilter.CardFilterTabType.CFT_Other };
			// Each tab object is named from its enum member with the four-character prefix dropped
			// and lower-cased, so CFT_Rarity gives "tab_rarity". It carries a BoxCollider to be
			// hit, a UIButtonMessage sending OnPressTab to the filter, and a UISprite that becomes
			// the TabGO's button.
			cf.m_Tabs = Array.ConvertAll(tabs, t => {
				var root = new GameObject("tab_" + t.ToString().Substring(4).ToLower());
				root.transform.SetParent(cf.transform, false);
				root.AddComponent<BoxCollider>();
				var msg = root.AddComponent<UIButtonMessage>();
				msg.target = cf.gameObject;
				msg.functionName = "OnPressTab";
				// Passing true lets Activator use a non-public parameterless constructor.
				var tab = (CardFilter.TabGO)Activator.CreateInstance(typeof(CardFilter.TabGO), true);	// as deserialized
				tab.root = root;
				tab.button = root.AddComponent<UISprite>();
				tab.tabtype = t;
				return tab;
			});
			// Key is local shorthand for one keyenum. Every key records the tab it belongs to.
			CardFilter.keyenum Key(string name, CardFilter.RefinementKeyNames key, CardFilter.CardFilterTabType tab) => new CardFilter.keyenum { name = name, key = key, tab = tab };
			var rare = CardFilter.CardFilterTabType.CFT_Rarity;
			var other = CardFilter.CardFilterTabType.CFT_Other;
			// These six keys are offered in every mode: the four rarities under the rarity tab and
			// the two lock states under the other tab.
			var common = new[] { Key("N", CardFilter.RefinementKeyNames.Rarity_N, rare), Key("R", CardFilter.RefinementKeyNames.Rarity_R, rare),
				Key("SR", CardFilter.RefinementKeyNames.Rarity_SR, rare), Key("UR", CardFilter.RefinementKeyNames.Rarity_UR, rare),
				Key("ロックあり", CardFilter.RefinementKeyNames.Lockon, other), Key("ロックなし", CardFilter.RefinementKeyNames.Lockoff, other) };
			// These four further keys, all under the other tab, are offered only in mode 2.
			var material = new[] { Key("装備中", CardFilter.RefinementKeyNames.EquipmentIn, other), Key("未装備", CardFilter.RefinementKeyNames.Unequipped, other),
				Key("経験値ポイント", CardFilter.RefinementKeyNames.ExpPoint, other), Key("単独所持", CardFilter.RefinementKeyNames.Unique, other) };
			// The chained assignment gives modes 1 and 3 to 7 the very same array, so changing an
			// element through one field changes it for all six.
			cf.m_selectKey1Names = cf.m_selectKey3Names = cf.m_selectKey4Names = cf.m_selectKey5Names = cf.m_selectKey6Names = cf.m_selectKey7Names = common;
			// Mode 2 gets a separate array of ten keys: the six common keys followed by the four
			// material keys.
			cf.m_selectKey2Names = common.Concat(material).ToArray();
		},
		// A page of the choice list holds eight buttons that pass a press to the page; the keys each mode offers.
		["CardSort"] = at => {
			var sort = at("CardSort").GetComponent<CardSort>();
			// GetComponentsInChildren with true also finds the sort buttons that start inactive.
			// Each one gets the CardSort's own m_ListCellPrefab reference as its event target.
			foreach (var b in at("CardSort/m_ListCellPrefab").GetComponentsInChildren<sortbutton_root>(true)) b.m_EventTerget = sort.m_ListCellPrefab;
			CardSort.keyname Key(string name, string key) => new CardSort.keyname { name = name, key = key };
			// Each sort key pairs display text with a key string. Eight keys are offered in the
			// normal list.
			sort.m_sortKeyNames = new[] { Key("入手順", "create_date"), Key("レベルが高い", "level_h"), Key("レベルが低い", "level_l"), Key("レアリティが高い", "rare_h"), Key("レアリティが低い", "rare_l"),
				Key("スピードが高い", "spd_h"), Key("パワーが高い", "pow_h"), Key("属性", "element") };
			// The CC list offers three keys taken from the same set: the two rarity orders and
			// element.
			sort.m_sortKeyCCNames = new[] { Key("レアリティが高い", "rare_h"), Key("レアリティが低い", "rare_l"), Key("属性", "element") };
			// The second key list holds one entry, the All key.
			sort.m_selectKey2Names = new[] { new CardSort.keyenum { name = "全部", key = CardSort.RefinementKeyNames.All } };
			Tactics(sort.m_tacticsKeyNames);
		},
		// The card list: its grid, centring point and touch box move with the scroll view; the depot confirmations, the
		// depot list and the tutorial's script player wait hidden.
		["Character_CardSelect"] = at => {
			var cs = at("Character_CardSelect").GetComponent<Character_CardSelect>();
			// The four parts move under the scroll view with their local transforms kept. mCenter
			// is a component, so its game object is the one moved.
			foreach (var part in new[] { cs.m_ListGrid, cs.targetPoint, cs.touchBox, cs.mCenter.gameObject }) part.transform.SetParent(cs.m_ListView.transform, false);
			// One item per panel here, against five in the support list.
			cs.mCenter.itemCountInPanel = 1;
			cs.m_cationDepotIn.SetActive(false);
			cs.m_cationDepotOut.SetActive(false);
			// The depot list window is hidden through the game object of its window_list_title
			// component.
			cs.m_windowListTitle.gameObject.SetActive(false);
			cs.m_ADVStd.SetActive(false);		// the tutorial's own script player
			// The template cell is both the part and the target, so its presses come back to
			// itself. Press reuses the UIDragScrollViewEx the entries already put on it.
			Press(at("Character_CardSelect/m_ListCellPrefab"), at("Character_CardSelect/m_ListCellPrefab"));
		},
		// The result's rank art, back and front, for N, R, SR and UR: hidden until the result shows the base card's rank.
		["CharacterCardPowUp"] = at => {
			var gui = at("CharacterCardPowUpGUI").GetComponent<CharacterCardPowUpGUI>();
			// Art makes a hidden empty child of the GUI and returns it.
			GameObject Art(string name)
			{
				var go = new GameObject(name);
				go.transform.SetParent(gui.transform, false);
				go.SetActive(false);
				return go;
			}
			// There is one rankGO per rank, in the order n, r, sr, ur. Example: "sr" gives BG
			// rank_sr_bg, BM rank_sr_bm and Name "sr".
			gui.m_rankGOs = Array.ConvertAll(new[] { "n", "r", "sr", "ur" }, r => new CharacterCardPowUpGUI.rankGO { BG = Art("rank_" + r + "_bg"), BM = Art("rank_" + r + "_bm"), Name = r });
			// the point window's yes and no are its own buttons
			var point = gui.m_windowPowupPoint.GetComponent<window_powuppoint>();
			// These are the point window's button_yes and button_no from the row, whose onClick
			// entries already call OnClickPowUpOK and OnClickPowUpNO on the GUI.
			point.m_yes = at("CharacterCardPowUpGUI/m_windowPowupPoint/button_yes").GetComponent<UIButton>();
			point.m_no = at("CharacterCardPowUpGUI/m_windowPowupPoint/button_no").GetComponent<UIButton>();
		},
		// The support, friend and deck lists: their cells, and the buttons that hand on to the screen.
		["Mission_SupportSelect"] = at => {
			// the list's centering is the grid's, which tells the select when a page's cells are to be shown
			var center = at("Mission_SupportSelectSub/m_ListGrid").GetComponent<UICenterOnChildEx>();
			// The select and the grid share one centring component.
			at("Mission_SupportSelectSub").GetComponent<Mission_SupportSelect2>().mCenter = center;
			// Register lists this field as left empty in the scene, so the build sets the callback
			// here.
			center.RecenterFinishedCallbackTarget = at("Mission_SupportSelectSub");
			center.RecenterFinishedCallbackFunction = "OnRecenterFinished";
			// Five items per panel, against one in the card list.
			center.itemCountInPanel = 5;
			CharaCell(at("Mission_SupportSelectSub/m_ListCellPrefab"), at("Mission_SupportSelectSub/m_ListGrid").transform);
			// The deck number panel and the all-agree panel send their events to the select
			// screen. Their method names come from the row's m_methodName value entries.
			at("Mission_SupportSelectSub/m_decknumber").GetComponent<decknumber_status>().m_EventTerget = at("Mission_SupportSelectSub");
			at("Mission_SupportSelectSub/m_freindAllagreement").GetComponent<freind_allagreement>().m_EventTerget = at("Mission_SupportSelectSub");
		},
		// The message and error dialogs' windows (one, two and three buttons, plain and with a title, in three sizes):
		// the prefab's buttons carry their BtnOpe.
		// A window is inactive until it opens; its in tween ends in openEnd, its out tween in SetActiveFalse, so only the open
		// window's buttons (m_button1Base…) are active.
		["Boot"] = at => {
			// GetComponentsInChildren with true also reaches windows that are already inactive.
			// Every window is made inactive at the end of this loop.
			foreach (var w in at("DontDestroyOnLoadObjects").GetComponentsInChildren<MsgDlgWindow>(true)) {
				// A window may have fewer than three buttons, hence the null check. A button that
				// already holds a BtnOpe, such as the BP recovery window's m_button1Base, is
				// skipped so it keeps exactly one.
				foreach (var b in new[] { w.m_button1Base, w.m_button2Base, w.m_button3Base }) {
					if (b != null && b.GetComponent<BtnOpe>() == null) b.gameObject.AddComponent<BtnOpe>();
				}
				// Each window gets two TweenColor components on its m_rootTween object, each with
				// duration 0.2. The group 1 tween calls openEnd at its finish and the group 3
				// tween calls SetActiveFalse. Both start disabled, so neither plays at load.
				foreach (var (group, end) in new[] { (1, "openEnd"), (3, "SetActiveFalse") }) {
					var tw = w.m_rootTween.gameObject.AddComponent<TweenColor>();
					tw.tweenGroup = group;
					tw.duration = 0.2f;
					tw.enabled = false;
					tw.onFinished.Add(new EventDelegate(w, end));
				}
				// Deactivated last, after its tweens and buttons are in place.
				w.gameObject.SetActive(false);
			}
			// the BP recovery window's three messages each under its root
			var bp = at("DontDestroyOnLoadObjects/MsgDlg/m_core/m_windowBPRecover").transform;
			// Twelve messages move under three roots. For each key E, F and B,
			// "m_messageBPRecover" plus the key, with no suffix and with suffixes 1 to 3, goes
			// under "m_messageRoot" plus the key; m_messageBPRecoverF2, for example, goes under
			// m_messageRootF. Transform.Find returns null for a missing child, and SetParent would
			// then throw, so all fifteen objects must exist directly under the window.
			foreach (var k in new[] { "E", "F", "B" }) {
				foreach (var n in new[] { "", "1", "2", "3" }) bp.Find("m_messageBPRecover" + k + n).SetParent(bp.Find("m_messageRoot" + k), false);
			}
			// The boot scene's phone-change window starts hidden until its button opens it.
			at("BootLoader2/m_changephone").SetActive(false);
		},
		// The status bar's BP and CP buttons; the banner and the fever effect show when the code turns them on.
		["MyPageV2"] = at => {
			var bar = at("StatusBar").GetComponent<StatusBar>();
			// The bar's two BtnOpe fields point at the components the row declares on button_bp
			// and button_cp.
			bar.BPBtnOpe = at("StatusBar/button_bp").GetComponent<BtnOpe>();
			bar.CPBtnOpe = at("StatusBar/button_cp").GetComponent<BtnOpe>();
			var page = at("MyPageV2").GetComponent<MyPageV2>();
			// The banner, the fever tween's object and the fever effect all start hidden.
			page.goBanner.SetActive(false);
			page.twcFever.gameObject.SetActive(false);
			page.feverFx.SetActive(false);
		},
		// The talk buttons sit in the choice panel, which shows once a character is picked; the shuffle and call buttons
		// are the screen's own (their names tell them apart).
		["CommuSelect3"] = at => {
			var sel = at("CommuSelCtrl3").GetComponent<CommuSelCtrl3>();
			// The gift and boost buttons lie under select_root, so they are hidden along with it
			// when select_root is deactivated at the end.
			sel.gift_button = at("CommuSelCtrl3/select_root/button_gift").GetComponent<UIButton>();
			sel.boost_button = at("CommuSelCtrl3/select_root/button_boost").GetComponent<UIButton>();
			// The shuffle and call buttons take the BtnElem_MyPageMenu components the row declares
			// on button_change and button_chara.
			sel.btnShuffle = at("CommuSelCtrl3/button_change").GetComponent<BtnElem_MyPageMenu>();
			sel.btnCall = at("CommuSelCtrl3/button_chara").GetComponent<BtnElem_MyPageMenu>();
			sel.select_root.SetActive(false);
		},
		// The gauges: the active-time bar beside each HP bar; the user panel's two SP gauges (this side's, the other's), each
		// with its bar and five segment places; the pause button. The relay dialogs are templates the battle copies; the
		// player's level meter shows when the result's script asks.
		["Battle"] = at => {
			// the popups' and notices' tweens wait until they are played
			foreach (string t in new[] { "BattleUI2/m_recoverPrefab", "BattleUI2/m_questClearTelopPrefab", "ADVBattle/expResultMan/levelup_root_v3" }) {
				// Every tweener under these three objects is disabled, inactive ones included, so
				// none plays when the scene loads.
				foreach (var tw in at(t).GetComponentsInChildren<UITweener>(true)) tw.enabled = false;
			}
			foreach (string g in new[] { "BattleUI2/m_playerGaugePrefab", "BattleUI2/m_enemyGaugePrefab" }) {
				// In each gauge template, the ATGauge is tied to its "time" child sprite and
				// aliased "time".
				var time = at(g).GetComponent<ATGauge>();
				time.m_alias = "time";
				time.m_gauge = at(g + "/time").GetComponent<UISprite>();
			}
			var panel = at("BattleUI2/m_userPanel").GetComponent<BattleUserPanel2>();
			// The panel holds the two SPGauge components that the row lists twice. The loop below
			// reads sp[0] and sp[1], so it needs both.
			var sp = panel.GetComponents<SPGauge>();
			for (int i = 0; i < 2; i++) {
				// The index picks a character of "rl": i = 0 gives "sp_gauge_r" and i = 1 gives
				// "sp_gauge_l".
				var bar = at("BattleUI2/m_userPanel/sp_gauge_" + "rl"[i]);
				sp[i].m_alias = bar.name;
				sp[i].m_gauge = bar.GetComponent<UISprite>();
				// The bar's direct children, in their order under it, become the gauge's
				// positions. These are the five objects named 1 to 5 in the row.
				sp[i].m_gaugePosition = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<Transform>(bar.transform), t => t.gameObject));
				// Both gauges use the first gauge's flash prefab. For i = 0 the value is assigned
				// to itself.
				sp[i].m_sp_bar_flashPrefab = sp[0].m_sp_bar_flashPrefab;
			}
			// The pause button object is the row's button_pause, which also carries a UIButton and
			// a BtnElem_UIButton.
			panel.m_pauseButtonObj = at("BattleUI2/m_userPanel/button_pause");
			// The relay dialog root and the player's level meter start hidden.
			at("BattleUI2/m_relayDlgPrefab").SetActive(false);
			at("ADVBattle/playerLvMeter").SetActive(false);
		},
		// The talk finds the result screen by its root's tag.
		["GachaTop3"] = at => {
			// Each of the four tabs has GachaTopGUI as its target.
			foreach (string tab in new[] { "m_tabNormal", "m_tabEvent", "m_tabTicket", "m_tabSpecial" }) at("GachaTopGUI/" + tab).GetComponent<Gacha_TopTab>().m_target = at("GachaTopGUI");
			// a banner's labels sit in the parts that show or hide them
			var b = at("GachaBanner").GetComponent<GachaBanner>();
			// Each label moves under the object that shows or hides it. Both fever labels, hours
			// and minutes, go under m_goFever.
			foreach (var (label, root) in new (Component, GameObject)[] { (b.m_extraPointLabel, b.m_extraPointRoot), (b.m_stepLabel, b.m_stepRoot), (b.m_stepViewstrLabel, b.m_stepViewstrRoot), (b.m_labFeverHour, b.m_goFever), (b.m_labFeverMinutes, b.m_goFever) }) label.transform.SetParent(root.transform, false);
		},
		["CommuEventResult"] = at => at("CommuEventResult").tag = "CommuEventResultRoot",
		// The extra talk's telop is found by its root's tag.
		["CommuExTelop"] = at => at("CommuExTelop").tag = "CommuExTelopRoot",
		["Webbase"] = at => at("Webbase/m_autojoinRoot").SetActive(false),
		// The trait panel's two steps, each with its text, levels, lock and the place its relic cost shows.
		["Character_CardDetail"] = at => {
			var pw = at("Character_CardDetail").GetComponent<Character_CardDetail>().m_Property;
			// Two steps are built under m_propertysRoot as property0 and property1. Each has the
			// children sub, text, nowLv, maxLv, relic and lock, with a new UILabel on text, nowLv
			// and maxLv.
			pw.m_propertys = Enumerable.Range(0, 2).Select(i => {
				var root = new GameObject("property" + i);
				root.transform.SetParent(pw.m_propertysRoot.transform, false);
				// Part captures the current step's root, so each step's parts go under their own
				// root.
				GameObject Part(string name)
				{
					var go = new GameObject(name);
					go.transform.SetParent(root.transform, false);
					return go;
				}
				return new property_window.property { m_rootObject = root, m_subObject = Part("sub"), m_text = Part("text").AddComponent<UILabel>(), m_nowLv = Part("nowLv").AddComponent<UILabel>(),
					m_maxLv = Part("maxLv").AddComponent<UILabel>(), m_relicPosition = Part("relic"), m_lock = Part("lock") };
			}).ToArray();
		},
		// The character's three booster slots (costume, HP 1 and 2), each a button holding its card and the touch mark of an
		// empty slot.
		["Character_CharaDetail3"] = at => at("Character_CharaDetail2").GetComponent<Character_CharaDetail2>().m_boosters = Array.ConvertAll(new[] { "costume", "hp1", "hp2" },
			p => new Character_CharaDetail2.Booster { m_position = p, m_card = at("Character_CharaDetail2/booster_" + p + "/m_card").GetComponent<Card>(), m_touch = at("Character_CharaDetail2/booster_" + p + "/m_touch").GetComponent<UISprite>() }),
		// The spent and cap labels show under their root, which the shop hides for a player with no cap; a pack's button is
		// the cell's own collider, which the shop turns off over the cap.
		["Shop"] = at => {
			var shop = at("Shop").GetComponent<Shop>();
			// The current and maximum money labels move under m_childroot.
			foreach (var l in new[] { shop.m_moneyNow, shop.m_moneyMax }) l.transform.SetParent(shop.m_childroot.transform, false);
			// The cell's button_root takes the cell's own collider, which is the BoxCollider the
			// row declares on m_ListCellPrefab.
			at("Shop/m_ListCellPrefab").GetComponent<button_root>().m_collider = at("Shop/m_ListCellPrefab").GetComponent<Collider>();
			// All six shop windows start hidden.
			foreach (var w in new[] { "m_buying", "m_normal", "m_agecheck", "m_registration", "m_registselect", "m_request" }) at("Shop/" + w).SetActive(false);
			// Each of the four request windows takes the shop as m_Target. Their m_MethodNameYes
			// and m_MethodNameNo values, set earlier by the row, name shop methods such as
			// OnClickRequestYES.
			at("Shop/m_request").GetComponent<window_root_request>().m_Target = at("Shop");
			at("Shop/m_registselect").GetComponent<window_root_registselect>().m_Target = at("Shop");
			at("Shop/m_registration").GetComponent<window_root_registration>().m_Target = at("Shop");
			at("Shop/m_agecheck").GetComponent<window_root_agecheck>().m_Target = at("Shop");
		},
		// The profile's three pages (friend, PvP, own) hold their labels; each greeting is a question and answer box and a
		// box for a plain line, which the profile hides when empty. The buttons of each relation show when it is known.
		["FriendData"] = at => {
			var d = at("FriendData").GetComponent<FriendData>();
			// Each page receives its labels in the order Page expects. The PvP page passes eight,
			// so its win and number labels stay directly under the page.
			Page(d.m_friendRoot, d.m_friendname, d.m_friendID, d.m_lastlogin, d.m_question, d.m_comment, d.m_comment_only);
			Page(d.m_pvpRoot, d.m_pvp_friendname, d.m_pvp_friendID, d.m_pvp_lastlogin, d.m_pvp_question, d.m_pvp_comment, d.m_pvp_comment_only, d.m_pvp_win, d.m_pvp_number);
			Page(d.m_playerRoot, d.m_player_name, d.m_player_ID, d.m_player_lastlogin, d.m_player_question, d.m_player_comment, d.m_player_comment_only);
			// All four relation parts start hidden.
			foreach (var c in new Component[] { d.m_friendAgreement, d.m_friendRequest, d.m_friendRequestCancel, d.m_frinedRemove }) c.gameObject.SetActive(false);
		},
		["FriendSearch"] = at => at("FriendSearch/m_findError").SetActive(false),
		// The item list's tabs (all, items, experience, gifts); each mode's objects, and the exchange's count window, show when
		// the mode is known.
		["Ranking"] = at => {
			var r = at("Ranking").GetComponent<Ranking>();
			// The tabs are made from objects the row already declares, each with a sprite and a
			// collider, instead of being created as CardFilter's are. Each TabGO is built through
			// its non-public constructor. Its root is the tab object, its button is that object's
			// UISprite, and its type comes from the tuple.
			r.m_Tabs = new[] { ("tab_all", Ranking.ItemListTabType.ILT_All), ("tab_item", Ranking.ItemListTabType.ILT_Item), ("tab_exp", Ranking.ItemListTabType.ILT_Exp), ("tab_gift", Ranking.ItemListTabType.ILT_Gift) }.Select(t => {
				var tab = (Ranking.TabGO)Activator.CreateInstance(typeof(Ranking.TabGO), true);
				tab.root = at("Ranking/m_itemlistRootObjs/" + t.Item1);
				tab.button = tab.root.GetComponent<UISprite>();
				tab.tabtype = t.Item2;
				return tab;
			}).ToArray();
			// The two labels under button_top are linked by path.
			r.m_GoTop = at("Ranking/button_top/m_GoTop").GetComponent<UILabel>();
			r.m_GoMine = at("Ranking/button_top/m_GoMine").GetComponent<UILabel>();
			at("Ranking/m_ListCellPrefabArticleP/m_number").AddComponent<TweenColor>().tweenGroup = 1;	// the PvP deck level's strong colour
			// All eight mode objects, including the exchange window, start hidden.
			foreach (var o in new[] { r.m_rankingRootObjs, r.m_rankingObjs, r.m_pvpObjs, r.m_exchangeObjs, r.m_achievementObjs, r.m_itemexchangeRootObjs, r.m_itemlistRootObjs, r.m_windowExchange }) o.SetActive(false);
		},
		// The tabs tell the box which was pressed; the cell is a prefab.
		["PresentBox"] = at => {
			// Every PresentBoxTab under the box, inactive ones included, reports to the box:
			// tab_0, tab_1 and m_TabAll.
			foreach (var t in at("PresentBox").GetComponentsInChildren<PresentBoxTab>(true)) t.m_target = at("PresentBox");
			// The cell template starts hidden.
			at("PresentBox/m_ListCellPrefab").SetActive(false);
		},
		// The menu's windows open when their item is pressed; the replay and Google Play items are the buttons Start hides.
		["MenuTop2"] = at => {
			// The six menu windows whose buttons the row wires all start hidden.
			foreach (var w in new[] { "m_changename", "m_inputcode", "m_changephone", "m_playerinformation", "m_stoneinformatiocn", "m_version" }) at("MenuTop/" + w).SetActive(false);
			var menu = at("MenuTop").GetComponent<MenuTop>();
			// Both buttons are items of m_ListGrid, found by their item names.
			menu.m_replaySettingButton = at("MenuTop/m_ListGrid/button_every");
			menu.m_googlePlaySettingButton = at("MenuTop/m_ListGrid/button_google");
		},
	};
}
