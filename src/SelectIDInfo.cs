/*
 * Holds one pInfoc record per object. Awake creates it with pID -1, an empty cID and tutoOther 0,
 * and OnDestroy drops the reference.
 */
using UnityEngine;

public class SelectIDInfo : MonoBehaviour {

	public pInfoc m_pInfo;

	void OnDestroy(){
		m_pInfo = null;
	}

	void Awake(){
		m_pInfo = new pInfoc ();
		m_pInfo.pID = -1;
		m_pInfo.cID = string.Empty;
		m_pInfo.tutoOther = 0;
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public class pInfoc{
		public string pname;
		public string cname;
		public int plv;
		public int clv;
		public int dpoint;
		public bool leader;
		public int pexp; 
		public int cexp; 
		public int pID;
		public string cID;
		public float power;
		public int speed;
		public int tutoOther;//0:キャラ詳細へ 1:チュートリアルオントリ
	}
}
