/*
 * Holds a static string table that maps lookup keys to title text, share-message text, deck labels
 * and short names for the icon_ keys. deck_no_str is a composite format string whose {0} takes a
 * deck number. Both replay_email entries map to empty strings.
 */
using System.Collections.Generic;
 
internal class LocalizationData{
	/// <summary>
	/// The collection initializer calls Add for each entry, so a duplicate key would throw while
	/// the class is first being initialized.
	/// </summary>
	public static Dictionary<string, string> LocalizationDic = new Dictionary<string, string>(){
		{"title","魔法科高校の劣等生 LOST ZERO"},
		{"title_short", "魔法科LZ"},
		{"title_origin", "魔法科高校の劣等生"},
		{"kamcord_key", "YOUR_KAMCORD_KEY"},
		{"kamcord_secret", "YOUR_KAMCORD_SECRET"},

		{"hp_url", "http://www.publisher.example/official/"},
		{"hp_str", "公式サイト"},

		{"replay_facebook_desc", "魔法科高校の劣等生 LOST ZERO 公式サイト\nhttp://www.publisher.example/official/\n[facebook description]" }
		 ,
		{"replay_twitter_desc", "魔法科高校の劣等生 LOST ZERO 公式サイト\nhttp://www.publisher.example/official/\n[twitter description]"}
		,
		{"replay_default_tweet", "魔法科高校の劣等生 LOST ZERO 公式サイト\nhttp://www.publisher.example/official/\n[default tweet]"

		},
		{"replay_youtube_desc", "魔法科高校の劣等生 LOST ZERO 公式サイト\nhttp://www.publisher.example/official/\n[youtube description]" },
		{"replay_youtube_tags", "魔法科高校の劣等生,魔法科高校の劣等生 LOST ZERO,魔法科LZ"},

		{"replay_email_subject", ""},
		{"replay_email_body", ""},

		{"deck_str", "デッキ"},
		{"deck_no_str", "デッキ {0}"},
		{"boost_deck_pos_costume", "MODEL領域"},
		{"boost_deck_pos_hp1", "CAD領域 1"},
		{"boost_deck_pos_hp2", "CAD領域 2"},

		{"icon_pack", "pack"},
		{"icon_present", "present"},
		{"icon_jewel", "jewel"},
		{"icon_support_point", "support_point"},
		{"icon_gold", "gold"},
		{"icon_fltmedal", "icon_fltmedal"},
		{"icon_pack_gacha", "pack_gachaticket"},
		{"icon_cp", "cp"},
		{"icon_card_common","icon_card"},
		{"icon_card_n","icon_card_n"},
		{"icon_card_r","icon_card_r"},
		{"icon_card_sr","icon_card_sr"},
		{"icon_card_ur","icon_card_ur"},
		{"icon_card_sp","icon_card_sp"},
		{"icon_jewelfrag","jewelfrag"},
		{"icon_bp","bp"},
	};
}
