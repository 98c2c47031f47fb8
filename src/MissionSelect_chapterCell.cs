/*
 * Sets up one chapter or event cell in the mission list from a JSON entry and keeps it in step
 * with the list. Init writes the name labels and finds the earliest start and latest end date. It
 * compares those dates with the current UTC time to choose whether the start-info or end-info
 * button is shown. InitStartEndInfo measures the cell's widget bounds once per state, resizes the
 * collider and may shift the children. Update hides the labels while the cell's base widget is
 * outside the list panel. Click hooks forward this GameObject to EventTerget by SendMessage.
 */
using UnityEngine;
using Boomlagoon.JSON;
using DateTime = System.DateTime;

public class MissionSelect_chapterCell : MonoBehaviour
{
	public  BoxCollider m_rootSize;
	public UILabel m_name;
	public  UILabel m_description;
	public UISprite m_new;
    public UISprite m_cleared;
    public  UITexture m_texture;
	
    public  int m_index  = 0;
	public  string m_eventID;
	public  string m_eventType;
    public  string m_eventstageID;
	public  string m_eventURL;
    public  string m_pointItemID;
    public  string m_exItemID;
	public  string m_renkingID;
    public  string m_renkingItemID;
	public  System.DateTime m_startDatetime;
	public  System.DateTime m_endDatetime;
    public  GameObject m_countRoot;
    public  GameObject m_rankdeatilRoot;
    public  UILabel m_pointFG;
    public  UILabel m_rankFG;
    public  UILabel m_dateFG;
    public  GameObject m_buttonInfoStart;
    public  GameObject m_buttonInfoEnd;

	[HideInInspector]
	public  int[] m_types;

	/// <summary>
	/// The five extraObject fields are only cleared here.
	/// </summary>
	public Object extraObject1 = null;
	public Object extraObject2 = null;
	public Object extraObject3 = null;
	public Object extraObject4 = null;
	public Object extraObject5 = null;

	public bool isPointEvent;
	public string eventPlannningType;
	
	[HideInInspector]
	UIWidget basewidget;    
	/// <summary>
	/// isStart and isEnd record that at least one start or end date parsed in Init. When Init gets
	/// no JSON, isEnd picks which info button is shown.
	/// </summary>
	bool isStart;
	bool isEnd;
	/// <summary>
	/// The -1 values mean not measured yet. InitStartEndInfo measures only while both width and
	/// height are still negative.
	/// </summary>
	public float cellStartWidth = -1;//開催期間基準
	public float cellStartHeight = -1;
	public float cellEndWidth = -1;//終了期間基準
	public float cellEndHeight = -1;
	/// <summary>
	/// This is zero after every path through InitStartEndInfo, because the end-only path resets it
	/// after shifting.
	/// </summary>
	float m_StartEndOffset;

	private GameObject m_EventTerget;

	bool isLabelsFont = true;
	public bool _isStart{get { return isStart;}set{isStart=value;}}
	public bool _isEnd {get { return isEnd;}set{isEnd=value;}}

	void OnDestroy()
	{
		m_rootSize =null;
		m_name = null;
		m_description = null;
		m_new = null;
        m_cleared = null;
        m_texture = null;

        m_countRoot = null;
        m_rankdeatilRoot = null;
        m_pointFG = null;
        m_rankFG  = null;
        m_dateFG  = null;
        m_buttonInfoStart = null;
        m_buttonInfoEnd   = null;

		m_types = null;

		extraObject1 = null;
		extraObject2 = null;
		extraObject3 = null;
		extraObject4 = null;
		extraObject5 = null;

		m_EventTerget = null;

		basewidget = null;
	}

