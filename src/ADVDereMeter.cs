/*
 * Runs a timed fill of a gauge bar and its effects. MeterUp stores start value, target, duration
 * and callback, spawns one fx[0] burst, and sets ph to 10. Update then interpolates the value each
 * frame and passes it to SetDere, which fills the bar and keeps the fx[1] instance fx2 only while
 * the value is 100 or more. Further fx[0] bursts spawn every fx1_interval seconds. When time runs
 * out, sound 0 plays and the callback fires. Disp shows or hides the dialog and starts fx2 if it
 * opens at 100 or more.
 */
using System;
using UnityEngine;
[Serializable]
public class ADVDereMeter : MonoBehaviour
{
	public float fx1_interval = 1f;
	public GameObject dialog;
	public UISprite sprBar;
	public UILabel labText;
	public Transform posFx;
	public GameObject[] fx;
	public TWCSoundCtrlIDs twcsnd;
	/// <summary>
	/// Instance of fx[1], created by SetDere or Disp only when none exists; SetDere destroys it
	/// once the value falls below 100.
	/// </summary>
	private GameObject fx2;
	private int dp;
	private int org;
	private int targ;
	/// <summary>
	/// Update animates only while this equals 10; MeterUp sets it and the end of a run resets it to
	/// 0, so the callback fires once.
	/// </summary>
	private int ph;
	private float tc;
	private float time;
	private float tc_fx1;
	private Action cb;
	private void OnDestroy()
	{
		this.sprBar = null;
		this.labText = null;
		this.posFx = null;
		for (int i = 0; i < this.fx.Length; i++)
		{
			this.fx[i] = null;
		}
		this.fx = null;
		this.fx2 = null;
		this.cb = null;
		this.twcsnd = null;
	}
	private void Awake()
	{
		this.dialog.SetActive(false);
	}
	private void Update()
	{
		if (this.ph == 10)
		{
			this.tc += Time.deltaTime;
			int num;
			// Past the duration, the value snaps to the target so truncation can't leave it one
			// short.
			if (this.tc > this.time)
			{
				this.tc = this.time;
				num = this.targ;
			}
			else
			{
				// Linear step truncated toward zero, e.g. org 20, targ 80, time 2, tc 0.5 gives 20
				// + (int)(60 * 0.25) = 35; a falling run 80 to 20 at the same point gives 65.
				num = this.org + (int)((float)(this.targ - this.org) * (this.tc / this.time));
			}
			this.SetDere(num);
			if (this.tc >= this.time)
			{
				this.ph = 0;
				this.twcsnd.PlaySound(0);
				this.cb();
			}
			else
			{
				this.tc_fx1 += Time.deltaTime;
				if (this.tc_fx1 > this.fx1_interval)
				{
					this.CreateFx1();
					// Subtracting the interval rather than zeroing keeps the surplus time, so
					// bursts stay evenly spaced even when frame times vary.
					this.tc_fx1 -= this.fx1_interval;
				}
			}
		}
	}
	public void SetDere(int _dp)
	{
		this.dp = _dp;
		// The value maps to the fill with 100 as full, e.g. 35 gives 0.35.
		this.sprBar.fillAmount = (float)this.dp / 100f;
		if (this.dp >= 100)
		{
			// The effect is only spawned while the dialog is active in the hierarchy; Disp(true)
			// spawns it later if the value is still 100 or more.
			if (this.fx2 == null && this.IsDisp())
			{
				this.fx2 = (GameObject)UnityEngine.Object.Instantiate(this.fx[1]);
				// Local position, rotation and scale are saved before reparenting and restored
				// after it, so the prefab's authored offsets apply relative to posFx.
				Vector3 localPosition = this.fx2.transform.localPosition;
				Quaternion localRotation = this.fx2.transform.localRotation;
				Vector3 localScale = this.fx2.transform.localScale;
				this.fx2.transform.parent = this.posFx;
				this.fx2.transform.localPosition = localPosition;
				this.fx2.transform.localRotation = localRotation;
				this.fx2.transform.localScale = localScale;
				// DontRequireReceiver avoids an error if no component on the instance handles
				// PlayGroup.
				this.fx2.SendMessage("PlayGroup", 2, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (this.fx2 != null)
		{
			UnityEngine.Object.Destroy(this.fx2);
			this.fx2 = null;
		}
	}
	public void Disp(bool fl)
	{
		this.dialog.SetActive(fl);
		if (fl && this.dp >= 100 && this.fx2 == null)
		{
			this.fx2 = (GameObject)UnityEngine.Object.Instantiate(this.fx[1]);
			Vector3 localPosition = this.fx2.transform.localPosition;
			Quaternion localRotation = this.fx2.transform.localRotation;
			Vector3 localScale = this.fx2.transform.localScale;
			this.fx2.transform.parent = this.posFx;
			this.fx2.transform.localPosition = localPosition;
			this.fx2.transform.localRotation = localRotation;
			this.fx2.transform.localScale = localScale;
			this.fx2.SendMessage("PlayGroup", 2, SendMessageOptions.DontRequireReceiver);
		}
	}
	public bool IsDisp()
	{
		return this.dialog.activeInHierarchy;
	}
	public void MeterUp(int _org, int _targ, float _time, Action _cb)
	{
		this.org = _org;
		this.targ = _targ;
		this.time = _time;
		this.tc = 0f;
		// One burst plays at the start and the burst timer restarts from zero.
		this.CreateFx1();
		this.tc_fx1 = 0f;
		this.cb = _cb;
		// The start sound is skipped when the value won't change, but the end sound still plays
		// when the run finishes.
		if (this.org != this.targ)
		{
			this.twcsnd.PlaySound(1);
		}
		this.ph = 10;
	}
	private void CreateFx1()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.fx[0]);
		Vector3 localPosition = gameObject.transform.localPosition;
		Quaternion localRotation = gameObject.transform.localRotation;
		Vector3 localScale = gameObject.transform.localScale;
		gameObject.transform.parent = this.posFx;
		gameObject.transform.localPosition = localPosition;
		gameObject.transform.localRotation = localRotation;
		gameObject.transform.localScale = localScale;
		gameObject.SendMessage("PlayGroup", 1, SendMessageOptions.DontRequireReceiver);
	}
}
