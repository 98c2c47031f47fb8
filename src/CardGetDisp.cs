/*
 * Shows a newly obtained card. InitSync builds the card from a prefab, waits for the card's own
 * setup, records its rarity and nests it under a slot. In turns on the backdrop objects for that
 * rarity, plays the tweens and starts the child effects; Out and Off play the exit tweens and stop
 * the effects. PopCard detaches the card's widgets from the panel and hands the card to the
 * caller. A background click only sets a flag that others can read.
 */
using UnityEngine;
using System.Collections;

public class CardGetDisp : MonoBehaviour
{
    [System.Serializable]
    public class rankGO
    {
        public GameObject BG;
        public GameObject BM;
        public string Name;
    }

    public UISprite m_rank = null;
    public GameObject m_cardPos = null;
    public GameObject m_cardPrefab = null;
    public UIPanel m_cardPanel = null;
    public Card m_card = null;

    public GameObject m_newIcon;


    //レアリティごとの錬金釜とか
    public rankGO[] m_rankGOs = null;

    /// <summary>
    /// Index into m_rankGOs taken from the card's rarity, so every rarity value must be a valid
    /// index of that array.
    /// </summary>
    private int rareRank = 0;

    private int oldRareRank = -1;//入った時に表示していたもの

    private bool m_IsClickBG = false;


    void OnDestroy()
    {
        m_rank = null;
        m_cardPos = null;
        m_cardPrefab = null;
        m_newIcon = null;
        if (m_card != null)
        {
            m_card=null;
        }
    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    //******************************************************* method

    public IEnumerator InitSync(string id,bool isNew,System.Action endCB=null)
    {
        //new表示
        if (m_newIcon != null)
        {
            if (isNew)
            {
                m_newIcon.SetActive(true);
            }
            else
            {
                m_newIcon.SetActive(false);
            }
        }

        //カード作成
        m_cardPanel.gameObject.SetActive(false);

        GameObject cardGO = (GameObject)GameObject.Instantiate(m_cardPrefab);
        Card card = cardGO.GetComponent<Card>();
        // Waits for the card's coroutine to finish before its rarity is read below.
        yield return StartCoroutine(card.InitSync(ParamWatcher.personalitylist, id, 0, 1, 0, 3));

        card.SetElementType(id, ParamWatcher.personalitylist_jo, ParamWatcher.magiclist, false);

        rareRank = (int)card.rare;
        // The rank sprite uses the Name stored in that rarity's slot.
        if (m_rank != null) m_rank.spriteName = m_rankGOs[rareRank].Name;

        BUtil.Nest(m_cardPos,cardGO);
        cardGO.transform.localPosition = Vector3.zero;


        m_card = card;

        m_cardPanel.gameObject.SetActive(true);

        if (endCB != null) endCB();
    }

    public bool IsExecTween()
    {
        bool ret=false;

        TweenCtrl[] tw=gameObject.GetComponentsInChildren<TweenCtrl>();
        if (tw != null)
        {
            foreach (TweenCtrl t in tw)
            {
                // ORs the results, so a single running tween makes the result true; with no
                // TweenCtrl the result is false.
                ret |= t.IsExec();
            }
        }

        return ret;
    }


    public void In()
    {
        //レアリティごとの表示
        if (oldRareRank != rareRank)
        {
            // This branch runs only when the rarity changed. It enables the new slot's objects,
            // then disables the old slot's, unless oldRareRank is -1, which means nothing was
            // shown yet.
            if ( m_rankGOs[rareRank].BG != null )
                m_rankGOs[rareRank].BG.SetActive(true);
            if ( m_rankGOs[rareRank].BM != null )
                m_rankGOs[rareRank].BM.SetActive(true);

            if (oldRareRank != -1)
            {
                if ( m_rankGOs[oldRareRank].BG != null )
                    m_rankGOs[oldRareRank].BG.SetActive(false);
                if ( m_rankGOs[oldRareRank].BM != null )
                m_rankGOs[oldRareRank].BM.SetActive(false);
            }
            oldRareRank = rareRank;
        }
        else
        {
            //これで一周する処理もあるが接続オブジェクトなのでまぁ大丈夫やろ
            if (m_rankGOs[rareRank].BG != null)
                BUtil.PlayTweensInChildren(m_rankGOs[rareRank].BG, 0);
        }

        //共通
        gameObject.SetActive(true);
        BUtil.PlayTweensInChildren(gameObject, 1);

        //エフェクト
        EffectAttach.PlayInChildren(gameObject,-1,false,null);
    }

    public void Out()
    {
        BUtil.PlayTweensInChildren(gameObject, 3);
    }

    public void Off()
    {
        EffectAttach.StopInChildren(gameObject,-1);
    }

    public Card PopCard()
    {
        // Detaches each widget under the card slot from m_cardPanel before the card is handed
        // over.
        UIWidget[] Widgets = m_cardPos.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget Widget in Widgets)
        {
            m_cardPanel.RemoveWidget(Widget);
        }

        Card ret = m_card;
        // Clearing the field means a second call returns null.
        m_card = null; 
        return ret;
    }



    //******************************************************* get
    public bool isClickBG
    {
        get { return m_IsClickBG; }
        set { m_IsClickBG = value; }
    }


    //******************************************************* callback
    public void OnClickBG()
    {
        // Only raises the flag; nothing here clears it except the setter.
        isClickBG = true;
    }

}
