/*
 * Moves, turns, fades and tints a character placed under this object by SetChara. Set queues moves
 * to named anchors from ADVCmds.posDic, with durations in frames at 30 per second. Update dequeues
 * them and Move blends world position and rotation toward the new parent and local scale toward
 * one. Leftover time carries into the next queued move, so several short moves can finish in one
 * frame. Fade switches materials to "_F" shaders and ramps alpha in (fadeStat 1 to 2) or out (3 to
 * 0), then restores the normal shaders. Fade2 blends full colours, LookAt eases rotation, and Fade
 * and Fade2 share fadeTC and fadeTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class ADVMovePos2 : MonoBehaviour
{
	[Serializable]
	public class MoveInfo
	{
		public string pos;
		public float sec;
		/// <summary>
		/// Bit mask of channels to leave alone: 1 position, 2 rotation, 4 scale; e.g. 5 blends
		/// rotation only.
		/// </summary>
		public int ignore;
	}
	private Queue<ADVMovePos2.MoveInfo> que = new Queue<ADVMovePos2.MoveInfo>();
	private ADVMovePos2.MoveInfo curInf;
	private float tc;
	private Vector3 org_p;
	private Quaternion org_r;
	private Vector3 org_s;
	private Renderer[] renderers;
	private AutoEffect autoef;
	private GameObject chara;
	/// <summary>
	/// 1 fading in, 2 faded in, 3 fading out, 0 idle or faded out.
	/// </summary>
	public int fadeStat;
	public float fadeTime;
	private float fadeTC;
	private Quaternion lookAt0;
	private Quaternion lookAt1;
	private float lookAtTime;
	private float lookAtTC;
	private bool isLookAt;
	private bool fade2fl;
	/// <summary>
	/// Start and end colours for Fade2; when a blend finishes the end colour becomes the start for
	/// the next one.
	/// </summary>
	private Color[] fade2Col = new Color[]
	{
		Color.white,
		Color.white
	};
	private void OnDestroy()
	{
		foreach (ADVMovePos2.MoveInfo current in this.que)
		{
			current.pos = null;
		}
		this.que.Clear();
		this.que = null;
		this.curInf = null;
		for (int i = 0; i < this.renderers.Length; i++)
		{
			this.renderers[i] = null;
		}
		this.renderers = null;
		this.autoef = null;
		this.fade2Col = null;
	}
	public void SetChara(GameObject go)
	{
		// The model is reparented and zeroed so it sits exactly at this mover's pose.
		go.transform.parent = base.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		// Renderers and AutoEffect are cached once here and reused by every fade, Fade2 and
		// IsAlpha0.
		this.renderers = go.GetComponentsInChildren<Renderer>();
		this.autoef = go.GetComponentInChildren<AutoEffect>();
		this.chara = go;
		Renderer[] array = this.renderers;
		for (int i = 0; i < array.Length; i++)
		{
			Renderer renderer = array[i];
			Material[] materials = renderer.materials;
			for (int j = 0; j < materials.Length; j++)
			{
				Material material = materials[j];
				this.SetNormalShader(material);
				// Normal shaders and full alpha are restored so a model reused after a fade-out
				// appears solid.
				if (material.HasProperty("_Color"))
				{
					Color color = material.color;
					color.a = 1f;
					material.color = color;
				}
			}
		}
	}
	public void ReleaseChara()
	{
		this.renderers = null;
		this.autoef = null;
		this.chara = null;
	}
	private void SetNormalShader(Material mat)
	{
		// A name ending in "_F" loses those two characters, e.g. "Toon_F" becomes "Toon".
		// SceneLoader's dictionary is checked first, then Shader.Find, and the material is
		// unchanged if neither finds it.
		if (mat.shader.name.EndsWith("_F"))
		{
			Shader shader = null;
			if (SceneLoader.s_inst.dicShader != null)
			{
				SceneLoader.s_inst.dicShader.TryGetValue(mat.shader.name.Substring(0, mat.shader.name.Length - 2), out shader);
			}
			if (shader == null)
			{
				shader = Shader.Find(mat.shader.name.Substring(0, mat.shader.name.Length - 2));
			}
			if (shader != null)
			{
				mat.shader = shader;
			}
		}
	}
	private void SetFadeShader(Material mat)
	{
		// The reverse of SetNormalShader: appends "_F" unless already present, with the same
		// lookup order and the same fallback.
		if (!mat.shader.name.EndsWith("_F"))
		{
			Shader shader = null;
			if (SceneLoader.s_inst.dicShader != null)
			{
				SceneLoader.s_inst.dicShader.TryGetValue(mat.shader.name + "_F", out shader);
			}
			if (shader == null)
			{
				shader = Shader.Find(mat.shader.name + "_F");
			}
			if (shader != null)
			{
				mat.shader = shader;
			}
		}
	}
	public void Set(string pos, int frame, int ignore)
	{
		ADVMovePos2.MoveInfo moveInfo = new ADVMovePos2.MoveInfo();
		moveInfo.pos = pos;
		// Frames convert at 30 per second, e.g. 45 frames is 1.5 s.
		moveInfo.sec = (float)frame / 30f;
		moveInfo.ignore = ignore;
		this.que.Enqueue(moveInfo);
	}
	private void Update()
	{
		int num = this.fadeStat;
		if (num != 1)
		{
			if (num == 3)
			{
				// Fading out counts fadeTC down from fadeTime, so alpha is the remaining fraction,
				// e.g. 0.2 of 0.5 s left gives 0.4.
				this.fadeTC -= Time.deltaTime;
				float num2 = this.fadeTC / this.fadeTime;
				if (num2 < 0f)
				{
					num2 = 0f;
					this.fadeStat = 0;
				}
				if (this.chara != null)
				{
					Renderer[] array = this.renderers;
					for (int i = 0; i < array.Length; i++)
					{
						Renderer renderer = array[i];
						// For renderers named "head_pink", materials already at alpha 0 are left
						// at 0 during fade-out.
						bool flag = renderer.name == "head_pink";
						Material[] materials = renderer.materials;
						for (int j = 0; j < materials.Length; j++)
						{
							Material material = materials[j];
							if (material.HasProperty("_Color"))
							{
								Color color = material.color;
								if (!flag || color.a != 0f)
								{
									color.a = num2;
									material.color = color;
								}
							}
						}
					}
					// Once alpha reaches zero, normal shaders are restored and the model is
					// hidden. The fadeStat 0 set above stops further fade-out updates.
					if (num2 <= 0f)
					{
						Renderer[] array2 = this.renderers;
						for (int k = 0; k < array2.Length; k++)
						{
							Renderer renderer2 = array2[k];
							bool flag2 = renderer2.name == "head_pink";
							Material[] materials2 = renderer2.materials;
							for (int l = 0; l < materials2.Length; l++)
							{
								Material material2 = materials2[l];
								this.SetNormalShader(material2);
								if (material2.HasProperty("_Color"))
								{
									Color color2 = material2.color;
									if (!flag2 || color2.a != 0f)
									{
										color2.a = num2;
										material2.color = color2;
									}
								}
							}
						}
						this.chara.SetActive(false);
					}
				}
			}
		}
		else
		{
			// Fading in counts up, e.g. 0.2 s into a 0.5 s fade gives alpha 0.4; past the end it
			// clamps to 1 and sets fadeStat 2.
			this.fadeTC += Time.deltaTime;
			float num3 = this.fadeTC / this.fadeTime;
			if (num3 > 1f)
			{
				num3 = 1f;
				this.fadeStat = 2;
			}
			if (this.chara != null)
			{
				Renderer[] array3 = this.renderers;
				for (int m = 0; m < array3.Length; m++)
				{
					Renderer renderer3 = array3[m];
					// "head_pink" renderers are skipped entirely during fade-in, so their alpha
					// and shader are untouched.
					if (!(renderer3.name == "head_pink"))
					{
						Material[] materials3 = renderer3.materials;
						for (int n = 0; n < materials3.Length; n++)
						{
							Material material3 = materials3[n];
							if (material3.HasProperty("_Color"))
							{
								Color color3 = material3.color;
								color3.a = num3;
								material3.color = color3;
							}
						}
					}
				}
				if (num3 >= 1f)
				{
					Renderer[] array4 = this.renderers;
					for (int num4 = 0; num4 < array4.Length; num4++)
					{
						Renderer renderer4 = array4[num4];
						if (!(renderer4.name == "head_pink"))
						{
							Material[] materials4 = renderer4.materials;
							for (int num5 = 0; num5 < materials4.Length; num5++)
							{
								Material material4 = materials4[num5];
								this.SetNormalShader(material4);
								if (material4.HasProperty("_Color"))
								{
									Color color4 = material4.color;
									color4.a = 1f;
									material4.color = color4;
								}
							}
						}
					}
					// The effect that Fade(false) switched off comes back on only once the fade-in
					// completes.
					if (this.autoef != null)
					{
						this.autoef.SetEffectActive(true);
					}
				}
			}
		}
		// The colour blend sets the whole colour, alpha included, on every material that has
		// _Color.
		if (this.fade2fl)
		{
			this.fadeTC += Time.deltaTime;
			float num7 = this.fadeTC / this.fadeTime;
			Color color5;
			if (num7 >= 1f)
			{
				this.fade2fl = false;
				color5 = this.fade2Col[1];
				// Copying the end colour to the start lets the next single-colour Fade2 blend from
				// the current tint.
				this.fade2Col[0] = this.fade2Col[1];
			}
			else
			{
				color5 = Color.Lerp(this.fade2Col[0], this.fade2Col[1], num7);
			}
			if (this.chara != null)
			{
				Renderer[] array5 = this.renderers;
				for (int num8 = 0; num8 < array5.Length; num8++)
				{
					Renderer renderer5 = array5[num8];
					Material[] materials5 = renderer5.materials;
					for (int num9 = 0; num9 < materials5.Length; num9++)
					{
						Material material5 = materials5[num9];
						if (material5.HasProperty("_Color"))
						{
							material5.color = color5;
						}
					}
				}
			}
		}
		if (this.isLookAt)
		{
			this.lookAtTC += Time.deltaTime;
			if (this.lookAtTC < this.lookAtTime)
			{
				float t = this.lookAtTC / this.lookAtTime;
				base.transform.rotation = Quaternion.Lerp(this.lookAt0, this.lookAt1, t);
			}
			else
			{
				base.transform.rotation = this.lookAt1;
				this.isLookAt = false;
			}
		}
		// The frame's time is passed through each Move; what one finished move doesn't use goes to
		// the next.
		float num11 = Time.deltaTime;
		if (this.curInf != null)
		{
			num11 = this.Move(num11);
			if (this.curInf != null)
			{
				return;
			}
		}
		// Each dequeued move records the current world pose as its start before reparenting, so
		// the blend begins from where the object is.
		while (this.que.Count != 0)
		{
			this.org_p = base.transform.position;
			this.org_r = base.transform.rotation;
			this.org_s = base.transform.localScale;
			this.tc = 0f;
			this.curInf = this.que.Dequeue();
			// If the anchor name isn't in posDic, the parent stays and the move targets the
			// current parent's pose.
			Transform transform = base.transform.parent;
			if (ADVCmds.posDic.TryGetValue(this.curInf.pos, out transform))
			{
				base.transform.parent = transform;
			}
			num11 = this.Move(num11);
			if (this.curInf != null)
			{
				return;
			}
		}
	}
	private float Move(float dt)
	{
		// E.g. sec 0.5, tc 0.4 and dt 0.3 give tc 0.7 and a leftover of 0.2; the move ends at t =
		// 1 and 0.2 is returned.
		this.tc += dt;
		dt = this.tc - this.curInf.sec;
		int num = this.curInf.ignore;
		float num2;
		// A zero-length move finishes on its first call and snaps to the target.
		if (dt >= 0f)
		{
			num2 = 1f;
			this.curInf = null;
		}
		else
		{
			num2 = this.tc / this.curInf.sec;
			dt = 0f;
		}
		// Position and rotation blend toward the parent's world pose, so reaching t = 1 leaves
		// zero local offset.
		if ((num & 1) == 0)
		{
			base.transform.position = Vector3.Lerp(this.org_p, base.transform.parent.position, num2);
		}
		if ((num & 2) == 0)
		{
			base.transform.rotation = Quaternion.Lerp(this.org_r, base.transform.parent.rotation, num2);
		}
		if ((num & 4) == 0)
		{
			// Scale is local, so the object ends at its parent's scale.
			base.transform.localScale = Vector3.Lerp(this.org_s, Vector3.one, num2);
		}
		return dt;
	}
	public bool IsMoving()
	{
		return this.que.Count != 0 || this.curInf != null;
	}
	public void Fade(bool b_in, float time)
	{
		this.fadeTime = time;
		// Both directions switch to fade shaders and reactivate the model, which a finished
		// fade-out had hidden.
		if (this.chara != null)
		{
			Renderer[] array = this.renderers;
			for (int i = 0; i < array.Length; i++)
			{
				Renderer renderer = array[i];
				Material[] materials = renderer.materials;
				for (int j = 0; j < materials.Length; j++)
				{
					Material mat = materials[j];
					this.SetFadeShader(mat);
				}
			}
			this.chara.SetActive(true);
		}
		if (b_in)
		{
			this.fadeTC = 0f;
			this.fadeStat = 1;
		}
		else
		{
			// The effect is switched off at the start of a fade-out rather than at its end.
			if (this.autoef != null)
			{
				this.autoef.SetEffectActive(false);
			}
			this.fadeTC = this.fadeTime;
			this.fadeStat = 3;
		}
	}
	public bool IsFade()
	{
		// A Fade2 colour blend counts as fading too.
		return this.fadeStat == 1 || this.fadeStat == 3 || this.fade2fl;
	}
	public void Fade2(Color col1, float time)
	{
		this.fadeTime = time;
		this.fadeTC = 0f;
		this.fade2fl = true;
		// Only the end colour changes here; the blend starts from the stored start colour, which
		// is the last end colour unless the two-colour overload set it.
		this.fade2Col[1] = col1;
		if (this.chara != null)
		{
			this.chara.SetActive(true);
		}
	}
	public void Fade2(Color col0, Color col1, float time)
	{
		// The start colour is applied to the materials at once so the first blended frame doesn't
		// jump.
		this.fade2Col[0] = col0;
		if (this.chara != null)
		{
			Renderer[] array = this.renderers;
			for (int i = 0; i < array.Length; i++)
			{
				Renderer renderer = array[i];
				Material[] materials = renderer.materials;
				for (int j = 0; j < materials.Length; j++)
				{
					Material material = materials[j];
					if (material.HasProperty("_Color"))
					{
						material.color = col0;
					}
				}
			}
		}
		this.Fade2(col1, time);
	}
	public void LookAt(Transform tf, int frame)
	{
		// The target rotation faces the transform's current position; later movement of that
		// transform isn't followed.
		this.lookAt1 = Quaternion.LookRotation(tf.position - base.transform.position);
		// Zero frames turns at once; otherwise Update blends over frame / 30 seconds.
		if (frame != 0)
		{
			this.lookAt0 = base.transform.rotation;
			this.lookAtTime = (float)frame / 30f;
			this.lookAtTC = 0f;
			this.isLookAt = true;
		}
		else
		{
			base.transform.rotation = this.lookAt1;
			this.isLookAt = false;
		}
	}
	public bool IsLookAt()
	{
		return this.isLookAt;
	}
	public bool IsAlpha0()
	{
		Renderer[] array = this.renderers;
		for (int i = 0; i < array.Length; i++)
		{
			Renderer renderer = array[i];
			Material[] materials = renderer.materials;
			for (int j = 0; j < materials.Length; j++)
			{
				Material material = materials[j];
				// A material without _Color counts as invisible. An empty renderer list gives
				// false.
				if (!material.HasProperty("_Color"))
				{
					return true;
				}
				if (material.color.a == 0f)
				{
					return true;
				}
			}
		}
		return false;
	}
}