	//すべてのウィジットを指定した位置に移動する
	void ShiftEventAllWidgetTransformPostion(Vector2 offset)
	{
		// Only direct children are moved. Each one's x and y are reduced by the offset and z is
		// kept, so a positive y offset moves content down.
		for (int i=0;i<transform.childCount;i++){
			GameObject target = transform.GetChild(i).gameObject;
			Vector3 pos = target.transform.localPosition;
			target.transform.localPosition = new Vector3(pos.x-offset.x,pos.y-offset.y,pos.z);
		}
	}
	//指定されたルートから持ってるウィジットを取得し、２点のベクトル情報を与える
	void GetEventAllWidgetTransform(Transform root,bool isStartSet)
	{
		//holders
		UIWidget[] tubs = root.GetComponentsInChildren<UIWidget>();
		// If there are no widgets, vec stays null and the stored sizes keep their old values,
		// which may be the -1 markers.
		Vector3[] vec = null;
		// GetComponentsInChildren without includeInactive skips inactive objects, so the result
		// depends on which info buttons are active when this runs.
		if (tubs.Length > 0){
			Bounds bounds = new Bounds();
			for (int i = 0; i < tubs.Length; ++i){
				Vector3[] corners = tubs[i].worldCorners;
				for (int j = 0; j < 4; ++j){
					corners[j] = root.worldToLocalMatrix.MultiplyPoint3x4(corners[j]);
					// The first corner of the first widget seeds the bounds, so an empty default
					// Bounds at the origin is never included.
					if (i == 0 && j == 0) bounds = new Bounds(corners[j], Vector3.zero);
					else bounds.Encapsulate(corners[j]);
				}
			}
			Vector3 mMin = bounds.min;
			Vector3 mMax = bounds.max;
	        
			float minDepth = Mathf.Min(mMin.z, mMax.z);
		
			vec = new Vector3[4];
			vec[0] = new Vector3(mMin.x, mMin.y, minDepth);
			vec[1] = new Vector3(mMin.x, mMax.y, minDepth);
			vec[2] = new Vector3(mMax.x, mMax.y, minDepth);
			vec[3] = new Vector3(mMax.x, mMin.y, minDepth);
			
			// The corners go back to world space and then into this object's local space, so the
			// sizes are in cell-local units.
			for (int i = 0; i < 4; ++i) vec[i] = root.localToWorldMatrix.MultiplyPoint3x4(vec[i]);
			for (int i = 0; i < 4; ++i) vec[i] = this.gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4(vec[i]) ;
	        
			if(isStartSet){
				// vec[3] is (max.x, min.y) and vec[1] is (min.x, max.y), so this is the full box
				// width. The next line takes max.y minus min.y as the height.
				cellStartWidth = vec[3].x - vec[1].x;
				cellStartHeight = vec[1].y - vec[0].y;
			}else{
				cellEndWidth = vec[3].x - vec[1].x;
				cellEndHeight = vec[1].y - vec[0].y;
			}
			
		}
	}

	void InitStartEndInfo(bool start,bool end)
	{
		// With both flags true, nothing changes, not even the buttons' active states.
		if (start && end)return;
	     
		if (m_buttonInfoStart != null)
		{
			if(cellStartWidth<0&&cellStartHeight<0){
				// The start size is measured before the start button's active state changes. The
				// end size is measured after the end button's state changes.
				GetEventAllWidgetTransform(this.gameObject.transform,true);
			}
			m_buttonInfoStart.SetActive(start);
		}
	    else
	    {
        }
	    if (m_buttonInfoEnd != null)
		{
	        m_buttonInfoEnd.SetActive(end);
		    if(cellEndWidth<0&&cellEndHeight<0){
				GetEventAllWidgetTransform(this.gameObject.transform,false);
			}
	    }
	    else
	    {
        }
		// If neither flag is set, the collider keeps its size and nothing is shifted, though both
		// info buttons were still turned off above.
		if (m_rootSize != null)
		{
			if(start)
			{
				if(end)
				{
				}
				else
				{
					m_rootSize.size = new Vector2(cellStartWidth,cellStartHeight);
					m_StartEndOffset = 0;
					ShiftEventAllWidgetTransformPostion(new Vector2(0,m_StartEndOffset));
				}
			}
			else
			{
				if(end)
				{
					m_rootSize.size = new Vector2(cellEndWidth,cellEndHeight);
					// Centres the shorter end layout in the start-sized slot. For example, a start
					// height of 200 and an end height of 120 give 40, so every child moves down
					// 40.
					m_StartEndOffset = (cellStartHeight-cellEndHeight)/2;
					ShiftEventAllWidgetTransformPostion(new Vector2(0,m_StartEndOffset));
					m_StartEndOffset = 0;
				}
				else
				{
				}
			}
		}
	}

