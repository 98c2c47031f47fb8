/*
 * A floating damage number that can also show a chain ratio. It plays its intro tween when Set is
 * called and follows an optional linked object every frame. It destroys itself once damage_twc has
 * finished group 1.
 */
using UnityEngine;

public class DamagecountRoot : MonoBehaviour {

	public UILabel		damage_label;
	public UILabel		count_label;
	public GameObject	damage_go;
	public GameObject	count_go;
	public TweenCtrl	damage_twc;
	public TweenCtrl	count_twc;
	private TweenCtrl2	twc2;
	public UIWidget[]	widgets;
	public Vector3		m_targetPos;
	public GameObject	m_damage_link;

	void OnDestroy()
	{
		damage_label		=null;
		count_label			=null;
		damage_go			=null;
		count_go			=null;
		damage_twc			=null;
		count_twc			=null;
		twc2				=null;
		widgets				=null;
	}

	// Use this for initialization
	public void Awake () {
	
		// twc2 is fetched here, so Awake must have run before Set calls twc2.Play.
		twc2 = gameObject.GetComponent<TweenCtrl2>();
	}
	
	public void Set( int damage, bool chain, float linkRatio, int d_ofs, Vector3 targetPos, GameObject link )
	{
		damage_label.text		= damage.ToString();
		// Without a chain, the count is hidden. With a chain, the ratio is shown to one decimal
		// place, so 2 becomes "2.0".
		if (!chain) {
			count_go.SetActive( false );
			count_label.gameObject.SetActive( false );  // NGUI2.7は小数点combo可能
        } else {
			count_label.text	= linkRatio.ToString("0.0");
		}

		twc2.Play(1);
		m_targetPos				= BUtil.Clone( targetPos );
		m_damage_link			= link;
		UpdatePosition();
	}

	// Update is called once per frame
	void Update () {
		UpdatePosition();

		// The object removes itself only when damage_twc is on group 1 and that group is no longer
		// running.
		if( damage_twc.curGN == 1 && !damage_twc.IsExec() ) {			// 再生完了
			Destroy( gameObject );
		}
	}
	private void UpdatePosition(){
		if( m_damage_link != null ){
			Vector3 pos		= m_damage_link.transform.position;
			pos.z			= 0f;
			// Whatever the linked object's depth is, z ends up at 2. The label is only moved while
			// a link is set.
			pos.z			+= 2f;
			gameObject.transform.position	= pos;
		}
	}
}
