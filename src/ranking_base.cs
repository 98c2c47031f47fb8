/*
 * Holds the labels and buttons of one ranking list cell and passes its button clicks on to an
 * event target.
 */
using UnityEngine;

using Boomlagoon.JSON;

public class ranking_base : MonoBehaviour
{
	public UILabel		m_pointFG;
	public UILabel		m_rankFG;
	public UILabel		m_dateFG;
	// 詳細
	public GameObject	m_buttonInfo;
	// ランキング
	public GameObject	m_buttonRanking;

	public float cellWidth = -1f;				// 横... bouds使えないときあるよね! もうヤダー
	public float cellHeight = -1f;			// 縦... bouds使えないときあるよね! もうヤダー

	GameObject m_EventTerget = null;

	[HideInInspector] public	int[]			m_types;
	public int	m_index;

	/// <summary>
	/// Allocates m_types as typesCount zeros and stores the index.
	/// </summary>
	public void Init(JSONValue rankingJson, int index, int typesCount = 1){
		m_types = new int[typesCount];

		m_index = index;
	}

	public void SetLabelsFont(Font f){
		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel l in labels){
			if(l.gameObject.GetComponent<AssetBundlesetterUILabelSetter>() != null)
				continue;		// アセットバンドルからロードしたフォントは触らない
			l.trueTypeFont = f;
		}
	}
	
	void OnDestroy()
	{
		m_pointFG = null;
		m_rankFG = null;
		m_dateFG = null;
		m_buttonInfo = null;
		m_buttonRanking = null;
		m_types = null;
		m_EventTerget = null;
	}

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public GameObject EventTerget{
		set{
			m_EventTerget = value;
		}
		get{
			return m_EventTerget;
		}
	}
	/// <summary>
	/// Clicks are sent by SendMessage under the same method name, with this cell's GameObject as
	/// the argument so the target can tell cells apart. With no target set, they are ignored.
	/// </summary>
	public void OnClickRanking(){
		if(m_EventTerget != null){
			m_EventTerget.SendMessage("OnClickRanking", gameObject);
		}
	}
	public void OnClickInfo(){
		if(m_EventTerget != null){
			m_EventTerget.SendMessage("OnClickInfo", gameObject);
		}
	}
}