	public void Init(Boomlagoon.JSON.JSONObject chapterJson, int index ,int typesCount = 1)
	{
		// m_types is rebuilt with all zeros on each call and is not filled here.
		m_types = new int[typesCount];
        m_index = index;
		if(chapterJson != null) {
			string nameStr = JsonUtil.GetString(chapterJson, "name");

			// A name with no space goes to Label_main labels. With two or more tokens, the first
			// two fill name and description and the rest are dropped. For example, "Stage1 Story"
			// gives name "Stage1" and description "Story".
			string[] strArray = nameStr.Split(' ');
			if (strArray.Length == 1)
			{
				// 名前を描画する. 
				// 特殊イベントの場合、コンポーネント化している Labelでの管理であるのでそちらを使う.
				bool customLabelViewF = true;
				// Every child label named Label_main receives the text. m_name is used only when
				// no such label exists.
				UILabel[] labels = this.gameObject.GetComponentsInChildren<UILabel>();
				if(labels != null){
					foreach(UILabel l in labels){
						if(l.name == "Label_main"){
							// 自作のラベルの場合.
							customLabelViewF = false;
							l.text = strArray[0];
						}
					}
				}
				
				// 入力されていない場合は旧テキスト名を表示する.
				if(customLabelViewF){
					if (m_name != null)
						m_name.text = strArray[0];
				}
			}
	        else if(strArray.Length >= 2 )
	        {
				if (m_name != null)
	                m_name.text = strArray[0];
	            if (m_description != null)
	                m_description.text = strArray[1];
	        }
	        
			m_eventID = JsonUtil.GetString(chapterJson, "mst_event_id");  

			// The minimum and maximum seeds make the first date that parses win each comparison.
			// Later dates then widen the range.
			DateTime minStartDateTime=DateTime.MaxValue;
			DateTime maxEndDateTime=DateTime.MinValue;
			JSONValue  JsonRankidArray= chapterJson["rankings"];
			// When the rankings key yields null, no dates are read and the cell ends up with both
			// info buttons hidden unless the flags were already set.
			if(JsonRankidArray!=null)
			{
				JSONArray RankIDList = JsonRankidArray.Array as JSONArray;
				// An empty rankings array falls back to the chapter's own startdate and enddate.
				if(RankIDList.Length>0)
				{
					for (int i=0; i<RankIDList.Length; i++)
					{
						string startDateTimeStr = RankIDList[i].Obj.GetString("workstartdate");
						string endDateTimeStr = RankIDList[i].Obj.GetString("workenddate");				
						DateTime startDateTime;
						DateTime endDateTime;
						
						// A start date that does not parse is skipped and does not set isStart.
						if(ParamWatcher.CnvStrToUTC(startDateTimeStr, out startDateTime) && DateTime.Compare(startDateTime,minStartDateTime)<0)
						{
							isStart = true;
							minStartDateTime=startDateTime;
						}
						if(ParamWatcher.CnvStrToUTC(endDateTimeStr, out endDateTime ) && DateTime.Compare(endDateTime,maxEndDateTime)>0)
						{
							isEnd = true;
							maxEndDateTime = endDateTime;
						}
					}
				}
                else
                {
					string startDateTimeStr = chapterJson.GetString("startdate");
					string endDateTimeStr = chapterJson.GetString("enddate");
					DateTime startDateTime;
					DateTime endDateTime;
					
					if(ParamWatcher.CnvStrToUTC(startDateTimeStr, out startDateTime) && DateTime.Compare(startDateTime,minStartDateTime)<0)
					{
						isStart = true;
						minStartDateTime=startDateTime;
					}
					if(ParamWatcher.CnvStrToUTC(endDateTimeStr, out endDateTime ) && DateTime.Compare(endDateTime,maxEndDateTime)>0)
					{
						isEnd = true;
						maxEndDateTime = endDateTime;
					}
                }
			}
            else 
            {
            }
			// Table: started and ended gives end info; started and not ended gives start info; not
			// started and ended gives end info; not started and not ended gives neither. Start
			// date only: started gives start info, otherwise neither. End date only: ended gives
			// end info, otherwise start info.
			if(isStart)
			{
				if (isEnd)
				{
					if(minStartDateTime <= ParamWatcher.GetDateTimeUtcNow())
					{
						if(maxEndDateTime <= ParamWatcher.GetDateTimeUtcNow())
						{
							InitStartEndInfo(false,true);
						}
						else
						{
							InitStartEndInfo(true, false);
						}
					}
					else
					{
						if(maxEndDateTime <= ParamWatcher.GetDateTimeUtcNow())
						{
							InitStartEndInfo(false,true);
						}
						else
						{
							InitStartEndInfo(false, false);
						}
					}
				}
				else
				{
					
					if(minStartDateTime <= ParamWatcher.GetDateTimeUtcNow())
					{
						InitStartEndInfo(true,false);
					}
					else
					{
						InitStartEndInfo(false, false);
					}
				}
			}
			else 
			{
				if (isEnd)
				{
					
					if(maxEndDateTime <= ParamWatcher.GetDateTimeUtcNow())
					{
						InitStartEndInfo(false,true);
					}
					else
					{
						InitStartEndInfo(true, false);
					}
				}
				else
				{
					InitStartEndInfo(false, false);
				}
			}
		}
	    else if(isEnd)
		{
			InitStartEndInfo(false,true);
		}
		else
		{
			InitStartEndInfo(true, false);
		}
	}
	
