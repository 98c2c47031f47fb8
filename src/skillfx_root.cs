using UnityEngine;

/// <summary>
/// Holds the sprite used for a skill effect.
/// </summary>
public class skillfx_root : MonoBehaviour
{
    public UISprite m_skillfx = null;

    void OnDestroy()
    {
        m_skillfx = null;
    }

	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
