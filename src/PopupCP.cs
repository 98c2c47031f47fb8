/*
 * A PopupDamage that marks its type as DropCP after the base Awake; the other overrides only call
 * the base.
 */
using UnityEngine;

public class PopupCP : PopupDamage
{
    protected override void OnDestroy()
    {
        base.OnDestroy ();
    }
 
    protected override void Awake ()
    {
        base.Awake ();
        m_type = PopupBase.Type.DropCP;
    }

    protected override void Start ()
    {
        base.Start ();
    }
    
    protected override void Update ()
    {
        base.Update ();
    }
}
