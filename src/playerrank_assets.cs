/*
 * Shows a player rank either as a row of letter sprites or as plain text. Awake gathers the child
 * sprites whose names contain "sprite" into m_sprites, ordered by the number after that word,
 * picks up the "fx" and "fx1" effect objects and the first child label, and hides them all. Update
 * watches m_checkText and, when its text changes, hides everything for an empty value or calls
 * SetRankFromText, which uses GetRankOverS to choose between sprites and text and
 * GetRankSpriteNamesFromText to name the sprites.
 */
using UnityEngine;

/// <summary>
/// プレイヤーランクアセット標準版
/// </summary>
public class playerrank_assets : MonoBehaviour
{
    public UILabel		m_checkText;
    public UISprite[]	m_sprites;


    public GameObject	m_spritefx;
    public GameObject	m_spritefx1;

    public UILabel		m_text;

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
    // Seeding oldCheckText with the current text means a rank already present at Awake is not
    // drawn until the text changes.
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
            //名前でスプライトを判定させている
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
                    // Skips the six letters of "sprite" plus one separator, so "sprite_1" yields
                    // "1" and slot 0; the rest must parse as an integer, and the numbers must run
                    // from 1 up to the count for every slot to be filled.
                    nameIndex += 7;
                    int no = int.Parse(sprite.gameObject.name.Substring(nameIndex)) - 1;

                    if( no >= 0 && no < ii )
                    {
                        m_sprites[ no ] = sprite;
                    }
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
        // m_text becomes the first active UILabel found on this object or its children.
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
	
    void allOnFff( bool sw )
    {
        if( m_sprites != null )
        {
            for( int ii=0; ii<m_sprites.Length; ii++)
            {
                m_sprites[ ii ].gameObject.SetActive( sw );
            }
        }

        if( m_spritefx != null )
        {
            m_spritefx.SetActive( sw );
        }
        if( m_spritefx1 != null )
        {
            m_spritefx1.SetActive( sw );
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
        // Polls the watched label each frame; only a change in its text triggers any work.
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
                    SetRankFromText( m_checkText.text );
                }
                oldCheckText = m_checkText.text;
            }
        }
    }


    //戻り値はS以上の数。「Ｓ」を含まない表記なら0
    public int SetRankFromText( string rs )
    {
        bool isVisible   = false;
        bool isLabelInfo = false;
        bool isFx = false;

        // The S count decides the mode: 0 shows only the text label, 1 or 2 show letter sprites, 3
        // shows letter sprites plus an effect.
        int overS = GetRankOverS( rs );
        switch( overS )
        {
        case 0:
            isLabelInfo = true;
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

        string[] sn = null;
        if( m_sprites != null )
        {
            if( isVisible )
            {
                sn = GetRankSpriteNamesFromText( rs );
            }

            // Once ii reaches sn.Length, isVisible stays false for the remaining slots, so "SS"
            // with four slots shows slots 0 and 1 only.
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
        // isFx is set only at level 3, and sn may still be null there; fx is for 3-sprite ranks and fx1 for
        // 4-sprite ranks.
        if( m_spritefx != null )
        {
            m_spritefx.SetActive( isFx && sn != null && sn.Length == 3 );
        }
        if( m_spritefx1 != null )
        {
            m_spritefx1.SetActive( isFx && sn != null && sn.Length == 4 );
        }

        if( m_text != null )
        {
            // The label always receives rs but is shown only in the no-S mode.
            m_text.text = string.Empty + ( rs );
            m_text.gameObject.SetActive( isLabelInfo );
        }

        return overS;
    }

	/// <summary>
	/// Full-width and ASCII spellings map to the same names; a plus or minus rank starts with its
	/// modifier sprite and then repeats the letter sprite, e.g. "SS-" gives three names. Unmatched
	/// text returns null. Only "SSS" yields three names and only "SSS+" and "SSS-" yield four,
	/// which is what selects fx or fx1.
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
    /// Counts the longest run of S, up to three, by substring tests with full-width first; any
    /// ASCII S then overwrites that count, so "ＳＳ" gives 2, "SSSS" gives 3 and "A+" gives 0.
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
