/*
 * A damage popup used for card drops. Init picks a card sprite from a numeric grade and registers
 * the popup with BattleUI2. Out plays no tween; instead it spawns one card drop item at the stored
 * target position and unregisters the popup. Awake runs the base Awake first, then replaces its
 * Damage type with DropCard.
 */
using UnityEngine;

public class PopupCard : PopupDamage {

    public UISprite m_card;

    private Vector3 m_itemDropTargetPos;

    protected override void OnDestroy() {
        m_card = null;
        base.OnDestroy();
    }
    
	protected override void Awake () {
        base.Awake();
        m_type = PopupBase.Type.DropCard;
	}

    protected override void Start() {
        base.Start();
	}
	
	protected override void Update () {
        base.Update();
	}

    /// <summary>
    /// Grades 1 to 4 pick their own sprite; 0 and any other value keep cad_copper, so 7 gives
    /// cad_copper.
    /// </summary>
    public static string GetCardTexName(int type) {
        string texname = "cad_copper";
        switch (type) {
            case 1: texname = "cad_silver"; break;
            case 2: texname = "cad_gold"; break;
            case 3: texname = "card_crystal"; break;
            case 4: texname = "cad_rainbow"; break;
        }
        return texname;
    }
    public virtual void Init(int type, Vector3 itemDropTargetPos) {
        //カード化
        string cardname = GetCardTexName(type);
        SetCardSprite(cardname);
        m_itemDropTargetPos = itemDropTargetPos;
        
        BattleUI2.s_inst.AddPopupCard(this);//カード飛ばし待ち
    }

    public void SetCardSprite(string spriteName) {
        if (m_card == null) {
            return;
        }
        m_card.spriteName = spriteName;
    }

    public override void Out() {
        BattleUI2.s_inst.ItemDrop(DropItem.Type.Card, m_itemDropTargetPos, 1, 0, 0);

        BattleUI2.s_inst.RemovePopupCard(this);//カード飛ばし削除
    }
}
