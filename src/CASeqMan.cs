using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the cut-ins (CASequence). StartAction2 makes a copy of a sequence for a character; the
/// copy enters itself in Awake (Entry) and is started on a later frame (CASequence.ManualStart).
/// The running ones are asked with IsExec, ended with DestSeq or Cancel. The object that drives
/// the start is made on the first StartAction2 and kept across scenes.
/// </summary>
public class CASeqMan : MonoBehaviour
{
	private static CASeqMan s_inst = null;

	public static List<CASequence> seqStartLst = new List<CASequence>();	// entered, not started yet
	private static List<CASequence> s_execLst = new List<CASequence>();		// started
	public static bool isCamActive = false;		// a running cut-in's camera is on
	public static int usedlayer = 0;			// bit n: layer 10+n is held by a cut-in's character

	private const int LAYER_BASE = 10;
	private const int LAYER_COUNT = 3;			// layers 10, 11, 12
	private const int LAYER_CHARA = 8;

	private static int s_resetEyeFrame = -1;	// frame ResetEye was called in
	private static List<GameObject> s_owners = new List<GameObject>();	// characters of the cut-ins since the last ResetEye

	void OnDestroy()
	{
		if (s_inst == this) {
			s_inst = null;
		}
	}

	void Update()
	{
		// Sequences entered in this frame refuse ManualStart and stay for the next frame.
		for (int i = 0; i < seqStartLst.Count; ) {
			CASequence seq = seqStartLst[i];
			if (seq == null) {
				seqStartLst.RemoveAt(i);
				continue;
			}
			if (seq.owner_go == null) {
				i++;
				continue;
			}
			if (seq.ManualStart()) {
				seqStartLst.RemoveAt(i);
				s_execLst.Add(seq);
				continue;
			}
			i++;
		}
		s_execLst.RemoveAll(s => s == null);
		bool cam = false;
		foreach (CASequence seq in s_execLst) {
			if (seq.seqCam != null && seq.seqCam.enabled) {
				cam = true;
			}
		}
		isCamActive = cam;
	}

	/// <summary>
	/// Called by CASequence.Awake: the copy waits here until it is started.
	/// </summary>
	public static void Entry(CASequence seq)
	{
		if (!seqStartLst.Contains(seq)) {
			seqStartLst.Add(seq);
		}
	}

	/// <summary>
	/// Plays the sequence on the character owner. flip mirrors the cut-in's camera.
	/// </summary>
	public static void StartAction2(CASequence seq, GameObject owner, bool flip, bool isSynchro)
	{
		if (seq == null || owner == null) {
			return;
		}
		if (s_inst == null) {
			GameObject go = new GameObject("CASeqMan");
			DontDestroyOnLoad(go);
			s_inst = go.AddComponent<CASeqMan>();
		}

		// Each character in a cut-in gets its own layer, so the cut-in's camera can show it alone.
		int layer = LAYER_CHARA;
		for (int bit = 0; bit < LAYER_COUNT; bit++) {
			if ((usedlayer & (1 << bit)) == 0) {
				usedlayer |= 1 << bit;
				layer = LAYER_BASE + bit;
				break;
			}
		}
		foreach (Transform t in owner.GetComponentsInChildren<Transform>()) {
			t.gameObject.layer = layer;
		}

		// A copy of a sequence that has woken up (and so turned itself off) wakes on activation.
		GameObject sgo = Instantiate(seq.gameObject) as GameObject;
		if (!sgo.activeSelf) {
			sgo.SetActive(true);
		}
		CASequence inst = sgo.GetComponent<CASequence>();
		if (inst == null) {
			Destroy(sgo);
			return;
		}
		inst.owner_go = owner;
		Entry(inst);
		if (!s_owners.Contains(owner)) {
			s_owners.Add(owner);
		}
		if (flip && inst.seqCam != null) {
			CamFlip cf = inst.seqCam.gameObject.GetComponent<CamFlip>();
			if (cf == null) {
				cf = inst.seqCam.gameObject.AddComponent<CamFlip>();
			}
			cf.flip = true;
		}
	}

	/// <summary>
	/// True while a cut-in waits to start or has not reached its last frame.
	/// </summary>
	public static bool IsExec()
	{
		foreach (CASequence seq in seqStartLst) {
			if (seq != null && seq.owner_go != null) {
				return true;
			}
		}
		foreach (CASequence seq in s_execLst) {
			if (seq != null && !seq.destfl && seq.IsExec()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Ends every cut-in: started ones tear down on their next frame, waiting ones are dropped.
	/// </summary>
	public static void DestSeq()
	{
		foreach (CASequence seq in s_execLst) {
			if (seq != null && !seq.destfl) {
				seq.SetDest();
			}
		}
		s_execLst.Clear();
		DropWaiting();
		isCamActive = false;
	}

	/// <summary>
	/// Breaks off every cut-in at once, stopping its sounds.
	/// </summary>
	public static void Cancel()
	{
		foreach (CASequence seq in s_execLst) {
			if (seq != null && !seq.destfl) {
				seq.Cancel();
			}
		}
		s_execLst.Clear();
		DropWaiting();
		isCamActive = false;
	}

	private static void DropWaiting()
	{
		foreach (CASequence seq in seqStartLst) {
			if (seq != null && seq.owner_go != null) {
				ReleaseLayer(seq.owner_go);
				Destroy(seq.gameObject);
			}
		}
		seqStartLst.RemoveAll(s => s == null || s.owner_go != null);
	}

	private static void ReleaseLayer(GameObject owner)
	{
		if (owner.layer != LAYER_CHARA) {
			usedlayer &= ~(1 << (owner.layer - LAYER_BASE));
		}
		foreach (Transform t in owner.GetComponentsInChildren<Transform>()) {
			t.gameObject.layer = LAYER_CHARA;
		}
	}

	/// <summary>
	/// Puts the eyes of the cut-ins' characters back, also after DestSeq (characters driven by
	/// CharMecanimCtrl_c stop blinking after a cut-in; see CASequence.ResetEye).
	/// </summary>
	public static void ResetEye()
	{
		foreach (GameObject owner in s_owners) {
			if (owner == null) {
				continue;
			}
			CharMecanimCtrl_c mfc = owner.GetComponent<CharMecanimCtrl_c>();
			if (mfc != null) {
				mfc.SetPose(9999);
			}
		}
		s_owners.Clear();
		s_resetEyeFrame = Time.frameCount;
	}

	/// <summary>
	/// True from the ResetEye call to the end of the next frame, while the eye pose is applied.
	/// </summary>
	public static bool IsResetEye()
	{
		return s_resetEyeFrame >= 0 && Time.frameCount <= s_resetEyeFrame + 1;
	}

	/// <summary>
	/// Gives back the NGUI root a cut-in held.
	/// </summary>
	public static void ReleaseNGUI(LinkedListNode<UIRoot> node)
	{
		if (node != null && node.List != null) {
			node.List.Remove(node);
		}
	}
}
