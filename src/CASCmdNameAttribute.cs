/*
 * Class-only attribute that stores one display name string for a command class.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Class)]
public class CASCmdNameAttribute : System.Attribute
{
	public string str;

	public CASCmdNameAttribute(string _str)
	{
		str = _str;
	}
}
