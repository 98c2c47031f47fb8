/*
 * Displays one card: it loads the card's base image, and for trimmed cards a rarity frame, from
 * asset bundles, then fills level, power, speed or point readouts, the name, the rarity star and
 * badge sprites from a PersonalityInfo record. Each Init method first stores a thumbnail type on
 * the shared ThumbTypeClass, which turns a card image id into bundle and asset names that the
 * download coroutines load by. The Init methods start the download and fill stats at once, while
 * the InitSync methods are coroutines that wait for the texture before filling stats. Start hides
 * the base, frame and element until loading shows them again.
 */
using System.Collections;
using UnityEngine;

public class Card : MonoBehaviour
{
	/// <summary>
	/// Holds the chosen thumbnail size and the names derived from it; set m_thumbType before
	/// MakeThumbTypeName, because that call rebuilds every name from it.
	/// </summary>
	public class ThumbTypeClass
	{
		public enum ThumbType
		{
			FULL,
			THUMBNAIL,
			TRIMMED,
			MID
		}

		public ThumbType m_thumbType;

		public string m_cardBaseName = string.Empty;

		public string m_cardBaseItemName = string.Empty;

		public string m_cardFrameTypeName = string.Empty;

		/// <summary>
		/// All three names are cleared first, so THUMBNAIL leaves them empty. Example: id "c01"
		/// with TRIMMED gives base and item name "c01_s" plus a frame name, FULL gives "c01_l" and
		/// no frame, MID gives "c01_m". Only TRIMMED sets a frame name, so only trimmed cards get a
		/// frame loaded.
		/// </summary>
		public void MakeThumbTypeName(string id, PersonalityInfo.Rarity rare)
		{
			m_cardBaseName = string.Empty;
			m_cardBaseItemName = string.Empty;
			m_cardFrameTypeName = string.Empty;
			switch (m_thumbType)
			{
			case ThumbType.FULL:
				m_cardBaseName = string.Empty + id + "_l";
				m_cardBaseItemName = m_cardBaseName;
				break;
			case ThumbType.THUMBNAIL:
				break;
			case ThumbType.TRIMMED:
				m_cardBaseName = string.Empty + id + "_s";
				m_cardBaseItemName = m_cardBaseName;
				m_cardFrameTypeName = MakeCardFrameTypeName(id, rare);
				break;
			case ThumbType.MID:
				m_cardBaseName = string.Empty + id + "_m";
				m_cardBaseItemName = m_cardBaseName;
				break;
			}
		}

		public static string MakeCardFrameTypeName(string cname, PersonalityInfo.Rarity rare)
		{
			string text = null;
			// A rarity of int.MaxValue means "look it up": the rarity then comes from the record
			// found by name, and null is returned when no record exists. Any other rarity builds
			// "Cardframe_" + its rarity string + "_thumb" directly.
			if (rare == (PersonalityInfo.Rarity)int.MaxValue)
			{
				PersonalityInfo personalityInfo = PersonalityInfo.Find(cname);
				if (personalityInfo != null)
				{
					return "Cardframe_" + PersonalityInfo.GetRarityStr(personalityInfo.m_rarity) + "_thumb";
				}
				return text;
			}
			return "Cardframe_" + PersonalityInfo.GetRarityStr(rare) + "_thumb";
		}

		/// <summary>
		/// Always takes the rarity from the record found by name; returns null when none is found.
		/// </summary>
		public static string MakeCardFrameTypeName(string cname)
		{
			string result = null;
			PersonalityInfo personalityInfo = PersonalityInfo.Find(cname);
			if (personalityInfo != null)
			{
				result = "Cardframe_" + PersonalityInfo.GetRarityStr(personalityInfo.m_rarity) + "_thumb";
			}
			return result;
		}
	}

	public GameObject m_root;

	public GameObject m_level;

	public GameObject m_power;

	public GameObject m_speed;

	public string m_levelImageName = "LevelNo_";

	public string m_powerImageName = "PowerNo_";

	public string m_speedImageName = "SpeedNo_";

	public UITexture m_base;

	public UITexture m_frame;

	public UISprite m_element;

	public UILabel m_name;

	public UISprite m_cospre;

	public UISprite m_new;

	[SerializeField]
	private UISprite m_equip;

	[SerializeField]
	private UILabel m_equipPositionLabel;

