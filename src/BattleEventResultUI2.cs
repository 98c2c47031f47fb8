using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The event point window of the battle result (BattleResultCtrl drives it): the point item's
/// icon and name, one row per kind of points got (ShowNext adds them one by one), the subtotal of
/// this battle and the total held (ShowTotal).
/// </summary>
public class BattleEventResultUI2 : MonoBehaviour
{
	public class InitParam
	{
		public class Item
		{
			public string m_name;
			public int m_count;
		}

		public string m_targetId;			// item id of the event point
		public Texture m_targetIconTex;		// icon; loaded from the item's asset when null
		public Item[] m_items;
		public string m_subTotalName;
		public int m_subTotalCount;
		public int m_totalCount;			// held after this battle
		public Color m_eventTitleColor = Color.white;
		public Color m_eventBaseColor = Color.white;
	}

	public UITexture m_targetIcon;
	public UILabel m_targetNameLabel;
	public UILabel m_titleLabel;
	public UISprite m_base;
	public UIGrid m_grid;
	public GameObject m_itemPrefab;			// a row, with BattleEventResultUI_Item
	public UILabel m_subTotalNameLabel;
	public UILabel m_subTotalCountLabel;
	public UILabel m_totalCountLabel;

	private InitParam m_param;
	private int m_next;						// row ShowNext adds next
	private int m_shownCount;				// sum of the rows shown

	void OnDestroy()
	{
		m_param = null;
		m_targetIcon = null;
		m_targetNameLabel = null;
		m_titleLabel = null;
		m_base = null;
		m_grid = null;
		m_itemPrefab = null;
		m_subTotalNameLabel = null;
		m_subTotalCountLabel = null;
		m_totalCountLabel = null;
	}

	public IEnumerator Init(InitParam param)
	{
		m_param = param;
		m_next = 0;
		m_shownCount = 0;
		if (m_param.m_items == null) {
			m_param.m_items = new InitParam.Item[0];
		}

		m_titleLabel.color = param.m_eventTitleColor;
		m_base.color = param.m_eventBaseColor;
		m_subTotalNameLabel.text = param.m_subTotalName;
		m_subTotalCountLabel.text = "0";
		m_totalCountLabel.text = (param.m_totalCount - param.m_subTotalCount).ToString();

		if (param.m_targetIconTex != null) {
			m_targetIcon.mainTexture = param.m_targetIconTex;
		}
		ItemInfo iinfo = string.IsNullOrEmpty(param.m_targetId) ? null : ItemInfo.Find(param.m_targetId);
		if (iinfo != null) {
			m_targetNameLabel.text = iinfo.m_name;
			if (param.m_targetIconTex == null && !string.IsNullOrEmpty(iinfo.m_assetName) && AssetBundleMan.s_inst != null) {
				bool loadEnd = false;
				AssetBundleContainer ac = null;
				string reqId = AssetBundleMan.s_inst.Load(iinfo.m_assetName, (AssetBundleContainer p) => {
					ac = p;
					loadEnd = true;
				});
				while (!loadEnd) {
					yield return null;
				}
				if (ac != null && ac.m_data != null) {
					yield return ac.LoadAsset<Texture>(iinfo.m_assetName);
					if (ac.AssetObj != null) {
						m_targetIcon.mainTexture = ac.AssetObj as Texture;
					}
				}
				AssetBundleMan.s_inst.Unload(reqId);
			}
		}
	}

	public void In()
	{
		gameObject.SetActive(true);
		BUtil.PlayTween(gameObject, 1);
	}

	public void Out()
	{
		BUtil.PlayTween(gameObject, 3);
	}

	/// <summary>
	/// Adds the next row; false when every row is shown.
	/// </summary>
	public bool ShowNext()
	{
		if (m_param == null || m_next >= m_param.m_items.Length) {
			return false;
		}
		InitParam.Item item = m_param.m_items[m_next];
		GameObject go = Instantiate(m_itemPrefab) as GameObject;
		go.name = m_next.ToString("000") + m_itemPrefab.name;
		go.SetActive(true);
		BUtil.Nest(m_grid.gameObject, go, false);
		BattleEventResultUI_Item row = go.GetComponent<BattleEventResultUI_Item>();
		if (row != null) {
			row.m_nameLabel[0].text = item.m_name;
			row.m_countLabel[0].text = item.m_count.ToString();
		}
		m_grid.Reposition();
		m_next++;
		m_shownCount += item.m_count;
		m_subTotalCountLabel.text = m_shownCount.ToString();
		return true;
	}

	/// <summary>
	/// Shows the subtotal and the total; skip shows them without their tween.
	/// </summary>
	public void ShowTotal(bool skip)
	{
		m_subTotalCountLabel.text = m_param.m_subTotalCount.ToString();
		m_totalCountLabel.text = m_param.m_totalCount.ToString();
		if (!skip) {
			BUtil.PlayTween(m_totalCountLabel.gameObject, 1);
		}
	}
}
