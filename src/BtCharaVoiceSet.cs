using System.Collections.Generic;

/// <summary>
/// One character's battle voices (a voice data bundle), held by BattleVoiceSet: the sound banks
/// the bundle brought, by voice type ("Attack", "Damage", "Link", ...).
/// </summary>
public class BtCharaVoiceSet
{
	public string m_name;		// name of the voice data (the bundle)
	public string m_reqId;		// AssetBundleMan request that holds the bundle
	public Dictionary<string, List<string>> m_banks = new Dictionary<string, List<string>>();	// voice type -> bank ids

	/// <summary>
	/// A bank belongs to the type its name ends with, less a number: "xxx_Link_2" is a "Link" voice.
	/// </summary>
	public void AddBank(string bankId)
	{
		string type = bankId.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').TrimEnd('_');
		int sep = type.LastIndexOf('_');
		if (sep >= 0) {
			type = type.Substring(sep + 1);
		}
		List<string> lst;
		if (!m_banks.TryGetValue(type, out lst)) {
			lst = new List<string>();
			m_banks.Add(type, lst);
		}
		lst.Add(bankId);
		lst.Sort(System.StringComparer.Ordinal);
	}

	/// <summary>
	/// The bank of voice type for index (clamped to the last one); a random one for a negative
	/// index; null when the type has none.
	/// </summary>
	public string GetBank(string type, int index)
	{
		List<string> lst;
		if (type == null || !m_banks.TryGetValue(type, out lst) || lst.Count == 0) {
			return null;
		}
		if (index < 0) {
			index = UnityEngine.Random.Range(0, lst.Count);
		}
		if (index >= lst.Count) {
			index = lst.Count - 1;
		}
		return lst[index];
	}
}
