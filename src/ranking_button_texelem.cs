/*
 * Base for list rows whose picture is a downloaded texture. SetTex records that a texture was
 * delivered. OnDestroy then releases texname through the root's texhdr, so texname and m_root must
 * still be valid at that point. Subclasses call base in both methods.
 */
using UnityEngine;

public class ranking_button_texelem : MonoBehaviour
{
	public Ranking m_root;

	public string texname;

	protected bool isSetTex;

	public ranking_button_texelem()
	{
	}

	public virtual void OnDestroy()
	{
		if (this.isSetTex)
		{
			this.m_root.texhdr.Dest(this.texname);
		}
		this.m_root = null;
	}

	public virtual void SetTex(Texture2D tex)
	{
		this.isSetTex = true;
	}
}
