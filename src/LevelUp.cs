/*
 * Converts an experience total into a level, using a power curve up to level 60 and a linear curve
 * above it, capped at 99. Characters use the same curve as players.
 */
using UnityEngine;

public class LevelUp : MonoBehaviour
{
    //================================================
    /* 定数
    */
    //================================================

    //levelの上限を設定
    public static int s_userLvCap = 99; //5.0 rankup
    public static int s_characterLvCap = 99; //5.0 rankup
    public static int s_personalityLvCap = 99; //5.0 rankup

    //================================================

    /* プレイヤーのレベルを算出する
    *
    ==================================================*/
    public static int CalcPlayerLevel(int exp)
    {
        float a = 1f;
        float exponent = 3.5f;
        float GRADIENT = 100000f;
        int baseLv = 60;
        //19.1.22 level Max
        int ExceptionMaxLevel = 99;

        int level;

        // The switch point is 1 + 60^3.5, about 1,673,129 exp. Below it the level is the 2/7 power
        // of (exp - 1): 1001 exp gives 1000^(2/7) ≈ 7.2, truncated to 7, and 0 or 1 exp gives
        // level 0.
        int levelup_exp = (int)(a + Mathf.Pow((float)baseLv, exponent));


        if (exp > levelup_exp)
        {
            // Above the switch point each 100,000 exp adds one level, so 200,000 exp past it gives
            // level 62. The cap of 99 takes over from about 4,000,000 exp past it.
            level = (int)(((float)exp - (float)levelup_exp) / GRADIENT) + baseLv;
        }
        else
        {
            level = (int)Mathf.Pow(Mathf.Max(0f, exp - a), 2.0f / 7.0f);
        }

        //19.1.22 level Max
        if (level > ExceptionMaxLevel)
        {
            level = ExceptionMaxLevel;
        }

        return level;
    }

    /* キャラクターのレベルを算出する
    *
    ==================================================*/
    public static int CalcCharacterLevel(int exp)
    {
        return CalcPlayerLevel(exp);
    }
}
