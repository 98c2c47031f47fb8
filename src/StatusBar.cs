/*
 * Shows the player's BP, CP and level as labels and fill bars, and is driven by ph in Update.
 * Phase 0 waits for ParamWatcher.IsOK, then does a full refresh and moves to phase 1. Phase 1
 * polls ParamWatcher every frame and rewrites only the labels whose values changed. RelayReset
 * selects phase 2, which refreshes everything once using the bp it was given, then sets ph to 3.
 * No case handles 3, so nothing updates until Reset returns ph to 0.
 */
using UnityEngine;

public class StatusBar : MonoBehaviour {
    public UISprite bpBar;
    public UILabel bpLabel;
    public UILabel bpLabel2;
    public Transform[] cpPos;
    public GameObject[] cpMark;
    public UISprite cpBar;
    public UILabel cpLabel;
    public UILabel cpLabel2;
    public UILabel lvLabel;
    public BtnOpe BPBtnOpe;
    public BtnOpe CPBtnOpe;

    /// <summary>
    /// These cache the last shown values, so phase 1 only touches labels whose value differs.
    /// </summary>
    int lv=0;
    private int bp = 0;
    private int bpMax = 0;
    private int cp = 0;
    private int cpMax = 0;
    private int ph = 0;
    /// <summary>
    /// Five slots; Reset destroys any non-null entry and clears it.
    /// </summary>
    GameObject[] cps=new GameObject[5];

    void OnDestroy()
    {
        bpBar = null;
        bpLabel = null;
        bpLabel2 = null;
        cpPos = null;
        cpMark = null;
        cpBar = null;
        cpLabel = null;
        cpLabel2 = null;
        lvLabel = null;
        cps = null;
        BPBtnOpe = null;
        CPBtnOpe = null;
    }
	void Awake()
    {
        // Placeholder text and empty bars show until the first refresh; every referenced field
        // must be assigned or these lines throw.
        lvLabel.text = "1"; 
        bpLabel.text = "999"; 
        bpLabel2.text = "999"; 
        bpBar.fillAmount = 0; 
        cpBar.fillAmount = 0;
        cpLabel.text = "999";
        cpLabel2.text = "999";
        for (int i = 0; i < cps.Length; i++ ) {
            cps[i] = null;
        }
	}
    public void Reset()
    {
        ph = 0;
        for (int i = 0; i < cps.Length; i++) {
            if (cps[i] == null) continue;
            Destroy(cps[i]);
            cps[i] = null;
        }
    }
    /// <summary>
    /// Keeps the caller's bp; max BP, CP and level are read again from ParamWatcher in phase 2.
    /// </summary>
    public void RelayReset(int _bp)
    {
        ph = 2;
        bp = _bp;
    }
    void Update()
    {
        switch (ph) {
            case 0:
                // Leaving ph at 0 repeats this readiness check each frame.
                if (!ParamWatcher.IsOK()) break;

                bp = ParamWatcher.player2.bp;
                bpMax = ParamWatcher.player2.max_bp;
                cp = ParamWatcher.player2.cp;
                cpMax = ParamWatcher.player2.max_cp;

                
                lv=(int)ParamWatcher.player.GetNumber("level");

                lvLabel.text = "" + lv; 
                bpLabel.text = "" + bp; 
                cpLabel.text = "" + cp;
                bpLabel2.text = "" + bpMax;
                cpLabel2.text = "" + cpMax;

                // Clamped to a full bar at or above max: bp 30 of 40 gives 0.75, while 50 of 40
                // gives 1.
                bpBar.fillAmount = (bp >= bpMax) ? 1 : (float)bp / bpMax;
                cpBar.fillAmount = (float)cp / cpMax;

                // Over max, the BP button is switched off and the number turns green.
                BPBtnOpe.SetActive(bp <= bpMax);
                bpLabel.color=(bp <= bpMax) ? Color.white : Color.green;

                ph++;
                break;
            case 1:
                    if (cp != ParamWatcher.player2.cp)
                    {
                        cp = ParamWatcher.player2.cp;
                        cpLabel.text = "" + cp;
                    }
                    if (cpMax != ParamWatcher.player2.max_cp)
                    {
                        cpMax = ParamWatcher.player2.max_cp;
                        cpLabel2.text = "" + cpMax;
                    }
                    if (bp != ParamWatcher.player2.bp)
                    {
                        // The incoming ParamWatcher values are used here, before bp is
                        // overwritten, so the colour and button match the new BP.
                        BPBtnOpe.SetActive(ParamWatcher.player2.bp <= ParamWatcher.player2.max_bp);
                        bpLabel.color=(ParamWatcher.player2.bp <= ParamWatcher.player2.max_bp) ? Color.white : Color.green;
                        bp = ParamWatcher.player2.bp;
                        bpLabel.text = "" + bp;
                    }
                    if (bpMax != ParamWatcher.player2.max_bp)
                    {
                        bpMax = ParamWatcher.player2.max_bp;
                        bpLabel2.text = "" + bpMax;
                    }
                    // Both bars are recomputed every frame, whether or not any value changed.
                    bpBar.fillAmount = (bp >= bpMax) ? 1 : (float)bp / bpMax;
                    cpBar.fillAmount = (float)cp / cpMax;

                    int lv2 = (int)ParamWatcher.player.GetNumber("level");
                    if (lv != lv2)
                    {
                        lv = lv2;
                        lvLabel.text = "" + lv;  
                    }
                break;
            case 2:
                    bpMax = ParamWatcher.player2.max_bp;
                    cp = ParamWatcher.player2.cp;
                    cpMax = ParamWatcher.player2.max_cp;

                    lv = (int)ParamWatcher.player.GetNumber("level");

                    lvLabel.text = "" + lv;
                    bpLabel.text = "" + bp;
                    cpLabel.text = "" + cp;
                    bpLabel2.text = "" + bpMax;
                    cpLabel2.text = "" + cpMax;

                    bpBar.fillAmount = (bp >= bpMax) ? 1 : (float)bp / bpMax;
                    cpBar.fillAmount = (float)cp / cpMax;

                    BPBtnOpe.SetActive(bp <= bpMax);
                    bpLabel.color = (bp <= bpMax) ? Color.white : Color.green;
                    // This sets ph to 3, so Update does nothing until Reset is called.
                    ph++;
                break;
        }
    }
}
