/*
 * Drives the friend top menu. Start registers the shortcut handlers, plays the background music
 * named in m_BGMDataStr if one is set, and starts init. Init resets the status bar, then through
 * ADVStd init and a mode change to TOP it requests the guide text and fills the friend count
 * labels. The counts come from ParamWatcher.friendStatus, which is fetched from friendlist only
 * while it is null. Menu presses, Return, the CP button and the shortcut each store a destination
 * in sname and fade out, and Update dispatches on sname once the fade has finished.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FriendTop : MonoBehaviour
{
	public string m_BGMDataStr;
	public GameObject m_Status;
	public UILabel m_count1;
	public UILabel m_count2;
	public Camera GuidnguiCam;
	public UILabel GuidtextArea;
	public string Guidhtmlurl;
	public TextAsset Guidjsontext;

	private bool isReturnOK;
	/// <summary>
	/// The destination read by Update: "MyPageV2Kicker", "shortcut", or any other scene name, which
	/// goes to Application.LoadLevel.
	/// </summary>
	private string sname;

	private void OnDestroy()
	{
		m_Status = null;
		m_count1 = null;
		m_count2 = null;
		GuidnguiCam = null;
		GuidtextArea = null;
		Guidjsontext = null;
		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();
	}

	private IEnumerator _init()
	{
		if (null != m_Status)
		{
			var comp = m_Status.GetComponent(typeof(StatusBar)) as StatusBar;
			if (null != comp) comp.Reset();
		}

		// initSub starts only inside the nested callbacks, so the counts load after the ADV init
		// and the mode change; _init itself returns at once.
		ADVStd.s_inst.Init(delegate ()
		{
			ADVCore.ChangeMode(ADVCore.Mode.TOP, delegate ()
			{
				ADVStd.s_inst.GetGuideText("friendTop");
				StartCoroutine(initSub());
			});
		});

		yield return true;
	}

	private IEnumerator initSub()
	{
		// The fetch runs only when no friend status is cached, and a status of 0 is taken as
		// success before SetData.
		if (ParamWatcher.friendStatus == null)
		{
			int st = 0;
			string txt = string.Empty;
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.friendlist(), delegate (int _st, string _txt) { st = _st; txt = _txt; }, true));
			if (st == 0)
			{
				ParamWatcher.SetData(txt);
			}
		}

		// Checked again because the fetch may fail, in which case both labels show 0.
		if (ParamWatcher.friendStatus == null)
		{
			m_count1.text = "0";
			m_count2.text = "0";
			yield break;
		}

		double num;
		// The cast truncates any fraction, so 12.9 shows as 12.
		if (ParamWatcher.friendStatus.TryGetNumber("friends_count", out num)) m_count1.text = "" + (int)num;
		else m_count1.text = "0";
		if (ParamWatcher.friendStatus.TryGetNumber("max_friends", out num)) m_count2.text = "" + (int)num;
		else m_count2.text = "0";

		yield return true;
	}

	public void init()
	{
		StartCoroutine(_init());
	}

	// Use this for initialization
	private void Start()
	{
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.Friend, CheckSC, NotifySC);
		if (!string.IsNullOrEmpty(m_BGMDataStr)) SEADMan.PlayBGMDirect("sounds/bgm/" + m_BGMDataStr);
		init();
	}

	// Update is called once per frame
	private void Update()
	{
		if (isReturnOK && !SceneLoader.s_inst.IsFadeExec())
		{
			isReturnOK = false;
			// For MyPageV2Kicker, the scene and bundle fields are cleared and the kickoff scene is
			// set before SceneLoader.Go runs.
			if (sname == "MyPageV2Kicker")
			{
				SceneLoader.s_inst.SceneName = null;
				SceneLoader.s_inst.AssetBundleNames = null;
				SceneLoader.s_inst.AdditionBuiltinScene = null;
				SceneLoader.s_inst.KickoffBuiltinScene = "MyPageV2Kicker";
				SceneLoader.s_inst.Go();
			}
			else if (sname == "shortcut") ShortCutCtrl.Jump();
			else Application.LoadLevel(sname);
		}
	}

	private void OnPressItem(GameObject go)
	{
		var name = go.transform.parent.gameObject.name;
		// The three checks are independent, so if a name matches more than one, the last match
		// sets sname.
		if (name.IndexOf("001") >= 0)
		{
			Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_FRIENDLIST;
			sname = "Mission_SupportSelect";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
		}

		if (name.IndexOf("002") >= 0)
		{
			Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_FRIENDREQUEST;
			sname = "Mission_SupportSelect";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
		}

		if (name.IndexOf("003") >= 0)
		{
			sname = "FriendSearch";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
		}
	}

	public void OnClickBPRecover()
	{
		// A true result leaves through the shortcut path; otherwise this screen's shortcut
		// handlers are registered again.
		BPRecoverSeq.StartSeq((b) =>
		{
			if (b) NotifySC();
			else ShortCutCtrl.SetUp(ShortCutCtrl.Location.Friend, CheckSC, NotifySC);
		}, 0);
	}

	public void OnClickReturn()
	{
		if (MsgDlg.IsBgOpening()) return; // ダイアログが出ていたら何もしない
		TeamInfo.jsontext = null;
		sname = "MyPageV2Kicker";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	public void OnClickCP()
	{
		TeamInfo.jsontext = null;
		sname = "MyPageV2Kicker";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
		// The prefs mv2kNext and mv2kBack are written while the fade runs, before Update starts
		// the kicker.
		PlayerPrefs.SetString("mv2kNext", "CommuSelect");
		PlayerPrefs.SetString("mv2kBack", "FriendTop");
		BtnHolder.SetActiveLate("button_cp", false);
	}

	public void OnClickLV()
	{
		ParamWatcher.s_inst.DispPlayerLvInfo();
	}

	private bool CheckSC()
	{
		if (MsgDlg.IsBgOpening()) return false; // ダイアログが出ていたら何もしない
		return true;
	}

	private void NotifySC()
	{
		TeamInfo.jsontext = null;
		// "shortcut" makes Update call ShortCutCtrl.Jump.
		sname = "shortcut";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}
}
