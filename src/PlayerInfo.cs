/*
 * Builds a player's profile and item holdings from a server JSON reply. Find takes the object
 * under the "player" key and passes it to ReadJson, which reads each field through JsonUtil with a
 * fallback value, builds the item list, and sets m_initialized last. GetItemNum totals the counts
 * of every list entry with a matching id, and GetJewelNum uses it for the "jewel" id. A PlayerInfo
 * made with the constructor alone stays uninitialized and has a null item list.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

[Serializable]
public class PlayerInfo
{
    //アカウント
    public string m_account;
    //ユーザーコード
    public int m_usercode;
    //プレイヤー名
    public string m_nickname;
    //レベル
    public int m_level;
    //経験値
    public int m_exp;
    //最大UP
    public int m_max_bp;
    //UP
    public int m_bp;
    //UP時刻
    public string m_bp_time;
    //CP
    public int m_cp;
    //最大CP
    public int m_max_cp;
    //最終ログイン日時
    public string m_last_login;
    //チュートリアル終了フラグ
    public int m_tutorial_end;
    //最大ペルソナ枠数
    public int m_max_personas;
    //敬称
    public string m_salutation;

    //アイテム一覧
    public LinkedList<Item> m_items;

    //初期化したかどうか
    public bool m_initialized;

    public PlayerInfo()
    {
        m_initialized = false;
    }

    ~PlayerInfo()
    {
        if (m_items != null)
        {
            m_items.Clear();
            m_items = null;
        }
    }

    public class Item
    {
        //アイテムID
        public string m_id;
        //アイテム個数
        public int m_count;
    }

    //アイテム個数を返す
    public int GetItemNum( string itemId )
    {
        int ret = 0;

        // With a null or empty list the loop is skipped and 0 is returned.
        if (m_items != null && m_items.Count > 0)
        {
            foreach ( Item work in m_items )
            {
                if ( itemId == work.m_id )
                {
                    // Entries that share an id are summed, so two "jewel" entries with counts 3
                    // and 5 give 8.
                    ret = ret + work.m_count;
                }
            }
        }

        return ret;
    }

    //ジェムの量を返す
    public int GetJewelNum()
    {
        return GetItemNum( "jewel" );
    }

    //プレイヤー情報検索
    public static PlayerInfo Find( JSONObject jsonObj )
    {
        JSONValue jsonValue = jsonObj["player"];
        // Null is returned when the key is absent or its value is not a JSON object.
        if (jsonValue != null)
        {
            if (jsonValue.Type == JSONValueType.Object)
            {
                PlayerInfo playerInfo = PlayerInfo.ReadJson( jsonValue.Obj );
                return playerInfo;
            }
        }
        return null;
    }

    public static PlayerInfo ReadJson( JSONObject jsonObj )
    {
        if (jsonObj == null)
        {
            return null;
        }

        PlayerInfo ret = new PlayerInfo();
        ret.m_account = JsonUtil.GetString(jsonObj, "account", "");
        ret.m_nickname = JsonUtil.GetString(jsonObj, "nickname", "");
        // Level falls back to 1 rather than 0, as user_code does below; the other integer fields
        // fall back to 0.
        ret.m_level = JsonUtil.GetInt(jsonObj, "level", 1);
        ret.m_exp = JsonUtil.GetInt(jsonObj, "exp", 0);
        ret.m_max_bp = JsonUtil.GetInt(jsonObj, "max_bp", 0);
        ret.m_bp = JsonUtil.GetInt(jsonObj, "bp", 0);
        ret.m_bp_time = JsonUtil.GetString(jsonObj, "bp_time", "");
        ret.m_max_cp = JsonUtil.GetInt(jsonObj, "max_cp", 0);
        ret.m_cp = JsonUtil.GetInt(jsonObj, "cp", 0);
        ret.m_last_login = JsonUtil.GetString(jsonObj, "last_login", "");
        ret.m_tutorial_end = JsonUtil.GetInt(jsonObj, "tutorialend", 0);
        ret.m_usercode = JsonUtil.GetInt(jsonObj, "user_code", 1);
        ret.m_salutation = JsonUtil.GetString(jsonObj, "salutation", "");
        ret.m_max_personas = JsonUtil.GetInt(jsonObj, "max_personas", 0);

        LinkedList<Item> itemList = new LinkedList<Item>();
        // A reply without an items array falls back to an empty list.
        JSONValue itemsValue = jsonObj["items"];
        JSONArray jsonList = (itemsValue != null && itemsValue.Type == JSONValueType.Array) ? itemsValue.Array : null;

        for (int i = 0; jsonList != null && i < jsonList.Length; ++i)
        {
            JSONObject work = jsonList[i].Obj;

            string id = JsonUtil.GetString(work, "mst_item_id", "");
            int l_count = JsonUtil.GetInt(work, "count", 0);

            // Entries with an empty id or a zero count are not stored, so GetItemNum reports 0 for
            // them; negative counts are kept.
            if (string.IsNullOrEmpty(id) == false && l_count != 0)
            {
                Item item = new Item();
                item.m_id = id;
                item.m_count = l_count;
                itemList.AddLast(item);
            }
        }

        ret.m_items = itemList;

        // Set only after every field and the item list are filled, so a true value means ReadJson
        // ran to the end.
        ret.m_initialized = true;

        return ret;
    }
}
