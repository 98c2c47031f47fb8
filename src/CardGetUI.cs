/*
 * Shows a card in a fixed slot. SetCard reinitializes the assigned Card for an id and level, then
 * places it scaled at a set offset. In and Out play enter and exit tweens on every child
 * TweenCtrl. InEnd switches those tweens to idle, and OutEnd hides this object and the card.
 */
using UnityEngine;

public class CardGetUI : MonoBehaviour
{
    public Card m_card = null;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    //***********************************************

    public void Show(bool show)
    {
        this.gameObject.SetActive(show);
    }

    public void In()
    {
        // The object is activated first because GetComponentsInChildren skips inactive objects by
        // default, so the tweens would otherwise not be found.
        gameObject.SetActive(true);

        TweenCtrl[] tws = this.gameObject.GetComponentsInChildren<TweenCtrl>();
        if (tws != null)
        {
            foreach (TweenCtrl tw in tws)
            {
                tw.Play(TweenCtrl.State.In);
            }
        }
    }
    void InEnd()
    {
        TweenCtrl[] tws = this.gameObject.GetComponentsInChildren<TweenCtrl>();
        if (tws != null)
        {
            foreach (TweenCtrl tw in tws)
            {
                tw.Play(TweenCtrl.State.Idle);
            }
        }
    }

    public void Out()
    {
        TweenCtrl[] tws = this.gameObject.GetComponentsInChildren<TweenCtrl>();
        if (tws != null)
        {
            foreach (TweenCtrl tw in tws)
            {
                tw.Play(TweenCtrl.State.Out);
            }
        }
    }

    void OutEnd()
    {
        gameObject.SetActive(false);

        if (m_card != null)
        {
            m_card.gameObject.SetActive(false);
        }
    }


    public void SetCard(string pid,int plv)
    {
        if (m_card == null) return;

        m_card.gameObject.SetActive(true);

        m_card.Init(ParamWatcher.personalitylist, pid, 0, plv, 0, 3);
        m_card.SetElementType(pid, ParamWatcher.personalitylist_jo, ParamWatcher.magiclist, false);
        // Offsets the card 50 units down and scales it to 0.8 in x and y within its parent.
        m_card.gameObject.transform.localPosition = new Vector3(0f, -50f, 0f);
        m_card.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
    }
}
