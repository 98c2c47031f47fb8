/*
 * Shows a player rank either as a row of sprites with optional effect objects or as a plain label.
 * Awake collects the child sprites, effects and label, then hides the object. SetRank looks up the
 * rank name for a point value and hands it to SetRankFromText, which picks the display through
 * playerrank_assets.
 */
using UnityEngine;

public class playerrank_root : MonoBehaviour
{
	public UISprite[]	m_sprites;
	public GameObject	m_spritefx;
	public GameObject	m_spritefx1;
	public UILabel		m_text;

	void OnDestroy()
	{
		m_sprites = null;
		m_spritefx = null;
		m_spritefx1 = null;
		m_text = null;
	}

	void Awake()
	{
		UISprite[] a = gameObject.GetComponentsInChildren<UISprite>();
		if (a != null) {
			// Children whose name contains sprite are counted to size m_sprites, and each slot is
			// then filled from the number after that word.
			int l = 0;
			foreach(UISprite sp in a){
				if(sp.gameObject.name.IndexOf("sprite") != -1)
					l++;
			}
			m_sprites = new UISprite[l];
			foreach(UISprite sp in a){
				int ind = sp.gameObject.name.IndexOf("sprite");
				if(ind != -1){
					// This skips the six letters of sprite plus one more character, so a child
					// named sprite_2 lands in slot 1; numbers outside 1 to count are dropped.
					ind += 7;
					int index = int.Parse(sp.gameObject.name.Substring(ind)) - 1;
					if(index >= 0 && index < l){
						m_sprites[index] = sp;
					}
				}
				else if (sp.gameObject.name == "fx") {
					m_spritefx = sp.gameObject;
				}
				else if (sp.gameObject.name == "fx1") {
					m_spritefx1 = sp.gameObject;
				}
			}
		}

		UILabel t = gameObject.GetComponentInChildren<UILabel>();
		if (t != null) {
			m_text = t;
		}

		gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public int	SetRankFromText(string rs, bool isUnderS){
		bool spvis = false;
		bool notscale = false;
		bool fxvis = false;
		int rankos = playerrank_assets.GetRankOverS(rs);
		// Level 0 shows only the label, and only when isUnderS is set; levels 1 and 2 show
		// sprites; level 3 adds the effect; any other value shows nothing.
		switch(rankos){
			case 0:
				notscale = isUnderS;
				break;
			case 1:
			case 2:
				spvis = true;
				break;
			case 3:
				spvis = true;
				fxvis = true;
				break;
		}

		string[] spname = null;
		if(m_sprites != null){
			if(spvis){
				spname = playerrank_assets.GetRankSpriteNamesFromText(rs);
			}
			for(int i = 0; i < m_sprites.Length; i++){
				if(spname != null){
					if(i < spname.Length){
						m_sprites[i].spriteName = spname[i];
					}
					else{
						// Once a slot has no name, it and every later slot stay hidden.
						spvis = false;
					}
				}
				m_sprites[i].gameObject.SetActive(spvis);
			}

		}
		if(m_spritefx != null){
			m_spritefx.SetActive(fxvis && spname.Length == 3);
		}
		if(m_spritefx1 != null){
			m_spritefx1.SetActive(fxvis && spname.Length == 4);
		}

		if(m_text != null){
			m_text.text = string.Empty + rs;
			m_text.gameObject.SetActive(notscale);
		}

		return rankos;
	}

	public int	SetRank(int n, bool isUnderS = true){
		string rs = GetRankText(n);
		if (rs == null) {
			return 0;
		}
		int rankos = SetRankFromText (rs, isUnderS);
		gameObject.SetActive (true);
		return rankos;
	}

	/// <summary>
	/// Returns the rank name of the entry with the highest threshold not above point, or null if
	/// none qualifies or the table is missing. With thresholds 0, 100 and 300, a point of 250 gives
	/// the name of the 100 entry.
	/// </summary>
	public string GetRankText(int point){
		string rankText = null;
		if(ParamWatcher.mst_lvup_urank_array != null){
			double maxpt = -1;
			foreach(System.Collections.Generic.KeyValuePair <string, MstLvupUrank>it in ParamWatcher.mst_lvup_urank_array.index){
				double pt = it.Value.point;
				if(pt <= point && maxpt < pt){
					maxpt = pt;
					rankText = it.Value.rank_name;
				}
			}
		}
		return rankText;
	}
}
