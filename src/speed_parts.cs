using UnityEngine;

/// <summary>
/// Holds the sprites that make up the speed display.
/// </summary>
public class speed_parts : MonoBehaviour
{
    public UISprite[] m_speedParts;
    
    void OnDestroy()
    {
        m_speedParts = null;
    }

	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
}
