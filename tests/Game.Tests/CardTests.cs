using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class CardTests
{
	readonly ITestOutputHelper m_out;
	public CardTests(ITestOutputHelper o) { m_out = o; }

	[Fact]
	public void DeckEditPutsACardIntoASlot()
	{
		World.Fresh();
		World.Login();
		Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
		Character_Top.s_returnSceneName = "MyPageV2Kicker";
		SceneManager.LoadScene("Character_Top");
		Assert.True(World.Until(() => GameObject.Find("Character_CardSelect") != null && TeamInfo.s_inst.m_MemberCardList.Count > 0));
		Engine.Run(60);
		World.Tap("Character_Top.OnClickMenberSelset");
		Assert.True(World.Until(() => GameObject.Find("00_001") != null));
		Engine.Run(100);
		var cell = GameObject.Find("00_001").GetComponent<chararoot>();
		m_out.WriteLine("cell " + cell.m_dataIndex + " " + cell.m_allDataIndex + " " + cell.m_cardEmpty.gameObject.name);
		cell.m_cardEmpty.gameObject.name = "card_empty";	// the cell asset's name for its card area
		cell.gameObject.SendMessage("OnPressItem", cell.m_cardEmpty.gameObject);
		Engine.Run(100);
		var cs = GameObject.Find("Character_CardSelect");
		m_out.WriteLine("cs " + cs.transform.Find("m_GUIRoot")?.localPosition + " " + PlayerPrefs.GetInt("SelectCharaIndex"));
		foreach (var mc in TeamInfo.s_inst.m_MemberCardList) m_out.WriteLine(mc.ID + " " + mc.name + " " + mc.PowerUpIndex);
		foreach (var c in cs.GetComponentsInChildren<card_setting>()) m_out.WriteLine("card " + c.name + " " + c.m_dataIndex + " " + c.m_isLoadDone);
		var ccs = cs.GetComponent<Character_CardSelect>();
		m_out.WriteLine("skill " + (ccs.m_skillRootGO != null) + " " + (ccs.m_skillRoot != null) + " " + (ccs.m_skillRoot?.m_lv != null) + " " + ccs.m_skillRootGO?.transform.parent?.name);
		// a tap on the card cell of 9008 (a card of chara 2), then OK
		var pick = new GameObject("pick").AddComponent<card_setting>();
		pick.m_dataIndex = TeamInfo.s_inst.m_MemberCardList.FindIndex(c => c.ID == "9008");
		pick.m_isLoadDone = true;
		cs.SendMessage("OnPressItem", pick.gameObject);
		World.Tap("Character_CardSelect.OnClickOK");
		Engine.Run(100);
		var tm = TeamInfo.s_inst.m_TeamMembers[1];
		m_out.WriteLine("tm " + tm.ID + " " + tm.MemberCards[0].ID + " " + tm.SelectNo);
		World.Tap("Mission_SupportSelectSub.OnClickReturn");
		Engine.Run(200);
		m_out.WriteLine(GameServer.State["decks"][0].ToJsonString());
	}
}
