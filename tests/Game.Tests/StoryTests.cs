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

	// My page → commu select → a character: the talk plays, the choice is taken, communityend reports it, and the
	// select screen shows the characters' new values.
	[Fact]
	public void CommuTalkPlaysAndEnds()
	{
		World.Fresh();
		World.Login();
		SceneLoader.s_inst.GoMyPage();
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() is MyPageV2 p && p.ph == 30));
		UnityEngine.Object.FindObjectOfType<MyPageV2>().SendMessage("OnClick", new GameObject("button_commu"));
		Assert.True(World.Until(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null));
		var sel = UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>();
		World.CharaSlots(sel);
		Assert.True(World.Play(() => World.Ph(sel) == 10 && World.Cmd() == "selChara"));
		// a tap on the first character's slot, then on its talk button
		var hit = new GameObject("hit");
		hit.transform.parent = sel.charStat1[0].transform;
		sel.SendMessage("CBBtnCS", hit);
		Assert.True(World.Play(() => World.Ph(sel) == 30));
		sel.SendMessage("CBButton", new GameObject("button_commu"));
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<ADVCtrl>() != null));
		World.AnswerSlots(UnityEngine.Object.FindObjectOfType<ADVCtrl>().sel2Ctrl);
		Assert.True(World.Play(() => World.Cmd() == "sel2" && GameObject.Find("0") != null));
		GameObject.Find("0").GetComponent<ADVSel2>().OnClick();
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null));
		sel = UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>();
		World.CharaSlots(sel);
		Assert.True(World.Play(() => World.Ph(sel) == 10));
		Assert.Null(GameServer.State["talk"]);
		Assert.Equal(9, (long)GameServer.State["player_detail"]["commu_num"]);
		Assert.Equal(50, (long)GameServer.State["charas"][0]["dp"]);
		Assert.Equal(0.5f, sel.charStat1[0].chara_status_root.sprHeart.fillAmount);
	}

	// A login bonus that the server reports plays its screen through the hub before my page.
	[Fact]
	public void LoginBonusPlays()
	{
		World.Fresh();
		GameServer.State["login_bonus"] = System.Text.Json.Nodes.JsonNode.Parse("{\"login_count\":2,\"total_login_count\":9,\"current_rewards\":[{\"name\":\"jewel\",\"assetname\":\"jewel\"},{\"name\":\"gold\",\"assetname\":\"gold\"}]}");
		World.Login();
		SceneLoader.s_inst.GoMyPageKicker();
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<LIBonus>() != null));
		var panel = UnityEngine.Object.FindObjectOfType<LIBPanel>();
		var counts = panel.labText;
		Assert.True(World.Play(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() != null));
		Assert.Contains("   9日目", counts.text);
		Assert.Contains("   2日目", counts.text);
		Assert.False(ParamWatcher.loginBonus.ContainsKey("login_bonus"));
	}
}
