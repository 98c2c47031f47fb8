/*
 * Serializable pair that maps a reward type name to its expansion format string.
 */
using System;
 
[Serializable]
public class MstRewardTypetable
{
    public string reward_type; 		//タイプ名
    public string extstr;			//展開形式
}
