/*
 * Shows a scrollable list window whose cells are clones of one prefab under an NGUI grid, animates
 * it in and out, and records what the user picked. Init creates the cells and fires a completion
 * callback; callers then reach each cell through GetListItem to fill it. DisplayOn and DisplayOff
 * reposition the grid, play every child TweenCtrl and report phase 1 and phase 2 to a callback.
 * The click handlers set m_selectItem and m_isSelectted, which callers read; s_inst keeps the
 * first instance that woke.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class window_list_title : MonoBehaviour {

	// ListSelectWindow内フィールド
	public GameObject m_ListCellPrefab = null;
	public UIScrollView m_ListView = null;
	public UIGrid 	m_ListGrid = null;
	public GameObject m_selectItem = null;
	public bool m_isSelectted = false;

	bool isRepositionEnd = false;

	// シングルトンインスタンス
	public static window_list_title s_inst = null;

	void OnDestroy() {
		m_ListCellPrefab = null;
		m_ListView = null;
		m_ListGrid = null;
		m_selectItem = null;
	}

	void Awake(){
		if(s_inst == null){
			s_inst = (window_list_title)this;
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	// 初期化状態問い合わせ
	public bool isInit(){
		// True once at least one cell sits under the grid, so it turns true during the Init call
		// itself.
		return m_ListGrid.transform.childCount>0;
	}

	// リストセル作成
	IEnumerator _Init(int itemCount, Action _act){
		if(m_ListCellPrefab!=null){
			// リストセルの作成
			for(int i=0; i<itemCount; ++i){
				GameObject ItemCell = (GameObject)GameObject.Instantiate(m_ListCellPrefab, new Vector3(0,0,0), Quaternion.identity);
				ItemCell.transform.parent = m_ListGrid.transform;
				ItemCell.transform.localScale = Vector3.one;
				ItemCell.transform.localPosition = Vector3.zero;
			}
		}
		if(_act!=null){
			_act();	// 完了アクション
		}
		yield return true;
	}
	public void Init(int itemCount, Action _act){
		StartCoroutine(_Init(itemCount, _act));
	}

	// 更新の終了
	void OnReposition(){
		isRepositionEnd = true;
	}
	// リストセルを表示する（_act(1):表示開始直前, _act(2):表示完了直後）
	IEnumerator _Display(int n, Action<int> _act){
		m_ListView.ResetPosition();
		isRepositionEnd = false;
		// NGUI calls onReposition after a grid requested with repositionNow finishes laying out.
		// The flag is cleared first so the wait below only ends on this request.
		m_ListGrid.onReposition = OnReposition;
		m_ListGrid.repositionNow = true;
		// 更新の終了まで待つ
		while(isRepositionEnd==false) yield return null;
		// 表示開始直前のアクションを実行する
		if(_act!=null){
			_act(1);
		}
		// BG,Text類のトリガーをオンにする
		TweenCtrl[] tcs = gameObject.GetComponentsInChildren<TweenCtrl>();
		if(tcs!=null){
			foreach(TweenCtrl tc in tcs){
				tc.Play(n);
			}
		}
		// トリガー起動中はここで待つ
		foreach(TweenCtrl tc in tcs){
			while(tc.IsExec()){
				yield return false;
			}
		}
		// 表示後の処理へ移行する
		if(_act!=null){
			_act(2);
		}
		yield return true;
	}
	public void DisplayOn(Action<int> _act){
		StartCoroutine(_Display(1, _act));
	}
	public void DisplayOff(Action<int> _act = null){
		// Phase 3 plays the hide animation; the window is deactivated at phase 2, before the
		// caller's callback sees that phase.
		StartCoroutine(_Display(3, (m)=>{
			if(m==2){
				// 完全に隠れた時点でウィンドウを非表示にする
				gameObject.SetActive(false);
			}
			if(_act!=null){
				_act(m);
			}
		}));
	}

	// Get処理
	public GameObject GetListItem(int itemIndex){
		if(itemIndex < m_ListGrid.transform.childCount){
			return m_ListGrid.transform.GetChild(itemIndex).gameObject;
		}
		return null;
	}

	// 表示終了
	public void OnClickItemAndHide(GameObject go){
		m_selectItem = go;	// 選択中のアイテム
		m_isSelectted = true;
		DisplayOff((m)=>{});
	}
	// クリックした時
	public void OnClickItem(GameObject go){
		m_selectItem = go;	// 選択中のアイテム
		m_isSelectted = true;	// 選択が行われた事を通知する
	}
	// キャンセルボタンを押した時
	public void OnClickCancel(){
		m_selectItem = null;	// 選択項目は無し
		// Cancel also raises the flag; a null m_selectItem is what tells it apart from a real
		// pick.
		m_isSelectted = true;	// 選択が行われた事を通知する
	}
	public void DestroyItems(){
		for(int a = 0; a < m_ListGrid.transform.childCount; a++){
			// Unity's Destroy takes effect at the end of the frame, so childCount stays the same
			// during this loop and every child is visited.
			Destroy(m_ListGrid.transform.GetChild(a).gameObject);
		}
	}
}
