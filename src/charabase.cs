/*
 * Character list cell built on NGUI widgets wired in the inspector. It shows one mark group chosen
 * by the display type, shows or hides the info object for selection, tints a selection sprite
 * while selected or dragged, and forwards press messages to an event target through SendMessage.
 * Init sets the display type, applies it, then applies the selection status. InitWithTexture
 * assigns the icon texture first and then calls Init. Press messages are dropped while
 * m_EventEnable is false, and SetSelectedStatus(false) sets that flag.
 */
using UnityEngine;

public class charabase : MonoBehaviour {

	[System.Serializable]
	public class Mark{
		public GameObject m_root;
		public UISprite m_dere;
		public UISprite m_leader;
		public UISprite m_etc;

		~Mark()
		{
			this.m_root = null;
			this.m_dere = null;
			this.m_leader = null;
			this.m_etc = null;
		}
	}
	// Inspector Injection
	public GameObject m_info;
	public UISprite m_frame;
	public UILabel m_level;
	public UISprite[] m_elements;
	public Mark[] m_marks;
	public UITexture m_icon;
	public UITexture icon {
		get{
			return this.m_icon;
		}
		set{
			this.m_icon = value;
		}
	}
	public pInfo m_pInfo;
	public UISprite m_SerectEffectSprite;
	public GameObject m_EventTerget;
	public Color m_BaseColor = Color.white;
	public Color m_SerectColor = Color.gray;
	public Color m_DragColor = Color.red;

	private void OnDestroy(){
		this.m_info = null;
		this.m_frame = null;
		this.m_level = null;
		this.m_elements = null;
		this.m_marks = null;
		this.m_icon = null;
		this.m_pInfo = null;
		this.m_SerectEffectSprite = null;
		this.m_EventTerget = null;
	}
	/// <summary>
	/// Marks every sprite in each mark group, every element sprite and the icon dirty. Mark sprites
	/// and the icon are null-checked, but m_marks, m_elements and each element entry are not, so a
	/// null among them throws.
	/// </summary>
	public void SetDirty(){
		foreach( Mark mark in this.m_marks ){
			if (mark.m_leader != null) {
				mark.m_leader.SetDirty();
			}
			if (mark.m_dere != null) {
				mark.m_dere.SetDirty();
			}
			if (mark.m_etc != null) {
				mark.m_etc.SetDirty();
			}
		}
		foreach(UISprite s in m_elements){
			s.SetDirty();
		}
		if (icon != null) {
			icon.SetDirty();
		}
	}

	// Display Type
	public int m_dsplayType = -1;
	/// <summary>
	/// The setter applies the type at once. Code that writes m_dsplayType directly, as Init does,
	/// must call SetDsplayType itself.
	/// </summary>
	public int dsplayType {
		get {
			return this.m_dsplayType;
		}
		set
		{
			this.m_dsplayType = value;
			this.SetDsplayType();
		}
	}
	/// <summary>
	/// Counts at most one magic: 1 when the normal magic is set, otherwise 0, including for a null
	/// pi.
	/// </summary>
	private int GetMagicsCount( PersonalityInfo pi )
	{
		if (pi != null) {
			if( pi.m_normalMagic != null ){
				return 1;
			}
			return 0;
		}
		return 0;
	}
	/// <summary>
	/// Any index below 1, including negative ones, returns the normal magic. Larger indexes, a
	/// missing normal magic or a null pi all give null.
	/// </summary>
	private PersonalityInfo.Magic GetMagicsItem( PersonalityInfo pi ,int index )
	{
		if (pi != null) {
			if (pi.m_normalMagic != null) {
				if(index < 1) {
					return pi.m_normalMagic;
				} else {
					return null;
				}
			} else {
				return null;
			}
		} else {
			return null;
		}
	}
	/// <summary>
	/// Blanks each element sprite name. A null array leaves everything unchanged.
	/// </summary>
	public void ClearElementType()
	{
		if( m_elements != null )
		{
			for (int i = 0; i < m_elements.Length; ++i) {
				m_elements [i].spriteName = string.Empty;
			}
		}
	}
	public static int GetElementType( string cname, int index )
	{
		return -1;
	}
	private void SetDsplayType()
	{
		// For example, with three marks and type 1, roots 0 and 2 are hidden and root 1 is shown.
		// A type that is negative or at least the mark count hides them all.
		for (int i = 0; i < m_marks.Length; i++) {
			if(this.m_dsplayType == i ){
				m_marks[i].m_root.SetActive(true);
			} else {
				//非表示
				m_marks[i].m_root.SetActive(false);
			}
		}
	}
	private void Awake()
	{
		// Replaces any pInfo set in the inspector with a fresh empty instance.
		m_pInfo = new pInfo();
	}
	// Use this for initialization
	private void Start () {
		this.SetDsplayType();
	}
	
