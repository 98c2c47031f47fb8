/*
 * Plays a card's tween in a battle scene, and only for side 0. SetData loads the card and marks it
 * ready. Action starts the tween group for the requested act. Update runs the stored callback once
 * that tween stops.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;

[Serializable]
public class ADVBtlCard : MonoBehaviour {
  public Card card;
  public TweenCtrl twctrl;
  ADVBtlCard.ActID curAct;
  Action actfunc;

  bool setupOk;

  void OnDestroy() {
    card = null;
    twctrl = null;
    actfunc = null;
  }

  public void Init() {
    twctrl.Init();
    setupOk = false;
  }

  public void SetData(int side, string str, JSONObject dat) {
    // A missing or empty card_icon leaves setupOk false, so later Action calls skip the tween and
    // only run the callback.
    if (side != 0) return;
    if (string.IsNullOrEmpty(dat.GetString("card_icon"))) {
      setupOk = false;
      return;
    }

    card.Init2(str,
      0, 1, 0, -1,
      Card.ThumbTypeClass.ThumbType.MID);

    setupOk = true;
  }

  public void Action(ADVBtlCard.ActID _actid, int side, Action _actfunc) {

    // The callback runs at once, so a caller waiting on it continues even when no tween plays.
    if (side != 0 || !setupOk) {
      if (_actfunc != null) {
        _actfunc();
      }
      return;
    }

    actfunc = _actfunc;

    curAct = _actid;

    switch (curAct) {
      case ActID.In:
        twctrl.Play(1);
        break;
      case ActID.Select:
        twctrl.Play(3);
        break;
      case ActID.Up:
        twctrl.Play(5);
        break;
    }
  }

  void Update() {
    // Polled every frame. The callback runs on the first frame the tween is idle, and resetting
    // curAct to None makes it fire once.
    if (curAct != ADVBtlCard.ActID.None) {
      if (!twctrl.IsExec()) {
        if (actfunc != null) {
          actfunc();
        }

        curAct = ADVBtlCard.ActID.None;
      }
    }
  }

  public enum ActID {
    None,
    In,
    Select,
    Up,
  }
}
