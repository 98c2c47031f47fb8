using UnityEngine;

/// <summary>
/// フレンド管理台座
/// </summary>
public class freind_management : MonoBehaviour
{
  /// <summary>
  /// Only the top bar reference is held; it is released on destroy.
  /// </summary>
  public friend_topbar2	m_friendTopbar;

  void OnDestroy() {
    m_friendTopbar = null;
  }

  void Start()
  {
      
  }

  // Update is called once per frame
  void Update()
  {
   
  }
}
