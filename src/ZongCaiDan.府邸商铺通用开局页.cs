/*
 * Draws the mansion, shop, general and opening pages of the plugin's IMGUI menu, and holds the
 * helpers those pages share for reading and writing the game's static Mainload tables, where
 * numbers are kept as strings. Each page is redrawn every GUI event. Text typed into fields is
 * kept in string fields between draws. When a button is pressed, the page parses and clamps that
 * text and writes it back through 写值, 写金钱 or 写元宝. It then sets 提示文字 and a countdown that decides
 * whether the message is still drawn. Toggle states are copied into their config entries on every
 * draw. Every text field is drawn through 画输入框, which records its rectangle so that 处理拖动 will not
 * start a window drag from inside it.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using UnityEngine;

namespace CybeRix
{
    public partial class ZongCaiDan : BaseUnityPlugin
    {
        // 府邸页里这三项是改的 Fudi_now 的环境/安全/便捷。
        private static readonly string[] 属性名 = { "环境", "安全", "便捷" };
        /// <summary>
        /// Matched by position with 属性名, and each index is a column in a Fudi_now row. Some loops
        /// here use 属性名.Length and others use 属性列.Length, and 输入值 has three slots, so all three
        /// must keep the same length.
        /// </summary>
        private static readonly int[] 属性列 = { 30, 31, 32 };
        internal static bool 框选开 = false;
        internal static bool 粘贴待定 = false;
        internal static Rect 建造工具条区域 = new Rect(0, 0, 0, 0);
        private bool 显示 = false;
        private int 当前页 = 页_府邸;
        /// <summary>
        /// 画输入框 adds every text field's rectangle here. A left press inside any listed rectangle
        /// does not start a window drag.
        /// </summary>
        private readonly List<Rect> 禁止拖动区域 = new List<Rect>();

        /// <summary>
        /// Holds the text typed for the three mansion rows. It is reloaded from the game only when
        /// the mansion changes or a refresh or bulk button runs, so the user's typing is not
        /// replaced on every redraw.
        /// </summary>
        private string[] 输入值 = new string[3];
        private int 输入缓存府邸 = -1;             // 当前编辑的是哪座府邸
        /// <summary>
        /// Above zero, the pages draw 提示文字. Buttons set it to 300, 240 or 180.
        /// </summary>
        private int 提示倒计时 = 0;
        private string 提示文字 = "";
        private int 选宽 = 1920;
        private int 选高 = 1080;
        private bool 分辨率已初始化 = false;
        private float 菜单背景透明 = 0.97f;
        private float 菜单宽 = 1200f;
        private float 菜单高 = 900f;
        private string 菜单宽输入 = "900";
        private string 菜单高输入 = "840";
        // ---------- 开局设置 ----------
        internal static bool 开局点数开 = true;
        internal static int 开局点数值 = 999;

        // ---------- 新生儿设置 ----------
        internal static bool 新生不弹窗 = true;
        internal static bool 新生借阅 = true;
        internal static bool 新生副食 = true;
        internal static bool 新生装备 = true;

        // ---------- 成人 ----------
        private bool 成人自动装备 = true;
        private string 天赋值输入 = "0";
        private string 技能等级输入 = "0";
        private string 幸运输入 = "";

        // ---------- 角色 ----------
        private bool 自动配马 = true;
        private bool 自动全满族人 = true;
        private int 角色目标 = -1;
        private int 角色输入缓存 = -1;
        private string[] 角色数值输入 = new string[11];
        private readonly Dictionary<string, int[]> 成员锁 = new Dictionary<string, int[]>();
        // 族人属性的下标，顺序和界面一一对应。
        private static readonly int[] 角色数值列 = { 30, 6, 21, 11, 20, 16, 27, 7, 8, 9, 10 };
        private static readonly string[] 角色数值名 = { "体力", "年龄", "健康", "心情", "魅力", "声誉", "计谋", "文才", "武艺", "商才", "艺术" };
        // ---------- 封地 ----------
        private int 爵位选封地 = -1;
        private bool 自动吃长寿丹 = false;

        // ---------- 商铺 ----------
        internal static float 商铺营收费率 = 1.0f;    // 商铺营收倍率，默认不改
        private string 商铺费率输入 = "100";
        private int 封地税缓存 = -1;
        private string[] 封地税输入 = new string[3];
        private string 封地税倍率输入 = "10";
        private string 封地人口倍输入 = "1";
        private string 军营容量倍输入 = "1", 军营战力倍输入 = "1";
        private string 人口倍率输入 = "1", 民怨倍率输入 = "1";
        internal static float 军营容量倍率 = 1f, 军营战力倍率 = 1f;
        internal static float[] 人口增长倍率 = new float[12];
        internal static float[] 封地人口倍率 = new float[13];
        internal static float[] 民怨增长倍率 = new float[12];
        internal static float 仓库容量倍数 = 1f, 厢房容量倍数 = 1f, 马厩容量倍数 = 1f;
        private string 仓库倍输入 = "1", 厢房倍输入 = "1", 马厩倍输入 = "1";
        private int 封地页缓存 = -1;

        // ---------- 城市 ----------
        private int 城市目标 = -1;
        private int 城市输入缓存 = -1;
        private string[] 城市输入 = new string[6];

        // ---------- 农场 ----------
        private int 农场目标 = -1;
        private int 农场输入缓存 = -1;
        private string[] 农场输入 = new string[5];
        private static readonly int[] 农场列 = { 3, 7, 10, 11, 12 };
        private string 农场住房倍输入 = "1";
        internal static float 农场住房倍数 = 1f;
        private string 物品搜索 = "";
        private string 物品数量输入 = "1";
        private readonly HashSet<int> 物品勾选 = new HashSet<int>();
        private readonly Dictionary<int, Sprite> 物品图标 = new Dictionary<int, Sprite>();
        private readonly Dictionary<int, Texture> 物品贴图 = new Dictionary<int, Texture>();

        // ---------- 门客 ----------
        private int 门客_性别筛选 = -1;
        private int 门客_技能筛选 = 0;             // 0全部 1巫 2医 3相 4卜 5魅 6工
        private int 门客_新增性别 = 1;
        private int 门客_新增技能 = 1;
        private int 门客_天赋筛选 = -1;
        private int 门客_新增天赋 = 0;       // 0无 1文 2武 3商 4艺
        private string 门客_数量输入 = "1";
        private int 门客_新增品性 = 5;      // 0随机 1骄傲 2刚正 3活泼 4善良 5真诚 6洒脱 7高冷 8自卑 9怯懦 10腼腆 11凶狠 12善变 13忧郁 14多疑
        private readonly HashSet<string> 门客工作排除 = new HashSet<string>();

        internal static int 培养偏好 = 0;

        private readonly HashSet<int> 门客解除勾选 = new HashSet<int>();
        private string 开局点数输入 = "999";
        private string 上次场景ID = "";

        private static readonly string[] 品性名 = { "随机", "骄傲", "刚正", "活泼", "善良", "真诚", "洒脱", "高冷", "自卑", "怯懦", "腼腆", "凶狠", "善变", "忧郁", "多疑" };
        private string 金钱输入 = "", 元宝输入 = "";
        /// <summary>
        /// Keyed "府邸|n". A mansion's values are recorded only the first time it is shown, so "恢复原值"
        /// returns to those first values and never to later edits.
        /// </summary>
        private readonly Dictionary<string, int[]> 原始值表 = new Dictionary<string, int[]>();

        // ---------- 框选 / 复制 / 粘贴 / 镜头 ----------
        private readonly List<string> 框选选中 = new List<string>();
        private readonly List<string[]> 框选剪贴板 = new List<string[]>();
        private readonly List<KeyValuePair<GameObject, Vector2Int>> 预览物 = new List<KeyValuePair<GameObject, Vector2Int>>();
        private Quaternion 原镜头旋转 = Quaternion.identity;
        private string 框选提示 = "";
        private string 框选场景缓存 = "";

        internal static bool 永远20岁开 = true;
        private int 封地目标 = -1;
        private static readonly string[] 技能名 = { "全部", "巫", "医", "相", "卜", "魅", "工" };
        private static readonly string[] 天赋名 = { "无", "文", "武", "商", "艺" };

        // ================== 读写公共 ==================

        /// <summary>金钱 = CGNum[0] + CGNum[2]*1e9。实际值 long，防溢出。</summary>
        internal static long 读金钱()
        {
            // For example, CGNum[0] = "5" and CGNum[2] = "3" give 3,000,000,005. A missing entry
            // or any text that does not parse gives 0.
            try { return long.Parse(Mainload.CGNum[0]) + long.Parse(Mainload.CGNum[2]) * 1000000000L; }
            catch { return 0L; }
        }
        /// <summary>元宝在 CGNum[1]。</summary>
        internal static long 读元宝()
        {
            // A missing or unparsable entry reads as 0.
            try { return long.Parse(Mainload.CGNum[1]); }
            catch { return 0L; }
        }
        /// <summary>把一个总数写回去：1e9 以上进 CGNum[2]，余数进 CGNum[0]。</summary>
        internal static void 写金钱(long v)
        {
            // A negative total is stored as 0.
            if (v < 0) v = 0;
            while (Mainload.CGNum.Count < 3) Mainload.CGNum.Add("0");
            // First pads CGNum to three entries so that index 2 exists. Then, for example,
            // 3,000,000,005 splits into 十亿 = 3 and 余数 = 5.
            long 十亿 = v / 1000000000L, 余数 = v % 1000000000L;
            // The billions part is capped at int.MaxValue, so no total above about 2.1e18 can be
            // stored. The remainder is still written in that case.
            if (十亿 > int.MaxValue) 十亿 = int.MaxValue;
            Mainload.CGNum[0] = 余数.ToString();
            Mainload.CGNum[2] = 十亿.ToString();
        }
        internal static void 写元宝(long v)
        {
            if (v < 0) v = 0;
            // 元宝 is kept within int range: negative values become 0 and anything above 2147483647
            // becomes 2147483647.
            if (v > int.MaxValue) v = int.MaxValue;
            while (Mainload.CGNum.Count < 2) Mainload.CGNum.Add("0");
            Mainload.CGNum[1] = v.ToString();
        }

        /// <summary>
        /// Formats with Chinese units and two decimals: 万 from 1e4, 亿 from 1e8, 兆 from 1e12, 京 from
        /// 1e16. For example, 123456 gives "12.35万". long.MinValue is turned into long.MaxValue
        /// because negating it would overflow.
        /// </summary>
        internal static string 大数显示(long v)
        {
            string 符号 = "";
            if (v < 0)
            {
                符号 = "-";
                v = v == long.MinValue ? long.MaxValue : -v;
            }
            if (v >= 10000000000000000L) return 符号 + (v / 1e16).ToString("f2") + "京";
            if (v >= 1000000000000L) return 符号 + (v / 1e12).ToString("f2") + "兆";
            if (v >= 100000000L) return 符号 + (v / 1e8).ToString("f2") + "亿";
            if (v >= 10000L) return 符号 + (v / 10000d).ToString("f2") + "万";
            return 符号 + v.ToString();
        }

        /// <summary>
        /// Same scheme with K, M, B, T, Qa and Qi from 1e3 up to 1e18. For example, 2,500,000 gives
        /// "2.50M". The sign is handled the same way as in 大数显示.
        /// </summary>
        internal static string 大数英文(long v)
        {
            string 符号 = "";
            if (v < 0)
            {
                符号 = "-";
                v = v == long.MinValue ? long.MaxValue : -v;
            }
            if (v >= 1000000000000000000L) return 符号 + (v / 1e18).ToString("f2") + "Qi";
            if (v >= 1000000000000000L) return 符号 + (v / 1e15).ToString("f2") + "Qa";
            if (v >= 1000000000000L) return 符号 + (v / 1e12).ToString("f2") + "T";
            if (v >= 1000000000L) return 符号 + (v / 1e9).ToString("f2") + "B";
            if (v >= 1000000L) return 符号 + (v / 1e6).ToString("f2") + "M";
            if (v >= 1000L) return 符号 + (v / 1000d).ToString("f2") + "K";
            return 符号 + v.ToString();
        }

        /// <summary>
        /// IndexA picks the row in ShangHui_now and CityData_now, and IndexB picks the shop row in
        /// BuildInto_s. The result is (10 + level + staff) × (1 + mansion bonus + guild bonus) ×
        /// (150 + city value / 5) × multiplier − staff × wage. Example: level 2, staff 3, mansion
        /// sum 100 (bonus 0.5), guild 0, city 0, multiplier 1, wage 10 gives 15 × 1.5 × 150 − 30 =
        /// 3345. A missing row or any exception returns NaN.
        /// </summary>
        internal static double 商铺真营收(int IndexA, int IndexB)
        {
            try
            {
                if (Mainload.BuildInto_s == null || IndexB < 0 || IndexB >= Mainload.BuildInto_s.Count) return double.NaN;
                List<string> 商铺 = Mainload.BuildInto_s[IndexB];
                if (商铺 == null || 商铺.Count < 9) return double.NaN;
                double 府邸合计 = 0d;
                if (Mainload.Fudi_now != null)
                {
                    for (int i = 0; i < Mainload.Fudi_now.Count; i++)
                    {
                        double 值;
                        double.TryParse(Mainload.Fudi_now[i][8], out 值);
                        府邸合计 += 值;
                    }
                }
                // Field 8 is summed over all mansions and divided by 200, with the result capped
                // at 1. The guild bonus on the next lines has no cap.
                double 府邸加成 = 府邸合计 / 200d;
                if (府邸加成 > 1d) 府邸加成 = 1d;
                double 商会值 = 0d;
                double.TryParse(Mainload.ShangHui_now[IndexA][3], out 商会值);
                double 商会加成 = 商会值 / 200d;
                double 等级 = 0d, 伙计 = 0d;
                double.TryParse(商铺[2], out 等级);
                double.TryParse(商铺[3], out 伙计);
                double 城市值 = 0d;
                double.TryParse(Mainload.CityData_now[IndexA][0][10], out 城市值);
                int 建筑 = 0;
                int.TryParse(商铺[1], out 建筑);
                int 倍数 = 1;
                if (建筑 >= 0 && 建筑 < Mainload.AllBuilddata.Count)
                    int.TryParse(Mainload.AllBuilddata[建筑][3].Split('|')[1], out 倍数);
                int 工钱 = 0;
                int.TryParse(商铺[8], out 工钱);
                return (10d + 等级 + 伙计) * (1d + 府邸加成 + 商会加成) * (150d + 城市值 / 5d) * 倍数 - 伙计 * 工钱;
            }
            catch { return double.NaN; }
        }

        /// <summary>
        /// The city comes from the second field of SceneID, and the building from the clicked
        /// BuildInto_c row. The price is the first '|' field of the building's column 1, times
        /// FangziPrice(city), divided by 100. Any failure returns NaN.
        /// </summary>
        internal static double 民居真价()
        {
            try
            {
                int 城市 = int.Parse(Mainload.SceneID.Split('|')[1]);
                int 建筑 = int.Parse(Mainload.BuildInto_c[Mainload.BuildIndex_click][1]);
                double 基价 = 0d;
                double.TryParse(Mainload.AllBuilddata[建筑][1].Split('|')[0], out 基价);
                return 基价 * FormulaData.FangziPrice(城市) / 100d;
            }
            catch { return double.NaN; }
        }

        /// <summary>
        /// NaN becomes 0 and out-of-range values are clamped. Math.Round rounds halves to even, so
        /// 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        internal static long 封顶长(double d)
        {
            if (double.IsNaN(d)) return 0L;
            if (d > long.MaxValue) return long.MaxValue;
            if (d < long.MinValue) return long.MinValue;
            return (long)Math.Round(d);
        }

        /// <summary>
        /// Null counts as empty, and text is trimmed. Text that is not a number gives 0. The result
        /// is clamped to ±999,999,999 so it always fits in an int; for example, "12345678901" gives
        /// 999999999.
        /// </summary>
        internal static int 取整(string 文本)
        {
            long 值;
            if (!long.TryParse((文本 ?? "").Trim(), out 值)) return 0;
            if (值 > 999999999L) 值 = 999999999L;
            if (值 < -999999999L) 值 = -999999999L;
            return (int)值;
        }

        /// <summary>
        /// For each member whose second '|' field equals 建筑ID, the fourth field is replaced:
        /// Member_now uses column 3 and Member_qu uses column 4. For example, "a|12|b|5" with 建筑ID
        /// "12" and 月例 "20" becomes "a|12|b|20", and any fields after the fourth are dropped. An
        /// exception stops all remaining updates without a message.
        /// </summary>
        private static void 更新成员月例(string 建筑ID, string 月例)
        {
            try
            {
                for (int i = 0; i < Mainload.Member_now.Count; i++)
                {
                    List<string> 成员 = Mainload.Member_now[i];
                    if (成员 == null || 成员.Count <= 3) continue;
                    string[] 段 = 成员[3].Split('|');
                    if (段.Length >= 4 && 段[1] == 建筑ID) 成员[3] = 段[0] + "|" + 段[1] + "|" + 段[2] + "|" + 月例;
                }
                for (int i = 0; i < Mainload.Member_qu.Count; i++)
                {
                    List<string> 成员 = Mainload.Member_qu[i];
                    if (成员 == null || 成员.Count <= 4) continue;
                    string[] 段 = 成员[4].Split('|');
                    if (段.Length >= 4 && 段[1] == 建筑ID) 成员[4] = 段[0] + "|" + 段[1] + "|" + 段[2] + "|" + 月例;
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs only when SceneID has the form "S|n" with n ≥ 0. Apart from the empty-table case,
        /// the early exits are silent, even when 显示结果 is true. 商铺升满 and 商铺招满 decide whether each
        /// shop is upgraded, staffed, or both. Coins are checked and deducted through FormulaData
        /// at every step.
        /// </summary>
        private void 执行自动商铺(bool 显示结果)
        {
            int 城市;
            List<List<string>> 商铺表 = Mainload.BuildInto_s;
            try
            {
                if (商铺表 == null || 商铺表.Count == 0)
                {
                    if (显示结果)
                    {
                        提示文字 = "当前不在商业街，读不到商铺数据。";
                        提示倒计时 = 300;
                    }
                    return;
                }
                string 场景 = Mainload.SceneID;
                if (string.IsNullOrEmpty(场景)) return;
                string[] 段 = 场景.Split('|');
                if (段.Length < 2 || 段[0] != "S") return;
                if (!int.TryParse(段[1], out 城市) || 城市 < 0) return;
            }
            catch { return; }

            int 升级数 = 0, 招人数 = 0;
            for (int i = 0; i < 商铺表.Count; i++)
            {
                try
                {
                    List<string> 商铺 = 商铺表[i];
                    if (商铺 == null || 商铺.Count < 9) continue;
                    // Only rows whose field 6 is exactly "-1" are changed.
                    if (商铺[6] != "-1") continue;
                    int 建筑 = 取整(商铺[1]);
                    if (建筑 < 0 || 建筑 >= Mainload.AllBuilddata.Count) continue;
                    int 等级 = 取整(商铺[2]);
                    if (商铺升满)
                    {
                        int 次数 = 0;
                        // The counter limits each shop to 100 upgrades per call, so the loop ends
                        // even when every upgrade costs nothing.
                        while (等级 < Mainload.BuildLvMax && 次数++ < 100)
                        {
                            int 费用 = FormulaData.UpBuildCost(建筑, 等级);
                            // Upgrading stops on a negative cost or when the current coins cannot
                            // cover the next level.
                            if (费用 < 0 || FormulaData.GetCoinsNum() < 费用) break;
                            等级++;
                            // The level is written to the row before BuildS_AddData runs. If that
                            // call throws, the exception is swallowed, and the new level and the
                            // coin deduction still apply.
                            商铺[2] = 等级.ToString();
                            try { FormulaData.BuildS_AddData(城市, i, 2, 1, false, false); }
                            catch { }
                            FormulaData.ChangeCoins(-费用);
                            升级数++;
                        }
                    }
                    if (商铺招满)
                    {
                        int 上限 = FormulaData.GetShopManNumMax(建筑, 等级);
                        int 缺 = 上限 - 取整(商铺[3]);
                        if (缺 > 0)
                        {
                            // Cost is the number of missing staff times the wage, with a minimum
                            // of 1 per person. For example, cap 5, staff 2 and wage 30 cost 90
                            // coins, while a wage of 0 costs 1 per person.
                            long 花费 = (long)缺 * Math.Max(1, 取整(商铺[8]));
                            if (FormulaData.GetCoinsNum() >= 花费)
                            {
                                // Staff is set straight to the cap for this level, never partly
                                // filled, and the cost is paid.
                                商铺[3] = 上限.ToString();
                                // The long cost is cast to int when it is passed to ChangeCoins.
                                FormulaData.ChangeCoins(-(int)花费);
                                招人数 += 缺;
                            }
                        }
                    }
                }
                catch { }
            }
            if (显示结果)
            {
                提示文字 = "商铺执行完成：升级 " + 升级数 + " 级，招伙计 " + 招人数 + " 人";
                提示倒计时 = 300;
                日志.LogDebug("商铺执行：场景=" + 城市 + "，升级=" + 升级数 + "，招人=" + 招人数 + "，商铺行=" + 商铺表.Count);
            }
        }

        /// <summary>
        /// The two toggles are written back to their config entries on every draw, not only when
        /// they change.
        /// </summary>
        private void 绘制商铺页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "商铺修改", 标题样式);
            GUI.Label(new Rect(x, y + 50f, w, 28f), "只动自家商铺；要在商业街场景里才读得到商铺。", 正文样式);
            商铺升满 = GUI.Toggle(new Rect(x, y + 92f, 260f, 30f), 商铺升满, " 自动升满商铺（钱够才升）", 开关样式);
            商铺招满 = GUI.Toggle(new Rect(x + 270f, y + 92f, 260f, 30f), 商铺招满, " 自动招满仆人", 开关样式);
            配置_商铺升满.Value = 商铺升满;
            配置_商铺招满.Value = 商铺招满;
            GUI.Label(new Rect(x, y + 140f, 150f, 30f), "营收费率（%）", 正文样式);
            商铺费率输入 = 画输入框(new Rect(x + 154f, y + 140f, 120f, 32f), 商铺费率输入, 9);
            if (GUI.Button(new Rect(x + 286f, y + 140f, 100f, 32f), "应用", 按钮样式))
            {
                float 百分;
                // Only a positive number is taken; 200 doubles the revenue of the player's shops.
                if (float.TryParse((商铺费率输入 ?? "").Trim(), out 百分) && 百分 > 0f)
                {
                    // The percentage becomes a multiplier; for example, 150 gives 1.5.
                    商铺营收费率 = 百分 / 100f;
                    配置_商铺费率.Value = 百分;
                    // The input is rewritten in normalized form, so "33.333" shows as "33.33".
                    商铺费率输入 = 百分.ToString("0.##");
                    提示文字 = "商铺营收费率已设为 " + 商铺费率输入 + "%";
                }
                else 提示文字 = "费率要填大于 0 的数字：" + 商铺费率输入;
                提示倒计时 = 300;
            }
            GUI.Label(new Rect(x + 398f, y + 146f, w - 398f, 26f), "当前 ×" + 商铺营收费率.ToString("0.##"), 提示样式);
            if (GUI.Button(new Rect(x, y + 190f, 150f, 34f), "立即执行一次", 按钮样式)) 执行自动商铺(true);
            GUI.Label(new Rect(x, y + 236f, w, 26f), "开着的项每 2 秒检查一次；100% = 原版营收。", 提示样式);
            if (提示倒计时 > 0) GUI.Label(new Rect(x, y + 268f, w, 26f), 提示文字, 提示样式);
        }

        private void 绘制通用页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "通用修改", 标题样式);
            // The balance is read fresh on every draw, so changes made by the game also show here.
            GUI.Label(new Rect(x, y + 50f, 300f, 30f), "当前金钱：" + 大数显示(读金钱()), 正文样式);
            金钱输入 = 画输入框(new Rect(x + 310f, y + 50f, 220f, 32f), 金钱输入, 19);
            if (GUI.Button(new Rect(x + 540f, y + 50f, 100f, 32f), "设置", 按钮样式))
            {
                // 写金钱 turns a negative value into 0. The message re-reads the stored amount, so it
                // shows the value after any cap.
                写金钱(取长整(金钱输入));
                提示文字 = "金钱已设为 " + 大数显示(读金钱()); 提示倒计时 = 300;
            }
            GUI.Label(new Rect(x, y + 92f, 300f, 30f), "当前元宝：" + 大数显示(读元宝()), 正文样式);
            // The field allows 10 characters, while the money field allows 19, which is the number
            // of digits in long.MaxValue.
            元宝输入 = 画输入框(new Rect(x + 310f, y + 92f, 220f, 32f), 元宝输入, 10);
            if (GUI.Button(new Rect(x + 540f, y + 92f, 100f, 32f), "设置", 按钮样式))
            {
                写元宝(取长整(元宝输入));
                提示文字 = "元宝已设为 " + 大数显示(读元宝()); 提示倒计时 = 300;
            }
            GUI.Label(new Rect(x, y + 136f, w, 26f), "填整数；负数当 0，元宝最多 2147483647。", 提示样式);
            if (提示倒计时 > 0) GUI.Label(new Rect(x, y + 168f, w, 26f), 提示文字, 提示样式);
        }

        // ---------- 通用组件 ----------
        private string 画输入框(Rect 区域, string 值, int 最大长度)
        {
            // Every field drawn here is added to 禁止拖动区域, so pressing inside a text field never
            // starts a window drag.
            禁止拖动区域.Add(区域);
            return GUI.TextField(区域, 值 ?? "", 最大长度, 输入样式);
        }

        private bool 选择钮(Rect 区域, string 文本, bool 选中)
        {
            return GUI.Button(区域, 文本, 选中 ? 选中按钮样式 : 小按钮样式);
        }

        /// <summary>
        /// A left press inside 窗口位置 but outside every text field starts a drag and stores the
        /// offset between the mouse and the window. Each drag event then moves the window and
        /// consumes the event, and any mouse up ends the drag. Example: window at (100,100), press
        /// at (150,120), offset (50,20); dragging to (300,300) puts the window at (250,280).
        /// </summary>
        private void 处理拖动()
        {
            Event 事件 = Event.current;
            if (事件 == null) return;
            if (事件.type == EventType.MouseDown && 事件.button == 0 && 窗口位置.Contains(事件.mousePosition))
            {
                for (int i = 0; i < 禁止拖动区域.Count; i++)
                    if (禁止拖动区域[i].Contains(事件.mousePosition)) return;
                正在拖动 = true;
                拖动偏移 = 事件.mousePosition - 窗口位置.position;
            }
            else if (事件.type == EventType.MouseDrag && 正在拖动)
            {
                窗口位置.position = 事件.mousePosition - 拖动偏移;
                事件.Use();
            }
            else if (事件.type == EventType.MouseUp)
            {
                正在拖动 = false;
            }
        }

        private void 绘制开局页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "开局属性修改", 标题样式);
            GUI.Label(new Rect(x, y + 50f, w, 28f), "开局创建角色界面的「剩余点数」直接按下面的值给。", 正文样式);
            开局点数开 = GUI.Toggle(new Rect(x, y + 92f, 300f, 30f), 开局点数开, " 开启（默认开）", 开关样式);
            配置_开局点数开.Value = 开局点数开;
            GUI.Label(new Rect(x, y + 140f, 120f, 30f), "剩余点数", 正文样式);
            开局点数输入 = 画输入框(new Rect(x + 124f, y + 140f, 140f, 32f), 开局点数输入, 9);
            if (GUI.Button(new Rect(x + 276f, y + 140f, 100f, 32f), "应用", 按钮样式))
            {
                // Non-numeric text gives 0 through 取整, and negative values become 0. The input is
                // rewritten with the value actually stored.
                int 点数 = 取整(开局点数输入);
                if (点数 < 0) 点数 = 0;
                开局点数值 = 点数;
                配置_开局点数值.Value = 点数;
                开局点数输入 = 点数.ToString();
                提示文字 = "开局点数已设为 " + 点数;
                提示倒计时 = 300;
            }
            GUI.Label(new Rect(x + 388f, y + 146f, w - 388f, 26f), "当前 " + 开局点数值, 提示样式);
            GUI.Label(new Rect(x, y + 190f, w, 26f), "进开局界面时生效；关掉上面的开关就恢复游戏原本的点数。", 提示样式);
            if (提示倒计时 > 0)
                GUI.Label(new Rect(x, y + 222f, w, 26f), 提示文字, 提示样式);
        }

        /// <summary>
        /// Copies the current game values into 输入值, replacing anything the user typed.
        /// </summary>
        private void 刷新府邸输入(int 府邸)
        {
            for (int i = 0; i < 属性名.Length; i++) 输入值[i] = 读值(府邸, 属性列[i]);
        }

        private void 绘制府邸页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "府邸修改", 标题样式);
            int 府邸;
            string 状态;
            bool 有府邸 = 取当前府邸(out 府邸, out 状态);
            GUI.Label(new Rect(x, y + 44f, w, 30f), 状态, 正文样式);
            string 场景 = "";
            try { 场景 = Mainload.SceneID ?? ""; }
            catch { }
            GUI.Label(new Rect(x, y + 76f, w, 26f), "场景：" + 场景, 提示样式);
            if (!有府邸)
            {
                GUI.Label(new Rect(x, y + 110f, w, 64f), "现在不在府邸场景。请先回到自己的府邸，再打开本菜单修改。", 正文样式);
                return;
            }

            // Runs once each time the edited mansion changes. It reloads the input text and
            // records that mansion's original values, but only the first time the mansion is seen.
            if (输入缓存府邸 != 府邸)
            {
                输入缓存府邸 = 府邸;
                刷新府邸输入(府邸);
                string 键 = "府邸|" + 府邸;
                if (!原始值表.ContainsKey(键))
                {
                    int[] 原值 = new int[属性列.Length];
                    for (int i = 0; i < 属性列.Length; i++)
                    {
                        int 值;
                        // A value that is not a number is recorded as 0.
                        int.TryParse(读值(府邸, 属性列[i]), out 值);
                        原值[i] = 值;
                    }
                    原始值表[键] = 原值;
                }
            }

            float 行y = y + 110f;
            float 行高 = 52f;
            for (int i = 0; i < 属性名.Length; i++)
            {
                float 列x = x;
                GUI.Label(new Rect(列x, 行y + 10f, 100f, 32f), 属性名[i], 正文样式);
                列x += 100f;
                GUI.Label(new Rect(列x, 行y + 10f, 200f, 32f), "当前：" + 读值(府邸, 属性列[i]), 正文样式);
                列x += 210f;
                输入值[i] = 画输入框(new Rect(列x, 行y + 7f, 160f, 32f), 输入值[i], 12);
                列x += 170f;
                if (GUI.Button(new Rect(列x, 行y + 7f, 90f, 32f), "设置", 按钮样式))
                {
                    int 新值;
                    // Input is clamped to ±999,999 here, which is tighter than 写值's own limit of
                    // ±9,999,999. Text that is not a number writes nothing and shows a message
                    // instead.
                    if (int.TryParse((输入值[i] ?? "").Trim(), out 新值))
                        写值(府邸, 属性列[i], Mathf.Clamp(新值, -999999, 999999));
                    else
                    {
                        提示文字 = "输入的不是数字：" + 输入值[i];
                        提示倒计时 = 240;
                    }
                }
                行y += 行高;
            }

            行y += 6f;
            GUI.Label(new Rect(x, 行y, w, 28f), "自动伺候（府邸建筑按各自上限升满；住宅/仆房补仆人、满月例）", 副标题样式);
            行y += 30f;
            自动升满 = GUI.Toggle(new Rect(x, 行y, 190f, 28f), 自动升满, " 自动升满（钱够才升）", 开关样式);
            自动配仆 = GUI.Toggle(new Rect(x + 196f, 行y, 210f, 28f), 自动配仆, " 自动分配仆人", 开关样式);
            自动月例 = GUI.Toggle(new Rect(x + 412f, 行y, 180f, 28f), 自动月例, " 自动满月例", 开关样式);
            配置_自动升满.Value = 自动升满;
            配置_自动配仆.Value = 自动配仆;
            配置_自动月例.Value = 自动月例;
            行y += 32f;
            自动伺候 = GUI.Toggle(new Rect(x, 行y, 300f, 28f), 自动伺候, " 开启自动伺候（每 2 秒检查）", 开关样式);
            配置_自动开启.Value = 自动伺候;
            if (GUI.Button(new Rect(x + 320f, 行y - 3f, 150f, 32f), "立即执行一次", 按钮样式))
            {
                执行自动伺候(true);
                // Clearing the cache makes the next draw reload the inputs from whatever the
                // automatic run changed.
                输入缓存府邸 = -1;
            }
            行y += 42f;

            GUI.Label(new Rect(x, 行y, w, 28f), "新生儿出生时", 副标题样式);
            行y += 30f;
            新生借阅 = GUI.Toggle(new Rect(x, 行y, 130f, 28f), 新生借阅, " 藏书阁借阅", 开关样式);
            新生副食 = GUI.Toggle(new Rect(x + 138f, 行y, 120f, 28f), 新生副食, " 副食全选", 开关样式);
            新生装备 = GUI.Toggle(new Rect(x + 266f, 行y, 120f, 28f), 新生装备, " 自动装备", 开关样式);
            // This setting has no field of its own, so the config value is flipped only when
            // GUI.Toggle returns something different from it.
            if (GUI.Toggle(new Rect(x + 394f, 行y, 120f, 28f), 配置_新生儿全自动.Value, " 自动确定", 开关样式) != 配置_新生儿全自动.Value)
                配置_新生儿全自动.Value = !配置_新生儿全自动.Value;
            配置_新生借阅.Value = 新生借阅;
            配置_新生副食.Value = 新生副食;
            配置_新生装备.Value = 新生装备;
            行y += 38f;

            GUI.Label(new Rect(x, 行y, 96f, 30f), "先生技能", 正文样式);
            float 钮x = x + 98f;
            if (选择钮(new Rect(钮x, 行y, 58f, 30f), "关闭", 培养偏好 == 0))
            {
                培养偏好 = 0;
                配置_培养偏好.Value = 0;
            }
            钮x += 62f;
            // Buttons 1 to 6 map to 技能名[1..6]. Value 0, set by the "关闭" button, turns the
            // preference off.
            for (int i = 1; i <= 6; i++)
            {
                if (选择钮(new Rect(钮x, 行y, 52f, 30f), 技能名[i], 培养偏好 == i))
                {
                    培养偏好 = i;
                    配置_培养偏好.Value = i;
                }
                钮x += 56f;
            }
            新生不弹窗 = GUI.Toggle(new Rect(钮x + 6f, 行y, 110f, 30f), 新生不弹窗, " 不弹窗", 开关样式);
            配置_新生不弹窗.Value = 新生不弹窗;
            行y += 38f;
            行y += 10f;

            if (GUI.Button(new Rect(x, 行y, 250f, 36f), "环境 / 安全 / 便捷 一键 999999", 按钮样式))
            {
                // Written through 写值, which pads short rows and marks the data as changed.
                for (int i = 0; i < 属性列.Length; i++) 写值(府邸, 属性列[i], 999999);
                刷新府邸输入(府邸);
                提示文字 = "环境 / 安全 / 便捷 已设为 999999";
                提示倒计时 = 240;
            }
            if (GUI.Button(new Rect(x + 266f, 行y, 150f, 36f), "恢复原值", 按钮样式))
            {
                // Restores the values recorded when the mansion was first shown. It pads the row
                // as needed and marks the data as changed. An exception is swallowed, but the
                // inputs are still refreshed and the success message still appears.
                int[] 原值 = null;
                原始值表.TryGetValue("府邸|" + 府邸, out 原值);
                if (原值 != null)
                {
                    try
                    {
                        for (int i = 0; i < 属性列.Length; i++)
                        {
                            while (Mainload.Fudi_now[府邸].Count <= 属性列[i]) Mainload.Fudi_now[府邸].Add("0");
                            Mainload.Fudi_now[府邸][属性列[i]] = 原值[i].ToString();
                        }
                        Mainload.isFengdiDataChange = true;
                    }
                    catch { }
                    刷新府邸输入(府邸);
                    提示文字 = "已恢复为本局第一次打开时的值";
                }
                else 提示文字 = "还没记下原值";
                提示倒计时 = 240;
            }
            if (GUI.Button(new Rect(x + 432f, 行y, 110f, 36f), "刷新数值", 按钮样式))
            {
                刷新府邸输入(府邸);
                提示文字 = "已刷新";
                提示倒计时 = 180;
            }
            行y += 52f;
            GUI.Label(new Rect(x, 行y, w, 28f), "说明：修改即时生效，左上角府邸数据约 0.4 秒刷新。环境/安全/便捷会影响族人的心情与健康。", 提示样式);
            if (提示倒计时 > 0)
                GUI.Label(new Rect(x, 行y + 32f, w, 26f), 提示文字, 提示样式);
        }

        /// <summary>
        /// Returns false when Fudi_now is null or empty, or when reading it throws. Otherwise it
        /// returns true: it uses the mansion from SceneID when that index is valid, and mansion 0
        /// in any other case.
        /// </summary>
        private static bool 取当前府邸(out int 府邸, out string 状态)
        {
            府邸 = -1;
            状态 = "";
            try
            {
                if (Mainload.Fudi_now == null || Mainload.Fudi_now.Count == 0)
                {
                    状态 = "还没读到府邸数据（可能还在读档）。";
                    return false;
                }
                string 场景 = Mainload.SceneID;
                if (!string.IsNullOrEmpty(场景))
                {
                    string[] 段 = 场景.Split('|');
                    int 编号;
                    // The second '|' field of a mansion SceneID ("M|n") is used as the mansion index
                    // only when it is in range.
                    if (段.Length >= 2 && 段[0] == "M" && int.TryParse(段[1], out 编号) && 编号 >= 0 && 编号 < Mainload.Fudi_now.Count)
                    {
                        府邸 = 编号;
                        状态 = "当前府邸：第 " + (编号 + 1) + " 座\u3000/\u3000游戏上限 10 座";
                        return true;
                    }
                }
                if (Mainload.Fudi_now.Count > 0)
                {
                    府邸 = 0;
                    状态 = "当前不在府邸场景，默认修改第 1 座府邸。\u3000/\u3000游戏上限 10 座";
                    return true;
                }
                状态 = "没有可修改的府邸。";
                return false;
            }
            catch (Exception ex)
            {
                状态 = "读取府邸数据出错：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns "0" for a null table, a mansion or column out of range, or any exception.
        /// </summary>
        private static string 读值(int 府邸, int 列)
        {
            try
            {
                if (Mainload.Fudi_now == null || 府邸 < 0 || 府邸 >= Mainload.Fudi_now.Count) return "0";
                List<string> 行 = Mainload.Fudi_now[府邸];
                if (行 == null || 列 < 0 || 列 >= 行.Count) return "0";
                return 行[列];
            }
            catch { return "0"; }
        }

        /// <summary>
        /// Clamps the value to ±9,999,999 and pads the row with "0" until the column exists. It
        /// then sets isFengdiDataChange. Failures are logged as warnings rather than thrown.
        /// </summary>
        private static void 写值(int 府邸, int 列, int 数值)
        {
            if (数值 > 9999999) 数值 = 9999999;
            if (数值 < -9999999) 数值 = -9999999;
            try
            {
                if (Mainload.Fudi_now == null || 府邸 < 0 || 府邸 >= Mainload.Fudi_now.Count) return;
                List<string> 行 = Mainload.Fudi_now[府邸];
                if (行 == null) return;
                while (行.Count <= 列) 行.Add("0");
                行[列] = 数值.ToString();
                Mainload.isFengdiDataChange = true;
            }
            catch (Exception ex)
            {
                日志.LogWarning("写府邸数据失败：" + ex.Message);
            }
        }
    }
}
