/*
 * Snaps a scroll view so a chosen child lands on a reference point, the middle of the first item
 * slot as computed by GetPanelCenter. Recenter runs on enable and after each drag: it picks the
 * child nearest that point, shifted by drag momentum, and CenterOn springs the panel onto it.
 * MakeActiveChildList then RemakeActiveChildList can build sorted active and inactive index lists.
 * Paging, GetPagePostion and the child getters use those lists when they exist and plain child
 * order otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICenterOnChildEx : MonoBehaviour {
	public float springStrength = 8f;
	public bool isHorizontal = true;
	/// <summary>
	/// Items that fit in the panel; it is the paging step and the slot size for GetPanelCenter,
	/// rounded with +0.5 where a whole count is needed.
	/// </summary>
	public float itemCountInPanel;
	public SpringPanel.OnFinished onFinished;

	[System.Serializable]
	public class TransformWithIndex {
		public Transform t;
		public int i;

		public TransformWithIndex() {
			t = null;
			i = 0;
		}
	}
	private UIScrollView mDrag;
	private GameObject mCenteredObject;
	public List<TransformWithIndex> m_ActiveChildListOrg;
	/// <summary>
	/// Entries here and in m_InactiveChildList are positions in m_ActiveChildListOrg, so a child is
	/// reached as transform.GetChild(m_ActiveChildListOrg[list[k]].i).
	/// </summary>
	public List<int> m_ActiveChildList;
	public List<int> m_InactiveChildList;
	/// <summary>
	/// When both target and function name are set, CenterOn sends that message with the centered
	/// child's GameObject as soon as the spring starts, not when it ends.
	/// </summary>
	public GameObject RecenterFinishedCallbackTarget = null;
	public string RecenterFinishedCallbackFunction = null;
	public int m_pageIndex = 0;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Awake() {
		m_ActiveChildListOrg = null;
		m_ActiveChildList = null;
		m_InactiveChildList = null;
	}

	void OnDestroy() {
		if(m_ActiveChildListOrg != null) {
			m_ActiveChildListOrg.Clear();
			m_ActiveChildListOrg = null;
		}
		if(m_ActiveChildList != null) {
			m_ActiveChildList.Clear();
			m_ActiveChildList = null;
		}
		if(m_InactiveChildList != null) {
			m_InactiveChildList.Clear();
			m_InactiveChildList = null;
		}
	}

	/// <summary>
	/// Must run before RemakeActiveChildList, which reads m_ActiveChildListOrg without a null
	/// check; each entry's i is the child's sibling index at this call.
	/// </summary>
	public void MakeActiveChildList() {
		if(m_ActiveChildListOrg != null) {
			m_ActiveChildListOrg.Clear();
			m_ActiveChildListOrg = null;
		}
		m_ActiveChildListOrg = new List<TransformWithIndex>();
		for(int i = 0, imax = transform.childCount; i < imax; ++i) {
			TransformWithIndex ti = new TransformWithIndex();
			ti.t = transform.GetChild(i);
			ti.i = i;
			m_ActiveChildListOrg.Add(ti);
		}
	}

	protected static int SortProc(TransformWithIndex a, TransformWithIndex b) {
		return CardSort.SortProc(a.t, b.t);
	}
	
	public void RemakeActiveChildList() {
		int i,imax;
		
		imax = m_ActiveChildListOrg.Count;
		List<TransformWithIndex> newlistorg = new List<TransformWithIndex>();
		for(i = 0; i < imax; ++i) {
			TransformWithIndex ti = new TransformWithIndex();
			ti.t = m_ActiveChildListOrg[i].t;
			ti.i = m_ActiveChildListOrg[i].i;
			newlistorg.Add(ti);
		}
		
		//list順番入れ替え
		newlistorg.Sort(SortProc);
		
		//アクティブ状態を拾える形に再整理
		if(m_ActiveChildList != null) {
			m_ActiveChildList.Clear();
			m_ActiveChildList = null;
		}
		if(m_InactiveChildList != null) {
			m_InactiveChildList.Clear();
			m_InactiveChildList = null;
		}
		m_ActiveChildList = new List<int>();
		m_InactiveChildList = new List<int>();
		
		// Splits by activeSelf while keeping the sorted order; e.g. sorted entries with i 3, 0, 2
		// where child 0 is inactive give the active list {3, 2} and the inactive list {0}.
		for(i = 0; i < newlistorg.Count; ++i) {
			if (newlistorg[i].t.gameObject.activeSelf)
				m_ActiveChildList.Add(newlistorg[i].i);
			else
				m_InactiveChildList.Add(newlistorg[i].i);
		}
	}

	/// <summary>
	/// Without the lists, both this and InactiveChildCount report transform.childCount.
	/// </summary>
	public int ActiveChildCount() {
		int icnt = 0;
		if(m_ActiveChildList != null) {
			icnt = m_ActiveChildList.Count;
		} else {
			icnt = transform.childCount;
		}
		return icnt;
	}

	public int InactiveChildCount() {
		int icnt = 0;
		if(m_InactiveChildList != null) {
			icnt = m_InactiveChildList.Count;
		} else {
			icnt = transform.childCount;
		}
		return icnt;
	}

	/// <summary>
	/// Highest list position a page may start at; e.g. 10 active items with itemCountInPanel 4 give
	/// 10 - (int)4.5 = 6, and the result is zero or negative when every item fits on one page.
	/// </summary>
	public int GetCenteringItemIndexMax() {
		if(m_ActiveChildList != null) {
			return (m_ActiveChildList.Count - (int)(itemCountInPanel + 0.5f));
		} else {
			return (transform.childCount - (int)(itemCountInPanel + 0.5f));
		}
	}

	void OnEnable() { Recenter(); }

	void OnDragFinished () { if (enabled) Recenter(); }

	/// <summary>
	/// Finds the scroll view on first use and disables this component if no parent has one. It also
	/// replaces the onDragFinished callbacks of the scroll view and its scroll bars, so every
	/// finished drag snaps again.
	/// </summary>
	public void Recenter()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIScrollView>(gameObject);

			if (mDrag == null)
			{
				enabled = false;
				return;
			}
			mDrag.onDragFinished = OnDragFinished;

			if (mDrag.horizontalScrollBar != null)
				mDrag.horizontalScrollBar.onDragFinished = OnDragFinished;

			if (mDrag.verticalScrollBar != null)
				mDrag.verticalScrollBar.onDragFinished = OnDragFinished;
		}

		if (mDrag.panel == null) return;

		// Calculate the panel's center in world coordinates
		Vector3 panelCenter = GetPanelCenter();
		
		// Offset this value by the momentum
		Vector3 pickingPoint = panelCenter - mDrag.currentMomentum * (mDrag.momentumAmount * 0.1f);
		// Momentum is cleared so the scroll view stops coasting while the spring takes over.
		mDrag.currentMomentum = Vector3.zero;
		
		float min = float.MaxValue;
		Transform closest = null;
		Transform trans = transform;
		
		// Clip range edges work differently
		if (trans.childCount <= (int)itemCountInPanel)
		{
			// When all children fit in one panel, the first child is the only candidate, so the
			// view snaps back to the start.
			if (trans.childCount > 0)
			{
				Transform t = trans.GetChild(0);
				float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);

				if (sqrDist < min)
				{
					min = sqrDist;
					closest = t;
				}
			}
		}
		else
		{
			// Skips the last (int)(itemCountInPanel - 0.5) candidates: with 10 children and
			// itemCountInPanel 4 that is 3, so positions 0 to 6 are tested.
			if(m_ActiveChildList != null) {
				//最後のアイテムが黒い領域をはみ出さないので*最後から4個の黒い部分をのぞいている*
				for (int i = 0, imax = ActiveChildCount() - (int)(itemCountInPanel -0.5f); i < imax; ++i)
				{
					Transform t = trans.GetChild(m_ActiveChildListOrg[m_ActiveChildList[i]].i);
					float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
					
					if (sqrDist < min)
					{
						min = sqrDist;
						closest = t;
					}
				}
			} else {
				//最後のアイテムが黒い領域をはみ出さないので*最後から4個の黒い部分をのぞいている*
				for (int i = 0, imax = trans.childCount - (int)(itemCountInPanel -0.5f); i < imax; ++i)
				{
					Transform t = trans.GetChild(i);
					float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
					
					if (sqrDist < min)
					{
						min = sqrDist;
						closest = t;
					}
				}
			}
		}
		
		// Center the object on the closest panel's center
		CenterOn(closest, panelCenter);
	}

	/// <summary>
	/// Converts the child and the reference point into panel space and springs the panel back by
	/// their difference, bringing the child onto the point; without a target, scroll view or panel,
	/// it clears centeredObject instead.
	/// </summary>
	void CenterOn(Transform target, Vector3 panelCenter)
	{
		if (target != null && mDrag != null && mDrag.panel != null)
		{
			Transform panelTrans = mDrag.panel.cachedTransform;
			mCenteredObject = target.gameObject;
			
			// Figure out the difference between the chosen child and the panel's center in local coordinates
			Vector3 cp = panelTrans.InverseTransformPoint(target.position);
			Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
			Vector3 localOffset = cp - cc;
			
			// No offset along an axis the scroll view can't move on
			if (!mDrag.canMoveHorizontally) localOffset.x = 0f;
			
			if (!mDrag.canMoveVertically) localOffset.y = 0f;
			
			// Spring the panel to this calculated position
			localOffset.z = 0.0f;
			SpringPanel.Begin(mDrag.panel.cachedGameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;

			if(RecenterFinishedCallbackTarget != null && RecenterFinishedCallbackFunction != null) {
				RecenterFinishedCallbackTarget.SendMessage(RecenterFinishedCallbackFunction, target.gameObject);
			}
		}
		else mCenteredObject = null;
	}

	// Calculate the panel's center in world coordinates
	public Vector3 GetPanelCenter() {
		// The point sits half a slot in from the panel's start edge; horizontally, a 400-wide
		// panel with itemCountInPanel 4 puts it 400 * 0.5 / 4 = 50 right of corners[0].
		Vector3[] corners = mDrag.panel.worldCorners;
		float OfsetX;
		Vector3 vc;
		if(isHorizontal) {
			OfsetX = (corners[2].x - corners[0].x) * (0.5f / itemCountInPanel);
			vc = corners[0] + new Vector3(OfsetX,0,0);
		} else {
			// With NGUI's corner order (bottom-left, top-left, top-right, bottom-right),
			// corners[3].y - corners[1].y is minus the height, so the point moves down from the
			// top; a UIGrid's maxPerLine is subtracted, e.g. height 600, 8 items and maxPerLine 2
			// give -600 * 0.5 / 6 = -50.
			int cellLines = 0;
			UIGrid uigrid = gameObject.GetComponent("UIGrid") as UIGrid;
			//調整　grid一列の場合はcellLines一つ分あける（ちょっとハードコードだけどきっとよく使うってのをきめうちで）
			if(uigrid != null) {
				cellLines = uigrid.maxPerLine; //1列の要素数
			}
			OfsetX = (corners[3].y - corners[1].y) * (0.5f / (itemCountInPanel - cellLines));
			vc = corners[1] + new Vector3(0, OfsetX, 0);
		}
		return vc;
	}

	/// <summary>
	/// Reads mDrag unguarded, so a Recenter must already have found the scroll view.
	/// </summary>
	public Vector3 GetLocalOffset(Transform target) {
		Transform panelTrans = mDrag.panel.cachedTransform;
		Vector3 cp = panelTrans.InverseTransformPoint(target.position);
		Vector3 cc = panelTrans.InverseTransformPoint(GetPanelCenter());
		Vector3 localOffset = cp - cc;
		return localOffset;
	}
	
	public void CenterOn(Transform target) {
		if(mDrag != null && mDrag.panel != null) {
			CenterOn(target, GetPanelCenter());
		}
	}

	/// <summary>
	/// Goes to the first entry of m_ActiveChildList when built, else to child 0.
	/// </summary>
	public void Page1st() {
		if (ActiveChildCount() <= 0)
			return;

		int index;
		if(m_ActiveChildList != null) {
			index = m_ActiveChildListOrg[m_ActiveChildList[0]].i;
		} else {
			index = 0;
		}
		CenterOn(transform.GetChild(index));
	}

	public int pageIndex {
		get {
			if(m_ActiveChildList != null) {
				return m_pageIndex;
			} else {
				return m_pageIndex;
			}
		}
	}

	/// <summary>
	/// An index past the end of the active list falls through to a raw child index.
	/// </summary>
	public GameObject GetChildGameObject(int index) {
		if(m_ActiveChildList != null && m_ActiveChildList.Count > index) {
			return transform.GetChild(m_ActiveChildListOrg[m_ActiveChildList[index]].i).gameObject;
		} else {
			return transform.GetChild(index).gameObject;
		}
	}
	
	public GameObject GetInactiveChildGameObject(int index) {
		if(m_InactiveChildList != null) {
			return transform.GetChild(m_ActiveChildListOrg[m_InactiveChildList[index]].i).gameObject;
		} else {
			return transform.GetChild(index).gameObject;
		}
	}

	//戻り値　次のページがあるか、がtrue
	public bool PageNext(int offset = 0) {
		// The page start is centeredObject's list position, or 0 if it is not found; the step adds
		// (int)itemCountInPanel plus offset and clamps at GetCenteringItemIndexMax, returning true
		// when clamped. E.g. 10 items, 4 per panel, centered at 4: 4 + 4 = 8 is at least 6, so
		// position 6 is centered and true returned.
		if (ActiveChildCount() <= 0)
			return false;
		
		bool lastpage = false;
		if (mDrag != null && mDrag.panel != null) {
			// Calculate the panel's center in world coordinates
			Vector3 panelCenter = GetPanelCenter();
			m_pageIndex = 0;
			if(m_ActiveChildList != null) {
				for (int i = 0, imax = m_ActiveChildList.Count; i < imax; ++i) {
					if (transform.GetChild(m_ActiveChildListOrg[m_ActiveChildList[i]].i).gameObject == centeredObject) {
						m_pageIndex = i;
						break;
					}
				}
				m_pageIndex += (int)itemCountInPanel;
				m_pageIndex += offset;
				// If the maximum is negative, m_pageIndex is held at the first item.
				if (m_pageIndex >= GetCenteringItemIndexMax()) {
					m_pageIndex = Mathf.Max(0, GetCenteringItemIndexMax());
					lastpage = true;
				}
				CenterOn(transform.GetChild(m_ActiveChildListOrg[m_ActiveChildList[m_pageIndex]].i), panelCenter);
			} else {
				for (int i = 0, imax = transform.childCount; i < imax; ++i) {
					if (transform.GetChild(i).gameObject == centeredObject) {
						m_pageIndex = i;
						break;
					}
				}
				m_pageIndex += (int)itemCountInPanel;
				m_pageIndex += offset;
				if (m_pageIndex >= GetCenteringItemIndexMax()) {
					m_pageIndex = Mathf.Max(0, GetCenteringItemIndexMax());
					lastpage = true;
				}
				CenterOn(transform.GetChild(m_pageIndex), panelCenter);
			}
		}
		
		return lastpage;
	}
	
	//戻り値　前ページがあるか、がtrue
	public bool PageBack(int offset = 0) {
		// Mirrors PageNext downward: a result at or below 0 clamps to position 0 and returns true;
		// e.g. centered at 6 with 4 per panel gives 2 and returns false.
		if (ActiveChildCount() <= 0)
			return false;
		
		bool firstpage = false;
		if (mDrag != null && mDrag.panel != null) {
			// Calculate the panel's center in world coordinates
			Vector3 panelCenter = GetPanelCenter();
			
			m_pageIndex = 0;
			if(m_ActiveChildList != null) {
				for (int i = 0, imax = m_ActiveChildList.Count; i < imax; ++i) {
					if (transform.GetChild(m_ActiveChildListOrg[m_ActiveChildList[i]].i).gameObject == centeredObject) {
						m_pageIndex = i;
						break;
					}
				}
				m_pageIndex -= (int)itemCountInPanel;
				m_pageIndex -= offset;
				if (m_pageIndex <= 0) {
					m_pageIndex = 0;
					firstpage = true;
				}
				CenterOn(transform.GetChild(m_ActiveChildListOrg[m_ActiveChildList[m_pageIndex]].i), panelCenter);
			} else {
				for (int i = 0, imax = transform.childCount; i < imax; ++i) {
					if (transform.GetChild(i).gameObject == centeredObject) {
						m_pageIndex = i;
						break;
					}
				}
				m_pageIndex -= (int)itemCountInPanel;
				m_pageIndex -= offset;
				if (m_pageIndex <= 0) {
					m_pageIndex = 0;
					firstpage = true;
				}
				CenterOn(transform.GetChild(m_pageIndex), panelCenter);
			}
		}
		
		return firstpage;
	}

	//現在のページ状態を返す　1なら次ページある　0なら前後ページ　-1なら前ページある　-2は一ページだけののページ
	public int GetPagePostion() {
		// Recomputes m_pageIndex from centeredObject, then returns -2 when
		// GetCenteringItemIndexMax is at most 0, 1 at or past it, -1 at position 0, and 0
		// otherwise; the -2 test comes first, so a one-page list never gives -1.
		m_pageIndex = 0;
		if(m_ActiveChildList != null) {
			for (int i = 0, imax = m_ActiveChildList.Count; i < imax; ++i) {
				if (transform.GetChild(m_ActiveChildListOrg[m_ActiveChildList[i]].i).gameObject == centeredObject) {
					m_pageIndex = i;
					break;
				}
			}
			int min = GetCenteringItemIndexMax();
			if(min <= 0)
				return -2; //ひとページのみ表示
			if(m_pageIndex >= min)
				return 1;
			if(m_pageIndex <= 0)
				return -1;
		} else {
			for (int i = 0, imax = transform.childCount; i < imax; ++i) {
				if (transform.GetChild(i).gameObject == centeredObject) {
					m_pageIndex = i;
					break;
				}
			}
			int min = GetCenteringItemIndexMax();
			if(min <= 0) {
				return -2; //ひとページのみ表示
			} else if(m_pageIndex >= min) {
				return 1;
			} else if(m_pageIndex <= 0) {
				return -1;
			}
		}
		return 0;
	}

	public int GetItemCountOnPage() {
		return (int)(itemCountInPanel + 0.5f);
	}
}
