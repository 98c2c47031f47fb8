/*
 * Heal popup that behaves like PopupDamage, except that Awake relabels its type as Recover.
 */
using UnityEngine;

public class PopupRecover : PopupDamage {

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

	protected override void Awake () {
        base.Awake();
        m_type = Type.Recover;
	}

	protected override void Start () {
        base.Start();
	}
	
	protected override void Update () {
        base.Update();
	}
}
