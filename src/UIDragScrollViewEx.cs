/*
 * Forwards press, drag and scroll from a list item to its parent UIScrollView, and also detects
 * long presses and drag presses, reporting item events to m_MessageTarget by SendMessage. Update
 * turns a held press into OnLongPressItem after longPressTime seconds, or into OnDragPressItem
 * once the touch moves dragDistance in world space. While either is active, drags move
 * m_DragTarget under the finger instead of scrolling. OnPress picks the release message and resets
 * the press flags; EventEnable mutes messages and m_scrollViewEnable stops forwarding.
 */
using UnityEngine;

public class UIDragScrollViewEx : MonoBehaviour {
	/// <summary>
	/// Scroll view that will be dragged by the script.
	/// </summary>

	public UIScrollView scrollView;
	/// <summary>
	/// A negative value turns long-press detection off.
	/// </summary>
	public float longPressTime = .5f;
	/// <summary>
	/// Per-axis world-space thresholds for a drag press; a zero axis is ignored, and a zero vector
	/// turns detection off.
	/// </summary>
	public Vector2 dragDistance = Vector2.zero;
	private bool isClick = false;
	private bool isClickCancelByDrag = false;
	public bool isClickDragReset = false;
	private float pressStartTime;
	private bool isLongPress = false;
	private bool isDragPress = false;

	[HideInInspector][SerializeField] UIScrollView draggablePanel;

	public GameObject m_MessageTarget = null;
	public GameObject m_DragTarget = null;
	/// <summary>
	/// Scales the touch's world position per axis when moving m_DragTarget; a zero or negative axis
	/// keeps the press-time coordinate.
	/// </summary>
	private Vector2 m_DragTargetMoveDimension = Vector2.one;
	public Vector2 DragTargetMoveDimension
	{
		get
		{
			return m_DragTargetMoveDimension;
		}
		set
		{
			m_DragTargetMoveDimension = value;
		}
	}

	public bool m_scrollViewEnable = true;
	private bool m_EventEnable = true;
	private Vector2 dragObjectStartPostion = Vector2.zero;
	private Vector2 pressStartPostionmousePoint;

	/// <summary>
	/// Touch count seen at the start of a press; 0 means none is being counted.
	/// </summary>
	private int touchNO = 0;

	//PVP時に選手の攻撃力とかコスト見れなくなるから追加
	public GameObject DragTarget
	{
		get
		{
			return m_DragTarget;
		}
		set
		{
			m_DragTarget = value;
		}
	}

	/// <summary>
	/// Cache the transform.
	/// </summary>

	Transform mTrans;
	UIScrollView mScroll;
	bool mAutoFind = false;

	/// <summary>
	/// Automatically find the scroll view if possible.
	/// </summary>

	void OnEnable()
	{
		mTrans = transform;

		// Auto-upgrade
		if (scrollView == null && draggablePanel != null)
		{
			scrollView = draggablePanel;
			draggablePanel = null;
		}

		if (mAutoFind || mScroll == null) FindScrollView();
		isClick = false;
	}

	/// <summary>
	/// Find the most appropriate scroll view to work with.
	/// </summary>

