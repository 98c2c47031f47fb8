using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A new player plays the tutorial from the start to my page; a start in the middle resumes at the last save point.
public class TutorialTests
{
	static string Saved { get { return GameServer.State["player"]["tutorial_step"]?.ToString(); } }

	// Runs until the step's screen is up.
	static void At(int step, Func<bool> screen)
	{
		Assert.True(World.Until(() => Tutorial.GetProgress()?.m_no == step && screen()), "step " + step + " (at " + Tutorial.GetProgress()?.m_no + ", " + SceneManager.GetActiveScene().name + ")");
	}

	static Func<bool> Scene(string name)
	{
		return () => SceneManager.GetActiveScene().name == name;
	}

	// The talk's line, then its next button.
	static void Talk()
	{
		Assert.True(World.Until(() => ADVCore.ph == 30 && World.Cmd() == "text"), "the talk's line");
		World.Taps("hit");
	}

	[Fact]
	public void NewPlayerPlaysItFromTheStartToMyPage()
	{
		World.Fresh();
		World.Boot();
		World.Tap("m_titleBG");
		World.Taps("button_new");
		At(100, Scene("Battle"));
		Assert.True(World.Fight(() => Tutorial.GetProgress()?.m_no == 110 && Scene("CommuMain")()), "the battle is won, on to its talk");
		Assert.Equal("110", Saved);
		Talk();		// my page's step 200 goes on to the deck
		At(300, Scene("Character_Top"));
		Assert.Equal("300", Saved);
		World.Type("button_return\n");		// a button the guide doesn't name does nothing
		At(300, Scene("Character_Top"));
		World.Taps("button_member", "001/texture_chara_001", "001/texture_chara_001", "001/card_empty_001", "00000000000000001",
			"Character_CardSelect/m_execut", "Mission_SupportSelectSub/button_return");
		At(360, Scene("Character_Top"));
		Assert.Equal("300", Saved);		// 300 to 350 are no save points
		World.Taps("button_return", "chapter1", "quest1", "001/texture_chara");
		At(530, Scene("Mission_FinalCheck"));
		Assert.Equal("500", Saved);
		World.Taps("m_GoBottan");
		Assert.True(World.Fight(() => Tutorial.GetProgress()?.m_no == 610 && Scene("CommuMain")()), "the battle is won, on to its talk");
		Talk();		// my page's step 700 goes on to the talk select
		At(800, () => World.Cmd() == "selChara" && GameObject.Find("akane_move/akane") != null);		// the select's stage
		World.Taps("akane_move/akane", "button_commu");
		At(810, Scene("CommuMain"));
		Talk();
		Assert.True(World.Until(() => Tutorial.GetProgress() == null && UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30), "my page as usual");
		Assert.Equal("1", GameServer.State["player"]["tutorialend"].ToString());
		Assert.Equal("482913567", PlayerPrefs.GetString("UCID"));
	}

	// Stopped at step 320 (300 saved): the next start goes back to 300's screen.
	[Fact]
	public void AStartInTheMiddleResumesAtTheLastSavePoint()
	{
		World.Fresh();
		World.Boot();
		World.Type(World.TutorialLines.Substring(0, World.TutorialLines.IndexOf("001/texture_chara_001\n001/card_empty")));
		At(320, Scene("Mission_SupportSelect"));
		Assert.Equal("300", Saved);
		World.Restart();
		World.Tap("m_titleBG");
		At(300, Scene("Character_Top"));
	}
}
