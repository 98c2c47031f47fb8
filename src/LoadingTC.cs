/*
 * Runs a timed two-stage transition around a load. BeginTC arms a countdown of delayTime, after
 * which Update fires the first callback and then holds for holdTime. EndTC sets progress to 100
 * and either runs its callback at once, dropping any pending first callback, or, if the hold is
 * active, queues it for when the hold ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingTC : MonoBehaviour {
    public float delayTime = 2f;
    public float holdTime = 0.5f;
    static public LoadingTC s_inst = null;

    float tc = 0f;
    /// <summary>
    /// Phase: 0 idle, 1 counting down delayTime, 2 holding for holdTime.
    /// </summary>
    int ph = 0;
    /// <summary>
    /// True only during the hold phase, telling EndTC to defer its callback.
    /// </summary>
    bool bAct = false;
    Action act = null;
    bool bExec = false;

    private void OnDestroy() {
        // Only the registered instance clears the shared state.
        if( s_inst != this ) { return; }
        s_inst = null;
        act = null;
        ph = 0;
        bExec = false;
    }

    void Awake() {
        if( s_inst != null ){ return; }
        s_inst = this;
    }

    public void BeginTC( Action _act ) {
        act = _act;
        tc = delayTime;
        bAct = false;
        ph = 1;
        bExec = true;
    }

    public void EndTC( Action _act ) {
        SceneLoader.s_inst.UpdateProgress(100);

        if( bAct == false ) {
            _act();

            ph = 0;
            act = null;
            bExec = false;
        } else {
            // Case 2 of Update runs this when the hold expires.
            act = _act;       //  次の演出開始待ち合わせ
        }
        SceneLoader.s_inst.loadProgress = 0f;
    }

    // Update is called once per frame
    void Update() {
        switch( ph ) {
        case 1:
            tc -= Time.deltaTime;
            if( tc <= 0f ) {
                act();
                act = null;

                bAct = true;
                tc = holdTime;
                ph++;
            }
            break;
        case 2:
            tc -= Time.deltaTime;
            if( tc <= 0f ) {
                if( act != null ) {
                    act();
                    act = null;

                    // If the hold ends with nothing queued, bExec stays true until EndTC runs.
                    bExec = false;
                }


                bAct = false;
                ph = 0;
            }

            break;
        }
    }

    public bool IsExec() {
        return bExec;
    }
}
