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
		CharaSlots(sel);
		Assert.True(Play(() => Ph(sel) == 10 && Cmd() == "selChara"));
		// a tap on the first character's slot, then on its talk button
		var hit = new GameObject("hit");
		hit.transform.parent = sel.charStat1[0].transform;
		sel.SendMessage("CBBtnCS", hit);
		Assert.True(Play(() => Ph(sel) == 30));
		sel.SendMessage("CBButton", new GameObject("button_commu"));
		Assert.True(Play(() => UnityEngine.Object.FindObjectOfType<ADVCtrl>() != null));
		AnswerSlots(UnityEngine.Object.FindObjectOfType<ADVCtrl>().sel2Ctrl);
		Assert.True(Play(() => Cmd() == "sel2" && GameObject.Find("0") != null));
		GameObject.Find("0").GetComponent<ADVSel2>().OnClick();
		Assert.True(Play(() => UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>() != null));
		sel = UnityEngine.Object.FindObjectOfType<CommuSelCtrl3>();
		CharaSlots(sel);
		Assert.True(Play(() => Ph(sel) == 10));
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
		Assert.True(Play(() => UnityEngine.Object.FindObjectOfType<LIBonus>() != null));
		// the panel's seven day slots, as its scene holds them
		var panel = UnityEngine.Object.FindObjectOfType<LIBPanel>();
		var counts = panel.labText;
		panel.texItem = new UITexture[7];
		panel.twc2Item = new TweenCtrl2[7];
		for (int i = 0; i < 7; i++) {
			panel.texItem[i] = new GameObject("day" + i).AddComponent<UITexture>();
			panel.twc2Item[i] = panel.texItem[i].gameObject.AddComponent<TweenCtrl2>();
		}
		Assert.True(Play(() => UnityEngine.Object.FindObjectOfType<MyPageV2>() != null));
		Assert.Contains("   9日目", counts.text);
		Assert.Contains("   2日目", counts.text);
		Assert.False(ParamWatcher.loginBonus.ContainsKey("login_bonus"));
	}

	// The talk's answer buttons, as its scene holds them: the button prefab, and places for one, two and three answers.
	static void AnswerSlots(ADVSel2Ctrl c)
	{
		var btn = new GameObject("answer").AddComponent<ADVSel2>();
		btn.label = btn.gameObject.AddComponent<UILabel>();
		btn.tw = btn.gameObject.AddComponent<TweenCtrl>();
		c.selprefab = btn.gameObject;
		var pos = new Transform[3][];
		for (int n = 0; n < 3; n++) {
			pos[n] = new Transform[n + 1];
			for (int i = 0; i <= n; i++) {
				pos[n][i] = new GameObject("pos" + n + i).transform;
			}
		}
		c.pos1 = pos[0];
		c.pos2 = pos[1];
		c.pos3 = pos[2];
		typeof(ADVSel2Ctrl).GetField("positions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(c, pos);
	}

	// Runs the story as the player and the scene would: each line's next button is tapped, and the fade tweens end.
	static bool Play(Func<bool> done, int frames = 900)
	{
		return World.Until(() => {
			string cmd = ADVCore.ph == 30 && ADVCmds.jsonCmd != null ? ADVCmds.jsonCmd.GetString("command") : "";
			foreach (var a in UnityEngine.Object.FindObjectsOfType<ADVCmds>()) {
				if (cmd.StartsWith("fade")) a.CBTweenFinish();
				if (cmd == "text") a.nextBtn.Click();
			}
			return done();
		}, frames);
	}

	// The select screen's character slots, as its scene holds them: a layout for one, two and three characters.
	static void CharaSlots(CommuSelCtrl3 sel)
	{
		var rows = new CommuSel_CS[3][];
		for (int n = 0; n < 3; n++) {
			rows[n] = new CommuSel_CS[n + 1];
			for (int i = 0; i <= n; i++) {
				var cs = new GameObject("slot" + n + i).AddComponent<CommuSel_CS>();
				cs.chara_status_root = new CommuSel_CS.CharaStatus { root = new GameObject("root"), fxPos = new GameObject("fx"), top = new GameObject("top"),
					sprHeart = new GameObject("heart").AddComponent<UISprite>(), sprBar = new GameObject("bar").AddComponent<UISprite>(),
					labLv = new GameObject("lv").AddComponent<UILabel>(), labCP = new GameObject("cp").AddComponent<UILabel>(), twcHeartFx = new GameObject("tw").AddComponent<TweenCtrl>() };
				cs.enemy_status_root = new CommuSel_CS.EnemyStatus { root = new GameObject("root"), fxPos = new GameObject("fx") };
				cs.event_status_root = new CommuSel_CS.EventStatus { root = new GameObject("root"), fxPos = new GameObject("fx") };
				rows[n][i] = cs;
			}
		}
		sel.charStat0 = rows[0];
		sel.charStat1 = rows[1];
		sel.charStat2 = rows[2];
		typeof(CommuSelCtrl3).GetField("charStats", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(sel, rows);
	}

	static string Cmd()
	{
		return ADVCmds.jsonCmd != null ? ADVCmds.jsonCmd.GetString("command") : "";
	}

	static int Ph(object o)
	{
		return (int)o.GetType().GetField("ph", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(o);
	}
}