	[SerializeField]
	private UISprite m_equipPositionBase;

	public GameObject m_loadingRoot;

	public UISprite m_loading;

	public GameObject[] m_stars;

	public GameObject m_pointRoot;

	public UILabel m_point;

	public string m_mst_persona_id;

	/// <summary>
	/// When true, OnDestroy hides and detaches the textures through destroyTexture.
	/// </summary>
	public bool m_isSelfDestroy = true;

	public bool m_isDestroyTexture = true;

	/// <summary>
	/// Set by the download coroutines, InitNoTex and SetRarity; read through rare.
	/// </summary>
	private PersonalityInfo.Rarity m_rarity;

	public Texture m_baseSubTexture;

	/// <summary>
	/// Base texture saved by SetToSub so ResetToSub can put it back.
	/// </summary>
	private Texture m_baseTexturePush;

	/// <summary>
	/// A value of 2 makes SetElementTypeSprite show the element even when isUse is false.
	/// </summary>
	public int m_prefabType;

	private bool m_started;

	public ThumbTypeClass m_thumbTypeClass;

	/// <summary>
	/// Request id of the bundle load in progress; handed to Unload after each load and then
	/// cleared.
	/// </summary>
	private string ldReqId;

	public PersonalityInfo.Rarity rare => m_rarity;

	public Texture baseSubTexture => m_baseSubTexture;

	public bool started => m_started;

	/// <summary>
	/// After the optional texture release, every UI reference is dropped.
	/// </summary>
	private void OnDestroy()
	{
		if (m_isSelfDestroy)
		{
			destroyTexture();
		}
		m_root = null;
		m_level = null;
		m_power = null;
		m_speed = null;
		m_base = null;
		m_frame = null;
		m_element = null;
		m_name = null;
		m_cospre = null;
		m_new = null;
		m_equip = null;
		m_equipPositionLabel = null;
		m_equipPositionBase = null;
		m_loadingRoot = null;
		m_loading = null;
		m_stars = null;
		m_pointRoot = null;
		m_point = null;
		m_baseSubTexture = null;
		m_baseTexturePush = null;
		m_thumbTypeClass = null;
	}

	/// <summary>
	/// Creates the helper only when none was assigned, so an assigned instance keeps its type; the
	/// Init methods write to it, so it must exist before they run.
	/// </summary>
	private void Awake()
	{
		if (m_thumbTypeClass == null)
		{
			m_thumbTypeClass = new ThumbTypeClass();
		}
	}

