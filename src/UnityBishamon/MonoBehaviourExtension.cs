using UnityEngine;

/// <summary>
/// プラグインビヘイバー拡張
/// </summary>
namespace UnityBishamon
{
	public static class MonoBehaviourExtension
	{
		/// <summary>
		/// Lets any MonoBehaviour reach the shared manager as this.Bishamon().
		/// </summary>
		public static BMManager Bishamon( this MonoBehaviour owner )
		{
			return BMManager.Instance;
		}
	}
} // namespace UnityBishamon
