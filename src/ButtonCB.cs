/*
 * Sends the message named func to sendGO, passing this GameObject; a missing receiver is ignored.
 */
using UnityEngine;

public class ButtonCB : MonoBehaviour
{
  public GameObject sendGO;
  public string func;

  private void OnDestroy()
  {
    sendGO = null;
    func = null;
  }

  public void Send()
  {
    sendGO.SendMessage (func, gameObject, SendMessageOptions.DontRequireReceiver);
  }
}
