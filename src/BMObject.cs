/*
 * Keeps a manual reference count starting at one; Retain increments and returns it, Release only
 * decrements.
 */
using UnityEngine;

public class BMObject
{
	private int ref_;
	public BMObject()
	{
		this.ref_ = 1;
	}

	public virtual int Retain()
	{
		return (++this.ref_);
	}

	public virtual void Release()
	{
		this.ref_--;
	}

	public virtual int RetainCount()
	{
		return this.ref_;
	}
}
