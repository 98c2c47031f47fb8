/*
 * Serializable row pairing one item id and count with an item_set_id; rows with the same
 * item_set_id list the items of one set.
 */
using System;
 
[Serializable]
public class MstItemSet
{
    public string mst_item_set_id; 		//インデックス
    public string item_set_id;			//アイテムセットID
    public string mst_item_id;			//アイテムID
    public int item_count;				//獲得数
    public int lastupdate;
    public int createtime;
}