	void FindScrollView ()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(mTrans);
		if (scrollView == null)
		{
			scrollView = sv;
			mAutoFind = true;
		}
		else if (scrollView == sv)
		{
			mAutoFind = true;
		}
		mScroll = scrollView;
	}

	/// <summary>
	/// Find the scroll view if we don't have one already.
	/// </summary>

	void Start () 
	{
 		FindScrollView();
 	}

	public bool EventEnable
	{
		get
		{
			return m_EventEnable;
		}
		set
		{
			m_EventEnable = value;
		}
	}

	void Update() {
		if(longPressTime >= 0) {
			// Fires once per press, and not after a drag has cancelled the click.
			if(isClick && isLongPress == false && isClickCancelByDrag == false && (Time.time - pressStartTime) > longPressTime) {
				isLongPress = true;
				
				if(m_EventEnable && m_MessageTarget != null) {
					m_MessageTarget.SendMessage("OnLongPressItem", this.gameObject);

					// The drag target returns to its press-time position; a stored position of
					// exactly zero counts as none.
					if((dragObjectStartPostion != Vector2.zero) && (m_DragTarget != null)) {
						m_DragTarget.transform.position = new Vector2(dragObjectStartPostion.x, dragObjectStartPostion.y); //ドラッグ位置を戻す
					}
				}
			}
		}

		if(dragDistance != Vector2.zero) {
			if(isDragPress == false && isClick) {
				//たくさんのディスタンスの格納してくと多すぎてEXCEPTIONがあったので、自作で距離を計算するようにした
				Vector2 nowPoint = UICamera.lastTouchPosition;
				// Movement is measured per axis between the press start and the latest touch, both
				// in world space; e.g. dragDistance (0, 0.2) fires only once vertical movement
				// reaches 0.2 world units.
				Vector2 startingPoint_w = UICamera.currentCamera.ScreenToWorldPoint(pressStartPostionmousePoint);
				Vector2 draggingPoint_w = UICamera.currentCamera.ScreenToWorldPoint(nowPoint);
				float distanceX;
				if(dragDistance.x > 0) {
					Vector2 point = new Vector2(draggingPoint_w.x, startingPoint_w.y);
					distanceX = Vector3.Distance(point, startingPoint_w);
					if(distanceX < dragDistance.x)
						distanceX = -1;
				} else {
					distanceX = -1;
				}
				float distanceY;
				if(dragDistance.y > 0) {
					Vector2 point = new Vector2(startingPoint_w.x, draggingPoint_w.y);
					distanceY = Vector3.Distance(point, startingPoint_w);
					if(distanceY < dragDistance.y)
						distanceY = -1;
				} else {
					distanceY = -1;
				}
				if(distanceX >= 0 || distanceY >= 0) {
					isDragPress = true;
					if(m_EventEnable && m_MessageTarget != null) {
						m_MessageTarget.SendMessage("OnDragPressItem", this.gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Create a plane on which we will be performing the dragging.
	/// </summary>

	void OnPress (bool pressed)
	{
		if (mAutoFind && mScroll != scrollView)
		{
			mScroll = scrollView;
			mAutoFind = false;
		}
		
		if (scrollView && enabled && NGUITools.GetActive(gameObject))
		{
			// The scroll view only sees press-downs while no long press or drag press is active, so
			// the item's own drag does not scroll the list. Releases always reach it.
			if(!pressed || (isLongPress == false && isDragPress == false)) {
				if(m_scrollViewEnable) {
					scrollView.Press(pressed);
				}

				if (!pressed && mAutoFind) {
					scrollView = NGUITools.FindInParents<UIScrollView>(mTrans);
				}
			}

			if (pressed) {
				// Tracking starts only when exactly one touch is down at the first press;
				// Input.touchCount is 0 for mouse input, so mouse presses return here without
				// setting press state.
				if(touchNO == 0) {
					touchNO = Input.touchCount;
				}
				if(touchNO != 1) {
					return;
				}
				isClick = true;
				pressStartTime = Time.time;
				pressStartPostionmousePoint = UICamera.lastTouchPosition;
				if(m_DragTarget != null) {
					dragObjectStartPostion = m_DragTarget.transform.position;
				} else {
					dragObjectStartPostion = Vector3.zero;
				}
				if(m_EventEnable && m_MessageTarget != null) {
					m_MessageTarget.SendMessage("OnPrePressItem", this.gameObject);
				}
			} else {
				touchNO = 0;
				// Release message: OnLongReleaseItem after a long or drag press, OnReleaseItem
				// after a drag-cancelled click, otherwise OnPressItem when isClickDragReset is set
				// and OnReleaseItem when not.
				if(isLongPress || isDragPress) {
					if(m_EventEnable && m_MessageTarget != null) {
						m_MessageTarget.SendMessage("OnLongReleaseItem", this.gameObject);
					}
				} else if (isClickCancelByDrag) {
					if(m_EventEnable && m_MessageTarget != null) {
						m_MessageTarget.SendMessage("OnReleaseItem", this.gameObject);
					}
				} else {
					if(isClickDragReset) {
						if(m_EventEnable && m_MessageTarget != null) {
							m_MessageTarget.SendMessage("OnPressItem", this.gameObject);
						}
					} else if(m_EventEnable && m_MessageTarget != null) {
						m_MessageTarget.SendMessage("OnReleaseItem", this.gameObject);
					}
				}
				isClick = false;
				isLongPress = false;
				isDragPress = false;
				isClickCancelByDrag = false;
			}
		}
	}

	/// <summary>
	/// Drag the object along the plane.
	/// </summary>

	void OnDrag (Vector2 delta)
	{
		if(isLongPress == false && isDragPress == false) {
			if(m_scrollViewEnable) {
				if (scrollView && NGUITools.GetActive(this)) {
					scrollView.Drag();
				}
			}
		} else {
			// During a long or drag press the target follows the touch; e.g. dimension (1, 0)
			// moves it along x only, keeping its press-time y.
			if(m_DragTarget != null) {
				Vector3 mousePoint = UICamera.lastTouchPosition;
				Vector3 worldPoint = UICamera.currentCamera.ScreenToWorldPoint(mousePoint);

				float newx;
				if(m_DragTargetMoveDimension.x > 0)
				{
					newx = worldPoint.x * m_DragTargetMoveDimension.x;
				}
				else
				{
					newx = dragObjectStartPostion.x;
				}
				float newy;
				if(m_DragTargetMoveDimension.y > 0)
				{
					newy = worldPoint.y * m_DragTargetMoveDimension.y;
				}
				else
				{
					newy = dragObjectStartPostion.y;
				}

				worldPoint = new Vector2(newx, newy);
				m_DragTarget.transform.position = new Vector2(worldPoint.x, worldPoint.y);
			}
		}

		// With isClickDragReset set, any drag cancels the click, which blocks the long press and
		// turns the release into OnReleaseItem.
		if(isClickDragReset) {
			isClickCancelByDrag = true;
		}
	}

	/// <summary>
	/// Forward the scroll event to the parent scroll view.
	/// </summary>

	void OnScroll (float delta)
	{
		if(isLongPress == false && isDragPress == false) {
			if(m_scrollViewEnable) {
				if (scrollView && NGUITools.GetActive(this)) {
					scrollView.Scroll(delta);
				}
			}
		}
	}

	/// <summary>
	/// Clears the long and drag press flags so drags and scrolls reach the scroll view again; if
	/// the press is still held, later Update calls can raise either press again.
	/// </summary>
	public void resetLong()
	{
		isLongPress = false;
		isDragPress = false;
	}
}
