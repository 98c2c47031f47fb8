/*
 * Drives four tween controllers as one unit. Awake gathers them into tcs, so Init, Action and
 * Update treat them alike. Action plays group 1 for In or group 3 for Out. Update waits until all
 * four stop, then plays group 2 after In or calls Init after Out, and runs the callback once.
 */
using UnityEngine;
using System;
/// <summary>
/// ADVBtlCardの付け替え。アニメーション等が違うのでまるまる作成するハメになった
/// </summary>
[Serializable]
public class ADVBtlCard2 : MonoBehaviour {
  public Card card;
  public TweenCtrl cpos;
  public TweenCtrl fx1;
  public TweenCtrl fx2;
  public TweenCtrl telop;
  ADVBtlCard2.ActID curAct;
  Action actfunc;
  TweenCtrl[] tcs = new TweenCtrl[4];

  void OnDestroy() {
    card = null;
    cpos = null;
    fx1 = null;
    fx2 = null;
    telop = null;
    tcs = null;
    actfunc = null;
  }

  /// <summary>
  /// tcs is filled here, so Init, Action and Update need Awake to have run first.
  /// </summary>
  void Awake() {
    tcs[0] = cpos;
    tcs[1] = fx1;
    tcs[2] = fx2;
    tcs[3] = telop;
  }

  public void Init() {
    for (int i = 0; i < tcs.Length; i++) {
      tcs[i].Init();
    }
  }

  public void SetData(string name) {
    card.Init2(name, 0, 1, 0, -1, Card.ThumbTypeClass.ThumbType.MID);
    card.SetElementType(name, false);
  }

  public void Action(ADVBtlCard2.ActID _actid, Action _actfunc) {

    actfunc = _actfunc;

    curAct = _actid;

    switch (curAct) {
      case ActID.In:
        for (int i = 0; i < tcs.Length; i++) {
          tcs[i].Play(1);
        }
        break;

      case ActID.Out:
        for (int i = 0; i < tcs.Length; i++) {
          tcs[i].Play(3);
        }
        break;
    }
  }

  void Update() {
    if (curAct != ADVBtlCard2.ActID.None) {
      // If any controller is still executing, the rest of this frame's handling waits for a later
      // frame.
      for (int i = 0; i < tcs.Length; i++) {
        if (tcs[i].IsExec())
          return;
      }

      switch (curAct) {
        case ActID.In:
          for (int i = 0; i < tcs.Length; i++) {
            tcs[i].Play(2);
          }
          break;

        case ActID.Out:
          for (int i = 0; i < tcs.Length; i++) {
            tcs[i].Init();
          }
          break;
      }

      // Clearing actfunc and curAct after the call means each Action call fires its callback at
      // most once.
      if (actfunc != null) {
        actfunc();
        actfunc = null;
      }
      curAct = ADVBtlCard2.ActID.None;
    }
  }

  public enum ActID {
    None,
    In,
    Out,
  }
}
