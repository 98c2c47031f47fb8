/*
 * Aims the Animator's look-at IK at Target in each IK pass, and while IK is off, parks Target just
 * ahead of the body instead.
 */
using UnityEngine;

public class LookTargetIK : MonoBehaviour {

    public Transform Target;
    Animator _animator;
    public bool IKActive = true;
    public float bodyWeight = 0.05f;
    public float headWeight = 0.6f;
    public float eyeWeight = 0.5f;

    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    void OnAnimatorIK(int layerIndex)
    {
        if (_animator == null) return;

        if (IKActive)
        {
            // Overall weight 1 with clamp 0 leaves the gaze unclamped, and the three fields set
            // how much body, head and eyes turn.
            _animator.SetLookAtWeight(1f,bodyWeight,headWeight,eyeWeight,0f);
            
            if (Target != null) _animator.SetLookAtPosition(Target.position);
        }
        else
        {
            _animator.SetLookAtWeight(0);
            // The body rotation turns the (0, 0.5, 1) offset, so Target sits one unit forward and
            // half a unit up from the body.
            if (Target != null) Target.position = _animator.bodyPosition + _animator.bodyRotation * new Vector3(0, 0.5f, 1);
        }
    }
}
