using UnityEngine;

/// <summary>
/// Holds labels only; the caller fills in the name and count.
/// </summary>
public class recieve_item : MonoBehaviour {
	public UILabel m_name;
	public UILabel m_count;

	// Use this for initialization
	void Start () {}
	// Update is called once per frame
	void Update () {}
}