	public float StartEndOffset{get { return m_StartEndOffset;} set{m_StartEndOffset=value;}}//Cell中心点から、コンテンツ開始位置までのy軸補正量

	//文字フォントを変更する処理
	public void SetLabelsFont(Font f)
	{
		UILabel[] arrayLabels = this.gameObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel l in arrayLabels){
			if(l.gameObject.GetComponent<AssetBundlesetterUILabelSetter>() != null){
				//継承しているので、モーションvoiceのパーツに当たれば除外する.
				continue;
			}
			l.trueTypeFont = f;
		}
	}
	//文字フォントを表示/非表示する処理
	public void DisplayLabelsFont(bool b)
	{
		// The cached state stops Update from walking every label on each frame. It starts true to
		// match labels enabled by default.
		if(isLabelsFont == b)return;

		isLabelsFont = b;
		UILabel[] arrayLabels = this.gameObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel l in arrayLabels){
			l.enabled = b;
		}
	}

	void Awake()
	{
		basewidget = null;
		// The first BoxCollider found on this object or its children supplies the widget used for
		// the visibility test. Without one, Update never changes the labels.
		BoxCollider boxCollider = this.gameObject.GetComponentInChildren<BoxCollider>();
		if (boxCollider != null){
			basewidget = boxCollider.gameObject.GetComponent<UIWidget>();
		}
	}
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (EventTerget != null){
			Mission_Top2 cs_p_Mission_Top = EventTerget.GetComponent<Mission_Top2>();
			if (cs_p_Mission_Top != null){
				if (!cs_p_Mission_Top.m_isLoadEnd)return;
				if (basewidget != null) {
					DisplayLabelsFont(cs_p_Mission_Top.m_ListView.panel.IsVisible(basewidget));
				}
			}
		}
	}

    public void SetNewIcon(bool newf, bool clearf)
    {
        if (m_cleared != null)
        {
            if (clearf)
            {
                m_cleared.enabled = true;
            }
            else
            {
                m_cleared.enabled = false;
            }
        }
        if (m_new != null)
        {
            // A cleared cell never shows the new mark. For example, newf true with clearf true
            // gives cleared shown and new hidden.
            if (!clearf && newf)
            {
                m_new.enabled = true;
            }
            else
            {
                m_new.enabled = false;
            }
        }
    }
    public GameObject EventTerget { get { return m_EventTerget; } set { m_EventTerget = value; } }
    void OnPrePressItem(GameObject go)
    {
    }
	void OnPressItem(GameObject go)
	{
		if (m_EventTerget != null)
			m_EventTerget.SendMessage("OnPressItem",this.gameObject);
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
    //ベースのコール
	public void OnClickMain()
	{
        // Clicks are ignored while the end-info button is active.
        if(m_buttonInfoEnd!=null)
        {
            if(m_buttonInfoEnd.activeSelf)
            {
                return ;
            }
        }
		if (m_EventTerget != null)
			m_EventTerget.SendMessage("OnClickMain",this.gameObject);
	}
	//トグルコール
	public void OnClickSub()
	{
		if (m_EventTerget != null)
			m_EventTerget.SendMessage("OnClickSub",this.gameObject);
	}
	//ランキングボタンコール
	public void OnClickRanking()
	{
		if (m_EventTerget != null)
			m_EventTerget.SendMessage("OnClickRanking",this.gameObject);
	}
    //配布ボタンコール
    public void OnClickInfo()
    {
        if (m_EventTerget != null)
            m_EventTerget.SendMessage("OnClickInfo", this.gameObject);
    }
    /// <summary>
    /// Forwards the object passed in rather than this cell.
    /// </summary>
    public void OnClickInfoSub(GameObject go)
    {
        if (m_EventTerget != null)
            m_EventTerget.SendMessage("OnClickInfoSub", go);
    }
}
