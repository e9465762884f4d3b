/*
 * Runs a BepInEx plugin that binds its settings at load, patches the game with Harmony, runs timed
 * automatic routines from Update and draws a tabbed in-game menu from OnGUI. Awake binds each
 * config entry and copies its value, clamped or floored to 1 where needed, into a plain field that
 * the rest of the class reads. Update follows the loaded save through Mainload: it runs the
 * once-per-save fills, enforces the member locks every half second and fires the automatic
 * routines on 2 s timers. The Insert key toggles the menu. While it shows, 设置显示 frees the cursor
 * and disables the game's EventSystem, and OnGUI draws the window and hands the content area to
 * one drawing method per page.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CybeRix
{
    [BepInPlugin("cn.quasatia.zongcaidan", "青岚mod合集", "0.93.9")]
    public partial class ZongCaiDan : BaseUnityPlugin
    {
        internal static BepInEx.Logging.ManualLogSource 日志;
        internal static ZongCaiDan 实例;

        /// <summary>
        /// Each page index equals that page's position in 页名, so the index of a clicked menu button
        /// can be stored in 当前页 and matched directly by the switch in OnGUI.
        /// </summary>
        const int 页_开局 = 0, 页_府邸 = 1, 页_商铺 = 2, 页_城市 = 3, 页_门客 = 4, 页_画面 = 5, 页_角色 = 6, 页_家族 = 7, 页_通用 = 8, 页_农场 = 9, 页_物品 = 10, 页_库存 = 11, 页_封地 = 12, 页_马匹 = 13, 页_赞助 = 14;
        /// <summary>
        /// Holds the EventSystem that was current when the menu opened, so the same one is
        /// re-enabled on close.
        /// </summary>
        EventSystem 被停用的输入系统;
        Rect 窗口位置;
        /// <summary>
        /// While false, the next OnGUI centres the window on screen and then sets this to true.
        /// </summary>
        bool 窗口位置已设置;
        bool 正在拖动;
        Vector2 拖动偏移;

        Font 中文字体;
        bool 样式已建;
        GUIStyle 标题样式, 副标题样式, 正文样式, 提示样式, 按钮样式, 小按钮样式, 输入样式, 菜单项样式, 菜单项选中样式, 开关样式, 选中按钮样式, 编号样式;

        ConfigEntry<bool> 配置_自动开启, 配置_自动升满, 配置_自动配仆, 配置_自动月例;
        /// <summary>
        /// Runtime copies of the config entries above; the defaults are replaced in Awake by the
        /// bound values.
        /// </summary>
        bool 自动伺候 = true, 自动升满 = true, 自动配仆 = true, 自动月例 = true;
        float 自动计时 = 0f;

        ConfigEntry<bool> 配置_商铺升满, 配置_商铺招满;
        ConfigEntry<float> 配置_商铺费率;
        ConfigEntry<bool> 配置_新生儿全自动, 配置_新生借阅, 配置_新生副食, 配置_新生装备, 配置_新生不弹窗;
        bool 商铺升满 = true, 商铺招满 = false;
        float 商铺计时 = 0f;

        ConfigEntry<float> 配置_菜单背景透明;
        float 上次锁检查 = 0f;
        ConfigEntry<float> 配置_军营容量倍, 配置_军营战力倍;
        ConfigEntry<string> 配置_封地人口倍率串, 配置_城市倍率串;
        bool 物产下拉开 = false;
        Texture2D 支付宝码, 微信码;
        Vector2 物产下滚;
        ConfigEntry<bool> 配置_成人自动装备, 配置_自动配马, 配置_自动全满族人;
        bool 功名下拉开 = false, 爵位下拉开 = false, 封地下拉开 = false, 喜好下拉开 = false, 品性下拉开 = false, 天赋下拉开 = false, 技能下拉开 = false;
        Vector2 功名下滚, 爵位下滚, 封地下滚, 喜好下滚, 品性下滚, 天赋下滚, 技能下滚;
        bool 官服下拉开 = false;
        ConfigEntry<bool> 配置_自动吃丹;
        float 上次吃丹 = 0f;
        Vector2 官服下滚;
        bool 开局自动已做 = false;
        ConfigEntry<float> 配置_菜单宽, 配置_菜单高;
        bool 门客解除面板开 = false;
        Vector2 门客解除滚动;
        Vector2 物品滚动;
        List<KeyValuePair<int, string>> 物品名表 = null;

        ConfigEntry<float> 配置_仓库倍, 配置_厢房倍, 配置_马厩倍, 配置_农场住房倍;
        bool 删除待确认 = false;
        float 删除确认时间 = 0f;

        ConfigEntry<int> 配置_培养偏好;
        ConfigEntry<bool> 配置_永远20岁;
        ConfigEntry<bool> 配置_门客打工, 配置_门客交易;
        bool 门客打工开 = false, 门客交易开 = false;

        ConfigEntry<bool> 配置_开局点数开;
        ConfigEntry<int> 配置_开局点数值;

        internal static bool 拖框中 = false, 框选有拖动 = false; bool 待清选中 = false;
        Vector2 拖框起点, 拖框当前;
        bool 右键按下中 = false, 右键是Ctrl按下 = false;
        Vector2 右键起点;
        GameObject 预览根 = null;

        /// <summary>
        /// Finds which of the 12 fiefs a city index belongs to by summing each fief's city count in
        /// order. A fief's count is the number of '|'-separated entries after the '~' in its
        /// Text_City row, picked by Mainload.SetData[4]. Example: with 3 cities in fief 1 and 4 in
        /// fief 2, city 5 gives 计=3 (no match) and then 计=7, so the result is 2.
        /// </summary>
        internal static int 城所属封地(int 城市)
        {
            try
            {
                int 计 = 0;
                for (int f = 1; f <= 12; f++)
                {
                    计 += (AllText.Text_City[f - 1][Mainload.SetData[4]].Split(new char[] { '~' })[1]).Split(new char[] { '|' }).Length;
                    if (城市 < 计) return f;
                }
            }
            catch { }
            // Reached when the index is past the last fief's total or any lookup throws; 0 is
            // never a real fief number here.
            return 0;
        }
        /// <summary>
        /// True only while the build panel is open and the pointer is inside the recorded toolbar
        /// rectangle.
        /// </summary>
        internal static bool 工具条被指
        {
            get
            {
                try
                {
                    if (!Mainload.isBuildPanelOpen) return false;
                    // A width of zero or less means no toolbar rectangle has been recorded, so
                    // nothing can be under the pointer.
                    if (建造工具条区域.width <= 0f) return false;
                    // Input.mousePosition has its origin at the bottom left, while GUI rectangles
                    // use the top left, so y is flipped before the test.
                    Vector2 p = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                    return 建造工具条区域.Contains(p);
                }
                catch { return false; }
            }
        }
        static bool 上次建造面板开 = false;
        internal static bool 建造面板开
        {
            get { try { return Mainload.isBuildPanelOpen; } catch { return false; } }
        }
        /// <summary>
        /// True when box selection is on, a paste is pending or the pointer is on the toolbar.
        /// </summary>
        internal static bool 建造拦截 { get { return 框选开 || 粘贴待定 || 工具条被指; } }
        PerBackMapScene 场景组件缓存;
        BuildPanel 建造面板组件;

        bool 已自检 = false;
        bool 世家已拉 = false, 族人已满 = false;
        /// <summary>
        /// Reference to the Fudi_now list last seen by Update; the != test there compares list
        /// identity, so loading a save that brings a new list resets the per-save flags.
        /// </summary>
        List<List<string>> 已填府邸;

        /// <summary>
        /// Unscaled seconds since start. Update uses it to delay the one-time self-check (10 s) and
        /// the equipment and horse step (8 s).
        /// </summary>
        float 启动秒 = 0;

        void Awake()
        {
            日志 = Logger;
            实例 = this;
            日志.LogInfo("加载成功");
            // The font is created from the first installed name in this list; on failure the
            // styles fall back to a null font, and 设置显示 and 建样式 try again.
            try { 中文字体 = Font.CreateDynamicFontFromOSFont(new string[] { "Microsoft YaHei", "微软雅黑", "SimHei", "SimSun", "Arial" }, 16); }
            catch (Exception e) { 日志.LogWarning("创建中文字体失败：" + e.Message); }

            选宽 = Screen.currentResolution.width;
            选高 = Screen.currentResolution.height;
            配置_自动开启 = Config.Bind("自动伺候", "开启", true, "每 2 秒自动检查住宅/仆房");
            配置_自动升满 = Config.Bind("自动伺候", "自动升满", true, "钱够就自动升到最高级");
            配置_自动配仆 = Config.Bind("自动伺候", "自动分配仆人", true, "自动把仆人塞满房间");
            配置_自动月例 = Config.Bind("自动伺候", "自动满月例", true, "住宅月例自动拉满");
            自动伺候 = 配置_自动开启.Value;
            自动升满 = 配置_自动升满.Value;
            自动配仆 = 配置_自动配仆.Value;
            自动月例 = 配置_自动月例.Value;
            配置_商铺升满 = Config.Bind("商铺", "自动升满商铺", true, "钱够就自动把自家商铺升到上限");
            配置_商铺招满 = Config.Bind("商铺", "自动招满仆人", true, "钱够就自动把伙计补满");
            商铺升满 = 配置_商铺升满.Value;
            商铺招满 = 配置_商铺招满.Value;
            配置_培养偏好 = Config.Bind("门客", "培养技能偏好", 0, "0=关闭；1巫 2医 3相 4卜 5魅 6工。培养面板会自动挑对应技能的先生");
            培养偏好 = 配置_培养偏好.Value;
            配置_永远20岁 = Config.Bind("门客", "永远20岁", true, "门客年龄永远停在 20 岁，不会变老死亡");
            永远20岁开 = 配置_永远20岁.Value;
            配置_开局点数开 = Config.Bind("开局", "开启开局点数修改", true, "开局创建角色时剩余特质点数直接设成下面的值");
            配置_开局点数值 = Config.Bind("开局", "剩余特质点数", 999, "默认 999");
            开局点数开 = 配置_开局点数开.Value;
            开局点数值 = 配置_开局点数值.Value;
            开局点数输入 = 开局点数值.ToString();
            配置_门客打工 = Config.Bind("门客工作", "自动打工", false, "空闲门客自动安排写文写状（文+武），不需要民居");
            配置_门客交易 = Config.Bind("门客工作", "自动交易", false, "空闲门客自动安排街头交易（吃商）");
            门客打工开 = 配置_门客打工.Value;
            门客交易开 = 配置_门客交易.Value;
            配置_新生儿全自动 = Config.Bind("新生儿", "自动安排并确认", true, "新生儿出生时自动点确定");
            配置_新生借阅 = Config.Bind("新生儿", "自动藏书阁借阅", true, "新生儿自动打开藏书阁借阅");
            配置_新生副食 = Config.Bind("新生儿", "自动副食全选", true, "新生儿副食全部勾选");
            配置_新生装备 = Config.Bind("新生儿", "自动穿装备", true, "新生儿有空装备槽就自动穿最好的");
            配置_成人自动装备 = Config.Bind("族人", "成年人自动装备", true, "进存档后检测一次：成年人没装备就从仓库挑最好的穿上");
            配置_自动配马 = Config.Bind("族人", "自动配马", true, "进存档后检测一次：没马的人挑属性最好的马配上");
            配置_自动吃丹 = Config.Bind("族人", "自动吃长寿丹", false, "勾上后自动吃背包里的长寿丹（极品优先），给当前选中的族人加寿元");
            配置_自动全满族人 = Config.Bind("族人", "读档自动全满全族", true, "加载存档时把全部家族成员的属性按游戏上限拉满");
            配置_军营容量倍 = Config.Bind("军营", "士兵容量倍率", 1f, "军营地能容纳的士兵倍数");
            配置_军营战力倍 = Config.Bind("军营", "战斗力倍率", 1f, "军营战斗力倍数");
            // Mathf.Max floors each multiplier at 1, so a saved 0.5 is used as 1; the matching
            // input text is formatted from the floored value.
            军营容量倍率 = Mathf.Max(1f, 配置_军营容量倍.Value);
            军营战力倍率 = Mathf.Max(1f, 配置_军营战力倍.Value);
            军营容量倍输入 = 军营容量倍率.ToString("0.##");
            军营战力倍输入 = 军营战力倍率.ToString("0.##");
            成人自动装备 = 配置_成人自动装备.Value;
            自动配马 = 配置_自动配马.Value;
            自动全满族人 = 配置_自动全满族人.Value;
            自动吃长寿丹 = 配置_自动吃丹.Value;
            配置_新生不弹窗 = Config.Bind("新生儿", "不弹出窗口", true, "新生儿出生时完全自动处理，不显示窗口");
            新生借阅 = 配置_新生借阅.Value; 新生副食 = 配置_新生副食.Value; 新生装备 = 配置_新生装备.Value; 新生不弹窗 = 配置_新生不弹窗.Value;
            配置_商铺费率 = Config.Bind("商铺", "营收费率百分比", 100f, "100 = 原版；200 = 两倍营收");
            // The config value is a percentage: 200 becomes 2.0. Zero or a negative value falls
            // back to 1.0, the unchanged rate.
            商铺营收费率 = 配置_商铺费率.Value / 100f;
            if (商铺营收费率 <= 0f) 商铺营收费率 = 1f;
            商铺费率输入 = (商铺营收费率 * 100f).ToString("0.##");
            配置_菜单背景透明 = Config.Bind("画面", "菜单背景透明度", 97f, "0~100，越小背景越透");
            // The stored value is clamped to 0–100 and scaled to 0–1, then used as the alpha of
            // the window background; for example, 97 becomes 0.97.
            菜单背景透明 = Mathf.Clamp(配置_菜单背景透明.Value, 0f, 100f) / 100f;
            配置_菜单宽 = Config.Bind("画面", "菜单宽度B", 1200f, "600~1600");
            配置_菜单高 = Config.Bind("画面", "菜单高度B", 900f, "500~1200");
            // The width and height are clamped to 600–1600 and 500–1200, so an edited config file
            // cannot make a window larger or smaller than these limits.
            菜单宽 = Mathf.Clamp(配置_菜单宽.Value, 600f, 1600f);
            菜单高 = Mathf.Clamp(配置_菜单高.Value, 500f, 1200f);
            菜单宽输入 = 菜单宽.ToString("f0"); 菜单高输入 = 菜单高.ToString("f0");
            配置_仓库倍 = Config.Bind("库存", "仓库容量倍数", 1f, "库房容量倍数（1 = 原版），改完即时生效");
            配置_厢房倍 = Config.Bind("库存", "厢房容量倍数", 1f, "厢房仆人容量倍数");
            配置_马厩倍 = Config.Bind("库存", "马厩容量倍数", 1f, "马厩马匹容量倍数");
            配置_农场住房倍 = Config.Bind("农场", "住房倍率", 1f, "农庄农户上限倍数（1 = 原版）");
            仓库容量倍数 = Mathf.Max(1f, 配置_仓库倍.Value);
            厢房容量倍数 = Mathf.Max(1f, 配置_厢房倍.Value);
            马厩容量倍数 = Mathf.Max(1f, 配置_马厩倍.Value);
            农场住房倍数 = Mathf.Max(1f, 配置_农场住房倍.Value);
            仓库倍输入 = 仓库容量倍数.ToString("0.##"); 厢房倍输入 = 厢房容量倍数.ToString("0.##");
            马厩倍输入 = 马厩容量倍数.ToString("0.##"); 农场住房倍输入 = 农场住房倍数.ToString("0.##");
            配置_封地人口倍率串 = Config.Bind("封地", "人口倍率保存", "", "自动保存，不用手改");
            配置_城市倍率串 = Config.Bind("城市", "人口民怨倍率保存", "", "自动保存，不用手改");
            载入倍率设置();
            // PatchAll applies every Harmony patch class in this assembly; a failure is only
            // logged, so the menu and timers still run without the patches.
            try { new Harmony("cn.quasatia.zongcaidan").PatchAll(typeof(ZongCaiDan).Assembly); 日志.LogDebug("Harmony 补丁已应用（更多分辨率）"); }
            catch (Exception e) { 日志.LogWarning("Harmony 补丁应用失败：" + e.Message); }
        }

        void Update()
        {
            启动秒 += Time.unscaledDeltaTime;
            // Only non-empty scene IDs are recorded, so a frame where SceneID is empty keeps the
            // last known one.
            try { string 现 = Mainload.SceneID; if (!string.IsNullOrEmpty(现) && 现 != 上次场景ID) 上次场景ID = 现; } catch { }
            try
            {
                // With no family loaded, or a new save loaded (a new Fudi_now list), the flags
                // reset, so each save that loads gets filled (and equipped below) once.
                bool 有家族 = Mainload.Fudi_now != null && Mainload.Fudi_now.Count > 0;
                if (!有家族 || Mainload.Fudi_now != 已填府邸) { 世家已拉 = false; 族人已满 = false; 开局自动已做 = false; 已填府邸 = Mainload.Fudi_now; }
                if (有家族)
                {
                    if (!世家已拉) { 世家已拉 = true; 拉满世家关系(false); }
                    // Members can appear after the fief list, so this fill waits for a non-empty
                    // Member_now. 族人已满 is then set even when the fill is off, which still opens
                    // the 8 s equipment step below.
                    if (!族人已满 && Mainload.Member_now != null && Mainload.Member_now.Count > 0)
                    {
                        族人已满 = true;
                        if (自动全满族人) 自动拉满全族();
                    }
                }
            }
            catch { }
            // Runs once, 10 s after start, and logs the fief count, the scene and three values of
            // the first fief.
            if (!已自检 && 启动秒 > 10f)
            {
                已自检 = true;
                try
                {
                    日志.LogDebug("自检：Fudi_now=" + (Mainload.Fudi_now == null ? "空" : Mainload.Fudi_now.Count.ToString()) + "，SceneID=" + Mainload.SceneID);
                    if (Mainload.Fudi_now != null && Mainload.Fudi_now.Count > 0) 日志.LogDebug("自检：第1座 环境=" + 读值(0, 30) + " 安全=" + 读值(0, 31) + " 便捷=" + 读值(0, 32));
                }
                catch (Exception e) { 日志.LogWarning("自检失败：" + e.Message); }
            }
            try
            {
                if (Input.GetKeyDown(KeyCode.Insert)) { 设置显示(!显示); }
                // Escape only closes the menu; it does not open it.
                if (显示 && Input.GetKeyDown(KeyCode.Escape)) { 设置显示(false); }
            }
            catch (Exception) { }
            try
            {
                // Each lock entry maps a member ID to four target values, one per locked field; a
                // negative value means that slot is not locked. Checks are throttled to once every
                // 0.5 s of unscaled time.
                if (成员锁.Count > 0 && Time.unscaledTime - 上次锁检查 > 0.5f)
                {
                    上次锁检查 = Time.unscaledTime;
                    foreach (KeyValuePair<string, int[]> kv in 成员锁)
                    {
                        int[] 锁 = kv.Value;
                        if (锁 == null || (锁[0] < 0 && 锁[1] < 0 && 锁[2] < 0 && 锁[3] < 0)) continue;
                        List<string> info = null;
                        // The member is found by matching column 0 of Member_now against the lock
                        // key; a member no longer present is skipped this pass.
                        try { for (int c = 0; c < Mainload.Member_now.Count; c++) if (Mainload.Member_now[c][0] == kv.Key) { info = Mainload.Member_now[c]; break; } } catch { }
                        // The row needs at least 31 columns because column 30 is written below.
                        if (info == null || info.Count < 31) { continue; }
                        // The value is written only when the stored text differs, so an unchanged
                        // field is never rewritten.
                        if (锁[0] >= 0 && info[6] != 锁[0].ToString()) info[6] = 锁[0].ToString();
                        if (锁[1] >= 0 && info[30] != 锁[1].ToString()) info[30] = 锁[1].ToString();
                        if (锁[2] >= 0 && info[21] != 锁[2].ToString()) info[21] = 锁[2].ToString();
                        if (锁[3] >= 0 && info[11] != 锁[3].ToString()) info[11] = 锁[3].ToString();
                    }
                }
            }
            catch { }
            try
            {
                // Runs once for each loaded save with members, and not before 8 s after start.
                if (!开局自动已做 && 启动秒 > 8f && 族人已满)
                {
                    开局自动已做 = true;
                    if (成人自动装备) 自动给成年人穿装备();
                    if (自动配马) 自动给族人配马();
                }
            }
            catch { }

            // Every 2 s of unscaled time the automatic routines that are on run once.
            自动计时 += Time.unscaledDeltaTime;
            // Timers use unscaled time, so the routines keep running when the game's time scale is
            // 0. Each timer resets to 0 rather than subtracting 2 s, so leftover time is dropped.
            if (自动计时 >= 2f) { 自动计时 = 0f; if (自动伺候) 执行自动伺候(false); }
            商铺计时 += Time.unscaledDeltaTime;
            if (商铺计时 >= 2f)
            {
                商铺计时 = 0f;
                if (商铺升满 || 商铺招满) 执行自动商铺(false);
                if (门客打工开 || 门客交易开) 门客自动安排(false);
            }

            // Counts down once per frame, not per second, so its duration depends on frame rate.
            if (提示倒计时 > 0) 提示倒计时--;
        }

        void 设置显示(bool 开)
        {
            显示 = 开;
            if (开)
            {
                // The cursor is shown and unlocked so the menu can be clicked even if the game had
                // hidden or locked it.
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                if (被停用的输入系统 == null)
                {
                    // The EventSystem is captured only if none is held, so opening twice without
                    // closing cannot overwrite the one to restore.
                    被停用的输入系统 = EventSystem.current;
                }
                // Disabling it stops the game's own UI from also reacting to clicks made on the
                // menu.
                if (被停用的输入系统 != null) 被停用的输入系统.enabled = false;
                if (中文字体 == null)
                {
                    try { 中文字体 = Font.CreateDynamicFontFromOSFont(new string[] { "Microsoft YaHei", "微软雅黑", "SimHei", "SimSun", "Arial" }, 16); }
                    catch { }
                }
                // Reset to -1 on each opening of the menu.
                输入缓存府邸 = -1;
            }
            else
            {
                // The reference is cleared after re-enabling, so the next opening captures
                // whichever EventSystem is current then.
                if (被停用的输入系统 != null) { 被停用的输入系统.enabled = true; 被停用的输入系统 = null; }
            }
        }

        /// <summary>
        /// Builds the GUI styles once. It is called from OnGUI because GUI.skin is only available
        /// during OnGUI.
        /// </summary>
        void 建样式()
        {
            if (样式已建) return;
            if (中文字体 == null)
            {
                try { 中文字体 = Font.CreateDynamicFontFromOSFont(new string[] { "Microsoft YaHei", "微软雅黑", "SimHei", "SimSun", "Arial" }, 16); }
                catch { }
            }
            标题样式 = new GUIStyle(GUI.skin.label);
            标题样式.font = 中文字体;
            标题样式.fontSize = 24;
            标题样式.fontStyle = FontStyle.Bold;
            标题样式.normal.textColor = new Color(1f, 0.86f, 0.42f);

            副标题样式 = new GUIStyle(GUI.skin.label);
            副标题样式.font = 中文字体;
            副标题样式.fontSize = 18;
            副标题样式.fontStyle = FontStyle.Bold;
            副标题样式.normal.textColor = new Color(1f, 0.88f, 0.55f);

            正文样式 = new GUIStyle(GUI.skin.label);
            正文样式.font = 中文字体;
            正文样式.fontSize = 17;
            正文样式.normal.textColor = new Color(0.97f, 0.95f, 0.9f);

            提示样式 = new GUIStyle(GUI.skin.label);
            提示样式.font = 中文字体;
            提示样式.fontSize = 15;
            提示样式.normal.textColor = new Color(1f, 0.45f, 0.4f);

            按钮样式 = new GUIStyle(GUI.skin.button);
            按钮样式.font = 中文字体;
            按钮样式.fontSize = 17;

            小按钮样式 = new GUIStyle(GUI.skin.button);
            小按钮样式.font = 中文字体;
            小按钮样式.fontSize = 15;

            输入样式 = new GUIStyle(GUI.skin.textField);
            输入样式.font = 中文字体;
            输入样式.fontSize = 17;
            输入样式.alignment = TextAnchor.MiddleCenter;

            菜单项样式 = new GUIStyle(GUI.skin.button);
            菜单项样式.font = 中文字体;
            菜单项样式.fontSize = 18;
            菜单项样式.alignment = TextAnchor.MiddleLeft;
            菜单项样式.padding.left = 14;

            菜单项选中样式 = new GUIStyle(菜单项样式);
            菜单项选中样式.normal.textColor = new Color(1f, 0.85f, 0.3f);
            菜单项选中样式.fontStyle = FontStyle.Bold;

            选中按钮样式 = new GUIStyle(按钮样式);
            选中按钮样式.normal.textColor = new Color(1f, 0.85f, 0.3f);
            选中按钮样式.fontStyle = FontStyle.Bold;

            开关样式 = new GUIStyle(GUI.skin.toggle);
            开关样式.font = 中文字体;
            开关样式.fontSize = 16;

            编号样式 = new GUIStyle(GUI.skin.label);
            编号样式.font = 中文字体;
            编号样式.fontSize = 16;
            编号样式.fontStyle = FontStyle.Bold;
            编号样式.alignment = TextAnchor.MiddleLeft;
            编号样式.normal.textColor = new Color(1f, 0.93f, 0.55f);

            GUIStyle[] 全样式 = new GUIStyle[] { 标题样式, 副标题样式, 正文样式, 提示样式, 按钮样式, 小按钮样式, 输入样式, 菜单项样式, 菜单项选中样式, 开关样式, 选中按钮样式, 编号样式 };
            // With Overflow clipping, text longer than its rectangle is drawn past the edge
            // instead of being cut off.
            foreach (GUIStyle s in 全样式) s.clipping = TextClipping.Overflow;

            样式已建 = true;
        }

        static readonly string[] 页名 = { "开局", "府邸", "商铺", "城市", "门客", "画面", "角色", "家族", "通用", "农场", "物品", "库存", "封地", "马匹", "赞助" };

        void OnGUI()
        {
            建样式();
            // While the menu is shown, a mouse event on its window is the menu's alone, never the build tools'.
            Event 事件 = Event.current;
            // Box selection is drawn and handled unless the menu is shown and the current mouse
            // event falls inside its window.
            if (!显示 || 事件 == null || !事件.isMouse || !窗口位置.Contains(事件.mousePosition)) 绘制建造框选();
            绘制建筑标签();
            if (!显示) return;
            // Centred whenever no position is kept, e.g. at first show or after a size preset.
            if (!窗口位置已设置) { 窗口位置.position = new Vector2((Screen.width - 菜单宽) / 2f, (Screen.height - 菜单高) / 2f); 窗口位置已设置 = true; }
            // The size is taken from 菜单宽 and 菜单高 every frame, so a changed size applies at once
            // while the top-left corner stays put.
            窗口位置 = new Rect(窗口位置.x, 窗口位置.y, 菜单宽, 菜单高);
            // Cleared each frame; the page drawn below refills it with areas where a press must
            // not move the window.
            禁止拖动区域.Clear();
            GUI.color = new Color(0.09f, 0.08f, 0.07f, 菜单背景透明);
            // The white texture is tinted by GUI.color, so the window fill takes the dark colour
            // and the alpha set by 菜单背景透明.
            GUI.DrawTexture(窗口位置, Texture2D.whiteTexture);
            GUI.color = Color.white;
            float x = 窗口位置.x, y = 窗口位置.y;
            // Menu buttons are 38 px tall on a 44 px step: the last of the 15 starts 16 + 14 × 44
            // = 632 px below the window top and ends at 670 px.
            for (int i = 0; i < 页名.Length; i++)
                if (GUI.Button(new Rect(x + 12f, y + 16f + i * 44f, 150f, 38f), 页名[i], i == 当前页 ? 菜单项选中样式 : 菜单项样式)) 当前页 = i;
            // The content area starts 180 px from the left, past the 150 px button column, and
            // keeps a 16 px margin on the right, top and bottom.
            float 内x = x + 180f, 内y = y + 16f, 内宽 = 窗口位置.width - 196f, 内高 = 窗口位置.height - 32f;
            switch (当前页)
            {
                case 页_开局: 绘制开局页(内x, 内y, 内宽, 内高); break;
                case 页_府邸: 绘制府邸页(内x, 内y, 内宽, 内高); break;
                case 页_商铺: 绘制商铺页(内x, 内y, 内宽, 内高); break;
                case 页_城市: 绘制城市页(内x, 内y, 内宽, 内高); break;
                // On the 门客 page the release panel, when open, replaces the normal page.
                case 页_门客: if (门客解除面板开) 绘制门客解除页(内x, 内y, 内宽, 内高); else 绘制门客页(内x, 内y, 内宽, 内高); break;
                case 页_画面: 绘制画面页(内x, 内y, 内宽, 内高); break;
                case 页_角色: 绘制角色页(内x, 内y, 内宽, 内高); break;
                case 页_家族: 绘制家族页(内x, 内y, 内宽, 内高); break;
                case 页_通用: 绘制通用页(内x, 内y, 内宽, 内高); break;
                case 页_农场: 绘制农场页(内x, 内y, 内宽, 内高); break;
                case 页_物品: 绘制物品页(内x, 内y, 内宽, 内高); break;
                case 页_库存: 绘制库存页(内x, 内y, 内宽, 内高); break;
                case 页_封地: 绘制封地页(内x, 内y, 内宽, 内高); break;
                case 页_马匹: 绘制马匹页(内x, 内y, 内宽, 内高); break;
                case 页_赞助: 绘制赞助页(内x, 内y, 内宽, 内高); break;
            }
            // After the drawing, so a press that an input, slider or list took never drags.
            处理拖动();
        }
    }
}
