using System;
 
[Serializable]
public class MstTokusei
{
    public string mst_tokusei_id;		// 特性ID
    public string tokusei_grow_id;	// Grow参照ID
    public string tokusei_type1;		// 特性タイプ(読み込み値)
    public float tokusei_percent1;	// 条件確率(読み込み値)
    public float grow_rate1;			// 特性Lv増加補正値1
    public string tokusei_scope1;		// 効果範囲(読み込み値)
    public string tokusei_text1;		// 特性表示文字列
    public float tokusei_value1;		// 特性値(読み込み値)

    public string tokusei_rateup1;	// 特性効果Up発動条件
    public string tokusei_type2;		// 特性タイプ
    public float tokusei_value2 ;		// 特性値 ※マスタになくなるかも
    public float grow_rate2;			// 特性Lv増加補正値2
    public string tokusei_scope2;		// 効果範囲 ※マスタになくなるかも
    public string tokusei_rateup2;	// 特性効果Up発動条件
    public string tokusei_text2;		// 特性表示文字列
    public float tokusei_scope_value1;	// 特性色判定値
    public float tokusei_percent2;	// 条件確率(読み込み値)
    public float tokusei_scope_value2;	// 特性色判定値
    public float tokusei_rateup_value1;	// 発動条件値と言った感じの効果
    public float tokusei_rateup_value2;	// 発動条件値と言った感じの効果

    //以下シンクロで使用
    public string asset1;           //演出に使用されるアセット
    public string asset2;           //演出に使用されるアセット
}
