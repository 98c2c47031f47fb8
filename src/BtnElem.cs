/*
 * Registers this button with BtnHolder from Start until OnDestroy, and passes enable changes on to
 * a BtnOpe on the same object.
 */
using UnityEngine;

public class BtnElem : MonoBehaviour {
	private BtnOpe btnope;
	public bool isEnable=true;

	public BtnElem(){}

	void Awake(){
		btnope = this.gameObject.GetComponent<BtnOpe>();
	}

	public virtual void Start () {
		BtnHolder.Entry(this);
	}

	public virtual void OnDestroy () {
		BtnHolder.Remove(this);
		btnope = null;
	}

	public virtual void SetActive(bool fl) {
		isEnable = fl;
		// Without a BtnOpe, only the flag changes.
		if (btnope!=null) {
			btnope.SetActive(fl,1);
		}
	}
}
