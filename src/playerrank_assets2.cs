/*
 * Extends the rank display with a dedicated per-rank sprite (m_spriteetc), a flash sprite and a
 * lookup from points to rank. Awake and Update collect children and watch m_checkText as
 * playerrank_assets does, also picking up "etc" and "flash". SetRankFromText first looks for an
 * atlas sprite named "playerrank_" plus the lowercased rank and uses it when present; otherwise it
 * falls back to GetRankOverS and letter sprites. SetRank converts a point value to a rank name
 * with GetRankText against the ParamWatcher master table, applies it and activates the object.
 */
using UnityEngine;

/// <summary>
/// プレイヤーランクアセット標準版
/// </summary>
public class playerrank_assets2 : MonoBehaviour
{
    public UILabel		m_checkText;
    public UISprite[]	m_sprites;

    public UISprite		m_spriteetc;

    public UISprite		m_spriteflash;

    public GameObject	m_spritefx;
    public GameObject	m_spritefx1;

    public UILabel		m_text;

    [System.Serializable]
    public class FriendDataObjectName
    {
        public string   text;
        public string   name;
    }
    public FriendDataObjectName[]   m_FriendDataObjectNames;
    

	void OnDestroy ()
    {
        m_checkText = null;
        m_sprites = null;

        m_spritefx = null;
        m_spritefx1 = null;

        m_text = null;
    }

// 初期化
void Awake ()
{
    if( m_checkText != null )
    {
        oldCheckText = m_checkText.text;
    }

//---
   {
       UISprite[] sprites = 
            gameObject.GetComponentsInChildren<UISprite>();

        if( sprites != null )
        {
            int ii =0;
            //CHECK:タグで処理をせず名前でスプライトを判定させている
            foreach( UISprite sprite in sprites )
            {
                if(sprite.gameObject.name.IndexOf("sprite")!=-1)
                {
                    ii++;
                }
            }
            m_sprites = new UISprite[ii];

            foreach( UISprite sprite in sprites )
            {
                int nameIndex = sprite.gameObject.name.IndexOf("sprite");
                if(nameIndex!=-1)
                {
                    // Same naming rule as playerrank_assets: the text from the eighth character
                    // onward must be an integer, so "sprite_2" fills slot 1.
                    nameIndex += 7;
                    int no = int.Parse(sprite.gameObject.name.Substring(nameIndex)) - 1;

                    if( no >= 0 && no < ii )
                    {
                        m_sprites[ no ] = sprite;
                    }
                }
                else if(sprite.gameObject.name == "etc")
                {
                    m_spriteetc = sprite;
                }
                else if(sprite.gameObject.name == "flash")
                {
                    m_spriteflash = sprite;
                }
                else if(sprite.gameObject.name == "fx")
                {
                    m_spritefx = sprite.gameObject;
                }
                else if(sprite.gameObject.name == "fx1")
                {
                    m_spritefx1 = sprite.gameObject;
                }
            } 
        }
    }

    //---
    {
        UILabel label = 
            gameObject.GetComponentInChildren<UILabel>();
        if( label != null )
        {
            m_text = label;
        }
    }

    allOnFff( false );

    if( m_checkText != null )
        m_checkText.trueTypeFont = null;
}
	// Use this for initialization
	void Start ()
    {
        
	}
	
    /// <summary>
    /// Toggles every part together, including etc and flash; Awake uses it to hide all before any
    /// rank is set.
    /// </summary>
    void allOnFff( bool sw )
    {
        if( m_sprites != null )
        {
            for( int ii=0; ii<m_sprites.Length; ii++)
            {
                m_sprites[ ii ].gameObject.SetActive( sw );
            }
        }
        if( m_spriteetc != null )
        {
            m_spriteetc.gameObject.SetActive( sw );
        }

        if( m_spritefx != null )
        {
            m_spritefx.SetActive( sw );
        }
        if( m_spritefx1 != null )
        {
            m_spritefx1.SetActive( sw );
        }
        if( m_spriteflash != null )
        {
            m_spriteflash.gameObject.SetActive( sw );
        }

        if( m_text != null )
        {
            m_text.gameObject.SetActive( sw );
        }
    }

private string oldCheckText;
	// Update is called once per frame
	void Update ()
    {
        if( m_checkText != null )
        {
            if( oldCheckText != m_checkText.text )
            {
                if( string.IsNullOrEmpty( m_checkText.text ) )
                {
                    allOnFff( false );
                }
                else
                {
                    // Passes isFlash as false, so ranks picked up from the watched label never
                    // show the flash sprite.
                    SetRankFromText( m_checkText.text, false );
                }
                oldCheckText = m_checkText.text;
            }
        }
    }


