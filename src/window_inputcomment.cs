/*
 * Dialog for typing and posting a short comment. Callers set the static caption, text, title and
 * required CP values before it opens. OnEnable copies the caption and text strings into the labels
 * once and then blanks them. Input length enables or disables the send button. Sending trims and
 * checks the text, calls the topicwrite endpoint and passes the status and the sent text to the
 * callback. Title and CP are cleared only on success.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class window_inputcomment : MonoBehaviour
{
	public UIButton m_search;
	BtnOpe m_searchOpe;
	public UIInput m_searchID;
	public UILabel m_myID;
	public UILabel m_caption;
	public UILabel m_text1;
	public UILabel m_text2;

	/// <summary>
	/// Serialized, so a value set in the inspector replaces the default of 16.
	/// </summary>
	[SerializeField] int TextLimit = 16;

	// 外部からの入力変数.
	private static string m_captionStr = null;
	private static string m_text1Str = null;
	private static string m_text2Str = null;
	static string m_titleStr = null;
	static int m_requireCP = 0;
	static System.Action<int, string> m_act = null;

	void OnDestroy()
	{
		m_search = null;
		m_searchOpe = null;
		m_searchID = null;
		m_myID = null;
		m_caption = null;
		m_text1 = null;
		m_text2 = null;

		// m_act is static, so destroying any instance also removes the callback set for the next
		// one.
		m_act = null;
	}
	void Awake()
	{
		m_searchOpe = m_search.gameObject.GetComponent<BtnOpe>();
	}
	// Use this for initialization
	void Start()
	{
		if (ParamWatcher.requireClearCharacterInfo){
			ParamWatcher.ClearCharacterInfoOfUILabel(m_myID);
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
	//アクティブ、パッシブ切り替わり時
	void OnEnable()
	{
		m_searchOpe.SetActive(true);
		m_searchOpe.SetActiveColor(true);
		m_searchID.enabled = true;

		// 入力値の描画.
		if(!string.IsNullOrEmpty(m_captionStr)){
			m_caption.text = m_captionStr;
			m_captionStr = string.Empty;
		}
		if(!string.IsNullOrEmpty(m_text1Str)){
			m_text1.text = m_text1Str;
			m_text1Str = string.Empty;
		}
		if(!string.IsNullOrEmpty(m_text2Str)){
			m_text2.text = m_text2Str;
			m_text2Str = string.Empty;
		}
	}

	// タイトルバーの購入用文字列
	public static string titleStr { get { return m_titleStr; } set { m_titleStr = value; } }

	// UI左側のキャプション用文字列
	public static string captionStr { get { return m_captionStr; } set { m_captionStr = value; } }
	
	// UI右側の1行目説明文用文字列
	public static string text1Str { get { return m_text1Str; } set { m_text1Str = value; } }
	
	// UI右側の2行目説明文用文字列
	public static string text2Str { get { return m_text2Str; } set { m_text2Str = value; } }

	// 必要コメント代
	public static int requireCP { get { return m_requireCP; } set { m_requireCP = value; } }

	// 送信結果のコールバック
	public System.Action<int, string> act { get { return m_act; } set { m_act = value; } }

	public void OnChengedInput()
	{
		// With a limit of 16, a 17-character value greys out and disables the send button.
		int nMoji = m_searchID.value.Length;
		if (nMoji > TextLimit){
			m_searchOpe.SetActive(false);
			m_searchOpe.SetActiveColor(false);
		}
		else{
			m_searchOpe.SetActive(true);
			m_searchOpe.SetActiveColor(true);
		}
	}
	IEnumerator _Changename()
	{
		// \logなど言語コードに引っかからないように対策.
		string commentStr = m_searchID.value;
		commentStr = commentStr.Trim();
		// Trailing whitespace is removed first, then any trailing backslashes.
		commentStr = commentStr.TrimEnd('\\');

		// Overlong text is cut to the limit and written back into the field, and the send waits
		// half a second.
		if (commentStr.Length > TextLimit){
			commentStr = commentStr.Substring(0,TextLimit);
			m_searchID.value = commentStr;
			yield return new WaitForSeconds(0.5f);
		}
		
		int sc = 0;
		string txt = string.Empty;
		// Text that fails CheckInputWord is never sent. It takes the error path with code 4072.
		if(window_changename.CheckInputWord(commentStr)){
			// サーバーアクセス.
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.topicwrite(m_titleStr, commentStr, m_requireCP)
									, (int _sc, string _txt) => { sc = _sc; txt = _txt; }, true));
		}
		else{
			sc = 4072;
		}

		// エラー判定.
		if(sc != 0){
			// 4100のエラーはエラーダイアログを表示しない.
			if(sc != 4100){
				yield return StartCoroutine(ErrDlg.OpenSAErr(sc, true));

				// 活性処理解除機能をOnEnableに処理させないといけない.
				m_searchOpe.ReleaseAutoDisable();
			}

			// (送信に失敗したらデータを削除しない).
			if(m_act != null){
				// コールバック処理を呼ぶ.
				m_act(sc, commentStr);
			}

		}
		else{
			// データ削除.
			m_titleStr = string.Empty;
			m_requireCP = 0;

			// ステータス更新.
			ParamWatcher.SetData(txt);

			// サーバーに送信したテキストと送信エラーを返す.
			if(m_act != null){
				// コールバック処理を呼ぶ.
				m_act(sc, commentStr);
			}
		}
		// Nothing here enables the input again. Only OnEnable does that.
		yield return true;
	}
	//メッセージ送信時に、最大のチェックをして
	//値を適正にして、送信要求を行う
	public void OnClickSearch()
	{
        //キーボード入力中
        if (TouchScreenKeyboard.visible)
        {
            return;
        }
		// Disabling the input before starting the coroutine makes a second click return early
		// until the dialog is enabled again.
		if ( m_searchID.value.Length <= m_searchID.characterLimit ){
			if (!m_searchID.enabled)return;
			m_searchID.enabled = false;
			StartCoroutine(_Changename());
		}
	}
	//Enter入力後のプッシュを消す、必ずどこかに記載しておかないと動かない
	public void OnSubmit()
	{
		if(ParamWatcher.requireClearCharacterInfo){
			ParamWatcher.ClearCharacterInfoOfUILabel(m_myID);
		}
	}
}
