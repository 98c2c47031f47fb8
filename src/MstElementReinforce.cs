/*
 * Serializable row of four float corrections to attack and defence, for the advantaged and
 * disadvantaged element cases.
 */
using System;
 
[Serializable]
public class MstElementReinforce
{
    public string mst_element_reinforce_id;
    public float advantage_atk;		// 有利属性時の攻撃力補正
    public float advantage_def;		// 有利属性時の防御力補正
    public float disadvantage_atk;	// 不利属性時の攻撃力補正
    public float disadvantage_def;	// 不利属性時の防御力補正
}
