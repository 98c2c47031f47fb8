/*
 * Parses the comma-separated scope text of a skill into ScopeType entries. MakeList normalises
 * whitespace, splits the text and sends each token to GetScopeType, which maps it to a Type
 * member. Each resulting entry keeps both the parsed member and the token it came from. SkillInfo
 * stores the resulting list as the target scopes of each skill parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ScopeType
{
	/// <summary>
	/// Members take implicit sequential values in declaration order, so inserting one shifts every
	/// value after it. Every member except CharaId has its own token in GetScopeType.
	/// </summary>
	public enum Type {
		Myself,
		All,
		
		Friend,
		FriendAll,
		
		FriendMale,
		FriendFemale,
		FriendNone,

		FriendMagic,
		FriendMilitary,
		FriendSpirit,
		FriendLight,
		FriendDarkness,
		
		FriendOther,
		FriendOtherAll,
		
		FriendTypeHuman,
		FriendTypeUAV,
		FriendTypeVTank,
		FriendTypeSpirit,
		FriendTypeNoMove,
		FriendTypeMonolith,
		FriendTypeCaptain,
		
		Enemy,
		EnemyAll,
		
		EnemyMale,
		EnemyFemale,
		EnemyNone,

		EnemyMagic,
		EnemyMilitary,
		EnemySpirit,
		EnemyLight,
		EnemyDarkness,
		
		EnemyTypeHuman,
		EnemyTypeUAV,
		EnemyTypeVTank,
		EnemyTypeSpirit,
		EnemyTypeNoMove,
		EnemyTypeMonolith,
		EnemyTypeCaptain,
		
		CharaId,
		FriendOverLevel,
		FriendLessLevel,
		FriendOverCardLevel,
		FriendLessCardLevel,
		FriendOverCardSpdLevel,
		FriendLessCardSpdLevel,
		FriendOverCardSkillLevel,
		FriendLessCardSkillLevel,
		EnemyOverLevel,
		EnemyLessLevel,
		EnemyOverCardLevel,
		EnemyLessCardLevel,
		EnemyOverCardSpdLevel,
		EnemyLessCardSpdLevel,
		EnemyOverCardSkillLevel,
		EnemyLessCardSkillLevel,
	}
	
	public Type m_type;
	public string m_typeStr;
	
	static Dictionary<string, int> hash = null;
	
	public ScopeType()
	{
	}
	
	/// <summary>
	/// Matching is exact and case-sensitive. Any token that is not listed falls through to CharaId,
	/// and then m_typeStr is the only record of the text. Some tokens differ from member names:
	/// "friend_chara_normal" gives FriendTypeHuman and "friend_chara_tank" gives FriendTypeVTank.
	/// </summary>
	public static Type GetScopeType(string str)
	{
		Type ret = Type.CharaId;
		
		switch (str)
		{
		case "all":
			ret = Type.All;
			break;
		case "myself":
			ret = Type.Myself;
			break;

		case "friend":
			ret = Type.Friend;
			break;
		case "friend_all":
			ret = Type.FriendAll;
			break;
		case "friend_male":
			ret = Type.FriendMale;
			break;
		case "friend_female":
			ret = Type.FriendFemale;
			break;
		case "friend_none":
			ret = Type.FriendNone;
			break;
		case "friend_magic":
			ret = Type.FriendMagic;
			break;
		case "friend_military":
			ret = Type.FriendMilitary;
			break;
		case "friend_spirit":
			ret = Type.FriendSpirit;
			break;
		case "friend_light":
			ret = Type.FriendLight;
			break;
		case "friend_darkness":
			ret = Type.FriendDarkness;
			break;
		case "friend_other":
			ret = Type.FriendOther;
			break;
		case "friend_other_all":
			ret = Type.FriendOtherAll;
			break;

		case "friend_chara_normal":
			ret = Type.FriendTypeHuman;
			break;
		case "friend_chara_uav":
			ret = Type.FriendTypeUAV;
			break;
		case "friend_chara_tank":
			ret =  Type.FriendTypeVTank;
			break;
		case "friend_chara_spirit":
			ret =  Type.FriendTypeSpirit;
			break;
		case "friend_chara_no_move":
			ret =  Type.FriendTypeNoMove;
			break;
		case "friend_chara_monolith":
			ret =  Type.FriendTypeMonolith;
			break;
		case "friend_chara_captain":
			ret =  Type.FriendTypeCaptain;
			break;

		case "enemy":
			ret =  Type.Enemy;
			break;
		case "enemy_all":
			ret =  Type.EnemyAll;
			break;
		case "enemy_male":
			ret =  Type.EnemyMale;
			break;
		case "enemy_female":
			ret =  Type.EnemyFemale;
			break;
		case "enemy_none":
			ret =  Type.EnemyNone;
			break;
		case "enemy_magic":
			ret =  Type.EnemyMagic;
			break;
		case "enemy_military":
			ret =  Type.EnemyMilitary;
			break;
		case "enemy_spirit":
			ret =  Type.EnemySpirit;
			break;
		case "enemy_light":
			ret =  Type.EnemyLight;
			break;
		case "enemy_darkness":
			ret =  Type.EnemyDarkness;
			break;
		case "enemy_chara_normal":
			ret =  Type.EnemyTypeHuman;
			break;
		case "enemy_chara_uav":
			ret =  Type.EnemyTypeUAV;
			break;
		case "enemy_chara_tank":
			ret =  Type.EnemyTypeVTank;
			break;
		case "enemy_chara_spirit":
			ret =  Type.EnemyTypeSpirit;
			break;
		case "enemy_chara_no_move":
			ret =  Type.EnemyTypeNoMove;
			break;
		case "enemy_chara_monolith":
			ret =  Type.EnemyTypeMonolith;
			break;
		case "enemy_chara_captain":
			ret =  Type.EnemyTypeCaptain;
			break;
		case "friend_over_lv":
			ret =  Type.FriendOverLevel;
			break;
		case "friend_less_lv":
			ret =  Type.FriendLessLevel;
			break;
		case "friend_over_cardlv":
			ret =  Type.FriendOverCardLevel;
			break;
		case "friend_less_cardlv":
			ret =  Type.FriendLessCardLevel;
			break;
		case "friend_over_cardspdlv":
			ret =  Type.FriendOverCardSpdLevel;
			break;
		case "friend_less_cardspdlv":
			ret =  Type.FriendLessCardSpdLevel;
			break;
		case "friend_over_cardskilllv":
			ret =  Type.FriendOverCardSkillLevel;
			break;
		case "friend_less_cardskilllv":
			ret =  Type.FriendLessCardSkillLevel;
			break;
		case "enemy_over_lv":
			ret =  Type.EnemyOverLevel;
			break;
		case "enemy_less_lv":
			ret =  Type.EnemyLessLevel;
			break;
		case "enemy_over_cardlv":
			ret =  Type.EnemyOverCardLevel;
			break;
		case "enemy_less_cardlv":
			ret =  Type.EnemyLessCardLevel;
			break;
		case "enemy_over_cardspdlv":
			ret =  Type.EnemyOverCardSpdLevel;
			break;
		case "enemy_less_cardspdlv":
			ret =  Type.EnemyLessCardSpdLevel;
			break;
		case "enemy_over_cardskilllv":
			ret =  Type.EnemyOverCardSkillLevel;
			break;
		case "enemy_less_cardskilllv":
			ret =  Type.EnemyLessCardSkillLevel;
			break;
		}
		
		return ret;
	}

	/// <summary>
	/// scopeStr must not be null, because Replace is called on it directly. Tabs and full-width
	/// spaces become spaces and then every space is removed, so "friend_all, enemy" gives two
	/// entries, friend_all and enemy. Empty pieces from doubled or trailing commas are skipped, and
	/// an empty string gives an empty list.
	/// </summary>
	public static ArrayList MakeList(string scopeStr)
	{
		scopeStr = scopeStr.Replace ("\t", " ");
		scopeStr = scopeStr.Replace ("　", " ");
		scopeStr = scopeStr.Replace (" ", string.Empty);
		string[] scopeStrArray = scopeStr.Split (new char[]{','});
		
		ArrayList list = new ArrayList ();
		foreach (string ss in scopeStrArray)
		{
			if(string.IsNullOrEmpty(ss))
			{
				continue;
			}
			// The cleaned token is stored next to the parsed type so that a CharaId fallback keeps
			// its text.
			ScopeType tt = new ScopeType ();
			tt.m_type = GetScopeType (ss);
			tt.m_typeStr = ss;
			list.Add (tt);
		}
		
		return list;
	}
}