    //戻り値はS以上の数。専用スプライトがあれば-1
    public int SetRankFromText( string rs, bool isFlash, bool isUnderS = true )
    {
        bool isVisible   = false;
        bool isLabelInfo = false;
        bool isTextInfo  = false;
        bool isFx = false;

        //---
        int overS = -1;
        // overS stays -1 when the atlas has a dedicated sprite for rs or when m_spriteetc is
        // unassigned; only a failed lookup computes the S count and cancels the flash. The lookup
        // lowercases rs, so "SS+" is looked for as "playerrank_ss+".
        if( m_spriteetc != null )
        {
            UIAtlas atlas = m_spriteetc.atlas;
            if( atlas.GetSprite( "playerrank_" + rs.ToLower() ) == null )
            {
            	overS = GetRankOverS( rs );
                isFlash = false;
            }
            else
            {
            	m_ranktext = rs;
            }
        }
        
		// -1 shows the dedicated sprite with an effect, 0 shows the text label only when isUnderS
		// is true, 1 or 2 show letter sprites, and 3 adds an effect.
		switch( overS )
        {
	        case -1:
	            isLabelInfo = true;
				isFx = true;
	            break;
	        case 0:
	            isTextInfo = isUnderS;
	            break;
	        case 1:
	        case 2:
	            isVisible = true;
	            break;
	        case 3:
	            isVisible = true;
	            isFx = true;
	            break;
        }

        string[] sn=null;

        //ビジビリティが立っていたら文字列からスプライト名を取得しておく
        if( isVisible )
        {
            sn = GetRankSpriteNamesFromText( rs );
        }
        else
        {
            // Non-sprite modes get a one-item empty name list, so slot 0 is given an empty sprite
            // name, every slot is hidden, and the length tests for fx and fx1 fail.
            sn = new string[]{ string.Empty };
        }

        if( m_sprites != null )
        {
            for( int ii=0; ii<m_sprites.Length; ii++)
            {
                if( sn != null )
                {
                    if( ii < sn.Length )
                    {
                        m_sprites[ ii ].spriteName = sn[ ii ];
                    }
                    else
                    {
                        isVisible = false;
                    }
                }
                m_sprites[ ii ].gameObject.SetActive( isVisible );
            }
        }
        if( m_spriteetc != null )
        {
			m_spriteetc.spriteName = "playerrank_" + rs.ToLower();
            m_spriteetc.gameObject.SetActive( isLabelInfo );
        }
        if( m_spritefx != null )
        {
            m_spritefx.SetActive( isFx && sn != null && sn.Length == 3 );
        }
        if( m_spritefx1 != null )
        {
            // fx1 also appears for a dedicated sprite: with overS -1 both isFx and isLabelInfo are
            // true, so a rank drawn from its own atlas sprite shows fx1 but not fx.
            m_spritefx1.SetActive( isFx && ( ( sn != null && sn.Length == 4 ) || isLabelInfo ) );
        }

        if( m_spriteflash != null )
        {
            // The flash appears only when the caller asked for it and the dedicated sprite lookup
            // succeeded.
            m_spriteflash.gameObject.SetActive( isFlash );
        }

        if( m_text != null )
        {
            m_text.text = string.Empty + ( rs );
            m_text.gameObject.SetActive( isTextInfo );
        }
        return overS;
    }

