// Stand-in for UnityEngine.Input: mouse, touch and key state that the host sets (Set* methods); edges are seen for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The host's Set* calls only record state, and NextFrame copies it into what the game reads
	/// while keeping the previous frame's buttons and keys, so Down and Up edges compare those two
	/// copies.
	/// </summary>
	public static class Input
	{
		// what the host holds now
		static Vector3 s_hostMouse;
		static bool[] s_hostButtons = new bool[3];
		static HashSet<KeyCode> s_hostKeys = new HashSet<KeyCode>();
		static Touch[] s_hostTouches = new Touch[0];

		// what this frame sees, and what the frame before saw
		static Vector3 s_mouse;
		static bool[] s_buttons = new bool[3];
		static bool[] s_prevButtons = new bool[3];
		static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_prevKeys = new HashSet<KeyCode>();
		static Touch[] s_touches = new Touch[0];

		// --- host side ---

		public static void SetMousePosition(Vector3 position)
		{
			s_hostMouse = position;
		}

		public static void SetMouseButton(int button, bool down)
		{
			s_hostButtons[button] = down;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				s_hostKeys.Add(key);
			else
				s_hostKeys.Remove(key);
		}

		public static void SetTouches(params Touch[] touches)
		{
			s_hostTouches = touches ?? new Touch[0];
		}

		internal static void NextFrame()
		{
			s_mouse = s_hostMouse;
			Array.Copy(s_buttons, s_prevButtons, 3);
			Array.Copy(s_hostButtons, s_buttons, 3);
			s_prevKeys = s_keys;
			s_keys = new HashSet<KeyCode>(s_hostKeys);
			s_touches = s_hostTouches;
		}

		internal static void Reset()
		{
			s_hostMouse = s_mouse = Vector3.zero;
			s_hostButtons = new bool[3];
			s_buttons = new bool[3];
			s_prevButtons = new bool[3];
			s_hostKeys.Clear();
			s_keys = new HashSet<KeyCode>();
			s_prevKeys = new HashSet<KeyCode>();
			s_hostTouches = s_touches = new Touch[0];
		}

		// --- game side ---

		public static Vector3 mousePosition { get { return s_mouse; } }
		public static int touchCount { get { return s_touches.Length; } }

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		public static bool GetMouseButton(int button)
		{
			return s_buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_buttons[button] && !s_prevButtons[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !s_buttons[button] && s_prevButtons[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keys.Contains(key) && !s_prevKeys.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !s_keys.Contains(key) && s_prevKeys.Contains(key);
		}

		/// <summary>
		/// An unknown name gives false here, where Unity throws an ArgumentException; names are
		/// matched to KeyCode members ignoring case.
		/// </summary>
		public static bool GetKeyUp(string name)
		{
			KeyCode key;
			return Enum.TryParse(name, true, out key) && GetKeyUp(key);
		}
	}
}
