/*
 * Unity component holding the label and sprite references for one skill entry; it hides the icon
 * when started and clears these references when destroyed.
 */
using UnityEngine;

public class skill_root : MonoBehaviour
{
    public UILabel m_lv;
    public UILabel m_skil;
    public UILabel m_skil2;
    public UISprite m_icon;
    public string m_id;
    public int m_index = -1;

    private void OnDestroy()
    {
        m_lv = null;
        m_skil = null;
        m_skil2 = null;
        m_icon = null;
    }

    void Start()
    {
        m_icon.enabled = false;

    }

    // Update is called once per frame
    void Update()
    {

    }
}