    //MaxEnergyを渡してランクを算出する
    public int SetRank( int n, bool isFlash=false, bool isUnderS=true )
    {
        //---
		string s = GetRankText( n );
        // A null rank, from a missing table or no threshold at or below n, returns 0 without
        // touching the display or activating the object.
        if( s == null )
        {
            return 0;
        }
        int overS = SetRankFromText( s, isFlash, isUnderS );
        gameObject.SetActive( true );

        return overS;
    }



    /// <summary>
    /// Picks the entry with the highest point threshold not above point; e.g. thresholds 0, 100 and
    /// 300 give the 100 entry for point 250. The strict greater-than test keeps the first of
    /// several equal thresholds met in enumeration, and a point below every threshold returns null.
    /// </summary>
    public string GetRankText( int point )
    {
        string rankStr = null;
        if( ParamWatcher.mst_lvup_urank_array != null )
        {
	        double old = -1;
	        foreach( var mul in ParamWatcher.mst_lvup_urank_array.index )
	        {
	            double p = mul.Value.point;
	            if( p <= point && old < p  )
	            {
	                old = p;
	                rankStr = mul.Value.rank_name;
	            }
	        }
        }

        return rankStr;
    }

    /// <summary>
    /// Last rank text that matched a dedicated atlas sprite; written only by SetRankFromText on a
    /// successful lookup.
    /// </summary>
    public string m_ranktext;

	/// <summary>
	/// Same table as in playerrank_assets; it returns null for unmatched text, and SetRankFromText
	/// calls it only in modes 1 to 3.
	/// </summary>
	public static string[] GetRankSpriteNamesFromText( string ranktext )
    {
        string[] sn = null; //stringの配列宣言

        //Ｓから始まったら配列を用意してセットする
        switch( ranktext )
        {
            //ＳＳＳ＋
            case "ＳＳＳ＋":
            case "SSS+":
                sn = new string[]{ "s_plus", "sss_s","sss_s","sss_s" };
                break;

            //ＳＳＳ
            case "ＳＳＳ":
            case "SSS":
                sn = new string[]{ "sss_s","sss_s","sss_s" };
                break;

            //ＳＳＳ－
            case "ＳＳＳ－":
            case "SSS-":
                sn = new string[]{ "ssss_minus",
                    "sss_s","sss_s","sss_s" };
                break;

            //ＳＳ＋
            case "ＳＳ＋":
            case "SS+":
                sn = new string[]{ "ss_plus",
                    "ss_s","ss_s" };
                break;

            //ＳＳ
            case "ＳＳ":
            case "SS":
                sn = new string[]{ "ss_s",
                    "ss_s" };
                break;

            //ＳＳ－
            case "ＳＳ－":
            case "SS-":
                sn = new string[]{ "ss_minus",
                    "ss_s","ss_s" };
                break;

            //Ｓ＋
            case "Ｓ＋":
            case "S+":
                sn = new string[]{ "s_plus",
                    "s_s" };
                break;

            //Ｓ
            case "Ｓ":
            case "S":
                sn = new string[]{ "s_s" };
                break;

            //Ｓ－
            case "Ｓ－":
            case "S-":
                sn = new string[]{ "s_minus",
                    "s_s" };
                break;
        }

        return sn;
    }
    /// <summary>
    /// Same counting as in playerrank_assets, with ASCII results overriding full-width ones;
    /// ranktext must not be null.
    /// </summary>
    public static int GetRankOverS( string ranktext )
    {
        int overS = 0;

        if( ranktext.IndexOf( "Ｓ" ) != -1 )
        {
            overS = 1;
            if( ranktext.IndexOf( "ＳＳ" ) != -1 )
            {
                overS = 2;
                if( ranktext.IndexOf( "ＳＳＳ" ) != -1 )
                {
                    overS = 3;
                }
            }
        }

        if( ranktext.IndexOf( "S" ) != -1 )
        {
            overS = 1;
            if( ranktext.IndexOf( "SS" ) != -1 )
            {
                overS = 2;
                if( ranktext.IndexOf( "SSS" ) != -1 )
                {
                    overS = 3;
                }
            }
        }

        return overS;
    }
}