	// Update is called once per frame
	private void Update () {
	}
	public void Init( Boomlagoon.JSON.JSONValue charasJson, string charNameID, bool select, int type )
	{
		this.m_dsplayType = type;
		this.SetDsplayType();
		this.SetSelectedStatus(select);
	}
	// Use this for initialization
	public void InitWithTexture( Boomlagoon.JSON.JSONValue charasJson, string charNameID, bool select, int type ,Texture tx ){
		// Sets the texture before Init runs. icon must already be assigned, or this line throws.
		icon.mainTexture = tx;
		this.Init(charasJson , charNameID , select , type);
	}
	/// <summary>
	/// Searches this object and its children for the first UIDragScrollViewEx on every access. It
	/// returns null when none is found, and the setter then does nothing.
	/// </summary>
	public UIScrollView nguisv{
		get{
			var ds = (UIDragScrollViewEx)this.gameObject.GetComponentInChildren(typeof(UIDragScrollViewEx));
			if( ds != null ){
				return ds.scrollView;
			}
			return null;
		}
		set{
			var ds = (UIDragScrollViewEx)this.gameObject.GetComponentInChildren(typeof(UIDragScrollViewEx));
			if( ds != null ){
				ds.scrollView = value;
			}
		}
	}


	private bool m_EventEnable = true;
	private bool m_SelectedStatus = true;

	public GameObject EventTerget{
		get{
			return m_EventTerget;
		}
		set{
			m_EventTerget = value;
		}
	}
	public bool EventEnable {
		get{
			return m_EventEnable;
		}
		set{
			m_EventEnable = value;
		}
	}

	private bool isLongPress = false;
	/// <summary>
	/// Each forwarding handler passes this cell's own gameObject, not the incoming go, to a target
	/// method of the same name.
	/// </summary>
	private void OnPrePressItem(GameObject go){
		if (!m_EventEnable)
			return;

		if (m_EventTerget != null) {
			m_EventTerget.SendMessage ("OnPrePressItem", gameObject);
		}
	}
	private void OnPressItem(GameObject go){ // NGUI - Slider から送られてくる
		if (!m_EventEnable)
			return;

		if( m_EventTerget != null ){
			m_EventTerget.SendMessage( "OnPressItem" , gameObject );
		}
	}
	private void OnReleaseItem(GameObject go){
		if (!m_EventEnable)
			return;

		if( m_EventTerget != null ){
			m_EventTerget.SendMessage( "OnReleaseItem" , gameObject );
		}
	}
	private void OnLongPressItem(GameObject go){
		if (!m_EventEnable)
			return;
		if (isLongPress)
			return;
		if( m_EventTerget != null ){
			m_EventTerget.SendMessage( "OnLongPressItem" , gameObject );
		}
	}
	private void OnLongReleaseItem(GameObject go){
		if (!m_EventEnable)
			return;

		isLongPress = false;
		if( m_EventTerget != null ){
			m_EventTerget.SendMessage( "OnLongReleaseItem" , gameObject );
		}
	}
	private void OnDragPressItem(GameObject go){
		if (!m_EventEnable)
			return;

		if( m_EventTerget != null ){
			m_EventTerget.SendMessage( "OnDragPressItem" , gameObject );
		}
	}
	public bool SelectedStatus{
		get{
			return m_SelectedStatus;
		}
		set{
			m_SelectedStatus = value;
		}
	}
	/// <summary>
	/// Reads and writes the selection sprite's color. Without that sprite, the getter returns white
	/// and the setter does nothing.
	/// </summary>
	public Color BaseColor {
		get {
			if (m_SerectEffectSprite != null) {
				return m_SerectEffectSprite.color;
			} else {
				return Color.white;
			}
		}
		set{
			if (m_SerectEffectSprite != null) {
				m_SerectEffectSprite.color = value;
			}
		}
	}
	/// <summary>
	/// Changes the selection flag and info visibility but leaves event forwarding as it is.
	/// </summary>
	public void SetSelectedStatusWithoutEvent( bool sw ){

		m_SelectedStatus = sw;
		m_info.SetActive (sw);
	}
	/// <summary>
	/// Also switches event forwarding, so deselecting stops every press message from reaching the
	/// target.
	/// </summary>
	public void SetSelectedStatus( bool sw ){

		m_EventEnable = sw;
		m_SelectedStatus = sw;
		m_info.SetActive (sw);
	}

	/// <summary>
	/// Holds the color saved before a tint and restored on false. It is shared by drag and select.
	/// For example, from white, SetSelectStatus(true) saves white and tints gray; then
	/// SetDragSelectedStatus(true) saves gray and tints red; then SetDragSelectedStatus(false)
	/// restores gray.
	/// </summary>
	Color m_BaseColorSelecting;
	public void SetDragSelectedStatus( bool sw ){
		if (sw) {
			if (m_SerectEffectSprite != null) {
				m_BaseColorSelecting = m_SerectEffectSprite.color;
				m_SerectEffectSprite.color = m_DragColor;
			}
		} else {
			if (m_SerectEffectSprite != null) {
				m_SerectEffectSprite.color = m_BaseColorSelecting;
			}
		}
	}
	public void SetSelectStatus( bool sw ){
		if (sw) {
			if (m_SerectEffectSprite != null) {
				m_BaseColorSelecting = m_SerectEffectSprite.color;
				m_SerectEffectSprite.color = m_SerectColor;
			}
		} else {
			if (m_SerectEffectSprite != null) {
				m_SerectEffectSprite.color = m_BaseColorSelecting;
			}
		}
	}


	/// <summary>
	/// Plain data holder created in Awake. Nothing in this class reads its fields.
	/// </summary>
	public class pInfo {
		public string pname;
		public string cname;
		public int plv;
		public int clv;
		public int dpoint;
		public bool leader;
		public int pexp;
		public int cexp;
		public int No;
	}
}
