using UnityEngine;

/// <summary>
/// プレゼントボックスを使ってチュートリアル用チケットをもらうときに出すダイアログ
/// </summary>
public class PresentBoxDialog2 : MonoBehaviour
{
	//--[Inspector]--
	public GameObject	m_ListCellPrefab;
	public UIScrollView	m_ScrollView;
	public UIGrid		m_ListGrid;

	void OnDestroy()
	{
		// References are cleared on destroy so the dialog holds no prefab, scroll view or grid.
		m_ListCellPrefab = null;
		m_ScrollView = null;
		m_ListGrid = null;
	}

	// Use this for initialization
	void Start () {}
	// Update is called once per frame
	void Update () {}
}
