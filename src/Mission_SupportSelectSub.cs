/*
 * Forwards card-select and card-detail callbacks received by this component to the m_root object
 * through SendMessage, so handlers there answer them.
 */
using UnityEngine;

public class Mission_SupportSelectSub : MonoBehaviour {

	/// <summary>
	/// Must be set before any callback arrives, since each forwarder dereferences it.
	/// </summary>
	public GameObject m_root=null;

	// Use this for initialization
	void Start () {
	
	}

	void OnDestroy () {
		m_root = null;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ReturnFromCardSelectOK() {
		m_root.SendMessage("ReturnFromCardSelectOK");
	}
	public void ReturnFromCardSelectNO() {
		m_root.SendMessage("ReturnFromCardSelectNO");
	}
	/// <summary>
	/// Passes the given object on as the message argument.
	/// </summary>
	public void OnCloseCardDetail(GameObject go) {
		m_root.SendMessage("OnCloseCardDetail",go);
	}

	public void ReturnFromCardSelectSC() {
		m_root.SendMessage("ReturnFromCardSelectSC");
	}
	public void OnCloseCardDetailSC(GameObject go) {
		m_root.SendMessage("OnCloseCardDetailSC");
	}

}
