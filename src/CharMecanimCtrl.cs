/*
 * Tracks a character's Animator base-layer state so callers can ask which named animation is
 * playing. A static table of state paths is hashed once and indexed by the animeID enum; Awake
 * samples the current and next state, the transition flag, the state hashes and the time, and
 * IsInAnim compares the sampled hash against the table. SetForceStandby asks the Animator to
 * return to standby unless its down flag is set.
 */
using UnityEngine;

[System.Serializable]
public class CharMecanimCtrl : MonoBehaviour {
  public enum animeID : int
  {
    standby = 0,
    run,
    guard,
    dodge,
    attackF_0,
    attackM_0,
    attackM_1,
    attackTatuya_0,
    attackTatuya_1,
    attackTatuya_2,
    damage,
    damage_heavy,
    supine,
    revival,
    down,
    down2,
    damageBound,
  }

  /// <summary>
  /// Order must match animeID, since the enum value is the index into this array and into
  /// nameHashs; entries are Layer.State paths.
  /// </summary>
  static private string[] animeNames = new string[]{
    "Base Layer.Standby",
    "Base Layer.Run",
    "Base Layer.guard",
    "Base Layer.side_step",

    "Attack.R_jab",
    "Enemy01_attack.AttackBlow",
    "Enemy01_attack.AttackGun",
    "tatuya_attack.AttackTrident",
    "tatuya_attack.AttackKonoe",
    "tatuya_attack.AttackDispersion",

    "Damage.Damage",
    "Damage.damage_heavy",
    "Damage.supine",
    "Damage.supine_revival",
    "Damage.Down",
    "damage.Down",
    "Damage.DamageBound",
  };
  [HideInInspector] public static int[] nameHashs = null;

  [HideInInspector] public Animator animator;
  [HideInInspector] public AnimatorStateInfo stateInfo;
  [HideInInspector] public AnimatorStateInfo stateInfoNxt;
  [HideInInspector] public bool isInTransition;
  [HideInInspector] public int animNameHash;
  [HideInInspector] public int animNameHashNxt;
  [HideInInspector] public float animTime;

  private static int tagHashDamage;
  private static int tagHashAttack;
  private static int tagHashNormal;

  public bool isBattle;

  /// <summary>
  /// Runs once before the class is first used, so the hashes are ready before any instance calls
  /// IsInAnim.
  /// </summary>
  static CharMecanimCtrl()
  {
    nameHashs = new int[animeNames.Length];
    for (int i = 0; i<animeNames.Length; i++) {
      nameHashs[i] = Animator.StringToHash(animeNames[i]);
    }
    tagHashDamage = Animator.StringToHash ("damage");
    tagHashAttack = Animator.StringToHash ("attack");
    tagHashNormal = Animator.StringToHash ("normal");
  }

  private void Awake()
  {
    animator = gameObject.GetComponentInChildren<Animator>();

    if (animator == null) {
    }
    if(animator.runtimeAnimatorController == null) return;
    if(animator.layerCount < 1) return;

    // Only layer 0 is sampled, and within this class only here, so these fields hold the state
    // seen at Awake.
    stateInfo = animator.GetCurrentAnimatorStateInfo(0);
    stateInfoNxt = animator.GetNextAnimatorStateInfo(0);
    isInTransition = animator.IsInTransition(0);
    animNameHash = stateInfo.nameHash;
    animNameHashNxt = stateInfoNxt.nameHash;
    animTime = stateInfo.normalizedTime;
  }

  private void OnDestroy()
  {
    animator = null;
  }

  public virtual void Start()
  {
  }

  // Update is called once per frame
  void Update () {
  }

  public bool IsInAnim(animeID id)
  {
    if (animNameHash == nameHashs [(int)id]) {
      return true;
    }
    return false;
  }

  public void SetForceStandby()
  {
    if(animator.GetBool("down")) {
    } else {
      animator.SetInteger("attack", 0);
      animator.SetBool ("forceStandby", true);
    }
  }
}
