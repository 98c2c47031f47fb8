/*
 * Provides static helpers that open, close and query message dialogs through one shared instance
 * and its MsgDlgCore. Each Open and OpenWithTitle overload fills in empty strings for any missing
 * title or buttons, builds an OpenParam, and passes it to Open(OpenParam). That method can show a
 * background layer, wraps the click callback so the background closes again, and queues an
 * optional log string. Dialog text can come from dialogData.DialogDic by id, and numeric error
 * codes are mapped to ids with the code formatted into the title. The open, close and query
 * helpers do nothing or return false while the instance or its core is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ErrDlg : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake; later instances do not replace it.
	/// </summary>
	public static ErrDlg s_inst;

	public MsgDlgCore m_core;

	public LinkedList<string> m_sendlist;

	/// <summary>
	/// Cached generic error entry and its original title template, because FindSAErr overwrites the
	/// title on that shared entry.
	/// </summary>
	private static MsgDlgCore.TextData s_genericErrData;

	private static string s_genericErrTitle;

	private void OnDestroy()
	{
		m_core = null;
		if (m_sendlist != null)
		{
			m_sendlist.Clear();
			m_sendlist = null;
		}
		// Clears the static reference only when it points here, so destroying a duplicate leaves
		// the live instance registered.
		if (s_inst == this)
		{
			s_inst = null;
		}
	}

	private void Awake()
	{
		if (s_inst == null)
		{
			s_inst = this;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (m_core != null && m_core.m_current != null)
		{
			m_core.m_current.AndroidEscKeyCheck();
		}
	}

	public static bool IsValid()
	{
		if (s_inst == null)
		{
			return false;
		}
		if (s_inst.m_core == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Does nothing when the id has no entry.
	/// </summary>
	public static void Open(string id, Action<int> clickCB, bool bgOpen = true, string send = null)
	{
		MsgDlgCore.TextData textData = Find(id);
		if (textData != null)
		{
			Open(textData, clickCB, bgOpen, send);
		}
	}

	public static void Open(MsgDlgCore.WindowSize size, string msg, string button1, Action<int> clickCB, bool bgOpen = true, bool escKeyEnable = false, string send = null)
	{
		OpenWithTitle(size, string.Empty, msg, button1, string.Empty, string.Empty, clickCB, bgOpen, escKeyEnable, send);
	}

	public static void Open(MsgDlgCore.WindowSize size, string msg, string button1, string button2, Action<int> clickCB, bool bgOpen = true, bool escKeyEnable = false, string send = null)
	{
		OpenWithTitle(size, string.Empty, msg, button1, button2, string.Empty, clickCB, bgOpen, escKeyEnable, send);
	}

	public static void Open(MsgDlgCore.WindowSize size, string msg, string button1, string button2, string button3, Action<int> clickCB, bool bgOpen = true, bool escKeyEnable = false, string send = null)
	{
		OpenWithTitle(size, string.Empty, msg, button1, button2, button3, clickCB, bgOpen, escKeyEnable, send);
	}

	public static void OpenWithTitle(MsgDlgCore.WindowSize size, string title, string msg, string button1, Action<int> clickCB, bool bgOpen = true, bool escKeyEnable = false, string send = null)
	{
		OpenWithTitle(size, title, msg, button1, string.Empty, string.Empty, clickCB, bgOpen, escKeyEnable, send);
	}

	public static void OpenWithTitle(MsgDlgCore.WindowSize size, string title, string msg, string button1, string button2, Action<int> clickCB, bool bgOpen = true, bool escKeyEnable = false, string send = null)
	{
		OpenWithTitle(size, title, msg, button1, button2, string.Empty, clickCB, bgOpen, escKeyEnable, send);
	}

	public static void OpenWithTitle(MsgDlgCore.WindowSize size, string title, string msg, string button1, string button2, string button3, Action<int> clickCB, bool bgOpen = true, bool escKeyEnable = false, string send = null)
	{
		if (!IsValid())
		{
			return;
		}
		MsgDlgCore.OpenParam openParam = new MsgDlgCore.OpenParam();
		openParam.m_size = size;
		openParam.m_title = title;
		openParam.m_message = msg;
		openParam.m_button1 = button1;
		openParam.m_button2 = button2;
		openParam.m_button3 = button3;
		openParam.m_clickCB = clickCB;
		openParam.m_preOpenCB = null;
		openParam.m_escKeyEnable = escKeyEnable;
		Open(openParam, bgOpen, send);
	}

	/// <summary>
	/// Size, texts and the escape-key flag come from the entry, while the callback comes from the
	/// caller.
	/// </summary>
	public static void Open(MsgDlgCore.TextData data, Action<int> clickCB, bool bgOpen = true, string send = null)
	{
		OpenWithTitle(data.m_size, data.m_title, data.m_message, data.m_button1, data.m_button2, data.m_button3, clickCB, bgOpen, data.m_escKeyEnable, send);
	}

	public static void Open(MsgDlgCore.OpenParam param, bool bgOpen = true, string send = null)
	{
		if (!IsValid())
		{
			return;
		}
		if (bgOpen)
		{
			OpenBg();
		}
		// The caller's callback is captured and param.m_clickCB is replaced in place. The wrapper
		// nulls cb after the first call, so a second click does not run it again. CloseBg still
		// runs on every call when bgOpen is set.
		Action<int> cb = param.m_clickCB;
		param.m_clickCB = delegate(int result)
		{
			if (cb != null)
			{
				cb(result);
				cb = null;
			}
			if (bgOpen)
			{
				CloseBg();
			}
		};
		s_inst.m_core.open(param);
		// The log entry is queued only after the dialog has been opened.
		if (!string.IsNullOrEmpty(send))
		{
			AddLog(send);
		}
	}

	public static bool IsOpening()
	{
		if (!IsValid())
		{
			return false;
		}
		return s_inst.m_core.isOpening();
	}

	private IEnumerator SendLog(string logStr)
	{
		yield return null;
	}

	/// <summary>
	/// StackFrame(1, true) describes the caller of this method. The result has the form
	/// "file,line,method,text", for example "Foo.cs,42,Void Bar(),msg". Without debug symbols the
	/// file name is empty and the line is 0.
	/// </summary>
	public static string GetLogStr(string text)
	{
		string text2 = string.Empty;
		int num = 0;
		string text3 = string.Empty;
		System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackFrame(1, true);
		if (stackFrame != null)
		{
			text2 = stackFrame.GetFileName();
			num = stackFrame.GetFileLineNumber();
			text3 = stackFrame.GetMethod().ToString();
		}
		return text2 + "," + num + "," + text3 + "," + text;
	}

	/// <summary>
	/// Needs only the instance and not m_core, and creates the list on first use.
	/// </summary>
	public static void AddLog(string send)
	{
		if (s_inst == null)
		{
			return;
		}
		if (s_inst.m_sendlist == null)
		{
			s_inst.m_sendlist = new LinkedList<string>();
		}
		s_inst.m_sendlist.AddLast(send);
	}

	public static void Close()
	{
		if (IsValid())
		{
			s_inst.m_core.close(false);
		}
	}

	public static void OpenBg()
	{
		if (IsValid())
		{
			s_inst.m_core.openBg();
		}
	}

	public static void CloseBg()
	{
		if (IsValid())
		{
			s_inst.m_core.closeBg();
		}
	}

	public static bool IsBgOpening()
	{
		if (!IsValid())
		{
			return false;
		}
		return s_inst.m_core.isBgOpening();
	}

	public static MsgDlgCore.TextData Find(string id)
	{
		if (!dialogData.DialogDic.ContainsKey(id))
		{
			return null;
		}
		return dialogData.DialogDic[id];
	}

	public static MsgDlgCore.TextData FindSAErr(int code)
	{
		// Pads the code to four digits, so 7 gives "sa_error_0007" and 12345 gives
		// "sa_error_12345".
		string id = $"sa_error_{code:0000}";
		return FindSAErr(id, code);
	}

	public static MsgDlgCore.TextData FindSAErr(string id, int code)
	{
		// A code of 0 yields no dialog data.
		if (code == 0)
		{
			return null;
		}
		MsgDlgCore.TextData textData = Find(id);
		if (textData == null)
		{
			// Falls back to the generic entry. Its template is saved the first time the entry is
			// seen, and each call formats the title from that template. For example, code 7 with
			// the template "Error {0}" gives "Error 7".
			textData = Find("sa_error_xxxx");
			if (s_genericErrData != textData)
			{
				s_genericErrData = textData;
				s_genericErrTitle = textData.m_title;
			}
			textData.m_title = string.Format(s_genericErrTitle, code);
		}
		else if (textData.m_title.Contains("{0:0000}"))
		{
			textData.m_title = string.Format(textData.m_title, code);
		}
		return textData;
	}

	/// <summary>
	/// Coroutine that ends at once when FindSAErr returns null. Otherwise it opens the dialog and
	/// yields once per frame until a button is clicked.
	/// </summary>
	public static IEnumerator OpenSAErr(int code, bool bgOpen = true, Action<int> clickCB = null)
	{
		MsgDlgCore.TextData data = FindSAErr(code);
		if (data != null)
		{
			bool dlgClose = false;
			Open(data, delegate(int result)
			{
				if (clickCB != null)
				{
					clickCB(result);
				}
				dlgClose = true;
			}, bgOpen);
			// Also stops waiting if the instance or core disappears, so the caller is not left
			// waiting.
			while (!dlgClose && IsValid())
			{
				yield return null;
			}
		}
	}
}
