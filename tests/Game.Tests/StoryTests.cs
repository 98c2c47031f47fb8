using System;
using UnityEngine;
using Xunit;

// The story player: the script page in the web view sends commands, ADVCore queues them and ADVCmds carries them out.
public class StoryTests
{
	// A page's command message is parsed and each command dispatched to its ADVCmds function; an unknown one is skipped
	// and its callback answered true, as ExecCmd does.
	[Fact]
	public void PageCommandsAreDispatched()
	{
		World.Fresh();
		var go = new GameObject("adv");
		go.AddComponent<ADVCore>();
		go.AddComponent<ADVCmds>().SetDefaultCmdSet();
		ADVCore.ph = 10;
		ADVCore.CreateWebView();
		ADVCore.webview.EvaluateJS("function UnityCallBack(r) { Unity.call(encodeURIComponent(JSON.stringify({command:'setPrefs', values:{reply: r.id + ':' + r.result}}))); }");
		ADVCore.webview.EvaluateJS("Unity.call(encodeURIComponent(JSON.stringify([{command:'nosuch', id:1, callBack:true}, {command:'setPrefs', values:{probe:'ok'}, id:2}, {command:'ready', id:3}])));");
		Engine.Run(5);
		Assert.Equal("ok", PlayerPrefs.GetString("JSPP_probe"));
		Assert.Equal("1:true", PlayerPrefs.GetString("JSPP_reply"));
		Assert.True(ADVCore.isReady);
	}

	// My page's commu button: the select screen, waiting for a character.
	static CommuSelCtrl3 CommuSelect()
	{
		World.Fresh();
		World.Login();
		SceneLoader.s_inst.GoMyPage();
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30));
		World.Tap("button_commu");
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null));
		var sel = UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>();
		Assert.True(World.Play(() => World.Ph(sel) == 10 && World.Cmd() == "selChara"));
		return sel;
	}

	// My page → commu select → a character: the talk plays, the choice is taken, communityend reports it, and the
	// select screen shows the characters' new values.
	[Fact]
	public void CommuTalkPlaysAndEnds()
	{
		var sel = CommuSelect();
		// the first of the two characters, then its talk button
		World.Tap("charStat1/0/touch");
		Assert.True(World.Play(() => World.Ph(sel) == 30));
		World.Tap("button_commu");
		Assert.True(World.Play(() => World.Cmd() == "sel2" && GameObject.Find("0") != null));
		World.Tap("0");
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null));
		sel = UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>();
		Assert.True(World.Play(() => World.Ph(sel) == 10));
		Assert.Null(GameServer.State["talk"]);
		Assert.Equal(9, (long)GameServer.State["player_detail"]["commu_num"]);
		Assert.Equal(50, (long)GameServer.State["charas"][0]["dp"]);
		Assert.Equal(0.5f, sel.charStat1[0].chara_status_root.sprHeart.fillAmount);
	}

	// The select's shuffle, confirmed, pays its item and shows the next characters in another place.
	[Fact]
	public void CommuShuffleShowsOtherCharacters()
	{
		var sel = CommuSelect();
		string place = sel.labPlace.text;
		World.Tap("button_change");
		Assert.True(World.Until(() => World.Dialog() != null));
		World.Answer(2);
		Assert.True(World.Play(() => World.Ph(sel) == 10 && sel.labPlace.text != place), "another place");
		Assert.Equal(2, ParamWatcher.GetItemCount("shuffle_card"));
	}

	// The day's first login (the account made on an earlier day) gets the next day of the week's bonus, and its screen
	// plays through the hub before my page.
	[Fact]
	public void LoginBonusPlays()
	{
		World.Fresh();
		World.Boot();
		World.Run(EndPoints.s_inst.create_user(""));
		GameServer.State["player"]["tutorialend"] = 1;
		GameServer.State["player"]["last_login"] = "2024-04-01 09:00:00";
		World.Run(EndPoints.s_inst.login());
		World.Run(EndPoints.s_inst.masterdata2());
		Assert.Equal(1 + 3, ParamWatcher.GetItemCount("bp_repair_item"));
		SceneLoader.s_inst.GoMyPageKicker();
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<LIBonus>() != null));
		var panel = UnityEngine.Object.FindObjectOfType<LIBPanel>();
		var counts = panel.labText;
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() != null));
		Assert.Contains("  41日目", counts.text);
		Assert.Contains("   4日目", counts.text);
		Assert.False(ParamWatcher.loginBonus.ContainsKey("login_bonus"));
	}
}
