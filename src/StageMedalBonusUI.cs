/*
 * Shows a reward popup for either a card or an item, chosen by m_mode. The Init coroutine builds
 * the card or loads the item texture, fills in the labels, and then hooks the OK button. In shows
 * the popup and plays tween group 1. A click on OK plays group 3 and sets m_end once, and callers
 * poll IsEnd to continue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageMedalBonusUI : MonoBehaviour
{
	public Mode m_mode;

	public UILabel m_titleLabel;
	public UILabel m_messageLabel;
	public UILabel m_itemNameLabel;

	public GameObject m_newIcon;

	public GameObject m_cardPrefab;
	public GameObject m_cardPosition;

	public UIPanel  m_cardPanel;
	public UITexture m_itemTex;

	public UIButton m_okButton;

	Card m_card;
	bool m_end;

	void OnDestroy()
	{
		m_titleLabel = null;
		m_messageLabel = null;
		m_itemNameLabel = null;
		m_newIcon = null;
		m_cardPrefab = null;
		m_cardPosition = null;
		m_cardPanel = null;
		m_itemTex = null;
		m_okButton = null;
		m_card = null;
	}

	// Use this for initialization
	void Awake()
	{
		
	}

	// Use this for initialization
	void Start()
	{
	}

	public IEnumerator Init(
		string		id,
		string		title,
		string		message,
		int			count,
		bool		isNew,
		bool		autoComposite,
		RewardInfo.AutoActioin	autoAction,
		RewardInfo.CardAdditionalInfo	cardAdditionalInfo
	)
	{
		if (m_mode == Mode.Card)
		{
			// An id with no personality entry leaves the card area and the item name untouched.
			PersonalityInfo pinfo = PersonalityInfo.Find(id);
			if (pinfo != null)
			{
				// The panel stays hidden while the card builds asynchronously. It is shown again
				// once the card is nested and layered.
				m_cardPanel.gameObject.SetActive(false);

				GameObject cardObj = Instantiate(m_cardPrefab);
				m_card = cardObj.GetComponent<Card>();

				// Without additional info, the card uses speed 0, level 1 and power 0.
				int spd = 0;
				int lv = 1;
				int pwr = 0;
				if (cardAdditionalInfo != null)
				{
					spd = cardAdditionalInfo.m_speed;
					lv = cardAdditionalInfo.m_lv;
					pwr = cardAdditionalInfo.m_power;
				}

				yield return StartCoroutine(
					m_card.InitSync3(pinfo, id,
						speed: spd,
						level: lv,
						power: pwr,
						point: -1,
						_thumbType:
							Card.ThumbTypeClass.ThumbType.MID
					)
				);

				// The new marker shows if any one of the three flags applies. SetNewSpriteName
				// picks which sprite it shows.
				m_card.m_new.enabled = (isNew || autoComposite ||
					autoAction != RewardInfo.AutoActioin.None
					);
				m_card.SetNewSpriteName(
					isNew,
					autoComposite,
					autoAction,
					_thumbType:
						Card.ThumbTypeClass.ThumbType.MID
				);

				m_card.SetElementType(id);

				BUtil.Nest(m_cardPosition, cardObj, false);
				// The card is moved to the "gui" layer after nesting so that it shares its
				// parent's layer.
				BUtil.MoveToLayer(m_card.transform, "gui");

				m_cardPanel.gameObject.SetActive(true);

				m_itemNameLabel.text = pinfo.m_name;
			}
		}
		else
		{
			ItemInfo iinfo = ItemInfo.Find(id);
			if (iinfo != null)
			{
				if (string.IsNullOrEmpty(iinfo.m_assetName))
				{
					m_itemTex.enabled = false;
				}
				else
				{
					// The load callback sets ac and loadEnd. The loop yields one frame at a time
					// until the callback has run.
					bool loadEnd = false;

					AssetBundleContainer ac = null;

					string reqId = string.Empty;
					reqId = AssetBundleMan.s_inst.Load(iinfo.m_assetName, delegate (AssetBundleContainer p)
					{
						ac = p;
						loadEnd = true;
						return;
					});

					while (loadEnd == false)
					{
						yield return null;
					}

					// If the bundle or its data is null, the texture is left unchanged, but the
					// request is still unloaded.
					if (ac != null && ac.m_data != null)
					{
						yield return ac.LoadAsset<Texture>(iinfo.m_assetName);
						Object obj = ac.AssetObj;
						if (obj != null)
						{
							m_itemTex.mainTexture = obj as Texture;
						}
					}
					AssetBundleMan.s_inst.Unload(reqId);
				}
				m_itemNameLabel.text = iinfo.m_name + ((count > 0) ? "　x " + count : string.Empty);
			}
		}

		if (m_newIcon != null)
		{
			m_newIcon.SetActive(false);
		}

		m_titleLabel.text = title;
		m_messageLabel.text = message;

		// The OK handler is wired by name, so it must be added after the content is ready.
		EventDelegate ev = new EventDelegate(this, "OnClickOk");
		m_okButton.onClick.Add(ev);
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void In()
	{
		gameObject.SetActive(true);

		BUtil.PlayTweensInChildren(this.gameObject, 1);

		m_end = false;
	}

	public bool IsEnd()
	{
		return m_end;
	}

	void Out()
	{
		BUtil.PlayTweensInChildren(this.gameObject, 3);
	}

	// （外部から設定された）OKボタンを押した時のデリゲートメソッド
	void OnClickOk()
	{
		// Clicks after the first are ignored until In resets m_end.
		if (m_end)
		{
			return;
		}

		SEADMan.Play("sys_ok");

		Out();

		m_end = true;
	}

	public enum Mode
	{
		Card,		// カード
		Item,		// 道具
	}
}
