/*
 * Default numeric popup. Create instantiates a prefab under a parent, Init writes the text, and In
 * and Out play the IN or OUT tweens on all children. Subclasses chain the virtual Awake, Start and
 * Update and overwrite m_type after this Awake sets Damage.
 */
using UnityEngine;

public class PopupDamage : PopupBase {

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected virtual void Awake () {
        m_type = Type.Damage;
    }

	protected virtual void Start () {
        
	}

	protected virtual void Update () {
        
	}

	/// <summary>
	/// Returns null when no prefab is given. parent must not be null, since its gameObject is read.
	/// </summary>
	public static GameObject Create(GameObject prefab, Transform parent) {
		if (prefab == null) {
			return null;
		}
		GameObject obj = (GameObject)Instantiate(prefab);
		BUtil.Nest(parent.gameObject, obj);
		return obj;
	}

	public virtual void Init(string str) {
		SetText(str);
    }

    public override void In()
    {
        BUtil.PlayTweensInChildren(gameObject, (int)InOut.IN);
    }

    public override void Out()
    {
        BUtil.PlayTweensInChildren(gameObject, (int)InOut.OUT);
    }
}
