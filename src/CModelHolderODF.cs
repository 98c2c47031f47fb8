/*
 * Sends a Withdraw command to the shared model holder when this object is destroyed.
 */
using UnityEngine;

[System.Serializable]
public class CModelHolderODF : MonoBehaviour {
    void OnDestroy(){
        CModelHolder.s_inst.CmdEntry (CModelHolder.Cmd.Withdraw, null);
    }
}
