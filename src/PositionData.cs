/*
 * Holds the battle placement objects as Inspector-assigned references, one for each player or
 * enemy layout that the field names give. OnDestroy clears all ten, so the component holds none of
 * them after destruction.
 */
using UnityEngine;

//--
//--	戦闘時の位置データ
//--

public class PositionData : MonoBehaviour
{
    public GameObject m_player5;
    public GameObject m_enemy2_3;
    public GameObject m_enemy3_2;
    public GameObject m_enemy3_3;
    public GameObject m_enemy3_2_3;
    public GameObject m_enemy3_3_3;
    public GameObject m_player4;
    public GameObject m_enemy4;
    public GameObject m_player_monolith;
    public GameObject m_player_captain;

    //--

    private void OnDestroy()
    {
        m_player5 = null;
        m_enemy2_3 = null;
        m_enemy3_2 = null;
        m_enemy3_3 = null;
        m_enemy3_2_3 = null;
        m_enemy3_3_3 = null;
        m_player4 = null;
        m_enemy4 = null;
        m_player_monolith = null;
        m_player_captain = null;
    }
}
