/*
 * Holds two static arrays of Tutorial.Progress steps. ProgressArray lists the story tutorial in
 * m_no order from 100 to 900, and SoloArray lists feature tutorials numbered from 10100, each
 * tagged with m_soloKeyward. Each step names a scene and an m_savepoint value, and may give json
 * names with their paths and an m_option string.
 */
using UnityEngine;

/// <summary>
/// A static class only holds data and cannot be instantiated.
/// </summary>
public static class TutorialData
{
/// <summary>
/// Entries are in ascending m_no order. Steps with no json fields name only a scene, as in 110 and
/// 610, which the inline comments say are switched to right after 100 and 600.
/// </summary>
public static Tutorial.Progress[] ProgressArray =
{
	//ストーリー用のデータ
	new Tutorial.Progress(){
		// The two json names each have a matching path under tutorial/. m_option holds a
		// comma-separated list of names in a single string.
		m_no = 100,m_scene="BattleLoad", 
        m_json1 = "tutorial100", //戦闘開始前チュートリアル
		m_json2="tutorial101",  //戦闘チュートリアル開始

		m_json1Path = "tutorial/tutorial100.json",
		m_json2Path = "tutorial/tutorial101.json",

		m_savepoint=1, // セーブする
		m_option = "LoadEndDlg, NoResult"   //戦闘開始後、戦闘終了後の演出を消す指定
	},
    // ↓100が終わったら、即、110に変更。
    new Tutorial.Progress(){m_no=110 , m_scene="CommuMain", m_savepoint = 1},

	new Tutorial.Progress(){m_no = 200,m_scene="MyPageV2Kicker", m_json1="tutorial200",  //お礼おまけ報酬
		                m_json1Path = "tutorial/tutorial200.json",
		                m_savepoint = 1},

	new Tutorial.Progress(){m_no = 300,m_scene="Character_Top", m_json1="tutorial300",
		     m_json1Path = "tutorial/tutorial300.json", m_savepoint = 0},



	new Tutorial.Progress(){m_no = 310,m_scene="Mission_SupportSelect", m_json1="tutorial310",
		    m_json1Path = "tutorial/tutorial310.json", m_savepoint = 0},
    new Tutorial.Progress(){m_no = 320,m_scene="Mission_SupportSelect", m_savepoint = 0},
	new Tutorial.Progress(){m_no = 330,m_scene="Mission_SupportSelect", m_savepoint = 0},
    new Tutorial.Progress(){m_no = 340,m_scene="Character_CardSelect", m_savepoint = 0},
	new Tutorial.Progress(){m_no = 350,m_scene="Mission_SupportSelect", m_savepoint = 0},
	new Tutorial.Progress(){m_no = 360,m_scene="CharacterTop",
		    m_savepoint = 1},



	new Tutorial.Progress(){m_no = 400,m_scene="MyPageV2Kicker", m_json1="tutorial400", 
		                m_json1Path = "tutorial/tutorial400.json",
		                m_savepoint = 1},


	new Tutorial.Progress(){m_no = 500, m_scene="Mission_Top3",m_json1="tutorial500", 
		                m_json1Path = "tutorial/tutorial500.json",
		                m_savepoint = 0},
    new Tutorial.Progress(){m_no=510, m_scene="Mission_QuestSelect2", m_savepoint = 0},

	new Tutorial.Progress(){m_no = 520,m_scene="Mission_SupportSelect", m_json1="tutorial520",
		                m_json1Path = "tutorial/tutorial520.json",
		                m_savepoint = 0},
	new Tutorial.Progress(){m_no = 530, m_scene="Mission_FinalCheck", m_json1="tutorial530", 
		                m_json1Path = "tutorial/tutorial530.json", m_savepoint = 1},


	new Tutorial.Progress(){m_no = 600, m_scene="BattleLoad", 
		m_json1="tutorial600", m_json2="tutorial601", 
		m_json1Path = "tutorial/tutorial600.json",
		m_json2Path = "tutorial/tutorial601.json",
		m_savepoint=1, 
		m_option = "NoBonus, NoMedal, NoReqFriend, " },
    // ↓600が終わったら、即、610に変更。
    new Tutorial.Progress(){m_no = 610, m_scene = "CommuMain", m_savepoint = 1, },


	new Tutorial.Progress(){m_no = 700, m_scene="MyPageV2Kicker", 
		m_json1="tutorial700", m_json1Path = "tutorial/tutorial700.json", m_savepoint = 1},

	new Tutorial.Progress(){m_no = 800, m_scene="CommuSelect3", m_json1="tutorial800", 
		m_json1Path = "tutorial/tutorial800.json", m_savepoint = 1},

	new Tutorial.Progress(){m_no = 810, m_scene="CommuMain", 
		m_json1="tutorial810", m_json2="tutorial811", 
		m_json1Path = "tutorial/tutorial810.json",
		m_json2Path = "tutorial/tutorial811.json",
		m_savepoint = 1},

	new Tutorial.Progress(){m_no = 900, m_scene="MyPageV2Kicker", m_json1="tutorial900", 
		m_json1Path = "tutorial/tutorial900.json", m_savepoint = 1},

};

//ソロのチュートリアル
public static Tutorial.Progress[] SoloArray =
{
	new Tutorial.Progress(){m_no = 10100,m_scene="GachaTop2", m_savepoint=1, m_soloKeyward="gacha"},
	new Tutorial.Progress(){m_no = 10200,m_scene="Character_PowerUp2", m_savepoint=1, m_soloKeyward="cardpowerup"},
	new Tutorial.Progress(){m_no = 10300,m_scene="Character_CardSale", m_savepoint=1, m_soloKeyward="cardsale"},
	new Tutorial.Progress(){m_no = 10400,m_scene="Character_CardDetail", m_savepoint=1, m_soloKeyward="carddetail"},
	new Tutorial.Progress(){m_no = 10500,m_scene="Mission_Top3", m_savepoint=1, m_soloKeyward="trainings"},
	new Tutorial.Progress(){m_no = 10600,m_scene="Character_CharaDetail3", m_savepoint=1, m_soloKeyward="charadetail"},
	new Tutorial.Progress(){m_no = 10700,m_scene="Mission_Top3", m_savepoint=1, m_soloKeyward="overchapter2"},
};


};
