using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Support select and final check up to the battle's start.
public class SupportTests
{
	// My page → quests → the first chapter's first quest: the support list.
	static void OpenSupports()
	{
		World.Start();
		World.Taps("button_duty", "chapter1", "quest1");
		Assert.True(World.Until(() => GameObject.Find("m_ListGrid/001") != null && !SceneLoader.s_inst.IsFadeExec()), "supports listed");
	}

	// The final check of quest 1001 with the first support.
	internal static Mission_FinalCheck FinalCheck()
	{
		OpenSupports();
		World.Taps("001/texture_chara");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled), "final check is up");
		Engine.Run(30);		// the fade in
		return Mission_FinalCheck.s_inst;
	}

	// A friend chosen → final check → go: the battle call reaches the server with that friend, and the game goes on to the
	// battle's loading scene.
	[Fact]
	public void SupportChosenAndBattleStarted()
	{
		OpenSupports();
		Assert.Equal("Ren", GameObject.Find("m_ListGrid/001").GetComponent<chararoot>().m_name.text);
		World.Taps("001/texture_chara");
		Assert.True(World.Until(() => Mission_FinalCheck.s_inst != null && Mission_FinalCheck.s_inst.m_GoBottan.isEnabled), "final check is up");
		int bp = int.Parse(GameServer.State["player"]["bp"].ToString());
		World.Tap("m_GoBottan");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "BattleLoad"), "battle loading");
		Assert.Equal("1001", GameServer.State["battle"]["quest_id"].ToString());
		Assert.Equal(bp - 1, int.Parse(GameServer.State["player"]["bp"].ToString()));
		Assert.Equal(200002, BattleInfo2.s_inst.supportUserId);
	}

	// Back from a story quest's support select: the quest select, on the chapter the player came from.
	[Fact]
	public void BackFromSupportsGoesToTheChaptersQuests()
	{
		OpenSupports();
		World.Taps("Mission_SupportSelectSub/button_return");
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_QuestSelect2" && GameObject.Find("quest2") != null), "the chapter's quests");
		Assert.NotNull(GameObject.Find("quest1"));
		Assert.Null(GameObject.Find("chapter1"));
	}

	// The final check's arrow goes on to deck 2; a trait picked on its first member's graph marks that graph, its window
	// closes by its background and the arrow goes on to deck 3; a hold on the CP button opens the shortcut menu.
	[Fact]
	public void FinalCheckSwitchesDeckAndPicksATrait()
	{
		var fc = FinalCheck();
		Assert.Equal("1", fc.m_deckNo.text);
		World.Taps("arrowL");
		Assert.True(World.Until(() => fc.m_deckNo.text == "2"), "deck 2");
		Engine.Run(120);
		World.Taps("graph5/m_propertySelect");
		Assert.True(World.Until(() => GameObject.Find("graph5/m_propertySelect").GetComponent<UISprite>().spriteName == "button_Property"), "the trait is picked");
		World.Taps("m_bgRoot", "arrowL");
		Assert.True(World.Until(() => fc.m_deckNo.text == "3"), "deck 3");
		World.Taps("hold:button_cp");
		Assert.True(World.Until(() => ShortCutCtrl.IsMenuDispOn()), "the shortcut menu");
	}

	// Too little BP: the server refuses the battle, its error dialog names it, and the game goes back to the quest list.
	[Fact]
	public void ShortBPGetsTheServersError()
	{
		FinalCheck();
		GameServer.State["player"]["bp"] = 0;
		World.Taps("m_GoBottan");
		Assert.True(World.Until(() => ErrDlg.IsOpening()), "error dialog");
		Assert.Equal(MsgDlg.Find("sa_error_4009").m_message, ErrDlg.s_inst.m_core.m_current.m_message.text);
		World.Answer(1);
		Assert.True(World.Until(() => SceneManager.GetActiveScene().name == "Mission_Top3"), "back to the quests");
		Assert.Null(GameServer.State["battle"]);
		Assert.Equal("0", GameServer.State["player"]["bp"].ToString());
	}
}
