/// <summary>
/// Serializable data holder for a chapter's id, comment and quest array, where each quest carries
/// an id, name and bp through plain get/set properties.
/// </summary>
[System.Serializable]
public class ChapterInfo
{
	string m_id;
	string m_comment;
	
	[System.Serializable]
	public class Quest
	{
		string m_id;
		string m_name;
		int m_bp;
		
		public string id {
			get {
				return m_id;
			}
			set {
				m_id = value;
			}
		}
		
		public string name {
			get {
				return m_name;
			}
			set {
				m_name = value;
			}
		}
		
		public int bp {
			get {
				return m_bp;
			}
			set {
				m_bp = value;
			}
		}
	}
	
	/// <summary>
	/// Starts null; the quest property returns and stores this same array reference.
	/// </summary>
	public Quest[] m_quest = null;
	
	public string id {
		get {
			return m_id;
		}
		set {
			m_id = value;
		}
	}

	public string comment {
		get {
			return m_comment;
		}
		set {
			m_comment = value;
		}
	}

	public Quest[] quest {
		get {
			return m_quest;
		}
		set {
			m_quest = value;
		}
	}
}
