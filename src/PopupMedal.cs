/*
 * Medal-drop popup. It sets DropMedal after the base Awake, plays its IN tween through
 * BUtil.PlayTween2 instead of the children tweens, and its Out does nothing.
 */
using UnityEngine;

public class PopupMedal : PopupDamage {

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Awake () {
        base.Awake();
        m_type = PopupBase.Type.DropMedal;
    }

    protected override void Start() {
        base.Start();
	}
	
	protected override void Update () {
        base.Update();
	}

    public override void In() {
        
        BUtil.PlayTween2(gameObject,(int)InOut.IN);
    }

    public override void Out()
    {
    }
}
