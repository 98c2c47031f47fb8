/*
 * Builds a scrollable list of choice entries under this object, one instantiated child per entry,
 * and sends the picked index to a target object by message. Awake finds the nearest ancestor
 * Camera and the nearest UIPanel (this object included), caches the grid components and disables
 * the component. Set or SetA then creates children named by their zero-padded index and routes
 * their buttons to CBButton. They also lay out the text, enable the component and reposition the
 * grid and scroll view. While enabled, Update records whether each left click missed
 * checkCollider, so that CBButton can ignore such clicks. Reset destroys the children and any
 * return button and disables the component again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable] public class ADVSelCtrl : MonoBehaviour
{
	/// <summary>
	/// Prefab instantiated once per entry by Set, and by SetA when no selAsset is given.
	/// </summary>
	public GameObject selObj;

	public float interval;
	public int dispCount;

	/// <summary>
	/// When zero, the font size of the first entry's label is used instead.
	/// </summary>
	public int textSz;
	public Color textCol = Color.white;

	/// <summary>
	/// Receives functionName with the chosen index, or -1 from the return button.
	/// </summary>
	public GameObject target;
	public string functionName = string.Empty;
	[HideInInspector]
	public int selno = -1;
	/// <summary>
	/// When null, clicks are never treated as out of bounds.
	/// </summary>
	public Collider checkCollider;
	public Transform returnAssetPostion;

	int textSz1;
	Camera cam;
	/// <summary>
	/// Written by Update on each left mouse press and read by CBButton.
	/// </summary>
	bool outOfBounds = false;
	UIPanel panel;

	UIGrid grid;
	UIGridEx gridex;
	public Font m_PrefabFont = null;

	/// <summary>
	/// Return button created by SetA and destroyed by Reset.
	/// </summary>
	GameObject returnGO = null;

	void OnDestroy()
	{
		selObj = null;
		target = null;
		functionName = null;
		checkCollider = null;

		cam			= null;
		panel		= null;
		grid		= null;
		gridex		= null;
		m_PrefabFont = null;

		returnGO = null;
		returnAssetPostion = null;
	}

	void Awake()
	{
		Transform trans = transform.parent;
		while(trans != null)
		{
			if(trans.GetComponent<Camera>() != null)
			{
				cam = trans.GetComponent<Camera>();
				break;
			}
			else
			{
				trans = trans.parent;
			}
		}

		trans = this.transform;
		while(trans != null)
		{
			panel = trans.gameObject.GetComponent<UIPanel>();
			if(panel != null)
			{
				break;
			}
			else
			{
				trans = trans.parent;
			}
		}

		grid = this.gameObject.GetComponent<UIGrid>();
		gridex = this.gameObject.GetComponent<UIGridEx>();

		// Stays disabled, so Update does nothing, until Set or SetA has built the list.
		this.enabled = false;
	}

	public void Set(string[] strs)
	{
		ADVTextFunc				selTF = new ADVTextFunc();
		ADVTextSel				selTS = new ADVTextSel();

		textSz1 = textSz;

		float posy;

		if(strs.Length >= dispCount)
		{
			posy = 0.0f;
		}
		else
		{
			posy = -(interval * (dispCount-strs.Length));
		}

		GameObject[] gos = new GameObject[strs.Length];

		for(int i = 0; i < strs.Length; i++)
		{
			GameObject go = GameObject.Instantiate(selObj) as GameObject;
			// Zero-padded index, e.g. entry 3 becomes "0003", which CBButton parses back to 3.
			go.name = i.ToString("0000");

			// Assigning transform.parent keeps the world transform and so changes localScale; the
			// saved scale is restored afterwards to keep the prefab's own scale.
			Vector3 scl = go.transform.localScale;
			go.transform.parent = this.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = scl;

			UIDragScrollView[] dsvs = go.GetComponentsInChildren<UIDragScrollView>();
			foreach(UIDragScrollView dsv in dsvs)
			{
				dsv.enabled=true;
			}

			UIButtonMessage msg = go.GetComponentInChildren<UIButtonMessage>();
			msg.target = gameObject;
			msg.functionName = "CBButton";
			// The button object takes the entry's name so that CBButton can read the index from
			// it.
			msg.gameObject.name = go.name;

			gos[i] = go;

			posy -= interval;
		}

		for(int i = 0; i < strs.Length; i++)
		{
			// One text function and one selector are reused for every entry, so each pass
			// re-initialises them here and clears their lists at the end.
			selTF.Init();
			selTF.area = gos[i].GetComponentInChildren<UILabel>();

			// Once taken from the first label, textSz1 is no longer zero, so every later entry
			// uses that same size.
			if(textSz1 == 0)
			{
				textSz1 = selTF.area.fontSize;
			}

			selTF.textCol = textCol;
			selTF.textSize = textSz1;

			selTF.SetText(strs[i]);
			selTF.TextOut(true, false);

			selTS.area = selTF.area;
			selTS.CreateUILabels(selTF.lineLst);

			ADVTextFunc.ClearLineLst(selTF.lineLst);
			selTS.labelList.Clear();
		}

		this.enabled = true;

		if(grid != null)
		{
			grid.Reposition();
		}
		else if(gridex != null)
		{
			gridex.Reposition();
		}

		panel.gameObject.GetComponent<UIScrollView>().ResetPosition();
		// For fewer than four entries the view is moved down by (4 - count) * 100; e.g. 2 entries
		// move it by -200 on y.
		if(strs.Length < 4)
		{
			panel.gameObject.GetComponent<UIScrollView>().MoveRelative(new Vector3(0.0f, (4-strs.Length)*-100, 0.0f));
		}
	}

	/// <summary>
	/// Returns false before creating any entry when selAsset or retAsset is not a key of dicLdAS.
	/// When jv_extparams holds an array, it drives the entry count and child settings instead of
	/// strs.
	/// </summary>
	public bool SetA(string[] strs, Dictionary<string, GameObject> dicLdAS, string selAsset = null, string retAsset = null, JSONValue jv_extparams = null)
	{
		returnGO = null;

		if(selAsset != null && dicLdAS.ContainsKey(selAsset) == false)
		{
			return false;
		}
		if(retAsset != null)
		{
			if(dicLdAS.ContainsKey(retAsset) == false)
			{
				return false;
			}
			else
			{
				GameObject retPrefab;
				if(dicLdAS.TryGetValue(retAsset, out retPrefab) == false)
				{
					return false;
				}

				returnGO = GameObject.Instantiate(retPrefab) as GameObject;
				returnGO.transform.parent = returnAssetPostion;
				returnGO.transform.localPosition = Vector3.zero;
				returnGO.transform.localRotation = Quaternion.identity;
				returnGO.transform.localScale = Vector3.one;

				UIButtonMessage msg = returnGO.GetComponentInChildren<UIButtonMessage>();
				if(msg != null)
				{
					msg.target = gameObject;
					msg.functionName = "CBReturnButton";
				}
			}
		}

		int len = strs.Length;
		JSONArray lineparams = null;
		if(jv_extparams != null)
		{
			lineparams = jv_extparams.Array;
		}
		if(lineparams != null)
		{
			// The JSON array's length replaces strs.Length, so entries can outnumber or undercount
			// the strings.
			len = lineparams.Length;
		}

		ADVTextFunc				selTF = new ADVTextFunc();
		ADVTextSel				selTS = new ADVTextSel();

		textSz1 = textSz;

		GameObject[] gos = new GameObject[len];
		Dictionary<string, GameObject> dicChildObj = new Dictionary<string, GameObject>();
		GameObject prefab = null;

		for(int i = 0; i < len; i++)
		{
			dicChildObj.Clear();

			if(selAsset == null)
			{
				prefab = GameObject.Instantiate(selObj) as GameObject;
			}
			else
			{
				if(dicLdAS.TryGetValue(selAsset, out prefab) == false)
				{
					return false;
				}

				prefab = GameObject.Instantiate(prefab) as GameObject;

				UILabel[] labels = prefab.GetComponentsInChildren<UILabel>();
				foreach (UILabel label in labels)
				{
					// Labels that carry their own font setter keep their font; all others get
					// m_PrefabFont.
					if(label.gameObject.GetComponent<AssetBundlesetterUILabelSetter>() != null)
						continue;
					label.trueTypeFont = m_PrefabFont;
				}

				// Descendants are indexed by name for the JSON "objectname" lookup; names must be
				// unique within the prefab, because Add throws on a repeated key.
				Transform[] childs = prefab.GetComponentsInChildren<Transform>();
				foreach (Transform child in childs)
				{
					dicChildObj.Add(child.name, child.gameObject);
				}
			}

			prefab.name = i.ToString("0000");

			Vector3 scl = prefab.transform.localScale;
			prefab.transform.parent = this.transform;
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localRotation = Quaternion.identity;
			prefab.transform.localScale = scl;

			UIDragScrollView[] dsvs = prefab.GetComponentsInChildren<UIDragScrollView>();
			foreach(UIDragScrollView dsv in dsvs)
			{
				dsv.enabled=true;
			}

			UIButtonMessage msg = prefab.GetComponentInChildren<UIButtonMessage>();
			if(msg != null)
			{
				msg.target = gameObject;
				msg.functionName = "CBButton";
				msg.gameObject.name = prefab.name;
			}

			// Without selAsset, dicChildObj stays empty, so these per-line settings match no
			// child.
			if(lineparams != null)
			{
				
				JSONValue jv_linelist;
				if(lineparams[i].Obj.TryGetValue("lineparams", out jv_linelist) == false)
				{
					jv_linelist = null;
				}
				if(jv_linelist != null)
				{
					JSONArray jv_linearray = jv_linelist.Array;
					foreach(JSONValue jv_line in jv_linearray)
					{
						string objName = jv_line.Obj.GetString("objectname");
						if(dicChildObj.ContainsKey(objName))
						{
							GameObject child = dicChildObj[objName];
							string param = string.Empty;
							if(jv_line.Obj.TryGetString("text", out param))
							{
								UILabel label = child.GetComponent<UILabel>();
								if(label != null)
								{
									label.text = param;
								}
							}

							double dwParam = 0d;
							// "active" maps to AssetBoolProp: 0 hides the child, 1 shows it and
							// enables its buttons, 2 shows it with its buttons disabled, and 3
							// hides it.
							if(jv_line.Obj.TryGetNumber("active", out dwParam))
							{
								switch((int)dwParam)
								{
								case (int)ADVStd.AssetBoolProp.False:
									child.SetActive(false);
									break;
								case (int)ADVStd.AssetBoolProp.Dislabed:
									{
										child.SetActive(true);
										UIImageButton imageButton = child.GetComponent<UIImageButton>();
										if(imageButton != null)
										{
											imageButton.isEnabled = false;
										}
										UIButton button = child.GetComponent<UIButton>();
										if(button != null)
										{
											button.isEnabled = false;
										}
									}
									break;
								case (int)ADVStd.AssetBoolProp.SelectAbled:
									child.SetActive(false);
									break;
								case (int)ADVStd.AssetBoolProp.True:
									child.SetActive(true);
									{
										UIButton button = child.GetComponent<UIButton>();
										if(button != null)
										{
											button.isEnabled = true;
										}
										UIImageButton imageButton = child.GetComponent<UIImageButton>();
										if(imageButton != null)
										{
											imageButton.isEnabled = true;
										}
									}
									break;
								}
							}
						}
					}
				}
			}

			gos[i] = prefab;
		}

		// Text layout runs only when no JSON array was given; in that case gos has strs.Length
		// entries.
		if(lineparams==null)
		{
			for(int i = 0; i < strs.Length; i++)
			{
				UILabel lb = null;
				
				if(selAsset == null)
				{
					lb = gos[i].GetComponentInChildren<UILabel>();
				}
				else
				{
					UILabel[] labels = gos[i].GetComponentsInChildren<UILabel>();

					foreach(UILabel ret in labels)
					{
						// With an asset prefab, the last label whose name contains "main" receives
						// the text.
						if(ret.name.IndexOf("main") != -1)
						{
							lb = ret;
						}
					}
				}

				// Entries without a matching label keep the prefab's own text.
				if(lb == null)
				{
					continue;
				}

				selTF.Init();
				selTF.area = lb;
				selTF.area.text = "\u3000";
				
				if(selAsset == null)
				{
					if(textSz1 == 0)
					{
						textSz1 = selTF.area.fontSize;
					}

					selTF.textCol = textCol;
				}
				else
				{
					selTF.textCol = lb.color;
					textSz1 = selTF.area.fontSize;
				}

				selTF.textSize = textSz1;
				
				selTF.SetText(strs[i]);
				selTF.TextOut(true, false);
				
				selTS.area = selTF.area;
				selTS.CreateUILabels(selTF.lineLst);
				
				ADVTextFunc.ClearLineLst(selTF.lineLst);
				selTS.labelList.Clear();
			}
		}

		this.enabled = true;

		if(grid != null)
		{
			grid.Reposition();
		}
		else if(gridex != null)
		{
			gridex.Reposition();
		}

		panel.gameObject.GetComponent<UIScrollView>().ResetPosition();

		return true;
	}
	
	public void Reset()
	{
		// Children are collected before any is destroyed.
		GameObject[] gos = new GameObject[transform.childCount];
		
		for(int i = 0; i < gos.Length; i++)
		{
			gos[i] = transform.GetChild(i).gameObject;
		}

		foreach(GameObject go in gos)
		{
			Destroy(go);
		}

		if(returnGO != null)
		{
			Destroy(returnGO);
		}

		this.enabled = false;
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0) && checkCollider != null)
		{
			// Hit-tests only checkCollider along the camera ray through the mouse position.
			Ray cameraRay = cam.ScreenPointToRay(Input.mousePosition);

			RaycastHit info = new RaycastHit();
			outOfBounds = !checkCollider.Raycast(cameraRay, out info, Mathf.Infinity);
		}
	}

	void CBButton(object obj)
	{
		// A press that started outside checkCollider sends no selection.
		if(outOfBounds)
		{
			return;
		}

		selno = int.Parse((obj as GameObject).name);
		target.SendMessage(functionName, selno, SendMessageOptions.DontRequireReceiver);
	}

	void CBReturnButton(object obj)
	{
		// Sends -1, the same value selno holds before any pick.
		target.SendMessage(functionName, -1, SendMessageOptions.DontRequireReceiver);
	}
}
