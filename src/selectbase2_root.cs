/*
 * Relays a click to a configured target by SendMessage with this GameObject as the argument;
 * nothing is sent unless both the target and the method name are set.
 */
using UnityEngine;

public class selectbase2_root : MonoBehaviour
{
    public UILabel m_text;

    public GameObject m_MessageTarget;
    public string m_MessageTargetMethod;
    public int m_index = 0;

    void OnDestroy()
    {
        m_text = null;
        m_MessageTarget = null;
        m_MessageTargetMethod = null;
    }

	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void OnClick()
    {
        if (m_MessageTarget != null && m_MessageTargetMethod != null)
        {
            m_MessageTarget.SendMessage(m_MessageTargetMethod, gameObject);
        }
    }
}