	/// <summary>
	/// m_base is used without a null check, so every card needs a base texture widget; the frame,
	/// loading root and element are optional.
	/// </summary>
	private void Start()
	{
		if (m_loadingRoot != null)
		{
			m_loadingRoot.SetActive(false);
		}
		m_base.enabled = false;
		if (m_frame != null)
		{
			m_frame.enabled = false;
		}
		m_started = true;
		if (m_element != null)
		{
			m_element.spriteName = null;
			m_element.enabled = false;
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Loads the base image, then the frame only when a frame widget exists and a frame name was
	/// built. Each load waits, one frame at a time, for the bundle callback to set end, then waits
	/// for the asset, then unloads the request. If the callback delivers null, the base is still
	/// enabled with whatever texture it already had.
	/// </summary>
	private IEnumerator _TextureDownload(string id, PersonalityInfo.Rarity rare)
	{
		m_thumbTypeClass.MakeThumbTypeName(id, rare);
		m_rarity = rare;
		AssetBundleContainer ac = null;
		bool end = false;
		ldReqId = AssetBundleMan.s_inst.Load(m_thumbTypeClass.m_cardBaseName, delegate(AssetBundleContainer p)
		{
			ac = p;
			end = true;
		});
		while (!end)
		{
			yield return null;
		}
		if (ac != null)
		{
			yield return ac.LoadAsset<Texture>(m_thumbTypeClass.m_cardBaseItemName);
			m_base.mainTexture = (ac.AssetObj as Texture);
		}
		AssetBundleMan.s_inst.Unload(ldReqId);
		ldReqId = null;
		m_base.enabled = true;
		// Ends after the base for every thumbnail type but TRIMMED, since only TRIMMED builds a
		// frame name.
		if (!(m_frame != null) || string.IsNullOrEmpty(m_thumbTypeClass.m_cardFrameTypeName))
		{
			yield break;
		}
		// The flag is reset so the second wait does not pass at once on the value left by the
		// first load.
		end = false;
		ldReqId = AssetBundleMan.s_inst.Load(m_thumbTypeClass.m_cardFrameTypeName, delegate(AssetBundleContainer p)
		{
			ac = p;
			end = true;
		});
		while (!end)
		{
			yield return null;
		}
		if (ac != null)
		{
			yield return ac.LoadAsset<Texture>(m_thumbTypeClass.m_cardFrameTypeName);
			m_frame.mainTexture = (ac.AssetObj as Texture);
		}
		AssetBundleMan.s_inst.Unload(ldReqId);
		ldReqId = null;
		m_frame.enabled = true;
	}

	/// <summary>
	/// Same base-image load as _TextureDownload, but the result goes into m_baseSubTexture and is
	/// not shown; SetToSub swaps it in later. No frame is loaded.
	/// </summary>
	private IEnumerator _TextureSubDownload(string id, PersonalityInfo.Rarity rare)
	{
		m_thumbTypeClass.MakeThumbTypeName(id, rare);
		m_rarity = rare;
		AssetBundleContainer ac = null;
		bool end = false;
		ldReqId = AssetBundleMan.s_inst.Load(m_thumbTypeClass.m_cardBaseName, delegate(AssetBundleContainer p)
		{
			ac = p;
			end = true;
		});
		while (!end)
		{
			yield return null;
		}
		if (ac != null)
		{
			yield return ac.LoadAsset<Texture>(m_thumbTypeClass.m_cardBaseItemName);
			m_baseSubTexture = (ac.AssetObj as Texture);
		}
		AssetBundleMan.s_inst.Unload(ldReqId);
		ldReqId = null;
	}

	/// <summary>
	/// Hides the base and frame and detaches their textures and the sub texture; the widgets
	/// themselves stay.
	/// </summary>
	public void destroyTexture()
	{
		if (m_base != null)
		{
			m_base.enabled = false;
			if (m_base.mainTexture != null)
			{
				m_base.mainTexture = null;
			}
		}
		if (m_frame != null)
		{
			m_frame.enabled = false;
			if (m_frame.mainTexture != null)
			{
				m_frame.mainTexture = null;
			}
		}
		if (m_baseSubTexture != null)
		{
			m_baseSubTexture = null;
		}
	}

	/// <summary>
	/// At most one spell is counted, the normal one: 1 when the record has it, 0 for a null record
	/// or none.
	/// </summary>
	private int GetMagicsCount(PersonalityInfo pi)
	{
		if (pi != null)
		{
			if (pi.m_normalMagic != null)
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Any index below 1 returns the normal spell; higher indexes, a null record or a missing spell
	/// give null.
	/// </summary>
	private PersonalityInfo.Magic GetMagicsItem(PersonalityInfo pi, int index)
	{
		if (pi != null)
		{
			if (pi.m_normalMagic != null)
			{
				if (index < 1)
				{
					return pi.m_normalMagic;
				}
				return null;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// The sprite is shown only with a record and either isUse or prefab type 2; otherwise its name
	/// is cleared and it is hidden.
	/// </summary>
	public void SetElementTypeSprite(PersonalityInfo pi, bool isUse)
	{
		if (!(m_element != null))
		{
			return;
		}
		if (pi != null && (isUse || m_prefabType == 2))
		{
			m_element.enabled = false;
			m_element.spriteName = PersonalityInfo.GetCardElementSpriteName(pi.m_element);
			m_element.enabled = true;
		}
		else
		{
			m_element.spriteName = null;
			m_element.enabled = false;
		}
	}

	/// <summary>
	/// Unlike the other overload, a null name also hides every stat readout through ClearInfo.
	/// </summary>
	public void SetElementType(string cname, string pljson, string mljson, bool isUse = false)
	{
		if (cname != null)
		{
			SetElementTypeSprite(PersonalityInfo.Find(pljson, cname), isUse);
		}
		else
		{
			SetElementTypeSprite(null, isUse);
			ClearInfo();
		}
	}

	public void SetElementType(string cname, bool isUse = false)
	{
		if (cname != null)
		{
			SetElementTypeSprite(PersonalityInfo.Find(cname), isUse);
		}
		else
		{
			SetElementTypeSprite(null, isUse);
		}
	}

	/// <summary>
	/// Later checks overwrite earlier ones: isNew and isComposite both true with MID give "compo",
	/// and an autoAction of Sale then replaces it with "autobuy". On TRIMMED, each listed auto
	/// action blanks the name. m_new must be assigned, and this method does not enable it.
	/// </summary>
	public void SetNewSpriteName(bool isNew, bool isComposite, RewardInfo.AutoActioin autoAction, ThumbTypeClass.ThumbType _thumbType = ThumbTypeClass.ThumbType.MID)
	{
		if (isNew)
		{
			if (_thumbType == ThumbTypeClass.ThumbType.TRIMMED)
			{
				m_new.spriteName = "new_thumb";
			}
			else
			{
				m_new.spriteName = "new";
			}
		}
		if (isComposite)
		{
			if (_thumbType == ThumbTypeClass.ThumbType.TRIMMED)
			{
				m_new.spriteName = "compo_thumb";
			}
			else
			{
				m_new.spriteName = "compo";
			}
		}
		switch (autoAction)
		{
		case RewardInfo.AutoActioin.Composite:
			if (_thumbType == ThumbTypeClass.ThumbType.TRIMMED)
			{
				m_new.spriteName = string.Empty;
			}
			else
			{
				m_new.spriteName = "compo";
			}
			break;
		case RewardInfo.AutoActioin.Sale:
			if (_thumbType == ThumbTypeClass.ThumbType.TRIMMED)
			{
				m_new.spriteName = string.Empty;
			}
			else
			{
				m_new.spriteName = "autobuy";
			}
			break;
		case RewardInfo.AutoActioin.PointExchange:
			if (_thumbType == ThumbTypeClass.ThumbType.TRIMMED)
			{
				m_new.spriteName = string.Empty;
			}
			else
			{
				m_new.spriteName = "compo";
			}
			break;
		case RewardInfo.AutoActioin.ItemExchange:
			if (_thumbType == ThumbTypeClass.ThumbType.TRIMMED)
			{
				m_new.spriteName = string.Empty;
			}
			else
			{
				m_new.spriteName = "exchange";
			}
			break;
		}
	}

	/// <summary>
	/// m_level and m_power are required here; every other widget is optional. The point readout is
	/// left as it is.
	/// </summary>
	public void ClearInfo()
	{
		m_level.SetActive(false);
		m_power.SetActive(false);
		if (m_speed != null)
		{
			m_speed.SetActive(false);
		}
		if (m_name != null)
		{
			m_name.enabled = false;
		}
		if (m_cospre != null)
		{
			m_cospre.enabled = false;
		}
		if (m_new != null)
		{
			m_new.enabled = false;
		}
		if (m_equip != null)
		{
			m_equip.enabled = false;
		}
		if (m_stars != null)
		{
			for (int i = 0; i < m_stars.Length; i++)
			{
				m_stars[i].SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// A point of -1 selects the stat readouts; any other value hides them and shows the point
	/// readout instead.
	/// </summary>
	public void ResetInfo(int speed, int level, int power, int point)
	{
		if (point != -1)
		{
			if (m_speed != null)
			{
				m_speed.SetActive(value: false);
			}
			m_level.SetActive(value: false);
			m_power.SetActive(value: false);
			if (m_pointRoot != null)
			{
				m_pointRoot.SetActive(value: true);
				// Integer division by ten: a point of 125 is shown as "12".
				m_point.text = string.Empty + point / 10;
			}
			return;
		}
		if (m_pointRoot != null)
		{
			m_pointRoot.SetActive(value: false);
		}
		CardNum cardNum;
		if (m_speed != null)
		{
			m_speed.SetActive(value: true);
			cardNum = (CardNum)m_speed.GetComponent(typeof(CardNum));
			cardNum.Init(m_speedImageName, speed);
		}
		m_level.SetActive(value: true);
		cardNum = (CardNum)m_level.GetComponent(typeof(CardNum));
		cardNum.Init(m_levelImageName, level);
		m_power.SetActive(value: true);
		cardNum = (CardNum)m_power.GetComponent(typeof(CardNum));
		cardNum.Init(m_powerImageName, power);
	}

	/// <summary>
	/// Same point or stat switch as ResetInfo; the stat branch also records the persona id. With
	/// isUse it shows the name, the cut-in badge and one rarity star; without it they are hidden.
	/// pi is read in the stat branch and whenever isUse is true.
	/// </summary>
	public void InitInfo(PersonalityInfo pi, int speed, int level, int power, int point, bool isUse = false)
	{
		if (point != -1)
		{
			if (m_speed != null)
			{
				m_speed.SetActive(value: false);
			}
			m_level.SetActive(value: false);
			m_power.SetActive(value: false);
			if (m_pointRoot != null)
			{
				m_pointRoot.SetActive(value: true);
				m_point.text = string.Empty + point / 10;
			}
		}
		else
		{
			if (m_pointRoot != null)
			{
				m_pointRoot.SetActive(value: false);
			}
			CardNum cardNum;
			if (m_speed != null)
			{
				m_speed.SetActive(value: true);
				cardNum = (CardNum)m_speed.GetComponent(typeof(CardNum));
				cardNum.Init(m_speedImageName, speed);
			}
			m_mst_persona_id = pi.m_id;
			m_level.SetActive(value: true);
			cardNum = (CardNum)m_level.GetComponent(typeof(CardNum));
			cardNum.Init(m_levelImageName, level);
			m_power.SetActive(value: true);
			cardNum = (CardNum)m_power.GetComponent(typeof(CardNum));
			cardNum.Init(m_powerImageName, power);
		}
		if (isUse)
		{
			if (m_name != null)
			{
				m_name.enabled = true;
				// When the record has no name, the name comes from ParamWatcher by the record's
				// m_cid.
				if (!string.IsNullOrEmpty(pi.m_charaname))
				{
					m_name.text = pi.m_charaname;
				}
				else
				{
					m_name.text = ParamWatcher.GetName(pi.m_cid);
				}
			}
			if (m_cospre != null)
			{
				if (pi.m_haveCutin != 0)
				{
					m_cospre.enabled = true;
				}
				else
				{
					m_cospre.enabled = false;
				}
			}
			if (m_stars == null)
			{
				return;
			}
			for (int i = 0; i < m_stars.Length; i++)
			{
				m_stars[i].SetActive(value: false);
			}
			// Only the star at the rarity's index is shown: rarity 2 with five stars lights
			// m_stars[2]; a rarity outside the array leaves every star hidden.
			if ((int)pi.m_rarity >= 0 && m_stars.Length > (int)pi.m_rarity)
			{
				m_stars[(int)pi.m_rarity].SetActive(value: true);
			}
			return;
		}
		if (m_name != null)
		{
			m_name.enabled = false;
		}
		if (m_cospre != null)
		{
			m_cospre.enabled = false;
		}
		if (m_stars != null)
		{
			for (int j = 0; j < m_stars.Length; j++)
			{
				m_stars[j].SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Zero or negative speed falls back to the record's default speed, and zero or negative power
	/// is computed by TeamInfo for the given level; e.g. speed 0 becomes m_spdDefault.
	/// </summary>
	public void InitInfo3(PersonalityInfo pi, string persona_id, int speed, int level, int power, int point = 0, bool isUse = false)
	{
		if (speed <= 0)
		{
			speed = pi.m_spdDefault;
		}
		if (power <= 0)
		{
			power = (int)TeamInfo.GetCardPower(persona_id, level);
		}
		InitInfo(pi, speed, level, power, point, isUse);
	}

	/// <summary>
	/// Waits for the whole texture download before filling stats; the name and star are shown only
	/// for TRIMMED. A null record sets nothing beyond the thumbnail type, and the coroutine still
	/// yields true.
	/// </summary>
	public IEnumerator InitSync3(PersonalityInfo pi, string persona_id, int speed, int level, int power, int point, ThumbTypeClass.ThumbType _thumbType = ThumbTypeClass.ThumbType.MID)
	{
		m_thumbTypeClass.m_thumbType = _thumbType;
		if (pi != null)
		{
			yield return StartCoroutine(_TextureDownload(pi.m_cardImageName, pi.m_rarity));
			InitInfo3(pi, persona_id, speed, level, power, point, _thumbType == ThumbTypeClass.ThumbType.TRIMMED);
		}
		yield return true;
	}

	/// <summary>
	/// Same defaults as InitInfo3, with the record found by persona id.
	/// </summary>
	public void InitInfo2(string persona_id, int speed, int level, int power, int point, bool isUse = false)
	{
		PersonalityInfo personalityInfo = PersonalityInfo.Find(persona_id);
		if (speed <= 0)
		{
			speed = personalityInfo.m_spdDefault;
		}
		if (power <= 0)
		{
			power = (int)TeamInfo.GetCardPower(persona_id, level);
		}
		InitInfo(personalityInfo, speed, level, power, point, isUse);
	}

	/// <summary>
	/// Like InitSync3, but the record is found by persona id.
	/// </summary>
	public IEnumerator InitSync2(string persona_id, int speed, int level, int power, int point = 0, ThumbTypeClass.ThumbType _thumbType = ThumbTypeClass.ThumbType.MID)
	{
		m_thumbTypeClass.m_thumbType = _thumbType;
		PersonalityInfo pi = PersonalityInfo.Find(persona_id);
		if (pi != null)
		{
			yield return StartCoroutine(_TextureDownload(pi.m_cardImageName, pi.m_rarity));
			InitInfo3(pi, persona_id, speed, level, power, point, _thumbType == ThumbTypeClass.ThumbType.TRIMMED);
		}
		yield return true;
	}

	/// <summary>
	/// Same defaults as InitInfo3, with the record found in the given JSON text.
	/// </summary>
	public void InitInfo(string PersonalityJsonText, string persona_id, int speed, int level, int power, int point, bool isUse = false)
	{
		PersonalityInfo personalityInfo = PersonalityInfo.Find(PersonalityJsonText, persona_id);
		if (speed <= 0)
		{
			speed = personalityInfo.m_spdDefault;
		}
		if (power <= 0)
		{
			power = (int)TeamInfo.GetCardPower(persona_id, level);
		}
		InitInfo(personalityInfo, speed, level, power, point, isUse);
	}

	/// <summary>
	/// Like InitSync2, but the record is found in the given JSON text.
	/// </summary>
	public IEnumerator InitSync(string PersonalityJsonText, string persona_id, int speed, int level, int power, int point, ThumbTypeClass.ThumbType _thumbType = ThumbTypeClass.ThumbType.MID)
	{
		m_thumbTypeClass.m_thumbType = _thumbType;
		PersonalityInfo pi = PersonalityInfo.Find(PersonalityJsonText, persona_id);
		if (pi != null)
		{
			yield return StartCoroutine(_TextureDownload(pi.m_cardImageName, pi.m_rarity));
			InitInfo(PersonalityJsonText, persona_id, speed, level, power, point, _thumbType == ThumbTypeClass.ThumbType.TRIMMED);
		}
		yield return true;
	}

	/// <summary>
	/// Unlike InitSync2, stats fill immediately while the texture is still loading. As there,
	/// nothing at all is set when no personality is found.
	/// </summary>
	public void Init2(string persona_id, int speed, int level, int power, int point, ThumbTypeClass.ThumbType _thumbType = ThumbTypeClass.ThumbType.MID)
	{
		m_thumbTypeClass.m_thumbType = _thumbType;
		PersonalityInfo personalityInfo = PersonalityInfo.Find(persona_id);
		if (personalityInfo != null)
		{
			StartCoroutine(_TextureDownload(personalityInfo.m_cardImageName, personalityInfo.m_rarity));
			InitInfo3(personalityInfo, persona_id, speed, level, power, point, _thumbType == ThumbTypeClass.ThumbType.TRIMMED);
		}
	}

	/// <summary>
	/// Unlike Init2, InitInfo runs even when no record is found; only the download depends on the
	/// record.
	/// </summary>
	public void Init(string PersonalityJsonText, string persona_id, int speed, int level, int power, int point, ThumbTypeClass.ThumbType _thumbType = ThumbTypeClass.ThumbType.MID)
	{
		m_thumbTypeClass.m_thumbType = _thumbType;
		PersonalityInfo personalityInfo = PersonalityInfo.Find(PersonalityJsonText, persona_id);
		if (personalityInfo != null)
		{
			StartCoroutine(_TextureDownload(personalityInfo.m_cardImageName, personalityInfo.m_rarity));
		}
		InitInfo(PersonalityJsonText, persona_id, speed, level, power, point, _thumbType == ThumbTypeClass.ThumbType.TRIMMED);
	}

	/// <summary>
	/// Loads the alternate image, FULL size by default, into m_baseSubTexture without showing it;
	/// the persona id is stored even when no record is found.
	/// </summary>
	public IEnumerator InitSyncSub(string PersonalityJsonText, string persona_id, ThumbTypeClass.ThumbType _thumbType = ThumbTypeClass.ThumbType.FULL)
	{
		m_thumbTypeClass.m_thumbType = _thumbType;
		PersonalityInfo pi = PersonalityInfo.Find(PersonalityJsonText, persona_id);
		if (pi != null)
		{
			yield return StartCoroutine(_TextureSubDownload(pi.m_cardImageName, pi.m_rarity));
		}
		m_mst_persona_id = persona_id;
		yield return true;
	}

	/// <summary>
	/// Call ResetToSub before calling this again, or the saved texture is overwritten with the sub
	/// texture. SetDirty makes the widget redraw with the new texture.
	/// </summary>
	public void SetToSub()
	{
		m_baseTexturePush = m_base.mainTexture;
		m_base.mainTexture = m_baseSubTexture;
		m_base.SetDirty();
	}

	/// <summary>
	/// Before any SetToSub call the saved texture is null, so this would clear the base.
	/// </summary>
	public void ResetToSub()
	{
		m_base.mainTexture = m_baseTexturePush;
		m_base.SetDirty();
	}

	public void SetRarity(string persona_id)
	{
		PersonalityInfo personalityInfo = PersonalityInfo.Find(persona_id);
		if (personalityInfo != null && m_rarity != personalityInfo.m_rarity)
		{
			m_rarity = personalityInfo.m_rarity;
		}
	}

	/// <summary>
	/// Sets rarity and stats without loading any texture; does nothing when no record is found.
	/// </summary>
	public void InitNoTex(string PersonalityJsonText, string persona_id, int speed, int level, int power, int point, ThumbTypeClass.ThumbType _thumbType = ThumbTypeClass.ThumbType.MID)
	{
		m_thumbTypeClass.m_thumbType = _thumbType;
		PersonalityInfo personalityInfo = PersonalityInfo.Find(PersonalityJsonText, persona_id);
		if (personalityInfo != null)
		{
			m_rarity = personalityInfo.m_rarity;
			InitInfo(PersonalityJsonText, persona_id, speed, level, power, point, _thumbType == ThumbTypeClass.ThumbType.TRIMMED);
		}
	}

	/// <summary>
	/// Shows a texture supplied by the caller, without any bundle load.
	/// </summary>
	public void SetTex(Texture2D tex)
	{
		m_base.mainTexture = tex;
		m_base.enabled = true;
	}

	/// <summary>
	/// The int follows ThumbType order: 0 gives "_l", 2 gives "_s", 3 gives "_m". Example: image
	/// name "c01" with the default gives "c01_m". The value 1, any other value, or an unknown id
	/// gives an empty string.
	/// </summary>
	public string GetTexName(Boomlagoon.JSON.JSONObject pljsonObj, string persona_id, int _thumbType = 3)
	{
		string text = string.Empty;
		PersonalityInfo personalityInfo = PersonalityInfo.Find(persona_id);
		if (personalityInfo != null)
		{
			switch (_thumbType)
			{
			case 0:
				text = string.Empty + personalityInfo.m_cardImageName + "_l";
				break;
			case 2:
				text = string.Empty + personalityInfo.m_cardImageName + "_s";
				break;
			case 3:
				text = string.Empty + personalityInfo.m_cardImageName + "_m";
				break;
			}
		}
		return text;
	}

	/// <summary>
	/// The position badge shows only when on is true and position is not empty; m_equip must be
	/// assigned.
	/// </summary>
	public void SetEquip(bool on, string position = "")
	{
		m_equip.enabled = on;
		if (on && !string.IsNullOrEmpty(position))
		{
			if (m_equipPositionBase != null)
			{
				m_equipPositionBase.enabled = true;
			}
			if (m_equipPositionLabel != null)
			{
				m_equipPositionLabel.enabled = true;
				m_equipPositionLabel.text = position;
			}
		}
		else
		{
			if (m_equipPositionBase != null)
			{
				m_equipPositionBase.enabled = false;
			}
			if (m_equipPositionLabel != null)
			{
				m_equipPositionLabel.enabled = false;
			}
		}
	}
}
