/*
 * Displays a combo count in a label; In activates the object and plays the tweens of its children.
 */
using UnityEngine;

public class ComboUI : MonoBehaviour
{
    public UILabel m_countLabel;

	void Start ()
    {
	
	}
	
	void Update () {
	
	}

    public void Set(int c)
    {
        string countStr = c.ToString();
        m_countLabel.text = countStr;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public void In()
    {
        this.Show(true);
        BUtil.PlayTweensInChildren(gameObject, 1);

    }
}
