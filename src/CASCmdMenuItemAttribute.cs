/*
 * Class-only attribute that stores one menu path string for a command class.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Class)]
public class CASCmdMenuItemAttribute : System.Attribute
{
	public string str;

	public CASCmdMenuItemAttribute(string _str)
	{
		str = _str;
	}
}
