using UnityEngine;

public class dere_mode : MonoBehaviour {
	public UISprite m_dereMark;
	public UILabel m_attackdere;
	public GameObject m_dere1;
	public GameObject m_dere2;
	public UISprite m_Sattack;
	public UISprite m_Nattack;
	public UISprite m_Speed;
	
	private void OnDestroy(){
		this.m_dereMark  = null;
		this.m_attackdere= null;
		this.m_dere1= null;
		this.m_dere2= null;
		this.m_Sattack= null;
		this.m_Nattack= null;
		this.m_Speed = null;
	}

	// Use this for initialization
	private void Awake () {
		m_dereMark.fillAmount = 0f;
		
		if( m_Sattack != null ){
			m_Sattack.enabled = false;
		}
		if( m_Nattack != null ){
			m_Nattack.enabled = false;
		}
		if( m_Speed != null ){
			m_Speed.enabled = false;
		}
		
		m_dere1.SetActive(false);
		m_dere2.SetActive(false);
	}

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
	}
	
	public void SetDere(int dp){
		m_attackdere.text = string.Empty + dp;
		// The gauge is a percentage: 50 gives fillAmount 0.5, 100 or more fills it and turns on
		// the attack marks.
		m_dereMark.fillAmount = dp / 100f;
		// The marks follow the gauge: on while it is full, off again below that.
		bool full = m_dereMark.fillAmount >= 1f;
		if( m_Sattack != null ){
			m_Sattack.enabled = full;
		}
		if( m_Nattack != null ){
			m_Nattack.enabled = full;
		}
		if( m_Speed != null ){
			m_Speed.enabled = full;
		}
		
		m_dere1.SetActive(full);
		m_dere2.SetActive(full);
	}
}
