/*
 * Runs the pending static action once, on its next Update, then disables itself.
 */
using UnityEngine;

public class SceneRelay : MonoBehaviour{
    public static System.Action	act=null;

    void Update()
    {
        if(act != null) {
            // The action is cleared before it runs, so an action that sets act again is left for a
            // later run.
            System.Action a = act;
            act = null;
            a();
        }
        enabled = false;
    }
}
