/*
 * Serializable skill row that describes up to two effects. Each effect has a type, a value, a
 * trigger percent, a scope and a per-level growth rate, plus an interval; is_all_wave is stored as
 * a float.
 */
using System;

// スキルデータです
[Serializable]
public class MstSkill
{
    public string mst_skill_id;             // ユニークな文字列で定義したもの
    public string name;                     // 名前
    public string skill_type1;              // 最初のスキルのタイプ
    public float skill_value1;              // 最初のスキルの値
    public float grow_rate1;                // 一つ目のレベルに対する上昇値
    public string skill_scope1;             // 適用範囲が入る
    public string text;                     // 説明文
    public string reading;                  // 説明回収用
    public float skill_percent1;            // 最初のスキルの発動確率
    public string skill_type2;              // 二つ目のスキルのタイプ
    public float skill_percent2;            // 二つ目のスキルの発動確率
    public float grow_rate2;                // 二つ目のレベルに対する上昇値
    public string skill_scope2;             // 二つ目のスキル適用範囲が入る
    public float skill_value2;              // 二つ目のスキルの値
    public float is_all_wave;
    public float interval2;                 // skill_conditionの値2, スキル発動2回目の発動間隔
    public float interval1;                 // skill_conditionの値1, スキル発動1回目の発動間隔
}
