/*
 * A CASequence that starts with its GameObject deactivated. Once it is active, Start resets time
 * and each Update adds the frame delta before running ExecTimeLine.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CASequence_c : CASequence
{
	[HideInInspector]
	public CharaAnimeSet charaAnimeSet;

	public override void OnDestroy()
	{
		charaAnimeSet = null;
		
		base.OnDestroy();
	}
	
	public override void Awake()
	{
		base.Awake();
		
		gameObject.SetActive(false);
	}
	
	// Use this for initialization.
	public virtual void Start()
	{
		current = true;
		
		time = 0.0f;
		ExecTimeLine();
	}
	
	public override void Update()
	{
		time += Time.deltaTime;
		ExecTimeLine();
	}
	
	/// <summary>
	/// Left empty without calling base, so nothing runs here.
	/// </summary>
	public override void LateUpdate()
	{
	}
}
