/*
 * Turns item master records into ItemInfo values. A record can come from JSON text, from a parsed
 * JSON object, or from an id looked up in ParamWatcher.mst_item_array. Every lookup path ends in
 * ReadJson, which copies each known key with a fixed default and maps the raw type string to the
 * Type enum through GetType. GetList builds a whole list the same way and orders it by display
 * number. The gacha-ticket helpers classify an item either by its id or by its type field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using Boomlagoon.JSON;

using ItemID = System.String;

[System.Serializable]
public class ItemInfo
{
    //====================================================================================
    //  enum
    //====================================================================================
    public enum Type
    {
        Present = 0,
        Jewel,
        Gold,
        SupportPoint,
        EventPoint,
        Gacha,
        GachaTicket,
        FeverTicket,
        FLTMedal,
        Relic,
        Coin,
        JewelFragment,
        BPRecover,

        /// <summary>
        /// GetType returns this for any string it does not list, including an empty type field. A
        /// separate value is needed because the enum's default is Present, which is 0.
        /// </summary>
        Unknown,
    }

    //=============================================================================
    //  variables
    //=============================================================================
    public bool m_initialized;

    public string m_id;
    public string m_name;
    public int m_maxNum;
    public string m_typeStr;
    /// <summary>
    /// ReadJson derives this from m_typeStr through GetType; an ItemInfo built any other way keeps
    /// Present, the enum's zero value.
    /// </summary>
    public Type m_type;
    public string m_typeName;
    public string m_assetName;
    public string m_text;
    public string m_targetChara;
    public int m_dereUp;
    public int m_no;        //アイテム一覧に表示する順番。値が大きい方が先に表示される。
    public int m_presentRank;
    public int m_tokuseiRank;       //スキルカードのレアリティ。TokuseiItem参照。
    public int m_dispPresentList;
    public int m_startDate;
    public int m_endDate;
    public int m_lastUpdate;
    public int m_createTime;

    //=============================================================================
    //  static functions
    //=============================================================================
    public static ItemInfo.Type GetType(string str)
    {
        ItemInfo.Type type = ItemInfo.Type.Unknown;
        // Matching is exact and case-sensitive: both jewel and jewel_free map to Jewel, privilege
        // maps to FLTMedal and tokusei maps to Relic.
        switch (str)
        {
        case "jewel":
        case "jewel_free":
            type = Type.Jewel;
            break;
        case "gold":
            type = Type.Gold;
            break;
        case "support_point":
            type = Type.SupportPoint;
            break;
        case "event_point":
            type = Type.EventPoint;
            break;
        case "gacha":
            type = Type.Gacha;
            break;
        case "gacha_ticket":
            type = Type.GachaTicket;
            break;
        case "fever_ticket":
            type = Type.FeverTicket;
            break;
        case "present":
            type = Type.Present;
            break;
        case "privilege":
            type = Type.FLTMedal;
            break;
        case "tokusei":
            type = Type.Relic;
            break;
        case "coin":
            type = Type.Coin;
            break;
        case "jewel_fragment":
            type = Type.JewelFragment;
            break;
        case "bp_recover":
            type = Type.BPRecover;
            break;
        }

        return type;
    }

    //----------------------------------------
    //取得系関数
    //----------------------------------------
    //アイテムテキストからアイテムデータを取得する
    public static ItemInfo Find(string listJsonText, string id)
    {
        // The whole list text is parsed on each call before the JSONObject overload does the
        // lookup.
        JSONObject listObj = JSONObject.Parse(listJsonText);
        return Find(listObj, id);
    }

    //アイテムオブジェクトからアイテムデータを取得する
    public static ItemInfo Find(JSONObject listObj, string id)
    {
        // The list is keyed by item id, so a missing key returns null; otherwise the value's
        // object goes through ReadJson, which can also return null.
        JSONValue itemHash = listObj[id];
        if (itemHash == null)
        {
            return null;
        }
        ItemInfo item = ItemInfo.ReadJson(itemHash.Obj);
        return item;
    }

    public static ItemInfo Find(string id)
    {
        // Reads from the item master held by ParamWatcher rather than from a list the caller
        // supplies; an unknown id returns null.
        JSONObject itemObj = ParamWatcher.mst_item_array.GetJsonObject(id);
        if (itemObj == null)
        {
            return null;
        }
        ItemInfo item = ItemInfo.ReadJson(itemObj);
        return item;
    }

    //アイテムのJsonオブジェクトからアイテムデータを取得する
    public static ItemInfo ReadJson(JSONObject jsonObj)
    {
        ItemID id = JsonUtil.GetString(jsonObj, "mst_item_id", string.Empty);
        // A record without a non-empty mst_item_id is rejected with null, and GetList relies on
        // that null to skip such entries.
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        ItemInfo item = new ItemInfo();

        item.m_id = id;
        item.m_name = JsonUtil.GetString(jsonObj, "name", string.Empty);
        item.m_maxNum = JsonUtil.GetInt(jsonObj, "max_num", 0);
        item.m_typeStr = ItemInfo.GetTypeStr(jsonObj);
        item.m_type = ItemInfo.GetType(item.m_typeStr);
        item.m_typeName = JsonUtil.GetString(jsonObj, "type_name", string.Empty);
        item.m_assetName = JsonUtil.GetString(jsonObj, "assetname", string.Empty);
        item.m_no = JsonUtil.GetInt(jsonObj, "number", 0);
        item.m_text = JsonUtil.GetString(jsonObj, "text", string.Empty);
        item.m_targetChara = JsonUtil.GetString(jsonObj, "mst_chara_id", string.Empty);
        item.m_dereUp = JsonUtil.GetInt(jsonObj, "dere_up", 0);
        item.m_presentRank = JsonUtil.GetInt(jsonObj, "present_rank", 0);
        // Unlike the other integers, tokusei_rank defaults to 1 rather than 0 when the key is
        // absent.
        item.m_tokuseiRank = JsonUtil.GetInt(jsonObj, "tokusei_rank", 1);
        item.m_dispPresentList = JsonUtil.GetInt(jsonObj, "disp_presentlist", 0);
        item.m_startDate = JsonUtil.GetInt(jsonObj, "startdate", 0);
        item.m_endDate = JsonUtil.GetInt(jsonObj, "enddate", 0);
        item.m_lastUpdate = JsonUtil.GetInt(jsonObj, "lastupdate", 0);
        item.m_createTime = JsonUtil.GetInt(jsonObj, "createtime", 0);
        item.m_initialized = true;
        return item;
    }

    public static string GetTypeStr(JSONObject itemJson)
    {
        return JsonUtil.GetString(itemJson, "type", string.Empty);
    }

    public static bool IsInitialGachaTicket(ItemID itemId)
    {
        return (itemId == "gacha_initial_ticket");
    }

    public static bool IsGachaTicket(ItemID itemId)
    {
        // The initial ticket id does not contain the substring gacha_ticket, so it needs its own
        // check. Any other id counts when gacha_ticket appears anywhere in it, for example
        // gacha_ticket_10.
        if (IsInitialGachaTicket(itemId))
        {
            return true;
        }
        return itemId.Contains("gacha_ticket");
    }

    public static bool IsGachaTicket(JSONObject itemJson)
    {
        // Classifies by the record's type field rather than its id, so for the same item it can
        // give a different answer from the string overload.
        string typeStr = ItemInfo.GetTypeStr(itemJson);
        ItemInfo.Type type = ItemInfo.GetType(typeStr);
        return (type == ItemInfo.Type.GachaTicket);
    }

    public static List<ItemInfo> GetList(JSONObject listJson)
    {
        List<ItemInfo> itemList = new List<ItemInfo>();

        // When the conversion yields null, an empty list is returned.
        JSONArray ja = JsonUtil.HashtableToArray(listJson);
        if (ja != null)
        {
            for (int ii = 0; ii < ja.Length; ++ii)
            {
                JSONValue value = ja[ii];
                // Entries that ReadJson rejects are dropped, so the result can be shorter than the
                // source.
                ItemInfo item = ItemInfo.ReadJson(value.Obj);
                if (item != null)
                    itemList.Add(item);
            }

            itemList.Sort((ItemInfo a, ItemInfo b) =>
            {
                // Subtracting a from b sorts by m_no in descending order: comparing an item with
                // m_no 2 against one with 5 gives 3, so 5 comes first. List.Sort is not stable, so
                // items with equal m_no have no guaranteed order.
                return b.m_no - a.m_no;
            });
        }

        return itemList;
    }
}
