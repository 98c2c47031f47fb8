/*
 * Serializable costume row that ties a character id to a costume type, model ids, and animation
 * and voice data names.
 */
using System;
 
// コスチュームです
[Serializable]
public class MstCostume
{
    public string mst_costume_id;
    public string mst_chara_id;
    public string cos_type;
    public string model_id;
    public string sdmodel_id;
    public string linker;
    public int anime_ctrl;
    public string anime_talk_ctrl;
    public string anime_shape_ctrl;
    public string battle_voicedata;
}
