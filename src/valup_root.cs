using UnityEngine;

/// <summary>
/// Holds the label pair for a value before and after an upgrade.
/// </summary>
public class valup_root : MonoBehaviour
{
    public UILabel m_valNew;
    public UILabel m_valOld;

    void OnDestroy()
    {
        m_valNew = null;
        m_valOld = null;
    }

	void Start () 
    {
	}
	
	// Update is called once per frame
    void Update()
    {
	}
}
