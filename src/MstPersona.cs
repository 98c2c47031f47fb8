/*
 * Serializable persona row. It holds identity fields, combat rates and growth values, normal and
 * special attack data, and sell, composite, exchange and limit-break values with float flags. It
 * also holds voice and credit text and synchro and partner fields.
 */
using System;

// 人格データです
[Serializable]
public class MstPersona
{
	// 没データに付き注意してください
	public string mst_persona_id;
	public string name;
	public string charaname;
	public string mst_chara_id;
	public string element;      //属性
	public string mst_costume_id;
	/// <summary>
	/// number is an int, while the other numeric fields around it are floats, so the matching JSON
	/// value has to be an integer.
	/// </summary>
	public int number;			// Do not rename!?
	public float have_cutin;
	public string cad_id;
	public float rare;

	public float lv_max;
	public float limitbreak_num;
	public float n_combo_rate;
	public float n_combo_grow; // 元々はなかった
	public float n_atk_rate;
	public float n_grow_rate;
	public float combo_sp;
	public float s_combo_rate;
	public float s_combo_grow; // 元々はなかった
	public float s_atk_rate;
	public float s_grow_rate;
	public float boost;
	public float grow_boost; // 元々はなかった
	public float spd_default;
	public float spd_max;


	public string normal_id;
	public string normal_data;
	public string special_id;
	public string special_data;
	public string mst_skill_id;

	public float price;
	/// <summary>
	/// is_sell, is_composite, is_exchange and is_limitbreak are floats rather than bools, each
	/// placed next to the value it goes with.
	/// </summary>
	public float is_sell;
	public float composite_price;
	public float is_composite;
	public float get_card_exp;
	public float get_spd_exp;
	public float exchange_point;
	public float is_exchange;
	public float get_skill_exp;
	public float is_limitbreak;

	public float persona_type;
	public int lastupdate;
	public int createtime;
	public string mst_tokusei_id;
	public string voice_file;
	public string voice_serif;
	public string credits;
	public float limitbreak_rare;
	public float is_pointpersona;

	public string mst_element_reinforce_id;
	public string text;


	////************************
	////今後のJsonから来ているデータを示したもの
	////************************
	//新規シンクロ用
	//新規属性チェンジ用
	public float synchro_atk_rate;
	/// <summary>
	/// The synchro and partner fields have the same names as those in MstEnemyPersona.
	/// </summary>
	public float synchro_grow_rate;
	public string partner_chara_id;
	public string synchro_special_id;
	public string synchro_special_data;
	public string partner_special_id;
	public string partner_special_data;

}
