/*
 * Caches card textures by file name, loads them one at a time from asset bundles, and keeps a
 * reference count for each. Textures in use sit in a display list, and those whose count drops to
 * zero move to a dust list in release order. Reduce evicts the oldest dust entries once more than
 * maxcnt loads are counted. Callers fetch through DL or Get and release through Dest.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TexHolder:MonoBehaviour
{
	/// <summary>
	/// Cache entry. cnt is the holder count, and lln is the entry's node in the display or dust
	/// list. lln stays null while the texture is downloading or when the load produced no texture.
	/// </summary>
	public class THInfo
	{
		public string fn;
		public Texture2D tex;
		public int cnt;
		public LinkedListNode<THInfo> lln;
		~THInfo()
		{
			tex = null;
			lln = null;
		}
	};

	private Dictionary<string, THInfo> dic;
	private LinkedList<THInfo> lstDisp;
	private LinkedList<THInfo> lstDust;
	private THInfo dlinf;
	private Action<Texture2D> cbdl;
	/// <summary>
	/// Counts finished loads, including failed ones; only an eviction in Reduce lowers it.
	/// </summary>
	private int texcnt;
	private int maxcnt;
	private string ldReqId;

	void OnDestroy()
	{
		if (this.dlinf != null)
		{
			StopCoroutine("DLCor");
		}

		if (!string.IsNullOrEmpty(this.ldReqId) && AssetBundleMan.s_inst != null)
		{
			AssetBundleMan.s_inst.Unload(this.ldReqId);
			this.ldReqId = null;
		}

		lstDisp.Clear();
		lstDust.Clear();

		foreach (KeyValuePair<string, THInfo> pii in dic)
		{
			pii.Value.fn = null;
			pii.Value.tex = null;
			pii.Value.lln = null;
		}
		dic.Clear();
		dlinf = null;
		cbdl = null;
	}

	// Use this for initialization
	void Awake()
	{
		dic = new Dictionary<string, THInfo>();
		lstDisp = new LinkedList<THInfo>();
		lstDust = new LinkedList<THInfo>();
		texcnt = 0;
		// With 29, Reduce starts at 30 counted loads and trims toward 29 >> 2 = 7.
		maxcnt = 29;
	}

	public bool Contains(string fn)
	{
		return dic.ContainsKey(fn);
	}

	public Texture2D Get(string fn)
	{
		THInfo tinf;
		if (dic.TryGetValue(fn, out tinf))
		{
			if (tinf.tex != null)
			{
				// A texture coming back from the dust list restarts at one holder, while one still
				// displayed gains a holder.
				if (tinf.lln.List == lstDust)
				{
					lstDust.Remove(tinf.lln);
					lstDisp.AddLast(tinf.lln);
					tinf.cnt = 1;
				}
				else
				{
					tinf.cnt++;
				}
			}
			// Returns null while the entry is still downloading or after its load failed, and
			// leaves the count unchanged.
			return tinf.tex;
		}
		return null;
	}

	public void Dest(string fn)
	{
		THInfo tinf;
		if (!dic.TryGetValue(fn, out tinf))
			return;
		// Also decrements entries that are still downloading, so DLCor later files a texture whose
		// count fell to zero directly into the dust list.
		tinf.cnt--;
		if (tinf.tex != null && tinf.cnt <= 0 && tinf.lln.List == lstDisp)
		{
			lstDisp.Remove(tinf.lln);
			lstDust.AddLast(tinf.lln);
		}
	}

	public void Reduce()
	{
		bool rdflg = false;
		if (texcnt > maxcnt)
		{
			// Example: at texcnt 30, the oldest dust entries are evicted until texcnt reaches 7 or
			// the dust list is empty. Displayed textures are never evicted here.
			int tgcnt = maxcnt >> 2;
			while (texcnt > tgcnt)
			{
				if (lstDust.Count == 0) break;
				LinkedListNode<THInfo> llnp;
				llnp = lstDust.First;
				lstDust.RemoveFirst();
				texcnt--;
				dic.Remove(llnp.Value.fn);
				llnp.Value.fn = null;
				llnp.Value.tex = null;
				llnp.Value.lln = null;
				rdflg = true;
			}
		}
		if (rdflg)
		{
			// Asks Unity to free the released textures only when something was actually evicted.
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Calls act at once with a cached texture. While another download is running, it calls act
	/// with null and returns false. Otherwise it registers a new entry with one holder and starts
	/// DLCor, which calls act when the load is done.
	/// </summary>
	public bool DL(string fn, Action<Texture2D> act)
	{
		Texture2D tex = Get(fn);
		if (tex != null)
		{
			act(tex);
			return true;
		}

		if (dlinf != null)
		{
			act(null);
			return false;
		}

		// 今は一つだけ。
		Reduce();
		THInfo tinf = new THInfo();
		tinf.fn = fn;
		tinf.tex = null;
		tinf.cnt = 1;
		tinf.lln = null;
		dic[fn] = tinf;
		dlinf = tinf;
		cbdl = act;
		StartCoroutine("DLCor");
		return true;
	}

	IEnumerator DLCor()
	{
		bool end = false;
		AssetBundleContainer ac = null;
		// Load reports through the callback; a null container leaves the texture null.
		this.ldReqId = AssetBundleMan.s_inst.Load(dlinf.fn, (p) => {
			ac = p;
			end = true;
		}, 0);
		while (!end)
		{
			yield return null;
		}
		if (ac != null)
		{
			yield return ac.LoadAsset<Texture2D>(dlinf.fn);
			dlinf.tex = ac.AssetObj as Texture2D;
		}

		// The bundle request is released after the texture is taken, whether or not the texture
		// loaded.
		AssetBundleMan.s_inst.Unload(this.ldReqId);
		this.ldReqId = null;

		texcnt++;
		// Entries released by Dest during the download go straight to the dust list. Failed loads
		// join neither list and stay in the dictionary with a null texture.
		if (dlinf.cnt > 0)
		{
			if (dlinf.tex != null)
			{
				dlinf.lln = lstDisp.AddLast(dlinf);
			}
		}
		else
		{
			if (dlinf.tex != null)
			{
				dlinf.lln = lstDust.AddLast(dlinf);
			}
		}
		// The callback runs before dlinf is cleared, so inside it IsDL still reports true and DL
		// refuses new downloads.
		cbdl(dlinf.tex);
		cbdl = null;
		dlinf = null;
	}

	public bool IsDL()
	{
		return dlinf != null;
	}
}
