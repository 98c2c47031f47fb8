/*
 * Runs a gacha screen as a phase machine driven each frame in Update through ph. It waits for
 * login, fetches gacha data and the player's gold and stone counts through EndPoints, and runs an
 * intro script before idling at phase 10. Button clicks, routed by their parent's name, change
 * scenes, close dialogs or start draws. Coroutines and ADVGacha callbacks move ph forward. cams[0]
 * takes main UI input, cams[1] handles the dialog and cams[2] shows the drawn card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public class GachaCtrl : MonoBehaviour
{
	public Camera[] cams;
	public UILabel labelStone;
	public UILabel labelGold;
	public GameObject[] conf;
	public GameObject[] warn;
	public Card card;
	public GameObject endPointsPrefab;
	public string login_id;

	/// <summary>
	/// GetSA reads the entry at index sel to build its draw request.
	/// </summary>
	private JSONArray jaGacha;
	/// <summary>
	/// Only the gold and stone keys are ever written, from the player's item list.
	/// </summary>
	private Dictionary<string, int> gp = new Dictionary<string, int>() {
		{"gold", 0},
		{"stone", 0},
	};
	private int sel = 0;
	/// <summary>
	/// Phases without a case (1, 10, 21, 51) do nothing and wait for a callback or click to set the
	/// next phase.
	/// </summary>
	private int ph = 0;
	private GameObject curWin;
	/// <summary>
	/// Chooses the TweenEnd branch. A value of 1 leaves main UI input off because a draw follows.
	/// </summary>
	private int retmode;

	/// <summary>
	/// Card rarity from the last draw; phase 26 plays the rare sound when it is above zero.
	/// </summary>
	private int rare;

	private JSONObject gachas_json;

	void OnDestroy()
	{
		cams = null;
		labelStone = null;
		labelGold = null;
		conf = null;
		warn = null;
		card = null;
		endPointsPrefab = null;
		login_id = null;

		if (jaGacha != null)
		{
			jaGacha.Clear();
			jaGacha = null;
		}

		gp.Clear();
		gp = null;
		curWin = null;

		if (gachas_json != null)
		{
			gachas_json.Clear();
			gachas_json = null;
		}
	}

	/// <summary>
	/// Creates the EndPoints singleton if none exists, since the coroutines call EndPoints.s_inst.
	/// </summary>
	void Awake()
	{
		if (EndPoints.s_inst == null)
		{
			Debug.Log("Instantiate( endPointsPrefab )");
			GameObject.Instantiate(endPointsPrefab);
		}
	}

	// Use this for initialization
	void Start()
	{
		// Main UI input and cameras 1 and 2 stay off until phase 5 turns input back on.
		cams[0].gameObject.GetComponent<UICamera>().enabled = false;
		cams[1].enabled = false;
		cams[1].gameObject.GetComponent<UICamera>().enabled = false;
		cams[2].enabled = false;
	}

	/// <summary>
	/// Fetches gacha data, keeps the whole response in gachas_json and refreshes the currency
	/// labels before calling act.
	/// </summary>
	IEnumerator StartSA(System.Action act)
	{
		yield return StartCoroutine(EndPoints.s_inst.gachas(-1));
		Debug.Log(EndPoints.s_inst.text);
		JSONObject jobj = JSONObject.Parse(EndPoints.s_inst.text);

		gachas_json = jobj;

		JSONArray ja = jobj.GetObject("player").GetArray("items");
		for (int i = 0; i < ja.Length; i++)
		{
			string item = ja[i].Obj.GetString("mst_item_id");
			if (item == "gold" || item == "stone")
			{
				// The JSON number is truncated to int; for example, 120.0 becomes 120.
				gp[item] = (int)ja[i].Obj.GetNumber("count");
			}
		}

		labelGold.text = string.Empty + (int)gp["gold"];
		labelStone.text = string.Empty + (int)gp["stone"];

		act();
	}

	/// <summary>
	/// Sends the draw request and shows the first reward as a card. It sets ph to 25 itself when it
	/// finishes.
	/// </summary>
	IEnumerator GetSA(System.Action act)
	{
		JSONObject tar = jaGacha[sel].Obj;

		yield return StartCoroutine(EndPoints.s_inst.gacha(tar.GetString("gacha_id"), false, tar.GetString("mst_item_id"), (int)tar.GetNumber("count")));
		Debug.Log(EndPoints.s_inst.text);
		JSONObject jobj = JSONObject.Parse(EndPoints.s_inst.text);
		JSONArray ja = jobj.GetObject("player").GetArray("items");
		for (int i = 0; i < ja.Length; i++)
		{
			string item = ja[i].Obj.GetString("mst_item_id");
			if (item == "gold" || item == "stone")
			{
				gp[item] = (int)ja[i].Obj.GetNumber("count");
			}
		}

		labelGold.text = string.Empty + (int)gp["gold"];
		labelStone.text = string.Empty + (int)gp["stone"];

		string cardid = jobj.GetArray("rewards")[0].Obj.GetString("name");

		// The reward's name is the card id and is also used as the key into the personality list.
		card.Init(ParamWatcher.personalitylist, cardid, 0, 1, 0, 3);
		card.SetElementType(cardid, ParamWatcher.personalitylist_jo, ParamWatcher.magiclist, false);

		rare = (int)ParamWatcher.personalitylist_jo.GetObject(cardid).GetNumber("rare");

		jobj.Clear();
		jobj = null;

		ph = 25;
	}

	// Update is called once per frame
	void Update()
	{
		switch (ph)
		{
			case 0:
				// Moving to phase 1 right away makes sure the startup coroutine is started only
				// once after login.
				if (EndPoints.LoginState)
				{
					StartCoroutine(StartSA(() =>
					{
						ADVGacha.s_inst.Init("imoto", "CAS_cardstrengthen", () =>
						{
							ph = 5;
						});
					}));
					ph++;
				}
				break;
			case 5:
				SEADMan.PlayBGMDirect("sounds/bgm/gacha");
				cams[0].gameObject.GetComponent<UICamera>().enabled = true;
				ADVGacha.s_inst.fadeCtrl.Play(1, 0.0001F);
				ph = 10;
				break;

			// Waits until TweenEnd has cleared curWin. Moving to 21 keeps the draw request from
			// starting twice.
			case 20:
				if (curWin == null)
				{
					ph++;

					StartCoroutine(GetSA(() =>
					{
						ph = 25;
					}));
				}
				break;
			// Adds one frame between the draw result and the card reveal.
			case 25:
				ph++;
				break;
			case 26:
				// Shows the card camera and plays the card's opening tween along with a rarity
				// sound.
				cams[2].enabled = true;
				TweenCtrl tc = card.transform.parent.gameObject.GetComponent<TweenCtrl>();
				tc.Play(1);
				Debug.Log("rare:" + rare);
				if (rare > 0)
				{
					SEADMan.Play("cardget_rare", 0, SEADMan.soundType.ETC);
				}
				else
				{
					SEADMan.Play("cardget_nomal", 0, SEADMan.soundType.ETC);
				}
				ph++;
				break;
			case 27:
				TweenCtrl tc2 = card.transform.parent.gameObject.GetComponent<TweenCtrl>();
				if (tc2.IsExec())
				{
					break;
				}
				ph++;
				break;
			case 28:
				// A left-button release starts the card's closing tween.
				if (Input.GetMouseButtonUp(0))
				{
					TweenCtrl tc21 = card.transform.parent.gameObject.GetComponent<TweenCtrl>();
					tc21.Play(2);
					ph++;
				}
				break;
			case 29:
				TweenCtrl tc3 = card.transform.parent.gameObject.GetComponent<TweenCtrl>();
				if (tc3.IsExec())
				{
					break;
				}
				// Once the closing tween is done, it restores main UI input and hides the dialog
				// and card cameras, then goes back to idle.
				cams[0].gameObject.GetComponent<UICamera>().enabled = true;
				cams[1].enabled = false;
				cams[2].enabled = false;
				ph = 10;
				break;

			// Reached through the cut-in callback. Phase 51 waits until the gacha script calls
			// back with 52.
			case 50:
				ADVGacha.s_inst.DestCutIn();
				ADVGacha.s_inst.WhiteOut(0.0001F);
				ph++;
				ADVGacha.s_inst.StartGachaScript(true, () =>
				{
					ph = 52;
				});
				break;
			case 52:
				ADVGacha.s_inst.WhiteIn(1F);
				ph++;
				break;
			case 53:
				if (!ADVGacha.s_inst.IsExecWipe())
				{
					ph++;
				}
				break;
			// A click removes the script and returns to idle with main UI input on.
			case 54:
				if (Input.GetMouseButtonUp(0))
				{
					ADVGacha.s_inst.DestGachaScript();
					cams[0].gameObject.GetComponent<UICamera>().enabled = true;
					ph = 10;
				}
				break;
		}
	}
	void OnClick(GameObject obj)
	{
		string objname = obj.transform.parent.gameObject.name;
		Debug.Log("push:" + objname);

		// Navigation buttons clear the loader's scene fields and start the named built-in scene.
		if (objname == "back" || objname == "scene_title" || objname == "01_button_mypage_root")
		{
			SEADMan.StopBGM();
			SceneLoader.s_inst.SceneName = null;
			SceneLoader.s_inst.AssetBundleNames = null;
			SceneLoader.s_inst.AdditionBuiltinScene = null;
			SceneLoader.s_inst.KickoffBuiltinScene = "MyPageV2Kicker";
			SceneLoader.s_inst.Go();
		}
		else if (objname == "custom" || objname == "06_button_deck_root")
		{
			SEADMan.StopBGM();
			PlayerPrefs.SetInt("CharaPerformanceFrom", 0);
			SceneLoader.s_inst.SceneName = null;
			SceneLoader.s_inst.AssetBundleNames = null;
			SceneLoader.s_inst.AdditionBuiltinScene = null;
			SceneLoader.s_inst.KickoffBuiltinScene = "Mission_SupportSelect";
			SceneLoader.s_inst.Go();
		}
		else if (objname == "yes")
		{
			// retmode is set before the tween starts so TweenEnd keeps main UI input off. The
			// clicked collider is disabled to stop repeat clicks.
			retmode = 1;
			curWin.GetComponent<TweenCtrl>().Play(2);
			obj.GetComponentInChildren<Collider>().enabled = false;
			retmode = 1;
			ph = 20;
		}
		else if (objname == "no")
		{
			// Cancels the dialog and turns its colliders back on so its buttons work again next
			// time.
			curWin.GetComponent<TweenCtrl>().Play(2);
			Collider[] cols = curWin.GetComponentsInChildren<Collider>();
			for (int i = 0; i < cols.Length; i++)
			{
				cols[i].enabled = true;
			}
			retmode = 0;
		}
		else if (objname == "ok")
		{
			curWin.GetComponent<TweenCtrl>().Play(2);
			obj.GetComponentInChildren<Collider>().enabled = false;
			retmode = 0;
		}
		else if (objname.StartsWith("premium"))
		{
			ADVGacha.s_inst.PlayCutIn(() =>
			{
				ph = 50;
			});
			// Main UI input stays off during the cut-in and is turned back on in phase 54.
			cams[0].gameObject.GetComponent<UICamera>().enabled = false;
		}
		else if (objname.StartsWith("kizuna"))
		{
			ADVGacha.s_inst.PlayCutIn(() =>
			{
				ph = 50;
			});
			cams[0].gameObject.GetComponent<UICamera>().enabled = false;
		}
	}
	/// <summary>
	/// Both branches turn the dialog's colliders back on, hide the dialog and clear curWin, which
	/// lets phase 20 go ahead. Only retmode 0 turns main UI input back on.
	/// </summary>
	void TweenEnd()
	{
		switch (retmode)
		{
			case 0:
				cams[0].gameObject.GetComponent<UICamera>().enabled = true;
				cams[1].enabled = false;
				cams[1].gameObject.GetComponent<UICamera>().enabled = false;

				Collider[] cols = curWin.GetComponentsInChildren<Collider>();
				for (int i = 0; i < cols.Length; i++)
				{
					cols[i].enabled = true;
				}
				curWin.SetActive(false);
				curWin = null;
				break;
			case 1:
				cams[1].gameObject.GetComponent<UICamera>().enabled = false;

				Collider[] cols2 = curWin.GetComponentsInChildren<Collider>();
				for (int i = 0; i < cols2.Length; i++)
				{
					cols2[i].enabled = true;
				}
				curWin.SetActive(false);
				curWin = null;
				break;
		}
	}
}
