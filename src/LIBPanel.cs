/*
 * Displays the login-bonus panel: a label with the total and weekly login counts, plus up to seven
 * reward icons, each with its own tween. SetData and SetIcon load the icons through SetIconCor,
 * then mark the days already passed. Disp, GetEffect and IsExec let the conversation commands show
 * the panel, animate today's icon and wait for the tweens to finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public class LIBPanel : MonoBehaviour
{
	public UILabel labText;
	public TweenCtrl twcPanel;
	public TweenCtrl2[] twc2Item;
	public UITexture[] texItem;
	[HideInInspector]
	public int loadCnt;

	/// <summary>
	/// Caches textures by asset name, so an icon shown again is not reloaded.
	/// </summary>
	Dictionary<string,Texture2D> dicIconTex = new Dictionary<string, Texture2D>();

	void OnDestroy()
	{
		labText = null;
		twcPanel = null;
		for(int i=0;i<twc2Item.Length;i++)
		{
			twc2Item[i] = null;
		}
		twc2Item = null;
		for(int i=0;i<texItem.Length;i++)
		{
			texItem[i] = null;
		}
		texItem = null;
		dicIconTex.Clear();
		dicIconTex = null;
	}

	public IEnumerator SetData(Action act)
	{
		int tn = (int)ParamWatcher.loginBonus.GetObject ("login_bonus").GetNumber ("total_login_count");
		int sn = (int)ParamWatcher.loginBonus.GetObject ("login_bonus").GetNumber ("login_count");

		// Both counts are right-aligned in four characters.
		labText.text = string.Format ("通算ログイン  {0,4}日目\n週間ログイン  {1,4}日目", tn, sn);

		loadCnt = 0;
		yield return StartCoroutine(SetIconCor(0,act));
	}

	public void SetIcon(int n,Action act)
	{
		loadCnt = 0;
		StartCoroutine(SetIconCor(n,act));
	}

	/// <summary>
	/// Waits one frame, then uses next_rewards when n is 1 and current_rewards otherwise. If that
	/// list is missing, act runs and nothing else changes.
	/// </summary>
	public IEnumerator SetIconCor(int n,Action act)
	{
		yield return true;

		JSONArray ja = null;
		if(n == 1)
		{
			ParamWatcher.loginBonus.GetObject("login_bonus").TryGetArray("next_rewards",out ja);
		}
		else
		{
			ParamWatcher.loginBonus.GetObject("login_bonus").TryGetArray("current_rewards",out ja);
		}
		if (ja == null) 
		{
			act ();
			yield break;
		}
		// Sets at most seven icons and stops early when the list is shorter; loadCnt counts the
		// icons set.
		for(int i=0;i<7;i++)
		{
			if(i >= ja.Length)
				break;

			string assetName = ja[i].Obj.GetString("assetname");

			Texture2D tex;
			if(!dicIconTex.TryGetValue(assetName,out tex))
			{
				yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<Texture2D>(assetName, null));
				tex = SceneLoader.s_inst.loadedAsset as Texture2D;
				dicIconTex.Add(assetName,tex);
			}
			texItem[i].mainTexture = tex;

			loadCnt++;
		}

		// For current rewards, the first (login_count-1)%7 icons snap to their end state and the
		// rest reset; login_count 10 gives 2, so icons 0 and 1 are marked. A count of 0 gives -1
		// in C# and is clamped to 0, and next rewards are all reset.
		int st;
		if(n != 1)
		{
			st = ((int)ParamWatcher.loginBonus.GetObject("login_bonus").GetNumber("login_count") -1) % 7;
			if(st < 0)
				st = 0;
		}
		else
			st = 0;
		for(int i=0;i<st;i++)
		{
			twc2Item[i].Play((int)TweenCtrl2.Ctrl.ForwardEnd);
		}
		for(int i=st;i<7;i++)
		{
			twc2Item[i].Play((int)TweenCtrl2.Ctrl.Re);
		}

		act();
	}

	public void Disp(bool b)
	{
		twcPanel.Play(b?(int)TweenCtrl2.Ctrl.Forward:(int)TweenCtrl2.Ctrl.Backward);
	}

	public bool IsExec()
	{
		if(twcPanel.IsExec ())
			return true;

		foreach(var v in twc2Item)
		{
			if(v.IsExec ())
				return true;
		}

		return false;
	}

	/// <summary>
	/// Plays the effect on the slot that SetIconCor left as the first unmarked one; for example,
	/// login_count 10 plays icon 2.
	/// </summary>
	public void GetEffect()
	{
		int idx = (int)ParamWatcher.loginBonus.GetObject("login_bonus").GetNumber ("login_count") -1;
		twc2Item[idx % 7].Play((int)TweenCtrl2.Ctrl.Forward);
	}
}
