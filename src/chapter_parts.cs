/*
 * Shows one quest row in a chapter list and forwards presses on it. Init copies fields from a
 * quest JSON object into labels, flags and cached properties. Item and medal presses are passed on
 * with SendMessage to the GameObject set through EventTerget, with this row's GameObject as the
 * argument so the receiver can tell which row was pressed. If EventTerget is never set, presses
 * are silently ignored.
 */
using UnityEngine;

public class chapter_parts : MonoBehaviour
{
	public UILabel m_bp;
	public UILabel m_medal;
	public UIButton m_medalButton;
	public UISprite m_medalIcon;
	public UILabel m_num;
	public UILabel m_title;
	public UISprite m_new;
	public UISprite m_cleared;
	public UISprite m_complete;
	
	public int m_index;	
	public int m_stageNo;

	private string m_qID;
	private int m_qBC;
	private int m_number;
	private int m_selectUseDecksCount;
	public string qID { set{ m_qID = value;} get { return m_qID;}}
	public int qBC { set{ m_qBC = value;} get { return m_qBC;}}
	public int number { set{ m_number = value;} get { return m_number;}}
	public int useDecksCount { set{ m_selectUseDecksCount = value;} get { return m_selectUseDecksCount;}}

	GameObject m_EventTerget = null;
	void OnDestroy()
	{
		m_bp = null;
		m_medal = null;
		m_medalButton = null;
		m_medalIcon = null;
		m_num = null;
		m_title = null;
		m_new = null;
		m_cleared = null;
		m_complete = null;
		m_EventTerget = null;
	}

	public void Init(Boomlagoon.JSON.JSONValue questJson,int index)
	{
		m_qID = JsonUtil.GetString( questJson.Obj,"mst_stage_id",string.Empty);
		m_qBC = JsonUtil.GetInt( questJson.Obj, "bp", -1);
		// use_decks_count is read only when Mission_Top2.s_selectUseDecksCount is nonzero;
		// otherwise m_selectUseDecksCount keeps whatever value it already had.
		if(Mission_Top2.s_selectUseDecksCount != 0)
		{
			double tmp;
			if(questJson.Obj.TryGetNumber( "use_decks_count", out tmp ) == true)
			{
				m_selectUseDecksCount = (int)tmp;
			}
			else
			{
				m_selectUseDecksCount = 0;
			}
		}
		// A missing "bp" key falls back to -1, so the label then shows "-1".
		m_bp.text = string.Empty + m_qBC;
		m_number = JsonUtil.GetInt( questJson.Obj, "number", 0);
		m_num.text= string.Empty + m_number;
		// A missing clear_num gives -1, which hides the cleared mark; only a positive count shows
		// it.
		if( JsonUtil.GetInt( questJson.Obj, "clear_num" , -1) > 0 )
		{
			m_cleared.enabled = true;
		}
		else
		{
			m_cleared.enabled = false;
		}
		// Only a battle_num of exactly 0 shows the new mark; a missing key (-1) hides it.
		if( JsonUtil.GetInt( questJson.Obj, "battle_num", -1) == 0 )
		{
			m_new.enabled = true;
		}
		else
		{
			m_new.enabled = false;
		}
		m_title.text = JsonUtil.GetString(questJson.Obj,"name",string.Empty);
        
		m_medal.text= string.Empty + JsonUtil.GetInt( questJson.Obj, "medal_num" , 0);

		m_complete.enabled = false;

		m_index = index;

		// NGUI calls OnPressMedal by name when the medal button is clicked.
		m_medalButton.onClick.Add( new EventDelegate(this,"OnPressMedal"));
	}
	
	// Use this for initialization
	void Start ()
	{

		m_title.fontSize = 44;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public GameObject EventTerget
	{
		set{
			m_EventTerget = value;
		}
		get
		{
			return m_EventTerget;
		}
	}

	void OnPrePressItem(GameObject go)
	{
	}
	void OnPressItem(GameObject go)
	{
		if( m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnPressItem",this.gameObject);
		}
	}
	void OnReleaseItem(GameObject go)
	{
	}
	void OnLongPressItem(GameObject go)
	{
	}
	void OnLongReleaseItem(GameObject go)
	{
	}
	void OnDragPressItem(GameObject go)
	{
	}
	void OnPressMedal()
	{
		if( m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnPressItemMedal",this.gameObject);
		}

	}
}
