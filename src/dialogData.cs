using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ダイアログのデータを集めたもの。
/// 暫定で作成。
/// </summary>
internal class dialogData{
	/// <summary>
	/// 生データ
	/// </summary>
	public static Dictionary<string, MsgDlgCore.TextData> DialogDic =
		new Dictionary<string, MsgDlgCore.TextData>(){
			
			// 感応石購入確認
			{"shop_induce_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石が足りません。\n感応石購入に移動しますか？",
					m_button1 = "戻る",
					m_button2 = "感応石購入へ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 商品購入エラー
			{"shop_jewelsale_stop", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "現在 感応石の販売を停止しております。\n販売再開までしばらくお待ちください。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// バトル中断中の行動確認1
			{"battle_cont_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "任務をあきらめると、バトルで取得した\nカード、贈り物、想子などは失われます。\n\n本当によろしいですか？",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// バトル中断中の行動確認2
			{"battle_cont_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石が足りません。\n感応石購入に移動しますか？",
					m_button1 = "戻る",
					m_button2 = "感応石購入へ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// バトル中断中の行動確認3
			{"battle_cont_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石を{2:0}個消費して、任務を継続しますか？\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// バトル中断中の行動確認3_F
			{"battle_cont_3", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石を{1:0}個消費して、任務を継続しますか？\n所持感応石：{0:##0} 個",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// コミュトップから移動画面に遷移する際の確認
			{"commutop_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "場所移動",
					m_message = "{3}を{2:0}消費して場所移動しますか？\n（キャラクターと場所をランダムで選び直します）\n\n{3}：{0:##0} [C84D04]→ {1:##0}",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// コミュトップから呼び出し画面に遷移する際の確認
			{"commutop_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "呼び出す",
					m_message = "呼び出した相手とコミュを行うには感応石{2:0}個が必要です。\nよろしいですか？\n\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// コミュトップから呼び出し画面に遷移する際の確認(_1:感応石以外の時用)
			{"commutop_1_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "呼び出す",
					m_message = "呼び出した相手とコミュを行うには{3}{2:0}が必要です。\nよろしいですか？\n\n所持{3}：{0:##0} [C84D04]→ {1:##0}",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			{"commutop_1_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "呼び出す",
					m_message = "呼び出した相手とコミュを行うにはCP{2:0}が必要です。\nコミュ消費CP{3:0}+呼び出しCP{2:0}の合計{4:0}を消費します\nよろしいですか？\n\n所持CP：{0:##0} [C84D04]→ {1:##0}",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// コミュトップから呼び出し画面に遷移する際のお金が足りない場合
			{"commutop_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "呼び出す",
					m_message = "感応石が足りません。\n呼び出した相手とコミュを行うには感応石{1:0}個が必要です。\n\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "感応石購入へ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// コミュトップから呼び出し画面に遷移する際のコスト(_1:感応石以外の時用)
			{"commutop_2_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "呼び出す",
					m_message = "{2}が足りません。\n呼び出した相手とコミュを行うには{2}{1:0}が必要です。\n\n所持{2}：{0:##0}",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			{"commutop_2_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "呼び出す",
					m_message = "CPが足りません。\n呼び出した相手とコミュを行うにはCP{1:0}が必要です。\nコミュ消費CP{2:0}+呼び出しCP{1:0}の合計{3:0}を消費します\n\n所持CP：{0:##0}",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 移動画面でその場所に移動できない場合
			{"commutop_3", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "場所移動",
					m_message = "{2}が足りません。\n場所移動には{2}{1:0}が必要です。\n\n所持{2}：{0:##0}",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 呼び出し画面で特定のキャラに呼び出せない場合
			{"commutop_4", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "呼び出す",
					m_message = "CPが足りません。\n呼び出すにはCP{1:0}が必要です。\n\n所持CP：{0:##0}",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// スペシャルコミュ中にアイテムを使用しようとした時のエラー
			{"commutop_present_e0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "スペシャルコミュでは\nアイテムは使えません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// クリア済みのコミュでアイテムを使用しようとした時のエラー
			{"commutop_present_e1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "デレ度がすでに100%のため\nこのアイテムを使用してもデレ度は上がりません。\n\nアイテムを使用しますか？",
					m_button1 = "閉じる",
					m_button2 = "使用する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 経験値上限の時にアイテムを使おうとした時のエラー
			{"commutop_present_e2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "キャラレベルが上限に達しているため\nこのアイテムを使用してもキャラ経験値は入手できません。\n\nアイテムを使用しますか？",
					m_button1 = "閉じる",
					m_button2 = "使用する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 不明なエラーが検出された時
			{"commutop_present_e3", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "不明なエラーが検出されました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 使用期間外のエラー
			{"commutop_present_e4", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "このアイテムは使用期間外のため\n現在は使用できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// BP回復確認
			{"bp_recover_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{3:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\nBP全回復までおよそ{2:0}分\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				{"bp_recover_0_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{3:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// BP回復確認
			{"bp_recover_0_St0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{2:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\nBP全回復までおよそ{1:0}分\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				{"bp_recover_0_St0_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{2:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// BP回復確認
			{"bp_recover_0_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{4:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\nBP全回復までおよそ{2:0}時間{3:0}分\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				{"bp_recover_0_1_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{4:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// BP回復確認
			{"bp_recover_0_1_St0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{3:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\nBP全回復までおよそ{1:0}時間{2:0}分\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				{"bp_recover_0_1_St0_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{3:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// BP回復確認（BP全回復カプセル
			{"bp_recover_maxitem_0_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.L,
					m_title = string.Empty,
					m_message = "BP全回復カプセル（有効期限{0}）を\n1個消費してBPの上限値分を回復してよろしいですか？\n\n※BPは上限値を超えて回復します。",
					m_button1 = "※BP全回復カプセルは感応石より優先消費されます。\n\nBP全回復まで約{0}",
					m_button2 = "所持BP全回復カプセル ： {0}",
					m_button3 = "→{0}",
					m_escKeyEnable = true
				}},
				{"bp_recover_maxitem_0_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.L,
					m_title = string.Empty,
					m_message = "BP全回復カプセル（有効期限{0}）を\n1個消費してBPの上限値分を回復してよろしいですか？\n\n※BPは上限値を超えて回復します。",
					m_button1 = "※BP全回復カプセルは感応石より優先消費されます。",
					m_button2 = "所持BP全回復カプセル ： {0}",
					m_button3 = "→{0}",
					m_escKeyEnable = true
				}},
			
			// BP回復確認（BP全回復カプセル）
			{"bp_recover_maxitem_battle_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.L,
					m_title = string.Empty,
					m_message = "BP全回復カプセル（有効期限{0}）を\n1個消費してBPの上限値分を回復してよろしいですか？\n\n※BPは上限値を超えて回復します。",
					m_button1 = "※BP全回復カプセルは感応石より優先消費されます。\n\nBP全回復カプセルでBPを回復すると\nバトル中に自然回復したBPも加算されます。",
					m_button2 = "所持BP全回復カプセル ： {0}",
					m_button3 = "→{0}",
					m_escKeyEnable = true
				}},

			// BP回復確認（サスペンドありver）
			{"bp_recover_steeple0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{2:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\n感応石でBPを回復すると\nバトル中に自然回復した分のＢＰも加算されます。\n\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			{"bp_recover_steeple0_St0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石{1:0}個を消費してBPを上限値分回復します。\nよろしいですか？\n(BPは上限値を超えて回復します。)\n\n感応石でBPを回復すると\nバトル中に自然回復した分のＢＰも加算されます。\n\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// BP回復完了
			{"bp_recover_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "BPを全回復しました。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// BP回復エラー
			{"bp_recover_err_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "BPが上限値を超えています。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// キャラクター追加画面
			{"chara_get_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "キャラクターが追加されました!",
					m_message = "{0} と\nコミュで出会いましょう!",
					m_button1 = "O K",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
				
			// TrainingSelectシーン
			{"TrainingSelect_e0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "不正なキャラクタIDを検出しました。\n選択画面に戻ります。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// scriptTimeout
			{"script_timeout_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "サーバーとの通信がタイムアウトになりました。",
					m_button1 = "再起動",
					m_button2 = "リトライ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			// プレミアムガチャ
			{"gacha_jewel_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "プレミアムガチャ",
					m_message = "感応石で引けるガチャです。\n\n1回：感応石 {0:##0} 個\n\n所持感応石 {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレミアムガチャ (競技大会)
			{"gacha_jewel_1_free", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "プレミアムガチャ",
					m_message = "感応石で引けるガチャです。\n\n1回：感応石 {0:##0} 個 → [C84D04]無料[FFFFFF]\n\n所持感応石 {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// プレミアムガチャ-10連
			{"gacha_jewel_10", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "プレミアムガチャ",
					m_message = "感応石で引けるガチャです。\n\n10回連続：感応石 {0:##0} 個\n\n所持感応石 {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレミアムガチャ-マルチ
			{"gacha_jewel_multiple", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "プレミアムガチャ",

					m_message = "感応石で引けるガチャです。\n\n{2:##0}回連続：感応石 {0:##0} 個\n\n所持感応石 {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// プレミアムガチャ-エラー
			{"gacha_jewel_notenough", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "感応石不足",
					m_message = "感応石が足りません。\n\n所持感応石 {0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "感応石購入へ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// サポートポイントガチャ
			{"gacha_support_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "サポートポイントガチャ",
					m_message = "サポートポイントで引ける無料のガチャです。\n\n1回： {0:##0} ポイント\n\n所持サポートポイント {1:##0}",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// サポートポイントガチャ-10連
			{"gacha_support_10", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "サポートポイントガチャ",
					m_message = "サポートポイントで引ける無料のガチャです。\n\n10回連続： {0:##0} ポイント\n\n所持サポートポイント {1:##0}",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// サポートポイントガチャ-マルチ
			{"gacha_support_multiple", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "サポートポイントガチャ",

					m_message = "サポートポイントで引ける無料のガチャです。\n\n{2:##0}回連続： {0:##0} ポイント\n\n所持サポートポイント {1:##0}",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// サポートポイントガチャ-エラー
			{"gacha_support_notenough", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "サポートポイント不足",
					m_message = "サポートポイントが足りません。\n\n所持サポートポイント {0:##0}",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// イベントガチャ
			{"gacha_event_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "イベントガチャ",
					m_message = "専用ポイントで引けるガチャです。\n\n1回： {0:##0} ポイント\n\n所持専用ポイント {1:##0}",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// イベントガチャ-10連
			{"gacha_event_10", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "イベントガチャ",
					m_message = "専用ポイントで引けるガチャです。\n\n10回連続： {0:##0} ポイント\n\n所持専用ポイント {1:##0}",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// イベントガチャ-マルチ
			{"gacha_event_multiple", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "イベントガチャ",
				
					m_message = "専用ポイントで引けるガチャです。\n\n{2:##0}回連続： {0:##0} ポイント\n\n所持専用ポイント {1:##0}",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// イベントガチャ-エラー
			{"gacha_event_notenough", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "専用ポイント不足",
					m_message = "専用ポイントが足りません。\n\n所持専用ポイント {0:##0}",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// チュートリアルガチャ
			{"gacha_tutorial_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "プレミアムガチャ",
					m_message = "感応石で引けるガチャです。\n\n1回：感応石 {0:##0} 個 → [C84D04]無料[FFFFFF]\n\n所持感応石 {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ガチャチケットガチャ
			{"gacha_ticket_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "ガチャチケット",
					m_message = "ガチャチケットで引けるガチャです。\n\n1回： {0:##0} 枚\n\nガチャチケット所持数 {1:##0}",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ガチャチケットガチャ-エラー
			{"gacha_ticket_notenough", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "ガチャチケット不足",
					m_message = "ガチャチケットが足りません。\n\nガチャチケット所持数 {0:##0}",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ガチャチケットガチャ (イベント)
			{"gacha_ticket_tab_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "ガチャチケット",
					m_message = "ガチャチケットで引けるガチャです。\n\n1回： {0:##0} 枚\n\nガチャチケット所持数 {1:##0} [C84D04]→ {2:##0}枚",
					m_button1 = "閉じる",
					m_button2 = "ガチャを引く",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ガチャチケットガチャ (イベント) - エラー
			{"gacha_ticket_tab_notenough", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "ガチャチケット不足",
					m_message = "ガチャチケットが足りません。\n{0:##0}枚必要です\nガチャチケット所持数 {1:##0} ",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// シート更新
			{"gacha_seat_renew", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "シート更新",
					m_message = "次のシートに切り替えます。\n更新前の獲得状況には戻せません。\nよろしいですか？",
					m_button1 = "やめる",
					m_button2 = "切り替える",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			//イベント-コミュ(感応石なし)
			{"commu_event_n3", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "イベントコミュのできる相手がいません。\n {0}、{1}、{2}と出会って \nイベントコミュを始めましょう。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			//イベント-コミュ(感応石なし)
			{"commu_event_n2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "{0}、{1}と出会って \nイベントコミュを始めましょう。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			//イベント-コミュ(感応石なし)
			{"commu_event_n1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "{0}と出会って\nイベントコミュを始めましょう。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// データ更新失敗時の警告
			{"no_topic", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "通信エラー",
					m_message = "通信エラーのため\nお題が取得できませんでした。",
					m_button1 = "閉じる",
					m_button2 = "リトライ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// バトルオープニングで読み込みが終わった時
			{"opening_battle_load_end", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "データの読み込みが終わりました。",
					m_button1 = "START",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// カードの所有数が最大時に強化シーンに行こうとした時
			{"card_powerup_err_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "全ての項目が最大レベルなので\nこれ以上合成できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 限界突破カードが強化素材に混じっていた時
			{"card_powerup_lb_err", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = "強化素材確認",
					m_message = "素材カードの中に使用しても効果のない\n限界突破カードが含まれているため合成できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 強化確認
			{"card_powerup_err_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "警告",
					m_message = "カード：{0}/{1}\n限界突破：{2}/{3}\nスピード：{4}/{5}\nスキル：{6}/{7}\n\n強化上限に達している項目があります！",
					m_button1 = "キャンセル",
					m_button2 = "強化する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			{"card_point_pointmax", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "ポイントカードのポイントが上限に達しているので\nこれ以上は強化できません。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			{"card_point_expmax", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "カードレベルが上限に達しているので\nこれ以上 カードレベルは強化できません。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			{"card_point_speedmax", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "カードのスピードレベルが\n上限に達しているので\nこれ以上スピードは強化できません。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"card_point_skillmax", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "カードのスキルレベルが\n上限に達しているので\nこれ以上スキルは強化できません。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 立ち絵の読み込みに失敗した時
			{"loadPictureErr_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "読み込みエラー",
					m_message = "{0}の読み込みに失敗しました",
					m_button1 = "リトライ",
					m_button2 = "スキップ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 録画設定画面
			{"replaysetting_onoff", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "録画設定",
					m_message = "バトルと一部のイベントを\n自動録画する機能を使いますか？\n現在の設定：{0}",
					m_button1 = "閉じる",
					m_button2 = "ＯＦＦ",
					m_button3 = "ＯＮ",
					m_escKeyEnable = true
				}},
			
			// 録画設定画面：非対応端末
			{"replaysetting_nosupport", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "この機種は録画設定に対応していません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			// インフォメーションウインドウで情報を取ろうとした時にネットが無かったら
			{"infowebview_neterror", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = "通信エラー",
					m_message = "ページの読み込みに失敗しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 試練の部屋 - バトル開始位置選択
			{"steeple_return", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "バトル開始位置選択",
					m_message = "バトルの中断データがあります。\n前回中断した地点からバトルを再開しますか？\n\n再開する：消費ＢＰ {0:##0}\n初めから：消費ＢＰ {1:##0}",
					m_button1 = "キャンセル",
					m_button2 = "再開する",
					m_button3 = "初めから",
					m_escKeyEnable = true
				}},
				
			// 試練の部屋 - バトル中断確認
			{"steeple_halt", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "一時退却",
					m_message = "ここまでドロップしたアイテムは獲得できます。\n次の出撃では、この地点から再開することもできます。\n\n本当に退却しますか？",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ミッションシーン - BP不足エラー
			{"mission_bperror", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "BP不足",
					m_message = "BPが足りません。\n感応石{3:0}個を消費してBPを上限値分回復しますか？\n(BPは上限値を超えて回復します。)\n\nBP全回復までおよそ{2:0}分\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				{"mission_bperror_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "BP不足",
					m_message = "BPが足りません。\n感応石{3:0}個を消費してBPを上限値分回復しますか？\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ミッションシーン - BP不足エラー
			{"mission_bperror_hm", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "BP不足",
					m_message = "BPが足りません。\n感応石{4:0}個を消費してBPを上限値分回復しますか？\n(BPは上限値を超えて回復します。)\n\nBP全回復までおよそ{2:0}時間{3:0}分\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				{"mission_bperror_hm_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "BP不足",
					m_message = "BPが足りません。\n感応石{4:0}個を消費してBPを上限値分回復しますか？\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ミッションシーン - BP不足エラー(サスペンド-ありver.のみ、コストがない文言で指定してほしいとのこと)
			{"mission_bperror_nj", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "BP不足",
					m_message = "BPが足りません。\n感応石{2:0}個を消費してBPを上限値分回復しますか？\n(BPは上限値を超えて回復します。)\n\nBP全回復までおよそ{1:0}分\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				{"mission_bperror_nj_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "BP不足",
					m_message = "BPが足りません。\n感応石{2:0}個を消費してBPを上限値分回復しますか？\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ミッションシーン - BP不足エラー(サスペンド-ありver.のみ、コストがない文言で指定してほしいとのこと)
			{"mission_bperror_nj_hm", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "BP不足",
					m_message = "BPが足りません。\n感応石{3:0}個を消費してBPを上限値分回復しますか？\n(BPは上限値を超えて回復します。)\n\nBP全回復までおよそ{1:0}時間{2:0}分\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				{"mission_bperror_nj_hm_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "BP不足",
					m_message = "BPが足りません。\n感応石{3:0}個を消費してBPを上限値分回復しますか？\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "回復する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// ミッションシーン - 最大BP不足
			{"mission_bpmaxerror", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "最大BP不足",
					m_message = "このバトルに挑むには最大BPが足りません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// ミッションシーン - 感応石エラー
			{"mission_jewelerror", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "感応石不足",
					m_message = "感応石が足りません。\nBPを上限値分回復するには感応石1個が必要です。\n(BPは上限値を超えて回復します。)\n\n所持感応石：{0:##0} 個",
					m_button1 = "閉じる",
					m_button2 = "感応石購入へ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// フレンド申請した時の処理
			{"send_friendrequest_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "フレンド申請",
					m_message = "フレンド申請を行いました。\n\nフレンド申請は一週間経過すると\n自動で取り下げられます。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// フレンド解除の時の処理
			{"remove_friend_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "フレンド解除",
					m_message = "フレンドを解除します。\n本当によろしいですか？",
					m_button1 = "キャンセル",
					m_button2 = "解除する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// フレンド承認の時の処理
			{"approve_friendrequest_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "フレンドを承認",
					m_message = "このプレイヤーからのフレンド申請を承認します。\n本当によろしいですか？",
					m_button1 = "キャンセル",
					m_button2 = "承認する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フレンド承認拒否の時の処理
			{"cancel_friendrequest_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "フレンド承認しない",
					m_message = "このプレイヤーからの申請を承認しません。\n本当によろしいですか？",
					m_button1 = "キャンセル",
					m_button2 = "承認しない",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フレンド申請取り消しの時の処理
			{"cancel_friendrequest_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "フレンド申請取り消し",
					m_message = "このプレイヤーに送ったフレンド申請を取り消します。\n本当によろしいですか？",
					m_button1 = "キャンセル",
					m_button2 = "取り消す",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フレンド申請一括拒否の時の処理
			{"cancel_all_friendrequest", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "フレンド申請一括拒否",
					m_message = "本当に全てのフレンド申請を拒否してもよろしいですか？",
					m_button1 = "キャンセル",
					m_button2 = "拒否する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ショップシーン - おまけガチャチケット(期間切り替わり前はseatIdが取れないので、切り替わっての表示に行けとのこと)
			{"shop_ticketreload", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "表示更新",
					m_message = "おまけガチャチケットの対象ガチャの\n切り替わり時間を過ぎました。\n\n表示を更新します。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// シリアルコード入力シーン - アイテム入手（シリアル）
			{"serial_input", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "アイテム入手",
					m_message = "アイテムを入手しました。\n\nアイテムはプレゼントボックスに送られています。\nホームのプレゼントボックスアイコンを\nタップして確認してください。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// メダル - COMPLETE
			{"medal_complete", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "生還メダル COMPLETE",
					m_message = "COMPLETE報酬",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ポイントによる報酬
			{"point_reward_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "プレゼントボックスへ報酬が送られました",
					m_message = "獲得報酬",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 実績(タイトルシーン)
			{"googleplay_achievement_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "Google Play ゲームサービスを有効にしますか？\n\n有効にすると、実績を獲得することができます。\n（ここで「いいえ」を選び 後で有効にしたくなった場合は、\n　メニュー画面から設定を行ってください。）",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 実績(ホームシーン)
			{"googleplay_achievement_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "Google Play ゲームサービスを有効にしますか？\n\n有効にすると、実績を獲得することができます。",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 実績(一覧ダイアログ)
			{"googleplay_achievement_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "実績一覧を表示しますか？\n\n（実績取得機能を無効にしたい時は\n　「無効にする」を選択してください。）",
					m_button1 = "閉じる",
					m_button2 = "実績一覧を表示",
					m_button3 = "無効にする",
					m_escKeyEnable = true
				}},
			
			// カードの所持枠が余っていた時にまた拡張しようとした時の警告
			{"card_expand_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石を{4:##0}個使用して\nカードの所有枠を５枚増やします\nよろしいですか？\n\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個[FFFFFF]\nカード所有枠：{2:##0} [C84D04]→ {3:##0} 枚",
					m_button1 = "やめる",
					m_button2 = "増やす",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// カードの所持枠を増やしました
			{"card_expand_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "カードの所有枠を５枚分増やしました。\n\nカード所有枠：{0:##0} [C84D04]→ {1:##0} 枚",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 宝石が足りない
			{"card_expand_err_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石が不足しています。\n\n必要感応石：{2:##0} 個\n所持感応石：{0:##0} 個\nカード所有枠：{1:##0} 枚",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// これ以上増やせない
			{"card_expand_err_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "これ以上カード所有枠を増やせません。\n\nカード所有枠：{0:##0} 枚",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 倉庫数が余っていた時にまた倉庫を拡張しようとした時の警告
			{"depot_expand_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石を{4:##0}個使用して\n倉庫を1個増やします\nよろしいですか？\n\n所持感応石：{0:##0} [C84D04]→ {1:##0} 個[FFFFFF]\n倉庫：{2:##0} [C84D04]→ {3:##0} 個",
					m_button1 = "やめる",
					m_button2 = "増やす",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 倉庫数を増やしました
			{"depot_expand_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "倉庫を1個増やしました。\n\n倉庫：{0:##0} [C84D04]→ {1:##0} 個",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 宝石が足りない
			{"depot_expand_err_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "感応石が不足しています。\n\n必要感応石：{2:##0} 個\n所持感応石：{0:##0} 個\n倉庫：{1:##0} 個",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// これ以上増やせない
			{"depot_expand_err_2", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "これ以上倉庫を増やせません。\n\n倉庫：{0:##0} 個",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// キャッシュクリア
			{"cache_clear", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.L,
					m_title = "キャッシュクリア",
					m_message = "キャッシュとはゲームデータのダウンロード時間と通信量を節約するため、\nスマートフォン側に保存しているデータのことです。\nキャッシュクリアをするとそれらを全て削除します。\n\nキャッシュクリア後は再度最新のデータを逐次ダウンロードするため\n通信に時間がかかり大容量のデータ受信が発生する可能性があります。\n\n本当にキャッシュデータを削除してよろしいですか？",
					m_button1 = "キャンセル",
					m_button2 = "削除する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			// システム - アプリの終了確認
			{"home_quit_confirm", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "魔法科LZ",
					m_message = "アプリを終了しますか？",
					m_button1 = "キャンセル",
					m_button2 = "OK",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// SEADの初期化失敗時の警告
			{"SEAD_init_error", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "サウンド初期化エラー",
					m_message = "サウンドドライバが初期化できませんでした。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// バトル中にアプリが強制終了した時の確認
			{"crash_recover_0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "バトル中にアプリが強制終了しました。\n\nバトルへの復帰を試みます。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// バトル中にアプリが強制終了した時の確認その2
			{"crash_recover_1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = string.Empty,
					m_message = "バトル中にアプリが強制終了しました。\n\nバトルへの復帰を試みますか？",
					m_button1 = "はい",
					m_button2 = "いいえ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// バトル中断から復帰する時にデータが取れなかった時
			{"crash_recover_e0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "通信エラー",
					m_message = "バトル復帰用データへのアクセス中に\nエラーが発生しました。\n\nリトライしますか？",
					m_button1 = "あきらめる",
					m_button2 = "リトライ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// バトル中断から復帰する時にローカルにバトル情報が無かったら
			{"crash_recover_e1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "データエラー",
					m_message = "バトル復帰用データが破損しているため\nバトルへ復帰できませんでした。\n\nバトル復帰用データを削除しゲームを開始します。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// イベントデータ取得エラー
			{"eventdata_error0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "データエラー",
					m_message = "イベントデータの読み込みに失敗しました",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレイヤーレベルのポップアップ
			{"plv_info0", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "現在の経験値\n{0:0}/{1:0} \n次のレベルまで あと\n{2:0}",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// プレイヤーレベルのポップアップ(EXP上限)
			{"plv_info1", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "最大レベルです。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 聖遺物交換時ポップアップ
			{"approve_privilegeopen", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = "アイテム交換",
					m_message = "{0} を {1:d} 消費して\nアイテムと交換します。\n\n交換してもよろしいですか？\n\n{0}：{2:##0} → {3:##0}",
					m_button1 = "いいえ",
					m_button2 = "はい",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 聖遺物交換完了時ポップアップ
			{"exchange_end", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = "交換完了",
					m_message = "交換が完了しました。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 聖遺物の所持上限
			{"tokusei_item_max", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = "聖遺物が所持上限に達します",
					m_message = "この交換を行うことで所持上限数に達してしまう聖遺物があります。\n\n所持上限数を超えた分の聖遺物は取得することができません。\n\n交換してもよろしいですか？",
					m_button1 = "キャンセル",
					m_button2 = "交換する",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 聖遺物の交換時の表示: カードのレベルが最大
			{"presentbox_upcardlv", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "[F4AB00]カードLv.[FFED79]{0:##0}",
					m_button1 = string.Empty,
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 聖遺物の交換時の表示: カードのスピードレベルが最大
			{"presentbox_upspeedlv", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "　[F4AB00]スピードLv.[FFED79]{0:##0}",
					m_button1 = string.Empty,
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 聖遺物の交換時の表示: カードのスキルレベルが最大
			{"presentbox_upskilllv", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "　[F4AB00]スキルLv.[FFED79]{0:##0}",
					m_button1 = string.Empty,
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 聖遺物の交換時の表示: 限界突破段階が最大
			{"presentbox_uplimitover", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "　[F4AB00]限界突破[FFED79]{0:##0}",
					m_button1 = string.Empty,
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// ログインし直してね
			{"error_please_login", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.S,
					m_title = string.Empty,
					m_message = "再度ログインをしてください",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 通信エラー
			{"sa_error_0000", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "通信エラー",
					m_message = "通信エラーが発生しました。\n電波状況の良いところでリトライを試みてください。\n{0}",
					m_button1 = "再起動",
					m_button2 = "リトライ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 通信エラー
			{"sa_error_xxxx", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。\n（error_xxxx）",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 不正なデータ
			{"sa_error_1001", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 不正なデータ
			{"sa_error_1002", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 時刻が未来ベースの時のポップアップ
			{"sa_error_1003", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "お使いの端末の時刻を正しく設定して下さい。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			// 古いバージョンが入っています
			{"sa_error_1201", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "新しいバージョンがあります。\nアップデートを行ってください。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// デバイスIDが使われていません
			{"sa_error_1202", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 認証に失敗しました
			{"sa_error_2001", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "セッションが切れました\n再度ログインをしてください",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 認証に失敗しました - ハッシュの位置が違う
			{"sa_error_2002", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "セッションが切れました\n再度ログインをしてください",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 認証に失敗しました - デバイスIDが違う
			{"sa_error_2003", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "セッションが切れました\n再度ログインをしてください",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 認証に失敗しました - プレイヤーIDの生成が失敗
			{"sa_error_2004", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 認証に失敗しました - プレイヤーが使われていない
			{"sa_error_2005", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "セッションが切れました\n再度ログインをしてください",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 認証に失敗しました - プレイヤーのＢＡＮ
			{"sa_error_2006", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "セッションが切れました\n再度ログインをしてください",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// メンテナンス中
			{"sa_error_2101", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "メンテナンス中",
					m_message = "{0}",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 期間外です
			{"sa_error_2201", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 接続失敗
			{"sa_error_2202", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// BPが上限値を超えている
			{"sa_error_2203", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "BPが上限値を超えています。\n感応石を使用する必要はありません。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 課金エラー
			{"sa_error_2205", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "感応石所持数が上限を超えるため購入できません。\n感応石を消費した後、あらためてご購入ください。",
					m_button1 = "OK",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// プレイヤーIDが存在しない
			{"sa_error_3001", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "プレイヤーIDが無効です。\nEXAMPLE GAMES サポートセンターにお問い合わせください。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレイヤーIDが存在しない
			{"sa_error_3002", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "プレイヤーIDが無効です。\nEXAMPLE GAMES サポートセンターにお問い合わせください。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// チュートリアルの初期登録に失敗
			{"sa_error_4001", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "データの作成に失敗しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 引継ぎに失敗
			{"sa_error_4002", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "アカウントが見つかりませんでした\n新規に始めるかデータの引き継ぎを行ってください",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// サバイバルの有効期限切れ
			{"sa_error_4003", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "有効期限が切れています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 引き継ぎコードが見つからない
			{"sa_error_4004", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレイヤー名が無効
			{"sa_error_4005", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "空文字や絵文字、一部の文字列は\n名前に使用できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレイヤー名が長すぎる
			{"sa_error_4006", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "文字列が長すぎます。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレイヤー名が空
			{"sa_error_4007", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "一文字以上、入力してください。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 購入情報が見つからない
			{"sa_error_4008", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 感応石が足りない
			{"sa_error_4009", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "BPが足りません。\nショップに移動しますか？",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 音楽情報がおかしい
			{"sa_error_4010", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 音楽情報が1曲目中
			{"sa_error_4011", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シナリオ情報が見つからない
			{"sa_error_4012", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			// シナリオ情報がラスト中
			{"sa_error_4013", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 可能なイベントがない
			{"sa_error_4014", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 不正なbefore_indexを
			{"sa_error_4015", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4016", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4017", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// ログイン情報が既に取得済み
			{"sa_error_4018", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4019", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4020", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4021", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4022", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4023", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			// ビビらせた一歩目用
			{"sa_error_4025", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 未対応文字
			{"sa_error_4026", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 装備カードの入れ替え：アイテムを持っていない
			{"sa_error_4027", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "アイテムを持っていません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 装備カードの入れ替え：アイテム足りない
			{"sa_error_4028", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "アイテムが足りません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			{"sa_error_4028_composite", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "強化に必要な想子が足りません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			// www 感応石が足りない場合
			{"sa_error_4028_gacha_jewel", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "感応石が不足しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			// www サポートポイントが足りない場合
			{"sa_error_4028_gacha_supportp", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "サポートポイントが不足しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			// www イベントポイントが足りない場合
			{"sa_error_4028_gacha_eventp", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "専用ポイントが不足しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 対応デッキがない
			{"sa_error_4029", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// CPが足りない
			{"sa_error_4030", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "CPが足りません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 不正なアイテム
			{"sa_error_4031", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 不正な枚数
			{"sa_error_4032", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// おみくじの期間が終わっている
			{"sa_error_4033", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレミアムチケットがない
			{"sa_error_4034", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 挑戦回数が足りない
			{"sa_error_4035", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "アイテムがありません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 不明のエラー
			{"sa_error_4036", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 不明のエラー
			{"sa_error_4037", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// カードが所持上限数
			{"sa_error_4039", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "アイテムが所持上限数に達しています。\nアイテム所持枠を空けてから取得し直してください。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// CAD工具調整カードのセットが上限数
			{"sa_error_4040", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "アイテムが所持上限数に達しています。\nアイテム所持枠を空けてから取得し直してください。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// NPCの背景取得条件を満たしていない
			{"sa_error_4041", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "カードが所持上限数に達しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4043", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "売却できるカードがありません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4044", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "強化できるカードがありません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4045", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "売却できないカードが含まれています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4046", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "このカードは強化できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4047", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "装備中のカードは強化素材にできません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4048", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "装備中のカードは売却できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			{"sa_error_4049", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4050", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "そのキャラクターのカードを\nまだ持っていません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// 方面のNPCがいない
			{"sa_error_4051", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ファセットのNPCがいない
			{"sa_error_4052", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "コミュできるキャラがいません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			{"sa_error_4053", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4054", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フィーバータイムが終了
			{"sa_error_4060", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "フィーバータイムは終了しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// フィーバータイムの開催外
			{"sa_error_4061", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "フィーバータイムは終了しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4065", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4066", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4067", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			{"sa_error_4068", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "この実技演習は終了しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4069", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			{"sa_error_4070", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "カード所持枠はこれ以上増やせません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4071", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			{"sa_error_4072", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "絵文字、一部の文字列は使用できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// コメントが長すぎる
			{"sa_error_4073", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "文字列が長すぎます。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4074", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			// ログインしてません
			{"sa_error_4077", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// コミュ見つからない
			{"sa_error_4079", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// イベントに参加できる期間外
			{"sa_error_4080", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "イベントの開催期間が終了しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},

			// プレゼントボックス - 格納上限を超えたアイテム
			{"sa_error_4082", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "所持上限を超えているアイテムは\n受け取れませんでした。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// メダルなどの交換時に固有アイテムが格納上限
			{"sa_error_4083", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "所持上限を超えているアイテムは\n受け取れませんでした。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// イベントシナリオ報酬上限
			{"sa_error_4084", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "アイテムが所持上限を超えていたため\n受け取れませんでした。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			{"sa_error_4085", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			{"sa_error_4086", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// スペシャルコミュのデレ度入れられる量が不足
			{"sa_error_4087", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// バトルのハッシュが違う
			{"sa_error_4088", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// トロフィーの累計加算が失敗
			{"sa_error_4089", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シナリオによる報酬の累計加算が失敗
			{"sa_error_4090", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 既に装備しているセットが上限
			{"sa_error_4091", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 既に装備しているカードは外せない
			{"sa_error_4092", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// マックス以上強化
			{"sa_error_4093", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレゼント -  アイテムの数効果が合ってない
			{"sa_error_4094", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正な操作が行われました",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレゼント - 一発目で受け取れない
			{"sa_error_4095", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "予想外のエラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 報酬がおかしい
			{"sa_error_4096", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// スペシャルコミュのデレ度入れられる量が不足
			{"sa_error_4097", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 交換時の必要報酬数の指定の仕方が違う
			{"sa_error_4098", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 交換時の指定報酬数の指定の仕方が違う
			{"sa_error_4099", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレイヤー名が空
			{"sa_error_4100", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "一文字以上、入力してください。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シード値が違う
			{"sa_error_4101", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 貯金箱が財布管理対象ではない
			{"sa_error_4102", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "このガチャは現在利用できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4103", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// レア度合計オーバー
			{"sa_error_4104", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "デッキのレア度の合計が参加条件をオーバーしています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フィルターNG
			{"sa_error_4105", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "参加条件に合わないキャラクターが含まれています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 必要キャラNG
			{"sa_error_4106", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "参加の必要なキャラクターがセットされていません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレゼント - 期限切れ
			{"sa_error_4108", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "有効期限が切れているため取得できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// カードの装備が上限
			{"sa_error_4109", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 装備しているカードが売却条件に引っかかる
			{"sa_error_4110", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 装備しているカードは強化できない
			{"sa_error_4111", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4112", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4113", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			{"sa_error_4114", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// カードがロックされている
			{"sa_error_4115", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "このカードはロックされています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// CAD調整カードに同じカードが指定
			{"sa_error_4116", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "CAD調整に同じカードがセットされています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// CAD調整のカードをデッキに入れようとした
			{"sa_error_4117", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "CAD調整にセットしたカードは\nデッキにセットすることはできません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 交換でアイテムが足りない
			{"sa_error_4118", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "そのアイテムとは交換することができません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// 交換でアイテムの有効期限が切れている
			{"sa_error_4119", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "そのアイテムは交換期限外です。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 交換のIDがおかしい
			{"sa_error_4120", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 交換のデータが違う
			{"sa_error_4121", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 交換のデータが違う
			{"sa_error_4122", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		
			{"sa_error_4126", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "このアイテムは使用期間外のため使用できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// プレゼント - 期限切れ
			{"sa_error_4127", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "有効期限が切れているため取得できないアイテムがありました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// フレンドが満杯
			{"sa_error_6001", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "相手のフレンド枠がいっぱいです。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フレンドが満杯
			{"sa_error_6002", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "フレンド枠がいっぱいです。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フレンドゲストに申請不可能
			{"sa_error_6003", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "そのユーザーにはフレンド申請できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フレンドが見つからない
			{"sa_error_6004", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "該当するユーザーが見つかりませんでした。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// フレンド中
			{"sa_error_6005", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "すでにフレンドになっています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// フレンドが満杯
			{"sa_error_6006", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "相手のフレンド承認枠がいっぱいです。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// すでに取り下げ
			{"sa_error_6008", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "その申請は取り下げられています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シリアルエラー
			{"sa_error_6051", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "このコードは使用期限が終了しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// アイテム購入に失敗しました
			{"sa_error_9201", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "コード：{0:0000}",
					m_message = "端末が課金出来ない設定になっています",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// アイテム購入に失敗しました
			{"sa_error_9202", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "アイテム購入を中止しました",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// アイテム購入に失敗しました
			{"sa_error_9203", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "アイテム購入を中止しました",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// 該当のアイテムがない
			{"sa_error_9204", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "現在販売していないアイテムです\nアイテム購入を中止しました",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// ストアの決済で滞留しているアイテムがある
			{"sa_error_9205", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "購入処理中のアイテムが残ってます\nアプリを再起動しても状況に変化が無い場合はサポートにご連絡ください。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			//レスポンスが5xxの場合の文言
			{"sa_error_9250", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "情報が更新されました\nタイトルに戻ります",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シリアルエラー
			{"sa_error_9501", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "不正なデータを検出しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シリアルエラー
			{"sa_error_9502", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "そのコードは使用できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シリアルエラー
			{"sa_error_9503", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "そのコードは使用できません。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シリアルエラー
			{"sa_error_9504", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "このコードはすでに使用されています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シリアルエラー
			{"sa_error_9505", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "このコードはすでに使用されています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シリアルエラー
			{"sa_error_9507", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "感応石が不足しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// シリアルエラー
			{"sa_error_9508", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "すでに今月の課金上限に達しています。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// シリアルエラー
			{"sa_error_9510", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "本キャンペーンのシリアルコードは\n1ユーザーにつき1回のみの使用となります。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// シリアルエラー
			{"sa_error_9598", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "通信エラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// シリアルエラー
			{"sa_error_9599", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "予想外のエラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
			
			// シリアルエラー
			{"sa_error_9999", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "エラーコード：{0:0000}",
					m_message = "予想外のエラーが発生しました。",
					m_button1 = "閉じる",
					m_button2 = string.Empty,
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
				
			// ローカルストレージの空き容量エラー
			{"sa_error_strage", new MsgDlgCore.TextData{
					m_size = MsgDlgCore.WindowSize.M,
					m_title = "システムエラー",
					m_message = "ストレージの空き容量が不足しています。\n空き容量を十分確保し再度お試しください。",
					m_button1 = "再起動",
					m_button2 = "リトライ",
					m_button3 = string.Empty,
					m_escKeyEnable = true
				}},
		};
}
