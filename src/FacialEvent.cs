/*
 * Drives facial expressions either by playing a named legacy Animation clip or through the
 * Animator's integer "Shape" parameter. FacialShape records a requested id, and FacialMouth starts
 * a timer during which applied ids below 2000 get 1000 added. Update reapplies the requested id
 * whenever it differs from the applied one. It then sets Shape back to 0 once the current state's
 * tag or a clip name contains the applied id.
 */
using System;
using UnityEngine;

[Serializable]
public class FacialEvent : MonoBehaviour
{
	public const int BASE = 0;	// the plain face's shape id

	public Animation anim;

	public Animator meca;

	private bool idReset;

	private string shapeID = string.Empty;

	private int shapeIDHash;

	private int shapeIDn;

	private int shapeIDn_cur;

	private bool isMouth;

	private float mouthTime;

	private void OnDestroy()
	{
		anim = null;
		meca = null;
		shapeID = null;
	}

	private void Facial(string id)
	{
		if (anim == null)
		{
			return;
		}
		if (anim.IsPlaying(id))
		{
			anim.Play(id);
		}
		else
		{
			anim.CrossFade(id);
		}
	}

	private bool FacialShapeCore(int id)
	{
		shapeIDn = id;
		// Skipped during a layer 0 transition, but shapeIDn is already stored, so Update retries.
		// Example: id 5 while the mouth timer runs sets Shape to 1005.
		if (!meca.IsInTransition(0))
		{
			if (isMouth)
			{
				id += 1000;
			}
			meca.SetInteger("Shape", id);
			idReset = true;
			shapeID = string.Empty + id;
			shapeIDn_cur = id;
			return true;
		}
		return false;
	}

	private void FacialShape(int id)
	{
		if (meca == null)
		{
			return;
		}
		if (id == shapeIDn)
		{
			return;
		}
		FacialShapeCore(id);
	}

	private void FacialMouth(float time)
	{
		if (shapeIDn >= 2000)
		{
			return;
		}
		isMouth = true;
		mouthTime = time;
	}

	private void FacialMouthStop()
	{
		mouthTime = 0f;
	}

	private void Update()
	{
		if (meca == null)
		{
			return;
		}
		if (isMouth)
		{
			mouthTime -= Time.deltaTime;
			if (mouthTime <= 0f)
			{
				isMouth = false;
			}
		}
		if (isMouth)
		{
			// While speaking, ids below 2000 must be applied as id+1000 and ids of 2000 or more as
			// is. Otherwise the shape is reapplied.
			if (shapeIDn_cur < 1000 || (shapeIDn < 2000 && shapeIDn + 1000 != shapeIDn_cur) || (shapeIDn >= 2000 && shapeIDn != shapeIDn_cur))
			{
				FacialShapeCore(shapeIDn);
			}
		}
		else if (shapeIDn != shapeIDn_cur)
		{
			FacialShapeCore(shapeIDn);
		}
		if (!idReset)
		{
			return;
		}
		// Returning Shape to 0 once the target state is reached makes the parameter act as a
		// one-shot request.
		if (meca.GetCurrentAnimatorStateInfo(0).IsTag(shapeID))
		{
			meca.SetInteger("Shape", 0);
			idReset = false;
			return;
		}
		AnimatorClipInfo[] currentAnimatorClipInfo = meca.GetCurrentAnimatorClipInfo(0);
		foreach (AnimatorClipInfo animatorClipInfo in currentAnimatorClipInfo)
		{
			if (animatorClipInfo.clip.name.IndexOf(shapeID) != -1)
			{
				meca.SetInteger("Shape", 0);
				idReset = false;
			}
		}
	}

	private void OnEnable()
	{
		if (meca == null)
		{
			return;
		}
		// Reassigning the controller resets the Animator, so the last applied shape is set again.
		RuntimeAnimatorController runtimeAnimatorController = meca.runtimeAnimatorController;
		meca.runtimeAnimatorController = null;
		meca.runtimeAnimatorController = runtimeAnimatorController;
		if (!string.IsNullOrEmpty(shapeID))
		{
			meca.SetInteger("Shape", shapeIDn);
		}
	}

	public void Reset()
	{
		if (meca == null)
		{
			return;
		}
		RuntimeAnimatorController runtimeAnimatorController = meca.runtimeAnimatorController;
		meca.runtimeAnimatorController = null;
		meca.runtimeAnimatorController = runtimeAnimatorController;
		Avatar avatar = meca.avatar;
		meca.avatar = null;
		meca.avatar = avatar;
	}
}
