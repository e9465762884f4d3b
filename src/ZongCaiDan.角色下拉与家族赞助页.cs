/*
 * Draws the dropdowns for editing one family member's record, where the record is a list of
 * strings called 行 and several fields are packed as '|' or '@' separated segments. It also holds
 * helpers for item stock, member age, year-end longevity pills, maxing stats and noble-family
 * relations, per-city and per-fief multiplier settings, the family page and the sponsor page.
 * Every dropdown goes through 画下拉 with its own scroll field. When 画下拉 returns true, 选中 is taken as
 * the picked option key, and the code writes it back into 行, closes the menu and sets 提示文字 and
 * 提示倒计时 for the status line. Nearly every access to the game's tables is wrapped in try/catch, so
 * a missing index falls back to a default instead of throwing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace CybeRix
{
    public partial class ZongCaiDan : BaseUnityPlugin
    {
        private void 画爵位下拉(float x, float y, List<string> 行)
        {
            // The fief comes from the pending pick 爵位选封地 first. Otherwise it is read from 行[14],
            // laid out as "rank|fief", so "3|7" gives fief 7. A failed parse leaves 0, and the
            // generic label "封地" is used.
            int 封地 = 爵位选封地;
            if (封地 <= 0) { try { int.TryParse(行[14].Split('|')[1], out 封地); } catch { } }
            string 封地名 = 封地 > 0 ? AllText.Text_AllFengdi[封地][Mainload.SetData[4]] : "封地";
            var 选项 = new List<KeyValuePair<int, string>>();
            选项.Add(new KeyValuePair<int, string>(0, "无"));
            int n = 0;
            try { n = AllText.Text_AllJueWei.Count; } catch { }
            for (int i = 1; i < n; i++)
            {
                string 称号 = "?";
                // A rank title holds '@' as a slot that is filled with the fief name. Index 0 is
                // skipped because it is already listed as "无".
                try { 称号 = AllText.Text_AllJueWei[i][Mainload.SetData[4]].Replace("@", 封地名); } catch { }
                选项.Add(new KeyValuePair<int, string>(i, 称号));
            }
            int 选中;
            if (画下拉(x, y, 300f, 选项, 爵位当前值(行), ref 爵位下滚, out 选中))
            {
                // The pending fief is passed even when it is 0, and 爵位下拉开 is cleared directly
                // instead of through 关全部下拉.
                循环爵位设置(行, 选中, 爵位选封地);
                爵位下拉开 = false;
                提示倒计时 = 240;
            }
        }

        // ---- 封地全名：城名·封地名（取不到城名就只显示封地名）----
        private static string 封地全名(int f)
        {
            // The fief name is the column of Text_AllFengdi selected by Mainload.SetData[4]. The
            // city at index f-1 supplies the prefix before its first '~'. If the inner lookup
            // fails, only the fief name is returned; if the outer one fails, "封地 f" is returned.
            try
            {
                string 名 = AllText.Text_AllFengdi[f][Mainload.SetData[4]];
                string 郡 = "";
                try { 郡 = AllText.Text_City[f - 1][Mainload.SetData[4]].Split('~')[0]; } catch { }
                return string.IsNullOrEmpty(郡) ? 名 : (郡 + "·" + 名);
            }
            catch { return "封地 " + f; }
        }
        // 当前选中（或角色身上记着）的封地名
        private string 所选封地名(List<string> 行)
        {
            int 封地 = 爵位选封地;
            if (封地 <= 0) { try { int.TryParse(行[14].Split('|')[1], out 封地); } catch { } }
            if (封地 <= 0) return "（未选封地）";
            return 封地全名(封地);
        }
        /// <summary>
        /// Option i stands for fief i of Mainload.Fengdi_now, and key 0 means no fief. A fief held
        /// by another ranked member is labelled with that member's name. A free fief whose column 0
        /// is "1" is labelled as the family's own.
        /// </summary>
        private void 画封地下拉(float x, float y, List<string> 行)
        {
            var 选项 = new List<KeyValuePair<int, string>>();
            选项.Add(new KeyValuePair<int, string>(0, "（不选封地）"));
            int n = 0;
            try { n = Mainload.Fengdi_now.Count; } catch { }
            string 本人ID = "";
            try { 本人ID = 行[0]; } catch { }
            for (int i = 1; i < n; i++)
            {
                string 说明 = 封地全名(i);
                string 所有者 = 封地被谁用(i, 本人ID);
                if (所有者 != null) 说明 += "（已封给" + 所有者 + "）";
                else
                {
                    try { if (Mainload.Fengdi_now[i][0] == "1") 说明 += "（自家）"; } catch { }
                }
                选项.Add(new KeyValuePair<int, string>(i, 说明));
            }
            int 选中;
            if (画下拉(x, y, 280f, 选项, 爵位选封地, ref 封地下滚, out 选中))
            {
                // A fief already held by someone else is refused with a message and the menu
                // closes. 爵位选封地 stays as it was.
                if (选中 > 0)
                {
                    string 谁 = 封地被谁用(选中, 本人ID);
                    if (谁 != null) { 提示文字 = "这块封地已经封给 " + 谁 + " 了（一个郡只能一个封地）"; 提示倒计时 = 300; 封地下拉开 = false; return; }
                }
                爵位选封地 = 选中;
                if (选中 > 0)
                {
                    // The fief is marked as the family's own before the rank is re-applied, so the
                    // dropdown shows it as "（自家）".
                    try { Mainload.Fengdi_now[选中][0] = "1"; } catch { }
                    // If the member already has a rank, it is applied again with the new fief.
                    // Rank 0 only stores the pick.
                    int 爵 = 爵位当前值(行);
                    if (爵 > 0) 循环爵位设置(行, 爵, 选中);
                    提示文字 = "选中封地：" + 所选封地名(行) + "（已标记为自家）";
                }
                else 提示文字 = "已取消封地选择";
                封地下拉开 = false;
                提示倒计时 = 240;
            }
        }

        // 这块封地是否已被别的成员（爵位>0）占用，返回其名字；没人用返回 null
        private string 封地被谁用(int f, string 排除ID)
        {
            // Scans Mainload.Member_now and returns the first segment of m[4] for the first
            // member, other than 排除ID, whose 行[14] has a positive rank and fief f. For example,
            // "2|5" matches f = 5. Rows shorter than 15 are skipped, and any exception ends the
            // scan with null.
            try
            {
                for (int i = 0; i < Mainload.Member_now.Count; i++)
                {
                    var m = Mainload.Member_now[i];
                    if (m == null || m.Count < 15) continue;
                    if (m[0] == 排除ID) continue;
                    var 爵 = m[14].Split('|');
                    if (爵.Length > 1 && int.TryParse(爵[0], out int 爵位) && 爵位 > 0)
                    {
                        if (int.TryParse(爵[1], out int 封) && 封 == f) return m[4].Split('|')[0];
                    }
                }
            }
            catch { }
            return null;
        }

        // ---- 关掉所有下拉 ----
        private void 关全部下拉()
        {
            // Resets all eight open flags together, so the pickers that call this leave no other
            // menu open.
            功名下拉开 = 爵位下拉开 = 封地下拉开 = 官服下拉开 = 喜好下拉开 = 品性下拉开 = 天赋下拉开 = 技能下拉开 = false;
        }
        // ---- 官服下拉：无（便服）或第 1~6 套官服。
        // 选中后把角色第 12 项改成 "5@N@0@-1@-1|0"（5=官服，N=第几套），选无则写 "0@0@0@-1@-1|0"。
        private static int 官服值(List<string> 行)
        {
            try
            {
                // Looks only at the part of 行[12] before '|'. "5@3@0@-1@-1|0" gives 3, and any
                // value not starting with "5" counts as 0, plain clothes.
                string[] 段 = 行[12].Split('|')[0].Split('@');
                if (段.Length > 1 && 段[0] == "5" && int.TryParse(段[1], out int v)) return v;
            }
            catch { }
            return 0;
        }
        private static string 官服名(List<string> 行)
        {
            int v = 官服值(行);
            return v > 0 ? "官服 " + v : "无（便服）";
        }
        private void 画官服下拉(float x, float y, List<string> 行)
        {
            var 选项 = new List<KeyValuePair<int, string>>();
            选项.Add(new KeyValuePair<int, string>(0, "无（便服）"));
            for (int d = 1; d <= 6; d++) 选项.Add(new KeyValuePair<int, string>(d, "官服 " + d));
            int 选中;
            if (画下拉(x, y, 240f, 选项, 官服值(行), ref 官服下滚, out 选中))
            {
                // Replaces the whole of 行[12], so any other values it held are lost.
                行[12] = 选中 > 0 ? ("5@" + 选中 + "@0@-1@-1|0") : ("0@0@0@-1@-1|0");
                关全部下拉(); 提示文字 = "形象：" + 官服名(行); 提示倒计时 = 240;
            }
        }

        // 喜好在角色第 4 项按 | 分开的第 9 段
        private static int 喜好值(List<string> 行)
        {
            // Like the other readers, a missing or non-numeric segment gives 0.
            try { return int.Parse(行[4].Split('|')[9]); } catch { return 0; }
        }
        private static string 喜好名(List<string> 行)
        {
            try { return AllText.Text_AllLike[喜好值(行)][Mainload.SetData[4]]; } catch { return "?"; }
        }
        private void 画喜好下拉(float x, float y, List<string> 行)
        {
            var 选项 = new List<KeyValuePair<int, string>>();
            // Key -1 is a "random" entry that never matches a stored value, so it is never shown
            // as current.
            选项.Add(new KeyValuePair<int, string>(-1, "随机"));
            int n = 0;
            try { n = AllText.Text_AllLike.Count; } catch { }
            for (int i = 0; i < n; i++)
            {
                string 名 = "?";try { 名 = AllText.Text_AllLike[i][Mainload.SetData[4]]; } catch { }
                选项.Add(new KeyValuePair<int, string>(i, 名));
            }
            int 选中;
            if (画下拉(x, y, 240f, 选项, 喜好值(行), ref 喜好下滚, out 选中))
            {
                if (选中 < 0)
                {
                    // With an empty table the value written is 0. The range of GetRanom's result
                    // is set by that method, not here.
                    int 随 = n > 0 ? TrueRandom.GetRanom(n) : 0;
                    写资料串(行, 9, 随.ToString());
                    提示文字 = "喜好随机到：" + 喜好名(行);
                }
                else { 写资料串(行, 9, 选中.ToString()); 提示文字 = "喜好：" + 喜好名(行); }
                关全部下拉(); 提示倒计时 = 240;
            }
        }

        // 品性在角色第 5 项；值无效时按「善良」那一项当默认
        private static int 品性值(List<string> 行)
        {
            // An unparsable 行[5] reads as 1. The callers then treat values outside the table as
            // the kindness entry.
            try { return int.Parse(行[5]); } catch { return 1; }
        }
        private static int 善良品性()
        {
            // Searches the table from index 1 for the text "善良" in the active column and falls
            // back to 5 if none is found.
            try { for (int n = AllText.Text_PinXing.Count, i = 1; i < n; i++) if (AllText.Text_PinXing[i][Mainload.SetData[4]] == "善良") return i; } catch { }
            return 5;
        }
        private static string 成员品性名(List<string> 行)
        {
            try { int v = 品性值(行); if (v <= 0 || v >= AllText.Text_PinXing.Count) v = 善良品性(); return AllText.Text_PinXing[v][Mainload.SetData[4]]; } catch { return "善良"; }
        }
        private void 画品性下拉(float x, float y, List<string> 行)
        {
            var 选项 = new List<KeyValuePair<int, string>>();
            int n = 0;
            try { n = AllText.Text_PinXing.Count; } catch { }
            // Index 0 is never offered, matching the readers, which treat 0 as out of range.
            for (int i = 1; i < n; i++)
            {
                string 名 = "?";try { 名 = AllText.Text_PinXing[i][Mainload.SetData[4]]; } catch { }
                选项.Add(new KeyValuePair<int, string>(i, 名));
            }
            // The out-of-range value is replaced so that the dropdown highlights the same entry
            // that 成员品性名 displays.
            int 当前 = 品性值(行), 善 = 善良品性();
            if (当前 <= 0 || 当前 >= AllText.Text_PinXing.Count) 当前 = 善;
            int 选中;
            if (画下拉(x, y, 240f, 选项, 当前, ref 品性下滚, out 选中))
            {
                行[5] = 选中.ToString();
                关全部下拉(); 提示文字 = "品性：" + 成员品性名(行); 提示倒计时 = 240;
            }
        }

        // 天赋在角色第 4 项的第 2 段，天赋数值在第 3 段
        private static int 天赋值(List<string> 行)
        {
            try { return int.Parse(行[4].Split('|')[2]); } catch { return 0; }
        }
        private static string 成员天赋名(List<string> 行)
        {
            // An index outside the table falls back to 1. If even that fails, the literal "文" is
            // shown.
            try { int v = 天赋值(行); if (v < 0 || v >= AllText.Text_AllTianFu.Count) v = 1; return AllText.Text_AllTianFu[v][Mainload.SetData[4]]; } catch { return "文"; }
        }
        private void 画天赋下拉(float x, float y, List<string> 行)
        {
            var 选项 = new List<KeyValuePair<int, string>>();
            int n = 0;
            try { n = AllText.Text_AllTianFu.Count; } catch { }
            for (int i = 0; i < n; i++)
            {
                string 名 = "?";try { 名 = AllText.Text_AllTianFu[i][Mainload.SetData[4]]; } catch { }
                选项.Add(new KeyValuePair<int, string>(i, 名));
            }
            int 当前 = 天赋值(行);
            if (当前 < 0 || 当前 >= AllText.Text_AllTianFu.Count) 当前 = 1;   // 超出范围时默认第 1 项
            int 选中;
            if (画下拉(x, y, 200f, 选项, 当前, ref 天赋下滚, out 选中))
            {
                // Segment 2 holds the talent id and segment 3 its value. Picking a talent always
                // resets the value to 100.
                写资料串(行, 2, 选中.ToString());
                写资料串(行, 3, "100");   // 数值写 100
                关全部下拉(); 提示文字 = "天赋：" + 成员天赋名(行) + "（数值 100）"; 提示倒计时 = 240;
            }
        }

        // 技能：第 4 项的第 6 段是技能 ID，第 33 项是技能等级
        private static int 技能值(List<string> 行)
        {
            try { return int.Parse(行[4].Split('|')[6]); } catch { return 0; }
        }
        private static string 成员技能名(List<string> 行)
        {
            try { return AllText.Text_AllMemberSkill[技能值(行)][Mainload.SetData[4]]; } catch { return "?"; }
        }
        private void 画技能下拉(float x, float y, List<string> 行)
        {
            var 选项 = new List<KeyValuePair<int, string>>();
            int n = 0;
            try { n = AllText.Text_AllMemberSkill.Count; } catch { }
            for (int i = 0; i < n; i++)
            {
                string 名 = "?";try { 名 = AllText.Text_AllMemberSkill[i][Mainload.SetData[4]]; } catch { }
                选项.Add(new KeyValuePair<int, string>(i, 名));
            }
            int 选中;
            if (画下拉(x, y, 200f, 选项, 技能值(行), ref 技能下滚, out 选中))
            {
                写资料串(行, 6, 选中.ToString());
                // 行[33] is written apart from 写资料串 because it is a top-level field, not a segment
                // of 行[4].
                try { 行[33] = "10"; } catch { }   // 等级默认10
                关全部下拉(); 提示文字 = "技能：" + 成员技能名(行) + "（等级 10）"; 提示倒计时 = 240;
            }
        }

        // 改写角色第 4 项（| 分隔）中的某一段
        private static void 写资料串(List<string> 行, int idx, string 值)
        {
            try
            {
                // The segment is replaced only if it already exists. An index past the end is
                // ignored, so the segment count of 行[4] never changes.
                string[] 段 = 行[4].Split('|');
                if (idx >= 0 && idx < 段.Length)
                {
                    段[idx] = 值;
                    行[4] = string.Join("|", 段);
                }
            }
            catch { }
        }

        // 从库存里扣掉物品，扣到 0 就整行删掉
        private static void 减物品(int 物品ID, int 数量)
        {
            // Only the first row whose id matches is changed. The count is parsed as long, and a
            // failed parse reads as 0. For example, "72","3" minus 1 becomes "2", while "72","1"
            // minus 1 removes the row. A quantity larger than the stock also removes it instead of
            // going negative.
            try
            {
                string id = 物品ID.ToString();
                for (int i = 0; i < Mainload.Prop_have.Count; i++)
                {
                    var p = Mainload.Prop_have[i];
                    if (p == null || p.Count < 2 || p[0] != id) continue;
                    long 剩;
                    long.TryParse(p[1], out 剩);
                    剩 -= 数量;
                    if (剩 <= 0L) Mainload.Prop_have.RemoveAt(i); else p[1] = 剩.ToString();
                    return;
                }
            }
            catch { }
        }

        // ---- 年龄（角色第 6 项），锁定的年龄一起减 ----
        private void 减成员年龄(List<string> 行, string 成员ID, int 减)
        {
            try
            {
                int 龄;
                if (!int.TryParse(行[6], out 龄)) return;
                // Age never drops below 1. For example, age 3 minus 5 gives 1.
                龄 = Mathf.Max(1, 龄 - 减);
                行[6] = 龄.ToString();
                int[] 锁;
                // A locked age is reduced the same way only when 锁[0] is non-negative, so the lock
                // does not pull the age back afterwards.
                if (成员锁.TryGetValue(成员ID, out 锁) && 锁 != null && 锁[0] >= 0) 锁[0] = Mathf.Max(1, 锁[0] - 减);
                角色输入缓存 = -1;
            }
            catch { }
        }

        // ---- 自动吃长寿丹：年结时 50 岁以上的成员优先吃 72 号丹（+20 寿元），没有再吃 68 号丹（+5）----
        internal void 吃丹救急(int 索引, bool 年结)
        {
            // Runs only when the setting is on and the call is flagged as year-end. Members under
            // 50, or with an unparsable age, are left alone.
            if (!自动吃长寿丹 || !年结) return;
            try
            {
                if (Mainload.Member_now == null || 索引 < 0 || 索引 >= Mainload.Member_now.Count) return;
                var m = Mainload.Member_now[索引];
                int 龄;
                if (!int.TryParse(m[6], out 龄) || 龄 < 50) return;
                int 大丹 = 读物品数量(72), 小丹 = 读物品数量(68);
                if (大丹 <= 0 && 小丹 <= 0) return;
                // Pill 72 is preferred whenever any is in stock, and one pill is used per call.
                // For example, age 60 with segment 5 at "70" and a 72 in stock becomes "90".
                int 丹 = 大丹 > 0 ? 72 : 68;
                减物品(丹, 1);
                int 加 = 丹 == 72 ? 20 : 5;
                string[] 段 = m[4].Split('|');
                int 寿;
                // If segment 5 of m[4] is not a number, the bonus is added to the current age
                // instead.
                if (!int.TryParse(段[5], out 寿)) 寿 = 龄;
                段[5] = (寿 + 加).ToString();
                m[4] = string.Join("|", 段);
                日志?.LogDebug("自动吃长寿丹：" + 段[0] + " 寿元 +" + 加 + "（现在 " + 段[5] + "）");
            }
            catch { }
        }

        // ---- 单个成员全属性拉满 ----
        private static void 全属性满(List<string> 行)
        {
            try
            {
                // Fixed indexes are written in order. A row too short for one of them throws, and
                // the catch keeps the writes made before that point.
                for (int i = 7; i <= 10; i++) 行[i] = "100";
                行[27] = "100";
                行[20] = "100";
                行[21] = "100";
                行[11] = "100";
                行[16] = "9999";
                行[30] = "20";
                写资料串(行, 7, "100");
            }
            catch { }
        }
        private static void 自动拉满全族()
        {
            int 数 = 0;
            try
            {
                if (Mainload.Member_now == null) return;
                for (int i = 0; i < Mainload.Member_now.Count; i++)
                {
                    var m = Mainload.Member_now[i];
                    // The Count > 30 check ensures 行[30] exists. Indexes 33 and above are not
                    // checked. Because 全属性满 swallows its own errors, 数 counts every row that
                    // passes this check.
                    if (m == null || m.Count <= 30) continue;
                    try { 全属性满(m); 数++; } catch { }
                }
            }
            catch { }
            try { 日志?.LogDebug("读档自动全满：已拉满 " + 数 + " 位家族成员"); } catch { }
        }

        // 把所有世家的关系设为 100，返回改动了几家
        internal static int 拉满世家关系(bool 显示提示)
        {
            int 改 = 0;
            try
            {
                if (Mainload.ShiJia_Now != null)
                {
                    for (int i = 0; i < Mainload.ShiJia_Now.Count; i++)
                    {
                        try
                        {
                            // Column 3 holds the relation value. Only rows not already at "100"
                            // are counted, so a second run returns 0.
                            if (Mainload.ShiJia_Now[i][3] != "100") { Mainload.ShiJia_Now[i][3] = "100"; 改++; }
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return 改;
        }

        // ---- 倍率设置：封地串 "封地=倍率;…"，城市串 "城=人口倍率:民怨倍率;…" ----
        private void 载入倍率设置()
        {
            // All multipliers are reset to 1 first, so an entry removed from the config string
            // reverts on reload.
            for (int i = 0; i < 人口增长倍率.Length; i++) { 人口增长倍率[i] = 1f; 民怨增长倍率[i] = 1f; }
            for (int i = 0; i < 封地人口倍率.Length; i++) 封地人口倍率[i] = 1f;
            try
            {
                string 封串 = 配置_封地人口倍率串 == null ? "" : 配置_封地人口倍率串.Value;
                if (!string.IsNullOrEmpty(封串))
                {
                    foreach (string 项 in 封串.Split(';'))
                    {
                        string[] kv = 项.Split('=');
                        if (kv.Length != 2) continue;
                        int 号; float 倍;
                        // "3=1.5;7=2" sets fief 3 to 1.5 and fief 7 to 2. Ids out of range and
                        // values that are not positive are skipped.
                        if (int.TryParse(kv[0], out 号) && 号 >= 0 && 号 < 封地人口倍率.Length && float.TryParse(kv[1], out 倍) && 倍 > 0f) 封地人口倍率[号] = 倍;
                    }
                }
                string 城串 = 配置_城市倍率串 == null ? "" : 配置_城市倍率串.Value;
                if (!string.IsNullOrEmpty(城串))
                {
                    foreach (string 项 in 城串.Split(';'))
                    {
                        string[] kv = 项.Split('=');
                        if (kv.Length != 2) continue;
                        int 城; float 人, 怨 = 1f;
                        string[] 值 = kv[1].Split(':');
                        if (!int.TryParse(kv[0], out 城) || 城 < 0 || 城 >= 人口增长倍率.Length) continue;
                        if (!float.TryParse(值[0], out 人) || 人 <= 0f) continue;
                        // "2=1.5:0.8" sets city 2 to growth 1.5 and unrest 0.8. With "2=1.5" or a
                        // bad unrest value, a failed TryParse leaves 0, which the next line turns
                        // into 1.
                        if (值.Length > 1) float.TryParse(值[1], out 怨);
                        if (怨 <= 0f) 怨 = 1f;
                        人口增长倍率[城] = 人;
                        民怨增长倍率[城] = 怨;
                    }
                }
            }
            catch { }
        }
        private void 保存倍率设置()
        {
            try
            {
                var 封项 = new List<string>();
                for (int i = 0; i < 封地人口倍率.Length; i++)
                    if (封地人口倍率[i] > 0f && 封地人口倍率[i] != 1f) 封项.Add(i + "=" + 封地人口倍率[i].ToString("0.##"));
                if (配置_封地人口倍率串 != null) 配置_封地人口倍率串.Value = string.Join(";", 封项.ToArray());
                var 城项 = new List<string>();
                for (int i = 0; i < 人口增长倍率.Length; i++)
                    if ((人口增长倍率[i] > 0f && 人口增长倍率[i] != 1f) || (民怨增长倍率[i] > 0f && 民怨增长倍率[i] != 1f))
                        城项.Add(i + "=" + 人口增长倍率[i].ToString("0.##") + ":" + 民怨增长倍率[i].ToString("0.##"));
                if (配置_城市倍率串 != null) 配置_城市倍率串.Value = string.Join(";", 城项.ToArray());
                // Writes the BepInEx config file now, instead of waiting for it to be saved later.
                Config.Save();
            }
            catch { }
        }

        // ---- 属性页-家族属性：和世家的关系满 ----
        private void 绘制家族页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "家族属性", 标题样式);
            int 总 = 0, 满 = 0;
            try
            {
                if (Mainload.ShiJia_Now != null)
                {
                    总 = Mainload.ShiJia_Now.Count;
                    // A row without column 3 throws and stops the count. 总 keeps the full count
                    // while 满 stays partial.
                    for (int k = 0; k < 总; k++) if (Mainload.ShiJia_Now[k][3] == "100") 满++;
                }
            }
            catch { }
            GUI.Label(new Rect(x, y + 44f, w, 26f), "世家：" + 总 + " 家，与您关系已满 100% 的 " + 满 + " 家", 正文样式);
            if (GUI.Button(new Rect(x, y + 84f, 300f, 38f), "现在全部拉满一次", 按钮样式))
            {
                int 改 = 拉满世家关系(true);
                提示文字 = "已把 " + 改 + " 个世家的关系设为 100%";
                提示倒计时 = 300;
            }
            GUI.Label(new Rect(x, y + 138f, w, 26f), "把每个世家的「与您关系」直接设成 100%。加载存档时自动跑一次，中途新出现世家就再点一次。", 提示样式);
            GUI.Label(new Rect(x, y + 168f, w, 26f), "关系拉满后对方更容易帮忙、联姻、借兵。", 提示样式);
            if (提示倒计时 > 0) GUI.Label(new Rect(x, y + 198f, w, 26f), 提示文字, 提示样式);
        }

        // 从插件dll里读出赞助码图片（连 dll 一起给玩家，不用再单独拷图片）
        private static Texture2D 读内嵌图片(string 资源名)
        {
            try
            {
                // The resource name must match the name embedded in the plugin assembly exactly. A
                // missing resource gives a null stream and returns null.
                using (var 流 = typeof(ZongCaiDan).Assembly.GetManifestResourceStream(资源名))
                {
                    if (流 == null) return null;
                    byte[] 字节 = new byte[流.Length];
                    int 读 = 0;
                    // Stream.Read may return fewer bytes than asked, so it loops until the buffer
                    // is full or the stream ends.
                    while (读 < 字节.Length) { int k = 流.Read(字节, 读, 字节.Length - 读); if (k <= 0) break; 读 += k; }
                    // The 2x2 texture only holds a place. LoadImage replaces its size and pixels
                    // with the decoded image and returns false if decoding fails.
                    var tex = new Texture2D(2, 2);
                    if (tex.LoadImage(字节)) return tex;
                }
            }
            catch { }
            return null;
        }
        private static Texture2D 读图片文件(string 文件名)
        {
            try
            {
                // Tries the BepInEx plugin folder first, then a path built from the game data
                // folder. The first file that exists and decodes is returned.
                string[] 路径们 = new string[] {
                    Path.Combine(Paths.PluginPath, 文件名),
                    Path.Combine(Application.dataPath, "..", "BepInEx", "plugins", 文件名) };
                for (int i = 0; i < 路径们.Length; i++)
                {
                    try
                    {
                        if (!File.Exists(路径们[i])) continue;
                        var tex = new Texture2D(2, 2);
                        if (tex.LoadImage(File.ReadAllBytes(路径们[i]))) return tex;
                    }
                    catch { }
                }
            }
            catch { }
            return null;
        }

        // ---- 赞助页：支付宝/微信二维码（图片跟插件放一起，名字要一样）----
        private void 绘制赞助页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "赞助作者", 标题样式);
            GUI.Label(new Rect(x, y + 46f, w, 26f), "喜欢这个模组的话可以请作者喝杯茶，谢谢支持！", 正文样式);
            // 图片随dll内嵌；找不到再试旁边的文件
            if (支付宝码 == null) 支付宝码 = 读内嵌图片("sponsor_alipay.png");
            if (支付宝码 == null) 支付宝码 = 读图片文件("赞助码_支付宝.png");
            if (微信码 == null) 微信码 = 读内嵌图片("sponsor_wechat.png");
            if (微信码 == null) 微信码 = 读图片文件("赞助码_微信.png");
            // Square size for each code, kept between 120 and 260. For example, w = 500 gives
            // (500-60)/2 = 220, and w = 200 gives 70, raised to 120.
            float 边 = Mathf.Clamp((w - 60f) / 2f, 120f, 260f);
            if (支付宝码 != null)
            {
                GUI.Label(new Rect(x, y + 86f, 边, 26f), "支付宝", 副标题样式);
                GUI.DrawTexture(new Rect(x, y + 116f, 边, 边), 支付宝码, ScaleMode.ScaleToFit);
            }
            else GUI.Label(new Rect(x, y + 86f, 边, 26f), "支付宝码没找到（BepInEx/plugins/赞助码_支付宝.png）", 提示样式);
            if (微信码 != null)
            {
                // The second column starts one square width plus a 40-pixel gap to the right of
                // the first.
                GUI.Label(new Rect(x + 边 + 40f, y + 86f, 边, 26f), "微信", 副标题样式);
                GUI.DrawTexture(new Rect(x + 边 + 40f, y + 116f, 边, 边), 微信码, ScaleMode.ScaleToFit);
            }
            else GUI.Label(new Rect(x + 边 + 40f, y + 86f, 边, 26f), "微信码没找到（BepInEx/plugins/赞助码_微信.png）", 提示样式);
            // The closing line sits 14 pixels below the squares, so it follows the square size.
            GUI.Label(new Rect(x, y + 116f + 边 + 14f, w, 26f), "扫码支持一下，谢谢！", 提示样式);
        }
    }
}
