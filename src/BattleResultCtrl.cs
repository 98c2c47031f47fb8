/*
 * Runs the battle result screen. Init parses the battle-win JSON into a ResultInfo and starts
 * loading card thumbnails in the background. Each public Update* coroutine then handles one result
 * panel: card points, medals, cards, support, item rewards and event points. When there is
 * something to show, it instantiates a copy of a prefab, plays it, waits for taps, and destroys
 * the copy. Each coroutine sets an integer end flag, which the matching Get*Result method returns
 * so a caller can poll for progress. Tap waits go through the ScreenTap passed in InitParam, so
 * Init must run before any Update* coroutine. Card textures live in TeamInfo.s_inst with reference
 * counts; they are released at the start of _LoadCards and at the end of UpdateCard.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class BattleResultCtrl : MonoBehaviour
{
    /// <summary>
    /// Inputs for Init. ReadJson parses m_battlewinJson, and UpdateMedal reads it again through
    /// MedalInfo.GetList. m_screenTap backs every tap wait. m_eventItemId lists event point item
    /// ids. When it is null, UpdateEventPoint makes one pass with a null id, and UpdateMedal treats
    /// no bonus reward as an event point.
    /// </summary>
    public class InitParam
    {
        public JSONObject m_battlewinJson = null;
        public ScreenTap m_screenTap = null;
        public string[] m_eventItemId;
        public string m_eventBasePointName;
        public string m_eventSubTotalName;
        public int m_eventTargetCount;

        /// <summary>
        /// The finalizer only clears these two references when the garbage collector runs it; it
        /// releases nothing else.
        /// </summary>
        ~InitParam()
        {
            m_battlewinJson = null;
            m_screenTap = null;
        }
    }

    /// <summary>
    /// Both are set by Init. The tap helpers and every Update* coroutine dereference them, so none
    /// of those may run before Init.
    /// </summary>
    InitParam m_param = null;
    ResultInfo m_info = null;

    /// <summary>
    /// m_uiRoot is the parent of the card zoom display in UpdateCard. m_parentObj is the parent of
    /// the card point, reward, event point, support, card list and bonus panels.
    /// </summary>
    public GameObject m_uiRoot = null;
    public GameObject m_parentObj = null;

    /// <summary>
    /// m_panelBack is the parent of the medal panel that UpdateMedal creates.
    /// </summary>
    public UIPanel m_panelBack = null;
    public UIPanel m_panelCenter = null;
    public UIPanel m_panelFront = null;

    /// <summary>
    /// The stage clear telop is a scene object, not a prefab. StageClearTelopOn tweens it, and
    /// UpdateCard deactivates it while a zoomed card fills the screen and reactivates it
    /// afterwards.
    /// </summary>
    public GameObject m_telop = null;

    /// <summary>
    /// Templates for the result panels. The Update* coroutines instantiate a copy of each one, nest
    /// the copy under a parent object, and destroy only that copy.
    /// </summary>
    public BattleResultCP m_cp = null;
    public StageMedalUI m_medal = null;
    public StageMedalBonusUI m_medalBonusCard = null;
    /// <summary>
    /// _MedalBonusGet uses m_medalBonusCard for rewards where IsCard is true and m_medalBonusItem
    /// for all others.
    /// </summary>
    public StageMedalBonusUI m_medalBonusItem = null;
    public GameObject m_medalCompleteTelop = null;
    public CardGetUI2 m_cardget = null;
    public CardGetDisp2 m_carddisp = null;
    /// <summary>
    /// UpdateSupport instantiates m_support02 for a friend supporter and m_support01 otherwise.
    /// m_supportChara is the template for the supporter's character cell, which is moved to the gui
    /// layer.
    /// </summary>
    public ResultSupportUI m_support01 = null;
    public ResultSupportUI m_support02 = null;
    public GameObject m_supportChara = null;
    public BattleRewardUI3 m_reward = null;
    public BattleEventResultUI2 m_eventP = null;

    /// <summary>
    /// The tap prompt. ScreenTapOn shows or hides it unless noTelop is passed.
    /// </summary>
    public GameObject m_touchTelop = null;

    /// <summary>
    /// Progress flags returned by the Get*Result methods: 0 while a panel runs, 1 once it has
    /// finished or was skipped. m_supportEnd differs: -1 for skipped or next, and 1 when the
    /// request button was tapped.
    /// </summary>
    int m_cpEnd = 0;
    int m_medalEnd = 0;
    int m_cardgetEnd = 0;
    int m_supportEnd = 0;
    int m_rewardEnd = 0;
    int m_eventPointEnd = 0;

    /// <summary>
    /// Handshake with w2.InitSyncWithTexture in UpdateCard. It is cleared before a zoom card set-up
    /// starts and set by that set-up's callback. Phase 2 and the skip path wait on it. It starts
    /// true so a skip with no pending set-up does not wait.
    /// </summary>
    bool m_initCardEnd = false;
    /// <summary>
    /// Set by _LoadCards once every thumbnail request has finished, or at once when there are no
    /// cards. UpdateCard checks each card with IsCardTextureLoaded rather than reading this flag.
    /// </summary>
    public bool m_LoadCardEnd = false;

    void OnDestroy()
    {
        m_param = null;
        m_info = null;
        m_uiRoot = null;
        m_parentObj = null;
        m_panelBack = null;
        m_panelCenter = null;
        m_panelFront = null;
        m_telop = null;
        m_cp = null;
        m_medal = null;
        m_medalBonusCard = null;
        m_medalBonusItem = null;
        m_medalCompleteTelop = null;
        m_cardget = null;
        m_carddisp = null;
        m_support01 = null;
        m_support02 = null;
        m_supportChara = null;
        m_reward = null;
        m_eventP = null;
        m_touchTelop = null;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    // 初期化
    public void Init(InitParam param)
    {
        // The parameters are kept for the tap helpers, the event settings and UpdateMedal, which
        // reads the raw JSON again.
        m_param = param;

        // ReadJson indexes the JSON object directly, so m_battlewinJson must not be null. The
        // ResultInfo it returns is the data every Update* coroutine reads.
        m_info = ReadJson(m_param.m_battlewinJson);

        // 最後にカード取得のロード開始
        RewardInfo[] cardRewards = m_info.GetCards();
        // Loading starts here, ahead of UpdateCard, so textures can be ready by then. UpdateCard
        // still waits, card by card, until both base and frame textures are present.
        StartCoroutine(_LoadCards(cardRewards));
    }

    /// <summary>
    /// Turning on activates the telop, plays tween group 2 on its children and tween 1 on the telop
    /// itself. Turning off only plays tween 3 and does not deactivate the object in this method.
    /// </summary>
    public void StageClearTelopOn(bool on)
    {
        if (on) {
            m_telop.SetActive(true);
            BUtil.PlayTweensInChildren(m_telop, 2);
            BUtil.PlayTween(m_telop, 1);
        } else {
            BUtil.PlayTween(m_telop, 3);
        }
    }

    // リワード表示更新
    public IEnumerator UpdateReward()
    {
        // Builds the item list for the reward panel. Point rewards are dropped, since
        // UpdateEventPoint shows them through GetEventNormaRewards. Names missing from ItemInfo
        // are dropped. Only items on the present list, or relics, are kept. Repeated names merge
        // into one entry; for example, two entries named potion with counts 3 and 2 become one
        // entry with count 5.
        List<BattleRewardUI3.InitParam.Item> items = new List<BattleRewardUI3.InitParam.Item>();
        RewardInfo[] rewards = m_info.GetRewards(RewardInfo.Type.Item);
        if(rewards!=null){
            foreach (RewardInfo rinfo in rewards) {

                // イベントポイントは除外
                if (rinfo.IsTypePointReward()) {
                    continue;
                }

                ItemInfo iinfo = ItemInfo.Find(rinfo.m_name);
                if (iinfo != null) {
                    // プレゼントに送るものだけ
                    if (iinfo.m_dispPresentList != 0 || iinfo.m_type == ItemInfo.Type.Relic) {
                        Battle.Log(1, "reward:" + rinfo.m_typeStr + " " + rinfo.m_name + " " + rinfo.m_count);
                        // まとめる
                        BattleRewardUI3.InitParam.Item item = null;
                        // Linear search for an earlier entry with the same name; the list is
                        // short, holding one entry per distinct item.
                        foreach (BattleRewardUI3.InitParam.Item p in items) {
                            if (p.m_rewardInfo.m_name == rinfo.m_name) {
                                item = p;
                                break;
                            }
                        }
                        if (item!=null) {
                            // The count is added onto the first RewardInfo object itself. That
                            // object is the one stored in m_info, so its m_count is changed there
                            // as well.
                            item.m_rewardInfo.m_count += rinfo.m_count;
                        } else {
                            item = new BattleRewardUI3.InitParam.Item();
                            item.m_rewardInfo = rinfo;
                            item.m_itemInfo = iinfo;
                            items.Add(item);
                        }
                    }
                }
            }
        }

        // アイテムがなければ終了
        if(items.Count==0 || BattleCtrl2.IsResultSkipEnable()){
            // With no items, or with result skipping enabled, the flag is set at once and the
            // coroutine ends without creating a panel or yielding.
            m_rewardEnd = 1;
        }else{
            m_rewardEnd = 0;

            // ロード中アイコン
            bool loadingIconOn = false;
            // 多いと時間がかかるのでアイコン表示
            if(items.Count>3){
                // The loading icon appears only for four or more items. It is turned off after the
                // panel's Init coroutine returns.
                SceneLoader.s_inst.LoadingIconOn();
                loadingIconOn = true;
            }

            // 表示
            GameObject go = (GameObject)BattleCtrl2.Instantiate(m_reward.gameObject);
            BUtil.Nest(m_parentObj,go,false);
            BattleRewardUI3 w = go.GetComponent<BattleRewardUI3>();

            BattleRewardUI3.InitParam param = new BattleRewardUI3.InitParam();
            param.m_items = items.ToArray();
            // The panel's own Init must finish before Open is called.
            yield return StartCoroutine(w.Init(param));

            if(loadingIconOn){
                SceneLoader.s_inst.LoadingIconOff();
            }

            // 再生
            w.Open();
            // Open and Open2 are 0.15 s apart. Either the full-screen ScreenTap or a tap on the
            // panel ends the wait.
            yield return new WaitForSeconds(0.15f);

            w.Open2();
            ScreenTapOn(true);
            while (!IsScreenTap() && !w.IsTap()){
                yield return null;
            }
            ScreenTapOn(false);

            w.Close();
            yield return new WaitForSeconds(0.3f);
            // The flag is raised 0.3 s after Close and 0.2 s before Destroy, so a caller polling
            // GetRewardResult can move on while the panel is still closing.
            m_rewardEnd = 1;

            yield return new WaitForSeconds(0.2f);
            Destroy(go);
        }
    }

    public int GetRewardResult()
    {
        return m_rewardEnd;
    }

    // イベントポイント表示更新
    public IEnumerator UpdateEventPoint()
    {
        // eventcount counts how many panels earlier passes showed, and it picks the colour of the
        // next panel.
        int eventcount = 0;
        if(m_param.m_eventItemId!=null){
            foreach( string eventItemId in m_param.m_eventItemId ){
                // Passes run one after another. Each pass reads eventcount when it starts, which
                // is after the previous pass's callback has stored the new value.
                yield return StartCoroutine(UpdateEventPoint(eventItemId, eventcount, (int count) => { eventcount = count; } ));
            }
        }else{
            // イベントではないがバトルイベントポイントは出す
            yield return StartCoroutine(UpdateEventPoint(null, eventcount, (int count) => { eventcount = count; } ));
        }
        // Set only after every pass has finished.
        m_eventPointEnd = 1;
    }
    /// <summary>
    /// Shows one event point panel for a single item id. Item rewards whose name equals the id are
    /// grouped by m_extStr, the name of each line, and their counts are added. Each bonus set adds
    /// at most one more line. subtotal is the sum of all lines. The callback gets eventcount plus
    /// one if a panel was shown, or the same value if not.
    /// </summary>
    IEnumerator UpdateEventPoint(string eventItemId, int eventcount, System.Action<int> callback)
    { // eventitemid単位で行う
        List<BattleEventResultUI2.InitParam.Item> items = new List<BattleEventResultUI2.InitParam.Item>();
        int subtotal = 0;

        RewardInfo[] rewards = m_info.GetRewards(RewardInfo.Type.Item);
        if (rewards != null)
        {
            // レアイベントポイント（同じポイントが存在しうる）
            Dictionary<string,RewardInfo> evps = new Dictionary<string,RewardInfo>();
            // Example for id E: rewards (E, base, 10), (E, base, 5) and (E, rare, 3) become the
            // lines base 15 and rare 3, so subtotal is 18.
            foreach (RewardInfo rinfo in rewards)
            {
                if (rinfo.m_name != eventItemId) continue; // マスタのイベントポイントではない

                RewardInfo p = null;
                if (evps.TryGetValue(rinfo.m_extStr, out p))
                {
                    // The first RewardInfo for a name is stored and its own m_count grows, so that
                    // object in m_info is changed.
                    p.m_count += rinfo.m_count;
                }
                else
                {
                    evps.Add(rinfo.m_extStr, rinfo);
                }
            }
            // イベントポイント加算
            foreach (RewardInfo rinfo in evps.Values)
            {
                // Each grouped entry becomes one display line, named after m_extStr.
                BattleEventResultUI2.InitParam.Item item = new BattleEventResultUI2.InitParam.Item();
                item.m_name = rinfo.m_extStr;
                item.m_count = rinfo.m_count;
                items.Add(item);
                subtotal += item.m_count;
            }
        }
        // ボーナスも加算
        System.Action<RewardInfo[]> add_bonus = delegate(RewardInfo[] array) {
            // Each bonus set is collapsed into a single line that is added after the base lines,
            // even when its name equals an existing line's name.
            BattleEventResultUI2.InitParam.Item item = _GetEventPointItemFromRewardArray(array, eventItemId);
            if (item!=null) {
                items.Add(item);
                subtotal += item.m_count;
            }
        };
        if( m_info.m_bonusRewards != null ){
            foreach (BonusReward bonus in m_info.m_bonusRewards) {
                add_bonus(bonus.m_rewards);
            }
        }

        // ポイントがなければ終了
        if (items.Count== 0){
        }else{
            // ベースポイントを最初に持ってくる
            List<BattleEventResultUI2.InitParam.Item> tmp = new List<BattleEventResultUI2.InitParam.Item>();
            // Moves the first line named m_eventBasePointName to the front and keeps the other
            // lines in their current order. If no line has that name, the order is unchanged.
            foreach (var item in items) {
                if (m_param.m_eventBasePointName == item.m_name) {
                    tmp.Add(item);
                    // The loop breaks right after Remove, so enumeration does not continue over
                    // the modified list.
                    items.Remove(item);
                    break;
                }
            }
            foreach (var item in items) {
                tmp.Add(item);
            }
            items.Clear();
            items = tmp; tmp = null;

            // 表示
            GameObject go = (GameObject)BattleCtrl2.Instantiate(m_eventP.gameObject);
            BUtil.Nest(m_parentObj,go,false);
            BattleEventResultUI2 w = go.GetComponent<BattleEventResultUI2>();

            BattleEventResultUI2.InitParam param = new BattleEventResultUI2.InitParam();
            // m_targetId is null on the non-event pass. m_totalCount is whatever
            // m_info.m_user.GetItemNum gives for the id.
            param.m_targetId = eventItemId;
            param.m_subTotalName = m_param.m_eventSubTotalName;
            param.m_subTotalCount = subtotal;
            param.m_targetIconTex = null;
            // The total is the holding recorded in the result JSON, while subtotal covers only the
            // lines shown.
            param.m_totalCount = m_info.m_user.GetItemNum(eventItemId);
            param.m_items = items.ToArray();

            // 偶数奇数
            if ((eventcount & 1) == 1)
            {
                // Odd passes (the second, fourth and so on) get a yellow title and a green base,
                // with RGB 100, 190 and 50 out of 255. Even passes leave both colours unset in the
                // parameters.
                param.m_eventTitleColor = new UnityEngine.Color(1.0f, 1.0f, 0);
                param.m_eventBaseColor = new UnityEngine.Color(100.0f / 255.0f, 190.0f / 255.0f, 50.0f / 255.0f);
            }

            yield return StartCoroutine(w.Init(param));

            // イン
            w.In();
            yield return new WaitForSeconds(0.2f);

            // ポイント表示
            float wait = 0.0f;
            // Reveals lines one at a time. Phase 0 calls ShowNext and leaves when it returns
            // false. Phase 10 waits 0.5 s and returns to phase 0, so three lines take about 1.5 s.
            bool loop = true;
            bool skip = false;
            int phase = 0;
            ScreenTapOn(true);
            while (loop)
            {
                // A tap at any point leaves the loop with skip set; the remaining lines are then
                // revealed below.
                if (IsScreenTap()){skip = true;break;}
                switch (phase)
                {
                    case 0:
                        // ShowNext returns false once no line is left to reveal, which ends the
                        // loop without a skip.
                        if (!w.ShowNext())
                        {
                            loop = false;
                            break;
                        }
                        wait = 0.5f;
                        phase = 10;
                        break;

                    // wait counts down by frame time, so the pause does not depend on the frame
                    // rate.
                    case 10:
                        wait -= Time.deltaTime;
                        if (wait > 0.0f) break;
                        phase = 0;
                        break;

                    default:
                        break;
                }

                yield return null;
            }
            ScreenTapOn(false);

            // The skip path reveals every remaining line in one frame and calls ShowTotal(true).
            // The normal path waits 0.5 s and calls ShowTotal(false).
            if (skip)
            {
                while (w.ShowNext()){};
                // Follows the loop that drains ShowNext, so all lines are out before the total is
                // shown.
                w.ShowTotal(true);
                yield return new WaitForSeconds(0.3f);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);

                // ポイントタッチ

                w.ShowTotal(false);

                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.1f);

            // ボーナスポイント
            RewardInfo[] normas = m_info.GetEventNormaRewards(eventItemId);
            // Point rewards for this id are shown after one tap, each through _MedalBonusGet with
            // message id point_reward_0. With a null id every point reward matches, because
            // GetEventNormaRewards filters only on a non-empty id.
            if( normas!=null && normas.Length > 0 ){
                ScreenTapOn(true);
                while (!IsScreenTap())
                {
                    yield return null;
                }
                ScreenTapOn(false);

                // Popups appear one at a time; each one finishes before the next starts.
                foreach( RewardInfo rinfo in normas ){
                    yield return StartCoroutine(_MedalBonusGet(rinfo, "point_reward_0"));
                }
            }

            // A final tap closes the panel, which is destroyed 0.5 s after Out.
            ScreenTapOn(true);
            while (!IsScreenTap())
            {
                yield return null;
            }
            ScreenTapOn(false);

            w.Out();

            // オフ
            yield return new WaitForSeconds(0.3f);

            yield return new WaitForSeconds(0.2f);
            Destroy(go);
            // Counted only when a panel was shown. The callback below runs either way, so the
            // caller always gets the current count.
            eventcount++;
        }
        // Passes the updated count back to the public UpdateEventPoint, which gives it to the next
        // pass.
        callback(eventcount);
    }

    public int GetEventPointResult()
    {
        return m_eventPointEnd;
    }

    /// <summary>
    /// With type Unknown, _GetRewardFromArray returns every entry whose name equals the id. Their
    /// counts are added into one line named after the last match's m_extStr; for example, (E,
    /// bonus, 5) and (E, bonus, 2) give bonus 7. Returns null for a null array, a null or empty id,
    /// or no match.
    /// </summary>
    BattleEventResultUI2.InitParam.Item _GetEventPointItemFromRewardArray(RewardInfo[] array, string eventItemId)
    {
        if(array==null){return null;}

        RewardInfo[] rewards = _GetRewardFromArray(array, eventItemId, ItemInfo.Type.Unknown);
        if (rewards != null && rewards.Length > 0)
        {
            // Passes Unknown so every reward with the id is returned, whatever item type ItemInfo
            // gives it.
            string name = String.Empty;
            int count = 0;
            foreach (var r in rewards)
            {
                name = r.m_extStr;
                count += r.m_count;
            }
            return new BattleEventResultUI2.InitParam.Item(){m_name=name, m_count=count};
        }
        return null;
    }

    // 勝ち点表示更新
    public IEnumerator UpdateCp()
    {
        // Reset at the start so a caller polling GetCpResult sees 0 while the panel runs.
        m_cpEnd = 0;

        int basep = 0;
        int overkillp = 0;
        int alivep = 0;
        int specialp = 0;

        // 基本戦闘勝ち点
        RewardInfo[] rewards = m_info.GetRewards(RewardInfo.Type.CP);
        if (rewards != null)
        {
            foreach (RewardInfo rinfo in rewards)
            {
                basep += rinfo.m_count;
            }
        }

        // ボーナス各種
        BonusReward bonus = null;
        // GetBonusReward compares each stored JSON key with the enum name, so these look for the
        // keys overkill, aliveall and specialend.
        bonus = m_info.GetBonusReward(ResultInfo.BonusType.overkill);
        if(bonus!=null){
            overkillp = _GetCpNumFromRewardArray(bonus.m_rewards);
        }
        bonus = m_info.GetBonusReward(ResultInfo.BonusType.aliveall);
        if (bonus != null)
        {
            alivep = _GetCpNumFromRewardArray(bonus.m_rewards);
        }
        bonus = m_info.GetBonusReward(ResultInfo.BonusType.specialend);
        if (bonus != null)
        {
            specialp = _GetCpNumFromRewardArray(bonus.m_rewards);
        }

        // Example: CP rewards of 100 and an overkill bonus of 20, with no other bonuses, give a
        // total of 120. The base value reaches the panel only as part of this total.
        int totalp = basep + overkillp + alivep + specialp;

        // 0以下では表示しない
        if(totalp<=0 || BattleCtrl2.IsResultSkipEnable()){
            // A total of zero or less, or result skipping, ends at once with no panel.
            m_cpEnd = 1;
        }else{
            // 表示
            GameObject go = (GameObject)BattleCtrl2.Instantiate(m_cp.gameObject);
            BUtil.Nest(m_parentObj, go, false);
            BattleResultCP w = go.GetComponent<BattleResultCP>();
            // Each bonus is passed to the panel even when it is 0.
            w.SetOverKillBonus(overkillp);
            w.SetAllAliveBonus(alivep);
            w.SetSpecialFinishBonus(specialp);
            w.SetTotalGetCp(totalp);

            // イン
            w.In();
            yield return new WaitForSeconds(0.25f);

            // ポイント表示
            w.ShowAll();

            ScreenTapOn(true);
            while (!IsScreenTap())
            {
                yield return null;
            }
            ScreenTapOn(false);

            // アウト
            w.Out();
            yield return new WaitForSeconds(0.3f);

            // As in UpdateReward, the flag is raised before the final 0.2 s wait and Destroy.
            m_cpEnd = 1;

            yield return new WaitForSeconds(0.2f);
            Destroy(go);
        }
    }

    public int GetCpResult()
    {
        return m_cpEnd;
    }

    /// <summary>
    /// Adds m_count over the CP entries only. Other reward types in the same bonus set are ignored,
    /// and a null array counts as 0.
    /// </summary>
    int _GetCpNumFromRewardArray(RewardInfo[] array)
    {
        if (array == null)
        {
            return 0;
        }

        int cp = 0;
        foreach( RewardInfo r in array){
            if (r.m_type == RewardInfo.Type.CP)
            {
                cp += r.m_count;
            }
        }
        return cp;
    }

    // カード表示更新（アセット読み込みからの開始です、他は中で完結するものも多くこちらからの統一的な開始ができない）
    IEnumerator _LoadCards(RewardInfo[] rewards)
    {
        // カード取得情報ロード
        m_LoadCardEnd = false;
        // With no cards the flag is set true and the texture cache is left untouched.
        if (rewards == null || rewards.Length == 0)
        {
            m_LoadCardEnd = true;
            yield break;
        }

        // テクスチャロード
        TeamInfo.s_inst._DeleteAllCardTextureWithReferenceCount();
        foreach (var rw in rewards)
        {
            // Requests the MID thumbnail for each card in turn, waiting for each request before
            // the next. Repeated card ids are requested again.
            yield return StartCoroutine(TeamInfo.s_inst._SetCardTextureWithReferenceCount(rw.m_name, Card.ThumbTypeClass.ThumbType.MID));
        }
        m_LoadCardEnd = true;
    }

    // カード画像ロード済みチェック
    bool IsCardTextureLoaded(string cardId)
    {
        // A card counts as loaded only when TeamInfo has its base texture, keyed by card id, and
        // its frame texture, keyed by the name MakeCardFrameTypeName builds. InitCard and the zoom
        // sequence index both dictionaries directly, so they must run only after this returns
        // true.
        TeamInfo.TextureWithReferenceCount wrc = null;
        if (!TeamInfo.s_inst.m_MemberCardTexturesB.TryGetValue(cardId, out wrc))
        {
            return false;
        }
        else
        {
            string fid = Card.ThumbTypeClass.MakeCardFrameTypeName(cardId);
            if (!TeamInfo.s_inst.m_MemberCardTexturesF.TryGetValue(fid, out wrc))
            {
                return false;
            }
        }
        return true;
    }

    // カード1枚の表示
    IEnumerator InitCard(GameObject prefab, CardGetUI2 ui2, int index, CardGetUI2.CardS cgs, Card.ThumbTypeClass.ThumbType _thumbType= Card.ThumbTypeClass.ThumbType.MID, System.Action endCB = null)
    {
        // The card root panel is hidden while the Card is created and given its textures, and
        // shown again before waiting for the Card's start-up.
        ui2.m_cardRootPanel.gameObject.SetActive(false);

        // Builds the thumbnail Card for slot index and registers it with the list before filling
        // it in.
        string id = cgs.m_personality.m_id;
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        Card w = go.GetComponent<Card>();
        ui2.SetOpenCard(index, w);

        // 画像再設定
        w.m_base.mainTexture = TeamInfo.s_inst.m_MemberCardTexturesB[cgs.m_personality.m_id].m_Texture;
        // The frame is optional on the prefab; the base texture is always set.
        if (w.m_frame != null)
        {
            w.m_frame.mainTexture = TeamInfo.s_inst.m_MemberCardTexturesF[Card.ThumbTypeClass.MakeCardFrameTypeName(cgs.m_personality.m_id)].m_Texture;
        }

        // 属性
        w.SetElementType(id, (_thumbType == Card.ThumbTypeClass.ThumbType.MID));

        // NEWサイン設定（NEWだけオンか、NEW＋自動合成でもオンになる）
        if (cgs.m_isNew || cgs.m_autoComposite || cgs.m_autoAction != RewardInfo.AutoActioin.None)
        {
            // NEW shows for a new card, an auto-composited card, or any auto action other than
            // None. The same test is applied again after InitInfo3 below.
            w.m_new.enabled = true;
        }
        else
        {
            w.m_new.enabled = false;
        }

        // カードレア度表示
        w.SetRarity(id);

        // 位置
        go.transform.localPosition = Vector3.zero;

        // Shown again before the wait, so the card can be active while its start-up runs.
        ui2.m_cardRootPanel.gameObject.SetActive(true);

        // カードの初期化
        w.m_isSelfDestroy = false; // レベル1初期化時にはfalseに、普通にゲームやるときはtrueにしておこう
        // Waits until the Card's started flag is true, so InitInfo3 runs after the Card's own
        // start-up.
        while (!w.started)
        {
            yield return null;
        }
        // Base and frame renderers are enabled only after start-up.
        w.m_base.enabled = true;
        if (w.m_frame != null)
        {
            w.m_frame.enabled = true;
        }

        // Speed, level and power come from the reward's extra card info.
        w.InitInfo3(cgs.m_personality, id,cgs.m_cardAdditionalInfo.m_speed, cgs.m_cardAdditionalInfo.m_lv, cgs.m_cardAdditionalInfo.m_power);
        // The NEW flag is set again after InitInfo3, then the sprite is picked from the same three
        // values.
        w.m_new.enabled = (cgs.m_isNew || cgs.m_autoComposite || cgs.m_autoAction != RewardInfo.AutoActioin.None);

        // NEWか合成のスプライト切り替え
        w.SetNewSpriteName(cgs.m_isNew, cgs.m_autoComposite, cgs.m_autoAction, _thumbType);

        // 終了
        if (endCB != null)
        {
            endCB();
        }
        yield break;
    }

    /// <summary>
    /// Card get sequence. It builds the card list (go1/w1) and the zoom display (go2/w2) and waits
    /// for thumbnails. It then zooms each card the list marks for it, with a fade, and loads the
    /// CharaGet scene when a card unlocks a character. A skip button jumps to a path that finishes
    /// every card at once. After that, remaining characters are shown, one tap closes the screen,
    /// and the card textures are released.
    /// </summary>
    public IEnumerator UpdateCard()
    {
        // 取得カード無しは終了
        RewardInfo[] rewards = m_info.GetCards();
        // GetCards builds a new array each call over the same RewardInfo objects that Init passed
        // to _LoadCards.
        if (rewards == null || rewards.Length == 0)
        {
            m_cardgetEnd = 1;
        }
        else
        {
            m_cardgetEnd = 0;
            // 親UI
            GameObject go1 = (GameObject)GameObject.Instantiate(m_cardget.gameObject);
            // The list is nested under m_parentObj; the zoom display goes under m_uiRoot.
            BUtil.Nest(m_parentObj, go1, false);
            CardGetUI2 w1 = go1.GetComponent<CardGetUI2>();

            // アニメ用
            GameObject go2 = (GameObject)GameObject.Instantiate(m_carddisp.gameObject);
            // The zoom display is kept separate from the list so the list can be hidden while a
            // card is zoomed.
            BUtil.Nest(m_uiRoot, go2, false);
            CardGetDisp2 w2 = go2.GetComponent<CardGetDisp2>();

            // 表示カード追加
            int zoomUpCount = 0;
            List<CardGetUI2.RewardCardsInfo> cardpi = new List<CardGetUI2.RewardCardsInfo>();
            // AddCard2 may return null; only non-null entries are kept, each linked back to its
            // RewardInfo for the character lookup below.
            for (int i = 0; i < rewards.Length; i++)
            {
                // A nonzero m_isNew counts as new.
                CardGetUI2.RewardCardsInfo prinfo = w1.AddCard2(rewards[i].m_name, (rewards[i].m_isNew != 0), rewards[i].m_autoComposite, rewards[i].m_autoAction, rewards[i].m_cardAdditionalInfo);
                if (prinfo != null)
                {
                    prinfo.rinfo = rewards[i];
                    cardpi.Add(prinfo);
                }
            }
            w1.reposition();

            // キャラ入手情報
            Dictionary<string, RewardInfo> getCharas = new Dictionary<string, RewardInfo>();
            // Maps personality id to the Chara reward whose m_name equals that card's m_cid. For
            // each Chara reward the first matching card wins, and its extra card info is copied
            // onto the Chara reward.
            RewardInfo[] charaRewards = m_info.GetRewards(RewardInfo.Type.Chara);
            if(charaRewards!=null && charaRewards.Length>0){
                foreach(RewardInfo ch in charaRewards){
                    foreach (CardGetUI2.RewardCardsInfo prinfo in cardpi)
                    {
                        if (ch.m_name == prinfo.pinfo.m_cid)
                        {
                            ch.m_cardAdditionalInfo = prinfo.rinfo.m_cardAdditionalInfo;
                            // Add throws if two Chara rewards resolve to the same personality id.
                            getCharas.Add(prinfo.pinfo.m_id, ch);
                            break;
                        }
                    }
                }
            }

            // ロード中表示
            bool loadingIcon = false;
            // Keeps SceneLoader's loading icon calls paired: On is sent only while the icon is off
            // and Off only while it is on, however often this is called.
            System.Action<bool> DispLoadingIcon = (bool on) =>
            {
                if (on)
                {
                    if (!loadingIcon)
                    {
                        SceneLoader.s_inst.LoadingIconOn();
                        loadingIcon = true;
                    }
                }
                else
                {
                    if (loadingIcon)
                    {
                        SceneLoader.s_inst.LoadingIconOff();
                        loadingIcon = false;
                    }
                }
            };

            // 画像待ち
            bool loadWait = true;
            // Checks every card once per frame until all have both textures. The icon appears on
            // the first frame that still finds one missing.
            while (loadWait)
            {
                loadWait = false;
                foreach (CardGetUI2.RewardCardsInfo prinfo in cardpi)
                {
                    if (!IsCardTextureLoaded(prinfo.pinfo.m_id))
                    {
                        loadWait = true;
                    }
                }
                if (loadWait)
                {
                    DispLoadingIcon(true);
                }
                yield return null;
            }
            DispLoadingIcon(false);

            // カードのインスタンスを作成
            List<CardGetUI2.CardS> cards = w1.GetCards();
            // Thumbnail-only cards get their Card built now. The other cards are counted in
            // zoomUpCount and get their Card during the zoom sequence.
            for (int i = 0; i < cards.Count; i++)
            {
                CardGetUI2.CardS cgs = cards[i];
                if (cgs.IsThumbnailOnly())
                { // Qボタンで見られるのはサムネイルはMIDタイプにする
                    // Thumbnail-only cards use the MID thumbnail type.
                    yield return StartCoroutine(InitCard(w2.m_cardPrefab, w1, i, cgs, Card.ThumbTypeClass.ThumbType.MID));
                }else{
                    zoomUpCount++;
                }
            }

            // カード輪
            w1.In();
            yield return new WaitForSeconds(0.2f);

            // 拡大表示
            GameObject charaGetGO = null;
            CharaGetCtrl charaGet = null;
            string charaGetPersonaId = String.Empty;
            RewardInfo charaGetRewardInfo = null;

            // True until a zoom set-up starts, so the skip path does not wait when none is
            // pending.
            m_initCardEnd = true;
            // The skip button appears only when at least one card will be zoomed.
            if (zoomUpCount > 0){
                w2.ShowSkipButton(true);
            }
            // Enables the tap collider without the tap prompt; the card loop waits on w2 clicks,
            // not on screen taps.
            ScreenTapOn(true,true); // NOTOUCH
            int phase = 0;
            w1.ShowStart();
            float wait = 0.05f;
            bool loop = true;
            bool skip = false;
            // Phase 0 asks for the next card and leaves the loop when ShowNext returns true. Phase
            // 1 waits for textures and starts the zoom set-up. Phase 2 waits for the set-up, fills
            // in the card and starts FadeIn. Phase 3 waits 0.5 s, then hides the scene. Phase 4
            // waits for a background click and returns the card. Phase 10 waits for the CharaGet
            // root, and phase 11 idles until its close callback sets phase 0.
            while (loop)
            {
                // A skip click is checked before the phase logic, so it can end the loop in any
                // phase, even while a CharaGet scene is open.
                if (w2.isClickSkip){skip=true;break;}
                switch (phase)
                {
                    case 0:
                        // Unlike the event point panel, a true result here means no card is left.
                        if(w1.ShowNext())
                        {
                            loop = false;
                        }else{
                            wait = 0.05f;
                            phase++;
                        }
                        break;

                    case 1:
                        // カードの画像を取得しておく
                        if(!IsCardTextureLoaded(w1.GetCurrentID()))
                        {
                            // Stays in phase 1, showing the icon, until the current card's base
                            // and frame textures are both present.
                            DispLoadingIcon(true);
                            break;
                        }
                        DispLoadingIcon(false);

                        // Cleared before the set-up starts; its callback sets it again.
                        m_initCardEnd = false;
                        {
                            CardGetUI2.CardS cgs = w1.GetCurrent();
                            string pid = cgs.m_personality.m_id;
                            // The callback hides the zoom panel by setting its alpha to 0, then
                            // raises m_initCardEnd, which phase 2 waits for.
                            StartCoroutine(w2.InitSyncWithTexture(pid, cgs.m_isNew, cgs.m_autoComposite, cgs.m_autoAction, Card.ThumbTypeClass.ThumbType.MID, () => { w2.m_cardPanel.alpha = 0.0f; m_initCardEnd = true; }));
                        }

                        // トランジションのフェードで隠してOnの方は大丈夫だけどOnReleaseの方でやっているので隠せない(長押しだと一瞬で表示する)
                        w2.m_card.m_isSelfDestroy = false; // レベル1初期化時にはfalseに、普通にゲームやるときはtrueにしておこう
                        phase++;
                        break;

                    case 2:
                        wait -= Time.deltaTime;
                        if (wait>0.0f) break;
                        {
                            // Starts a 0.1 s FadeOut and counts the same 0.1 s down while waiting.
                            float _time = 0.1f;
                            // The colour passed is white with alpha 0.
                            SceneLoader.s_inst.FadeOut(new Color(1.0f, 1.0f, 1.0f, 0.0f), _time);
                            // _time keeps counting down while the set-up runs, so the loop below
                            // adds only what is left of 0.1 s. Example: a 0.04 s set-up leaves
                            // about 0.06 s more to wait, while a 0.2 s set-up leaves none.
                            while (!m_initCardEnd)
                            {
                               _time -= Time.deltaTime;
                               yield return null;
                            }
                            // Makes sure at least the full fade time has passed before the card is
                            // filled in.
                            while (_time > 0.0f){
                                _time -= Time.deltaTime;
                                yield return null;
                            }
                        }

                        w2.m_card.m_base.enabled = true;
                        if (w2.m_card.m_frame != null)
                        {
                            w2.m_card.m_frame.enabled = true;
                        }

                        {
                            CardGetUI2.CardS cgs = w1.GetCurrent();
                            // Speed, level and power come from the list entry's extra card info.
                            w2.m_card.InitInfo3(cgs.m_personality, cgs.m_personality.m_id, cgs.m_cardAdditionalInfo.m_speed, cgs.m_cardAdditionalInfo.m_lv, cgs.m_cardAdditionalInfo.m_power);
                        }

                        {
                            CardGetUI2.CardS cgs = w1.GetCurrent();
                            w2.m_card.m_new.enabled = (cgs.m_isNew || cgs.m_autoComposite || cgs.m_autoAction != RewardInfo.AutoActioin.None);
                            w2.m_card.SetNewSpriteName(cgs.m_isNew, cgs.m_autoComposite, cgs.m_autoAction, Card.ThumbTypeClass.ThumbType.MID);
                        }

                        // The panel becomes visible again only after the card data is filled in,
                        // one frame before w2.In and FadeIn.
                        w2.m_cardPanel.alpha = 1.0f;
                        yield return null;

                        // after
                        w2.In();
                        // wait is reused by phase 3 as a 0.5 s delay before the scene is hidden.
                        SceneLoader.s_inst.FadeIn(0.2f);
                        wait = 0.5f;
                        phase++;
                        break;

                    case 3:
                        wait -= Time.deltaTime;
                        if (wait > 0.0f) break;

                        // Hides the list, the telop, and the battle background and characters
                        // while the zoomed card is on screen. Phase 4 and the skip path turn them
                        // back on.
                        w1.gameObject.SetActive(false);
                        m_telop.SetActive(false);
                        BattleCtrl2.s_inst.m_bgTop.SetActive(false);
                        BattleCtrl2.s_inst.m_characterRoot.SetActive(false);

                        phase++;
                        break;

                    case 4:
                        // 表示終了のボタンを押した
                        if (w2.isClickBG)
                        {
                            // Cleared here so the next card's phase 4 does not see this click.
                            w2.isClickBG = false;
                            w1.gameObject.SetActive(true);
                            m_telop.SetActive(true);
                            BattleCtrl2.s_inst.m_bgTop.SetActive(true);
                            BattleCtrl2.s_inst.m_characterRoot.SetActive(true);
                            // PopCard hands the zoomed Card to the list slot, so the list shows
                            // the object that was just zoomed.
                            Card card = w2.PopCard();
                            w1.SetOpenCard(card);

                            // out
                            w2.Out();
                            w2.Off();

                            phase = 0;

                            // キャラ解放チェック
                            CardGetUI2.CardS cgs = w1.GetCurrent();
                            PersonalityInfo pinfo = cgs.m_personality;
                            // If the current card unlocks a character still in getCharas, the
                            // CharaGet scene is loaded additively and phase 10 waits for it.
                            if (pinfo!=null && getCharas.TryGetValue(pinfo.m_id, out charaGetRewardInfo)) {
                                Battle.Log(1,"GetChara:" + pinfo.m_cid + " by " + pinfo.m_id);
                                charaGetPersonaId = pinfo.m_id;
                                SceneLoader.s_inst.LoadingIconOn();
                                // Loaded additively so the battle result scene stays loaded under
                                // it.
                                Application.LoadLevelAdditive("CharaGet");
                                phase = 10;
                            }
                        }
                        break;

                    case 10: // キャラシーン読み込み
                        // Polls each frame until the additively loaded scene's root object exists.
                        charaGetGO = GameObject.Find(CharaGetCtrl.GetRootName());
                        if (charaGetGO == null) break;
                        charaGet = charaGetGO.GetComponent<CharaGetCtrl>();
                        // The close callback clears the references and returns to phase 0; the
                        // skip path waits on charaGet becoming null through this same callback.
                        charaGet.Show( charaGetPersonaId, charaGetRewardInfo.m_cardAdditionalInfo, ()=>{
                            charaGetGO = null;charaGet = null;
                            phase = 0;
                        }, true);
                        // If skip was not set when the scene opened, the character is removed from
                        // getCharas so it is not shown again after the loop. Otherwise the entry
                        // stays and the character is shown again.
                        charaGet.SetOpenCB(()=>{
                            // Reads skip when the callback runs, not when it is registered.
                            if (!skip) {// スキップ時はまとめて獲得表示する
                                getCharas.Remove(charaGetPersonaId);// 表示位置の問題で消してなかった
                            }
                        });
                        phase++;
                        break;

                    case 11: // キャラシーン読み込み終了
                        // Idles until the close callback in phase 10 resets phase to 0.
                        break;

                    default:
                        break;
                }

                yield return null;
            }

            // The skip button is hidden on both paths.
            w2.ShowSkipButton(false);

            // スキップ時は後から表示
            if (skip)
            {
                // キャラ演出スキップ
                if (charaGet != null) charaGet.Close();

                // Any open CharaGet is closed first, then this waits for a pending zoom set-up to
                // finish before the hidden scene objects are restored.
                while( !m_initCardEnd ){
                    yield return null;
                }
                // Restores what phase 3 hid, in case the skip came while the zoomed card was on
                // screen.
                w1.gameObject.SetActive(true);
                m_telop.SetActive(true);
                BattleCtrl2.s_inst.m_bgTop.SetActive(true);
                BattleCtrl2.s_inst.m_characterRoot.SetActive(true);
                // out
                if (w2.Out())
                {
                    // Off follows only when Out returns true.
                    w2.Off();
                }
                // 表示
                SceneLoader.s_inst.FadeOut(new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.3f);
                // After a 0.3 s FadeOut, every card is completed while the screen is covered.
                yield return new WaitForSeconds(0.3f);

                // The list is fetched again so it includes every Card handed in during the loop.
                cards = w1.GetCards();
                for (int i = 0; i < cards.Count;i++)
                {
                    CardGetUI2.CardS card = cards[i];
                    string pid = card.m_personality.m_id;
                    // Each card waits for its own textures, with the loading icon shown, before it
                    // is built.
                    while (!IsCardTextureLoaded(pid))
                    {
                        DispLoadingIcon(true);
                        yield return null;
                    }

                    // A card whose slot still has no Card object gets one built through the zoom
                    // display and handed to slot i.
                    if (card.m_card == null)
                    { // YOの場合がある
                        yield return StartCoroutine(w2.InitSyncWithTexture(pid, card.m_isNew, card.m_autoComposite, card.m_autoAction));
                        w2.m_card.InitInfo3(card.m_personality, pid, card.m_cardAdditionalInfo.m_speed, card.m_cardAdditionalInfo.m_lv, card.m_cardAdditionalInfo.m_power);
                        w2.m_card.m_isSelfDestroy = false; // レベル1初期化時にはfalseに、普通にゲームやるときはtrueにしておこう
                        w2.m_card.m_base.enabled = true;
                        if (w2.m_card.m_frame != null)
                        {
                            w2.m_card.m_frame.enabled = true;
                        }
                        w1.SetOpenCard(i,w2.PopCard());
                    }

                    // Every card is opened with On(false), including cards that were already
                    // shown.
                    card.On(false);
                }
                // Turns the icon off once, after all cards are done.
                DispLoadingIcon(false);

                // 表示終了チェック
                while (charaGet != null)
                {
                    // Waits until CharaGet's close callback has cleared charaGet, so FadeIn does
                    // not start over an open CharaGet.
                    yield return null;
                }

                SceneLoader.s_inst.FadeIn(0.2f);
                yield return new WaitForSeconds(0.2f);
            }

            // キャラ見せる
            if(getCharas.Count>0){
                // Characters still in getCharas are shown one after another. Each loads the
                // CharaGet scene again and waits for it to close.
                foreach(KeyValuePair<string,RewardInfo> pair in getCharas){
                    yield return StartCoroutine(CardGetChara(pair.Key, pair.Value.m_cardAdditionalInfo));
                }
                yield return new WaitForSeconds(0.2f);
            }

            // タップ
            ScreenTapOn(true);
            while (!IsScreenTap())
            {
                yield return null;
            }
            ScreenTapOn(false);

            // アウト
            w1.Out();
            yield return new WaitForSeconds(0.3f);

            // 片付け

            // カードの削除
            w1.DestroyCards();
            // Card objects are destroyed before the shared card textures are released.
            yield return new WaitForSeconds(0.1f);

            // テクスチャの削除
            TeamInfo.s_inst._DeleteAllCardTextureWithReferenceCount();

            // The flag is raised in the same frame both UI objects are destroyed.
            m_cardgetEnd = 1;
            Destroy(go1);
            Destroy(go2);
            go1 = go2 = null;
        }
    }

    public int GetCardResult()
    {
        return m_cardgetEnd;
    }

    /// <summary>
    /// Loads the CharaGet scene additively and polls each frame until its root object appears. It
    /// then shows the character and returns once the close callback fires.
    /// </summary>
    IEnumerator CardGetChara(string pid, RewardInfo.CardAdditionalInfo cardAdditionalInfo)
    {
        SceneLoader.s_inst.LoadingIconOn();
        Application.LoadLevelAdditive("CharaGet");
        GameObject go = null;
        // Yields before each lookup, so the root is never searched for in the frame the load was
        // requested.
        while (go==null)
        {
            yield return null;
            go = GameObject.Find(CharaGetCtrl.GetRootName());
        }
        CharaGetCtrl charaGet = go.GetComponent<CharaGetCtrl>();

        bool end = false;
        // The final true argument is the same one the zoom sequence passes.
        charaGet.Show(pid, cardAdditionalInfo, ()=>{
            go = null;charaGet = null;
            end=true;
        }, true);

        while(!end){
            yield return null;
        }
    }

    // メダル
    public IEnumerator UpdateMedal()
    {
        // 獲得数カウント
        int cntGet = 0;

        // ベストメダルのパラメータ
        List<MedalAddParam> addlst = new List<MedalAddParam>();

        // キャラ獲得メダル計算に含める
        if (m_info.m_medalReward!=null)
        {
            // medals is the medal state after the battle, read from the JSON; the whole block is
            // skipped when there is no medal reward. Living characters get an entry marked Have.
            // It becomes Get, and counts toward cntGet, only when m_alive is exactly 1, the
            // character is in the player's party, and questInfo.medals either lacks it or has a
            // lower m_alive.
            List<MedalInfo> medals = MedalInfo.GetList(m_param.m_battlewinJson);
            if (medals != null && medals.Count > 0)
            {
                foreach (MedalInfo after in medals)
                {
                    // 生存してないキャラはメダル持ってない＝獲得演出もなし
                    if(after.m_alive>0)
                    {
                        // Characters whose m_alive is 0 or less get no entry at all.
                        MedalAddParam add = new MedalAddParam();
                        add.m_cid = after.m_cid;
                        add.m_state = StageMedalUI.Medal.State.Have;

                        // Example: before 0 and after 1 gives Get; before 1 and after 1 stays
                        // Have; after 2 stays Have whatever came before.
                        if (after.m_alive == 1 && BattleInfo2.s_inst!=null && BattleInfo2.s_inst.m_player != null)
                        {
                            bool check = false;
                            foreach (BattleInfo2.Character bc in BattleInfo2.s_inst.m_player)
                            {
                                if (bc.m_id == after.m_cid)
                                {
                                    check = true;
                                    break;
                                }
                            }
                            // If the character is not in the party, or the quest data has no medal
                            // list, the entry stays Have.
                            if (check && BattleInfo2.s_inst.questInfo != null && BattleInfo2.s_inst.questInfo.medals != null)
                            {
                                bool get = false;
                                bool hit = false;
                                foreach (MedalInfo before in BattleInfo2.s_inst.questInfo.medals)
                                {
                                    if (before.m_cid == after.m_cid)
                                    {
                                        // Only a rise in m_alive counts as a new best medal.
                                        if (before.m_alive < after.m_alive)
                                        {
                                            get = true;
                                        }
                                        hit = true;
                                        break;
                                    }
                                }
                                // A character missing from the medal list before the battle counts
                                // as newly gained.
                                if(!hit){
                                    get = true;
                                }

                                // ベストメダル取得
                                if (get)
                                {
                                    add.m_state = StageMedalUI.Medal.State.Get;
                                    cntGet++;
                                }
                            }
                        }

                        addlst.Add(add);
                    }
                }
                // The list is cleared after use; only addlst is kept for the panel.
                medals.Clear();
                medals = null;
            }
        }

        // ベストメダル取得無し
        if (m_info.m_medalReward == null)
        {
            cntGet = 0;
        }

        // 取得無しは終了
        if (cntGet == 0)
        {
            // The panel is shown only when at least one new best medal was gained.
            m_medalEnd = 1;
        }
        else
        {
            // 報酬獲得演出

            m_medalEnd = 0;
            // 親UI
            GameObject go = (GameObject)GameObject.Instantiate(m_medal.gameObject);
            // Unlike the other panels, the medal panel is nested under m_panelBack.
            BUtil.Nest(m_panelBack.gameObject, go, false);
            StageMedalUI w = go.GetComponent<StageMedalUI>();

            StageMedalUI.RewardType rewardType;
            // A card medal reward opens the card popup and any other reward the item popup; either
            // is awaited before the medal icons.
            if(m_info.m_medalReward.IsCard())
            {
                rewardType = StageMedalUI.RewardType.Card;
            }
            else
            {
                rewardType = StageMedalUI.RewardType.Item;
            }
            string rewardId = m_info.m_medalReward.m_name;

            if (rewardType == StageMedalUI.RewardType.Card)
            {
                // ポップアップ表示
                yield return StartCoroutine(w.InitCard(rewardId,null,null,m_info.m_medalReward.m_cardAdditionalInfo));
            }
            else
            {
                // ポップアップ表示
                yield return StartCoroutine(w.InitItem(rewardId));
            }

            // メダルアイコン画像の準備待ち
            while (w.isMedalIconImegesDone < 100)
            {
                // Polls the panel's icon progress until it reports 100; there is no timeout.
                yield return null;
            }

            // キャラ追加
            List<CharaInfo> charas = CharaInfo.GetList();
            if (charas != null)
            {
                foreach (CharaInfo cinfo in charas)
                {
                    // Every character valid at the battle's start time is added first with state
                    // None. The addlst entries that pass the same check are then added with their
                    // own state.
                    if( ParamWatcher.IsCharaValid(cinfo.m_id, BattleInfo2.s_inst.startTime) ){
                        w.AddMedal(cinfo.m_id, StageMedalUI.Medal.State.None);
                    }
                }
            }

            // ベストメダル追加
            foreach (MedalAddParam p in addlst)
            {
                // Entries from addlst go through the same validity check against the battle's
                // start time.
                if (ParamWatcher.IsCharaValid(p.m_cid, BattleInfo2.s_inst.startTime))
                {
                    w.AddMedal(p.m_cid, p.m_state);
                }
            }

            w.reposition();
            // Two frames pass after reposition before In. In, In2 and MedalGet are then spaced 0.1
            // s, 0.35 s and 1.0 s apart.
            yield return null;
            yield return null;

            // IN
            w.In();
            yield return new WaitForSeconds(0.1f);
            // IN2が完了して獲得演出開始
            w.In2();
            yield return new WaitForSeconds(0.35f);

            // 獲得演出
            w.MedalGet();
            yield return new WaitForSeconds(1.0f);

            // ボーナス
            GameObject bonusTelopGO = null;
            // ReadJson stores only bonus sets with at least one reward, so a stored medal complete
            // set is never empty.
            BonusReward bonus = m_info.GetBonusReward(ResultInfo.BonusType.medalcomplete);
            if (bonus != null && bonus.m_rewards.Length > 0)
            {
                bonusTelopGO = (GameObject)BattleCtrl2.Instantiate(m_medalCompleteTelop);
                BUtil.Nest(m_parentObj, bonusTelopGO, false);
                // Without a TweenCtrl2 the telop is shown with no tween and no wait.
                TweenCtrl2 tw = bonusTelopGO.GetComponent<TweenCtrl2>();
                if (tw != null)
                {
                    tw.Play(1);
                    while (tw.IsExec())
                    {
                        yield return null;
                    }
                    yield return new WaitForSeconds(0.1f);
                }

                // The complete icon is shown one second before the bonus popups begin.
                w.DispCompleteIcon(true, false);
                yield return new WaitForSeconds(1.0f);

                foreach (RewardInfo rinfo in bonus.m_rewards)
                {
                    if(rinfo!=null && !String.IsNullOrEmpty(rinfo.m_name))
                    {
                        // イベントポイントはスキップ
                        bool skip = false;
                        // Rewards named like an event item id are skipped here, because
                        // UpdateEventPoint already adds a line for them from every bonus set.
                        if(m_param.m_eventItemId!=null){
                            foreach(string eventItemId in m_param.m_eventItemId){
                                if(rinfo.m_name == eventItemId){skip=true;break;}
                            }
                        }
                        if(skip){continue;}

                        yield return StartCoroutine(_MedalBonusGet(rinfo, "medal_complete"));
                    }
                }
            }

            // タップ待ち
            ScreenTapOn(true);
            // Either a screen tap or a tap on the panel ends the wait.
            while (!IsScreenTap() && !w.IsTap())
            {
                yield return null;
            }
            ScreenTapOn(false);

            // アウト
            w.Out();
            yield return new WaitForSeconds(0.3f);

            // 片付け
            w.Term();

            // The bonus telop is destroyed along with the panel, and the flag is raised after
            // both.
            Destroy(go);
            if (bonusTelopGO != null)
            {
                Destroy(bonusTelopGO);
            }
            m_medalEnd = 1;
        }
    }

    public int GetMedalResult()
    {
        return m_medalEnd;
    }

    /// <summary>
    /// Shows one bonus reward popup, using the card or the item prefab, and returns 0.2 s after the
    /// popup reports IsEnd.
    /// </summary>
    IEnumerator _MedalBonusGet(RewardInfo rinfo, string msgId)
    {
        GameObject prefab = m_medalBonusItem.gameObject;
        // IsCard decides between the two templates; the rest of the flow is the same.
        if (rinfo.IsCard())
        {
            prefab = m_medalBonusCard.gameObject;
        }
        GameObject bonusGO = (GameObject)BattleCtrl2.Instantiate(prefab);
        BUtil.Nest(m_parentObj, bonusGO, false);
        StageMedalBonusUI bonusW = bonusGO.GetComponent<StageMedalBonusUI>();

        string titleStr = String.Empty;
        string messageStr = String.Empty;
        // When msgId is not found, title and message stay empty strings.
        MsgDlgCore.TextData textData = MsgDlg.Find(msgId);
        if (textData != null) {
            titleStr = textData.m_title;
            messageStr = textData.m_message;
        }

        yield return StartCoroutine(bonusW.Init(rinfo.m_name, titleStr, messageStr, rinfo.m_count ,(rinfo.m_isNew != 0) ,rinfo.m_autoComposite, rinfo.m_autoAction, rinfo.m_cardAdditionalInfo));

        bonusW.In();
        // Polls every frame with no timeout until the popup reports it has ended.
        while (!bonusW.IsEnd())
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);
        Destroy(bonusGO);
        bonusGO = null;
    }

    // サポート
    public IEnumerator UpdateSupport()
    {
        // These defaults apply when there is no supporter; in that case the panel is skipped.
        bool friend = false;
        int add = 0;
        bool request_ok = false;
        if(m_info.m_support!=null){
            friend = m_info.m_support.m_is_friend;
            add = m_info.GetRewardSupportPoint();
            request_ok = (m_info.m_support.m_send_request > 0);
        }
        // The panel is skipped, with flag -1, when there is no supporter, when a friend supporter
        // gave no points, or in PVP. It is also skipped when result skipping is on and the
        // supporter is a friend or no request can be sent.
        if(m_info.m_support == null || (friend && add == 0) || (BattleCtrl2.IsResultSkipEnable() && (friend || !request_ok)) || BattleInfo2.s_inst.isPVP ){
            m_supportEnd = -1;
        }else{
            int ret = 0;
            m_supportEnd = 0;

            // Points count from total1 up to total2. total2 is the support_point now held and
            // total1 takes away this battle's reward; for example, holding 120 after gaining 20
            // shows 100 to 120.
            int total2 = m_info.GetCurrentSupportPoint();
            int total1 = total2 - add;

            // 表示
            GameObject prefab = friend ? m_support02.gameObject : m_support01.gameObject;
            // The prefab choice follows friend; the non-friend panel carries the request button
            // read below.
            GameObject go = (GameObject)BattleCtrl2.Instantiate(prefab);
            BUtil.Nest(m_parentObj,go,false);
            ResultSupportUI w = go.GetComponent<ResultSupportUI>();
            
            w.SetAddPoint(add);
            w.SetOriginalPoint(total1);
            w.SetTotalPoint(total1, total2);

            // The supporter's character cell is created at the origin and moved to the gui layer
            // before the panel takes it.
            GameObject ItemCell = (GameObject) GameObject.Instantiate(m_supportChara, Vector3.zero, Quaternion.identity);
            BUtil.MoveToLayer(ItemCell.transform, "gui");
            w.SetCell(ItemCell);

            // TeamInfo's shared m_chararootInfo is overwritten with the supporter's data before
            // _SetSupportChararoot builds the cell from it.
            TeamInfo.s_inst.m_chararootInfo.pname = m_info.m_support.m_mst_chara_id;
            TeamInfo.s_inst.m_chararootInfo.cname = m_info.m_support.m_mst_persona_id;
            TeamInfo.s_inst.m_chararootInfo.nickname = m_info.m_support.m_nickname;
            // Levels and speed are derived from the supporter's experience values through
            // ParamWatcher.
            TeamInfo.s_inst.m_chararootInfo.plv = ParamWatcher.GetCharaLvInExp(m_info.m_support.m_chara_exp,1);
            TeamInfo.s_inst.m_chararootInfo.clv = ParamWatcher.GetPersonaLvInExp(m_info.m_support.m_persona_exp,1);
            TeamInfo.s_inst.m_chararootInfo.speed = ParamWatcher.GetPersonaSpeedLvInExp(m_info.m_support.m_persona_spd_exp, 1);
            TeamInfo.s_inst.m_chararootInfo.rankpoint = m_info.m_support.m_rank_point;
            Battle.Log(1, "UpdateSupport:" + TeamInfo.s_inst.m_chararootInfo.cname + " : " + TeamInfo.s_inst.m_chararootInfo.clv);

            // The cell is built before the panel comes in.
            yield return StartCoroutine(TeamInfo.s_inst._SetSupportChararoot(ItemCell));
            
            // IN
            w.In();
            yield return new WaitForSeconds(0.2f);

            // ポイント表示
            w.ShowPoint();

            // A friend supporter needs only a screen tap. Otherwise the loop waits for the panel's
            // next or request button, and next wins when both are tapped in the same frame.
            if (friend)
            {
                ScreenTapOn(true);
                while (!IsScreenTap())
                {
                    yield return null;
                }
                ret = -1;
                ScreenTapOn(false);
            } else {

                // Polls the panel's buttons every frame; the screen tap collider is not enabled on
                // this path.
                while (true)
                {
                    if (w.IsTapNext())
                    {
                        ret = -1;
                        break;
                    }
                    else if (!friend && w.IsTapRequest())
                    {
                        ret = 1;
                        break;
                    }

                    yield return null;
                }
            }
            w.Out();
            yield return new WaitForSeconds(0.3f);

            // The choice is published 0.3 s after Out and 0.2 s before the panel is destroyed.
            m_supportEnd = ret;

            yield return new WaitForSeconds(0.2f);
            Destroy(go);
        }
    }

    public int GetSupportResult()
    {
        return m_supportEnd;
    }

    /// <summary>
    /// Accepts a single reward object or an array of them. Entries that RewardInfo.ReadJson rejects
    /// are dropped, and an empty result is returned as null rather than an empty array.
    /// </summary>
    RewardInfo []_GetRewardArray(JSONValue val)
    {
        if(val==null){return null;}

        RewardInfo []rewards = null;

        // An empty array also gives null.
        if(val.Type == JSONValueType.Array){
            if(val.Array.Length>0){
                List<RewardInfo> list = new List<RewardInfo>();
                for(int i =0 ;i < val.Array.Length;i++)
                {
                    RewardInfo rinfo = RewardInfo.ReadJson(val.Array[i].Obj);
                    if (rinfo != null)
                    {
                        list.Add(rinfo);
                    }
                }
                if (list.Count > 0)
                {
                    rewards = list.ToArray();
                }
            }
        }else{
            // Any value that is not an array is read as one reward object.
            RewardInfo rinfo = RewardInfo.ReadJson(val.Obj);
            if(rinfo!=null){
                rewards = new RewardInfo[1];
                rewards[0] = rinfo;
            }
        }

        return rewards;
    }

    /// <summary>
    /// With an id and type Unknown, every reward with that name is returned. With an id and a real
    /// type, only the first Item reward of that name whose ItemInfo has that type is returned. With
    /// no id and a real type, the first Item reward of that type is returned. No id with Unknown
    /// returns null.
    /// </summary>
    RewardInfo[] _GetRewardFromArray(RewardInfo[] array, string mst_item_id, ItemInfo.Type itemType)
    {
        if(array == null){ return null; }

        List<RewardInfo> lst = new List<RewardInfo>();
        foreach (RewardInfo r in array)
        {
            bool check = false;
            if (!String.IsNullOrEmpty(mst_item_id))
            {
                if (r.m_name == mst_item_id)
                {
                    if (itemType == ItemInfo.Type.Unknown)
                    {
                        lst.Add(r);
                    }
                    else
                    {
                        check = true;
                    }
                }
            }
            else if(itemType!=ItemInfo.Type.Unknown)
            {
                check = true;
            }

            // The break means a type-based match returns at most one reward.
            if(check && (r.m_type == RewardInfo.Type.Item))
            {
                ItemInfo item = ItemInfo.Find(r.m_name);
                if (item!=null && item.m_type == itemType)
                {
                    lst.Add(r);
                    break;
                }
            }
        }

        if (lst.Count>0)
        {
            return lst.ToArray();
        }
        else
        {
            return null;
        }
    }

    // 解析
    private ResultInfo ReadJson(JSONObject jsonObj)
    {
        // Builds ResultInfo from the top-level keys. User and support data come through PlayerInfo
        // and SupportInfo. rewards is read as an array, in order. medal_rewards is one object or
        // the first element of an array. bonus_rewards is an object mapping bonus names to a
        // reward or an array of rewards.
        ResultInfo info = new ResultInfo();

        // ユーザ情報
        info.m_user = PlayerInfo.Find(jsonObj);

        // サポーター情報
        info.m_support = SupportInfo.Find(jsonObj);

        // リワード情報
        JSONValue rewards = jsonObj["rewards"];
        // A missing or non-array rewards key leaves m_rewards empty, which makes GetRewards return
        // null.
        if (rewards!=null && rewards.Type == JSONValueType.Array)
        {
            JSONArray rewardAry = rewards.Array;
            for (int i = 0; i < rewardAry.Length; i++)
            {
                JSONObject rObj = rewardAry[i].Obj;
                RewardInfo rinfo = RewardInfo.ReadJson(rObj);
                // As in _GetRewardArray, entries that RewardInfo.ReadJson returns null for are
                // left out of m_rewards.
                if (rinfo != null)
                {
                    info.m_rewards.AddLast(rinfo);
                }
            }
        }

        // メダルリワード情報
        JSONValue medalReward = jsonObj["medal_rewards"];
        // Only the first element of a medal_rewards array is used.
        if(medalReward!=null)
        {
            JSONObject jobj = null;
            if(medalReward.Type == JSONValueType.Array)
            {
                if(medalReward.Array.Length>0)
                {
                    // An empty array leaves jobj null, so no medal reward is set.
                    jobj = medalReward.Array[0].Obj;
                }
            }
            else
            {
                jobj = medalReward.Obj;
            }
            if(jobj!=null)
            {
                // m_medalReward stays null if ReadJson rejects the object, and UpdateMedal then
                // shows nothing.
                RewardInfo medalRinfo = RewardInfo.ReadJson(jobj);
                info.m_medalReward = medalRinfo;
            }
        }

        // ボーナス
        JSONValue bonusRewards = jsonObj["bonus_rewards"];
        // Each key becomes m_type as written, to be matched later against BonusType names.
        if (bonusRewards != null)
        {
            // Sets that yield no rewards are not added, so every stored set has at least one
            // reward.
            foreach (KeyValuePair<string, JSONValue> pair in bonusRewards.Obj)
            {
                string key = pair.Key;
                JSONValue val = pair.Value;
                RewardInfo []rewards2 = _GetRewardArray(val);
                if (rewards2 != null && rewards2.Length > 0)
                {
                    BonusReward br = new BonusReward();
                    br.m_type = key;
                    br.m_rewards = rewards2;
                    info.m_bonusRewards.Add(br);
                }
            }
        }

        // Clear情報を返す
        return info;
    }

    /// <summary>
    /// Turns the shared ScreenTap on or off and, unless noTelop is set, the tap prompt as well.
    /// Tween 2 on the prompt is replayed each time it is turned on. Each tap wait here turns it on
    /// before its loop and off after it.
    /// </summary>
    public void ScreenTapOn(bool on, bool noTelop = false)
    {
        if (!noTelop)
        {
            m_touchTelop.SetActive(on);
            if (on)
            {
                BUtil.PlayTween(m_touchTelop, 2);
            }
        }

        // m_param must be set by Init before this is called.
        m_param.m_screenTap.SetActive(on);
    }

    /// <summary>
    /// Reads the ScreenTap's IsTap directly each time it is polled.
    /// </summary>
    public bool IsScreenTap()
    {
        return m_param.m_screenTap.IsTap();
    }


    // メダル
    private class MedalAddParam
    {
        /// <summary>
        /// One best-medal entry for the medal panel: a character id and whether the medal was
        /// already held or newly gained.
        /// </summary>
        public string m_cid;
        public StageMedalUI.Medal.State m_state;
    }

    // ボーナスリワード
    private class BonusReward
    {
        /// <summary>
        /// One entry from bonus_rewards. m_type is the JSON key as written, which GetBonusReward
        /// compares with BonusType names.
        /// </summary>
        public string m_type;
        public RewardInfo []m_rewards;
        /// <summary>
        /// The finalizer only clears the array reference.
        /// </summary>
        ~BonusReward()
        {
            m_rewards = null;
        }
    }

    // 結果情報
    private class ResultInfo
    {
        // ユーザ
        public PlayerInfo m_user = null;
        // サポーター
        public SupportInfo m_support = null;
        // リワード
        public LinkedList<RewardInfo> m_rewards = null;
        // ボーナス
        public List<BonusReward> m_bonusRewards = null;

        // ベストメダル
        public RewardInfo m_medalReward = null;

        /// <summary>
        /// Both collections start empty, so ReadJson can add to them and lookups find empty
        /// collections instead of null.
        /// </summary>
        public ResultInfo()
        {
            m_rewards = new LinkedList<RewardInfo>();
            m_bonusRewards = new List<BonusReward>();
        }

        /// <summary>
        /// The finalizer clears the collections and drops the references; nothing else is released.
        /// </summary>
        ~ResultInfo()
        {
            if(m_rewards!=null){
                m_rewards.Clear();
                m_rewards = null;
            }
            if (m_bonusRewards != null)
            {
                m_bonusRewards.Clear();
                m_bonusRewards = null;
            }
            m_user = null;
            m_support = null;
            m_medalReward = null;
        }

        /// <summary>
        /// Returns the matching rewards in the order they were read. When the list is empty or
        /// nothing matches it returns null, never an empty array, so callers check for null.
        /// </summary>
        public RewardInfo[] GetRewards(RewardInfo.Type type){
            if(m_rewards==null || m_rewards.Count==0)
            {
                return null;
            }

            // Results are collected in an untyped list and copied into a typed array.
            System.Collections.ArrayList lst = new System.Collections.ArrayList();
            foreach(RewardInfo rinfo in m_rewards){
                if (rinfo.m_type == type)
                {
                    lst.Add(rinfo);
                }
            }
            if (lst.Count == 0)
            {
                return null;
            }
            RewardInfo[] arr = new RewardInfo[lst.Count];
            lst.CopyTo(arr, 0);
            return arr;
        }

        /// <summary>
        /// Adds the counts of all UserExp rewards; 0 when there are none.
        /// </summary>
        public int GetUserExp()
        {
            RewardInfo[] array = GetRewards(RewardInfo.Type.UserExp);
            int exp = 0;
            if (array != null && array.Length > 0)
            {
                foreach (RewardInfo r in array)
                {
                    exp += r.m_count;
                }
            }
            return exp;
        }

        /// <summary>
        /// Adds every support_point entry in the player's item list. Gives 0 when the user or the
        /// item list is missing.
        /// </summary>
        public int GetCurrentSupportPoint()
        {
            int total = 0;
            if(m_user!=null && m_user.m_items!=null){
                foreach (PlayerInfo.Item pi in m_user.m_items)
                {
                    if (pi.m_id == "support_point")
                    {
                        total += pi.m_count;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Adds the counts of the support_point Item rewards that are not point rewards.
        /// UpdateSupport uses this as the amount gained in the battle.
        /// </summary>
        public int GetRewardSupportPoint()
        {
            int total = 0;
            if (m_rewards != null)
            {
                foreach (RewardInfo rinfo in m_rewards)
                {
                    if (rinfo.m_type == RewardInfo.Type.Item && rinfo.m_name == "support_point" && !rinfo.IsTypePointReward())
                    {
                        total += rinfo.m_count;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Card rewards without point rewards, or null when none remain. Init and UpdateCard both
        /// call it, and each call builds a new array over the same RewardInfo objects.
        /// </summary>
        public RewardInfo[] GetCards()
        {
            RewardInfo[] array = GetRewards(RewardInfo.Type.Card);
            if (array != null && array.Length > 0)
            {
                List<RewardInfo> arrayF = new List<RewardInfo>();
                foreach (RewardInfo r in array)
                {
                    // ポイントは除外
                    if (r.IsTypePointReward())
                    {
                        continue;
                    }

                    arrayF.Add(r);
                }

                if (arrayF.Count > 0)
                {
                    return arrayF.ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Point rewards for the given item id; a null or empty id returns every point reward.
        /// Returns null when nothing matches.
        /// </summary>
        public RewardInfo[] GetEventNormaRewards(string point_item_id)
        {
            List<RewardInfo> lst = new List<RewardInfo>();
            // m_rewards is never null here because the constructor creates it.
            foreach (RewardInfo r in m_rewards)
            {
                if (r.IsTypePointReward())
                {
                    if (!String.IsNullOrEmpty(point_item_id) && r.m_pointRewardItemId != point_item_id){continue;}
                    lst.Add(r);
                }
            }
            if (lst.Count > 0)
            {
                return lst.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Returns the first bonus set whose key equals the enum name, so overkill finds the key
        /// overkill. Returns null when there is none.
        /// </summary>
        public BonusReward GetBonusReward(BonusType type)
        {
            if (m_bonusRewards != null && m_bonusRewards.Count > 0)
            {
                foreach (BonusReward b in m_bonusRewards)
                {
                    if (b.m_type == type.ToString())
                    {
                        return b;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only the names matter. GetBonusReward compares ToString() with the JSON keys, so
        /// renaming a member changes which key it finds.
        /// </summary>
        public enum BonusType
        {
            medalcomplete = 0,
            overkill,
            aliveall,
            specialend,
            mvpchara,
            killcount,
            allkill,
            rulecomp,
            giantkilling,
            raidboss,
            teamchara,
            Num,
        };
    }

}
