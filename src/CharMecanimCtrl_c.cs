/*
 * Drives a character's pose through Animator parameters and reports when the pose animation has
 * finished. SetPose sets the pose integer and trigger at once, or queues the pose for Update while
 * the Animator is in a transition; Update retries a queued pose, then sets isFinish once the
 * base-layer state tagged with the pose number, or the next number, has played past its end. Face
 * clips on a legacy Animation component are switched separately, with dicFCBack naming the clip
 * that undoes each face.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CharMecanimCtrl_c : MonoBehaviour {
  public Animator animator;

  [HideInInspector] public string currentFCAnime = string.Empty;

  public int poseNo = 0;
  public int nextPoseNo = 0;
  public bool isFinish = true;

  private static Dictionary<string, string> dicFCBack = new Dictionary<string, string> () {
    { "head_pink_on" , "head_pink_off" },
  };

  private int fcnt = 0;

  private void Awake()
  {
    animator = gameObject.GetComponent<Animator>();
    // Starts disabled, so Update polling runs only once something enables the component; OnEnable
    // then re-applies the last pose.
    this.enabled = false;
    isFinish = true;
  }

  private void OnDestroy()
  {
    animator = null;
    currentFCAnime = null;
  }

  public virtual void Start()
  {
  }

  void Update()
  {
    if (animator.runtimeAnimatorController == null) {
      return;
    }

    if (nextPoseNo != 0)
    {
      if (SetPoseCore(nextPoseNo))
      {
        nextPoseNo = 0;
      }
      return;
    }

    if (this.isFinish == false) {
      ++fcnt;
      // fcnt counts Updates since the pose was set; checks begin at fcnt 3, then require no
      // transition and normalizedTime past 1.
      if (fcnt > 2) {
        if (!animator.IsInTransition (0)) {
          if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime > 1f) {
            // Tags are pose numbers as text; for example pose 5 finishes in a state tagged 5 or 6.
            if (animator.GetCurrentAnimatorStateInfo (0).IsTag ("" + poseNo)) {
              isFinish = true;
            }
            else if (animator.GetCurrentAnimatorStateInfo (0).IsTag ("" + (poseNo + 1))) {
              isFinish = true;
            }
          }
        }
      }
    }
  }

  public void SetPose(int num) {
    if (!SetPoseCore(num))
    {
      nextPoseNo = num;
    }
  }

  public bool SetPoseCore(int num) {
    if (animator.runtimeAnimatorController != null) {
      if(!animator.IsInTransition(0)) {
        animator.SetInteger ("pose", num);
        animator.SetTrigger ("trigger");
        isFinish = false;
        poseNo = num;
        fcnt = 0;
        return true;
      }
    }
    return false;
  }

  private void SetFCAnime(string str)
  {
    if (gameObject.GetComponent<Animation> () == null) {
      return;
    }
    // An empty request plays the clip paired with the current face in dicFCBack, when the
    // Animation has that clip, and clears the current face.
    if (str == null || str == string.Empty) {
      string orgstr = string.Empty;
      if (dicFCBack.TryGetValue (currentFCAnime, out orgstr)) {
        if (gameObject.GetComponent<Animation>() != null) {
          foreach (AnimationState state in gameObject.GetComponent<Animation>()) {
            if (state.name == orgstr) {
              gameObject.GetComponent<Animation>().Play(orgstr);
              break;
            }
          }
        }
      }
      currentFCAnime = string.Empty;
    }
    else if (str != currentFCAnime) {
      if (gameObject.GetComponent<Animation>() != null) {
        foreach (AnimationState state in gameObject.GetComponent<Animation>()) {
          if (state.name == str) {
            gameObject.GetComponent<Animation>().Play(str);
            break;
          }
        }
      }
      currentFCAnime = str;
    }
  }

  private void meca_EffectOn(string str)
  {
  }

  void OnEnable()
  {
    if (poseNo != 0) {
      SetPose (poseNo);
    }
  }

  public void Reset()
  {
    isFinish = true;
    poseNo = 0;
    nextPoseNo = 0;

    // Reassigning the controller and avatar through null makes the Animator reinitialize from its
    // controller.
    RuntimeAnimatorController rac = animator.runtimeAnimatorController;
    animator.runtimeAnimatorController = null;
    animator.runtimeAnimatorController = rac;
    Avatar ava = animator.avatar;
    animator.avatar = null;
    animator.avatar = ava;
    currentFCAnime = string.Empty;
    
    if (gameObject.GetComponent<Animation>() != null) {
      gameObject.GetComponent<Animation>().Play("head_pink_init");
    }
  }
}
