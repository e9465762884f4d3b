/*
 * Automates several routine steps by writing directly into the shared Mainload lists. A coroutine
 * handles the newborn panel: it finds the child's row in Mainload.Member_now and writes columns
 * 19, 38 and 29 of that row. It may call 自动选先生, then fill a name and press confirm through private
 * panel methods found by reflection. An IMGUI page picks window mode, resolution, menu opacity and
 * menu size, saving them to config entries and copying resolution and mode into the game's own
 * settings. Two passes upgrade buildings in a manor scene ("M|n") or farm scene ("Z|a|b") while
 * coins last, up to a per-kind cap; the manor pass also adjusts allowance and staffing columns
 * against counters in Mainload.Fudi_now.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
        /// <summary>
        /// Runs as a coroutine over the newborn panel, waiting on unscaled real time so a zero
        /// timeScale does not stall it. Each stage has its own try block, so a failure in one stage
        /// is logged and the later stages still run.
        /// </summary>
        internal IEnumerator 新生儿自动流程(Event_1_PanelA 面板)
        {
            // 先等几帧，让原版那堆初始化跑完
            yield return new WaitForSecondsRealtime(0.5f);

            // -1 means not found; the range check below then skips both the setup and the teacher
            // choice.
            int 宝宝 = -1;
            try
            {
                // Reads memberIndex_Child whether it is public or private; a missing field or a
                // non-int value leaves 宝宝 at -1, which triggers the fallback search.
                var f = typeof(Event_1_PanelA).GetField("memberIndex_Child", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { object v = f.GetValue(面板); if (v is int) 宝宝 = (int)v; }
                // 万一反射没取到（游戏换了字段名），退一步按 Event_now[0][1] 这个成员 ID 去 Member_now 里找下标
                // Member_now 第 0 列存的是成员 ID
                if ((宝宝 < 0 || 宝宝 >= Mainload.Member_now.Count) && Mainload.Event_now != null && Mainload.Event_now.Count > 0)
                {
                    // Takes the text before the first '|' in column 1 of the first event row, e.g.
                    // "57|x" gives "57". A short row throws into the empty catch and 宝宝 keeps its
                    // old value.
                    string 宝宝ID = Mainload.Event_now[0][1].Split(new char[] { '|' })[0];
                    // Linear scan in which the first row whose column 0 matches wins.
                    for (int i = 0; i < Mainload.Member_now.Count; i++)
                        if (Mainload.Member_now[i][0] == 宝宝ID) { 宝宝 = i; break; }
                }
            }
            catch { }

            // Without a valid index no setup happens, but the coroutine still goes on to naming
            // and confirming when full auto is on.
            if (宝宝 >= 0 && 宝宝 < Mainload.Member_now.Count)
            {
                try { 自动配置新生儿(宝宝); }
                catch (Exception e) { 日志.LogWarning("新生儿自动配置失败：" + e.Message); }
                // The teacher step only runs when 培养偏好 is above zero. It has its own try, so its
                // failure is logged separately and does not touch the newborn columns already
                // written.
                try { if (培养偏好 > 0) 自动选先生(); }
                catch (Exception e) { 日志.LogWarning("新生儿自动配先生失败：" + e.Message); }
            }

            // 「新生儿全自动」关掉时只做上面的安排，名字和确认留给玩家
            if (配置_新生儿全自动 != null && !配置_新生儿全自动.Value) yield break;

            // Gives the panel time to settle. Unity's == null is also true for a destroyed panel,
            // so a closed or hidden panel ends the coroutine before naming or confirming.
            yield return new WaitForSecondsRealtime(0.7f);
            if (面板 == null || !面板.gameObject.activeInHierarchy) yield break;

            // 1) 没名字就用系统自己的随机取名填一个（RandBT）
            try
            {
                // A missing childName field counts as no name, and so does the literal text
                // "null"; either case invokes RandBT to fill one.
                Type t = typeof(Event_1_PanelA);
                FieldInfo 名字字段 = t.GetField("childName", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                string 名字 = 名字字段 == null ? null : 名字字段.GetValue(面板) as string;
                if (string.IsNullOrEmpty(名字) || 名字 == "null")
                {
                    MethodInfo rand = t.GetMethod("RandBT", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (rand != null) rand.Invoke(面板, null);
                }
            }
            catch (Exception e) { 日志.LogWarning("新生儿随机取名失败：" + e.Message); }

            // 2) 等一帧再点确认（SureBT）
            yield return null;

            try
            {
                // If SureBT cannot be found, nothing is invoked and neither the debug log nor the
                // hint appears.
                MethodInfo sure = typeof(Event_1_PanelA).GetMethod("SureBT", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (sure != null)
                {
                    sure.Invoke(面板, null);
                    日志.LogDebug("新生儿已自动确认（成员索引 " + 宝宝 + "）");
                    提示文字 = "新生儿已自动安排并确认";
                    // The same countdown value of 300 is used by every hint in this class.
                    提示倒计时 = 300;
                }
            }
            catch (Exception e) { 日志.LogWarning("新生儿自动确认失败：" + e.Message); }
        }

        /// <summary>
        /// Edits the member's row in place. Each of the three parts has its own switch and its own
        /// empty catch, so a malformed column skips only that part. An index outside Member_now
        /// throws out to the caller.
        /// </summary>
        internal static void 自动配置新生儿(int 索引)
        {
            List<string> p = Mainload.Member_now[索引];
            if (p == null) return;

            if (新生借阅)
            {
                try
                {
                    // P19：藏书阁借阅情况，第一段的第 0 格置 1
                    string[] a = p[19].Split(new char[] { '~' });
                    // Column 19 holds '~'-separated groups of '@'-separated cells, and only cell 0
                    // of group 0 changes; e.g. "0@5~2@3" becomes "1@5~2@3".
                    string[] b = a[0].Split(new char[] { '@' });
                    b[0] = "1";
                    a[0] = string.Join("@", b);
                    p[19] = string.Join("~", a);
                }
                catch { }
            }

            if (新生副食)
            {
                try
                {
                    // P38：副食 —— 全选
                    if (Mainload.PropIDFuFood != null && Mainload.PropIDFuFood.Count > 0)
                    {
                        // Overwrites column 38 with every ID in PropIDFuFood joined by '|', e.g.
                        // IDs 3, 7 and 9 give "3|7|9". A null or empty list leaves the column
                        // unchanged.
                        string[] c = new string[Mainload.PropIDFuFood.Count];
                        for (int i = 0; i < Mainload.PropIDFuFood.Count; i++) c[i] = Mainload.PropIDFuFood[i].ToString();
                        p[38] = string.Join("|", c);
                    }
                }
                catch { }
            }

            if (新生装备)
            {
                try { 自动穿装备(索引); }
                catch { }
            }

            // Logged whenever the method gets this far, whether or not any switch was on or any
            // part succeeded.
            日志?.LogDebug("新生儿已自动配置：藏书阁借阅、副食全选、装备填充");
        }

        // 给 P29 里空着（字面量 "null"）的三个装备槽，各从背包挑一件属性和最高的装备穿上：
        // 把装备属性加到成员身上、库存减一，最后把三项数值钳回 ±100。
        internal static void 自动穿装备(int 索引)
        {
            List<string> p = Mainload.Member_now[索引];
            if (p == null) return;

            // A value with fewer than three '|' fields is replaced by three empty slots. Any
            // fields past the third are kept and rejoined at the end.
            string[] eq = p[29].Split(new char[] { '|' });
            if (eq.Length < 3) eq = new string[] { "null", "null", "null" };

            string 性别 = "0";
            // Field 4 of column 4 is read as 性别; a short row or any other failure leaves "0".
            try { 性别 = p[4].Split(new char[] { '|' })[4]; } catch { }
            // Slot 0 matches items whose AllPropdata column 1 is "13" and slot 2 matches "20".
            // Slot 1 matches "8" when 性别 is "1" and "7" otherwise.
            string[] 槽位 = new string[] { "13", (性别 == "1" ? "8" : "7"), "20" };

            for (int i = 0; i < 3; i++)
            {
                // Only slots holding exactly "null" are filled; occupied slots are never replaced.
                if (eq[i] != "null") continue;

                int best = -1, bestId = -1, bestScore = -1;
                for (int j = 0; j < Mainload.Prop_have.Count; j++)
                {
                    int pid;
                    // An inventory row is skipped when its ID does not parse, falls outside
                    // AllPropdata, has the wrong type, or has a count that is not a positive int.
                    if (!int.TryParse(Mainload.Prop_have[j][0], out pid)) continue;
                    if (pid < 0 || pid >= Mainload.AllPropdata.Count) continue;
                    if (Mainload.AllPropdata[pid][1] != 槽位[i]) continue;

                    int 数;
                    if (!int.TryParse(Mainload.Prop_have[j][1], out 数) || 数 <= 0) continue;

                    int 分;
                    try
                    {
                        string[] v = Mainload.AllPropdata[pid][2].Split(new char[] { '|' });
                        分 = 0;
                        // The score is the sum of the first eight '|' fields that parse as ints,
                        // with other fields adding nothing; e.g. "2|0|-1|3|x" scores 4.
                        for (int k = 0; k < v.Length && k < 8; k++) { int t; if (int.TryParse(v[k], out t)) 分 += t; }
                    }
                    catch { 分 = 0; }
                    // The strict comparison keeps the earliest row on a tie. Because bestScore
                    // starts at -1, an item scoring -1 or less is never chosen.
                    if (分 <= bestScore) continue;

                    best = j;
                    bestId = pid;
                    bestScore = 分;
                }
                // No usable item leaves this slot as "null" and moves on to the next slot.
                if (best < 0) continue;

                try
                {
                    string[] 装备属性 = Mainload.AllPropdata[bestId][2].Split(new char[] { '|' });
                    // This needs at least eight '|' fields in the item record, the last four numeric.
                    // Any other record throws here, before anything is added, the catch below
                    // swallows it, and the slot stays "null" with stock unchanged.
                    for (int k = 4; k < 8; k++) int.Parse(装备属性[k]);
                    // Attribute fields 0–3 go through FormulaData.YiBaiNumChange onto columns
                    // 7–10. Fields 4–6 are added as ints to columns 21, 11 and 20, and field 7 is
                    // added to field 7 of column 4 only when that field exists.
                    p[7] = FormulaData.YiBaiNumChange(p[7], 装备属性[0], true);
                    p[8] = FormulaData.YiBaiNumChange(p[8], 装备属性[1], true);
                    p[9] = FormulaData.YiBaiNumChange(p[9], 装备属性[2], true);
                    p[10] = FormulaData.YiBaiNumChange(p[10], 装备属性[3], true);
                    p[21] = (int.Parse(p[21]) + int.Parse(装备属性[4])).ToString();
                    p[11] = (int.Parse(p[11]) + int.Parse(装备属性[5])).ToString();
                    p[20] = (int.Parse(p[20]) + int.Parse(装备属性[6])).ToString();
                    string[] p4 = p[4].Split(new char[] { '|' });
                    if (p4.Length > 7) p4[7] = (int.Parse(p4[7]) + int.Parse(装备属性[7])).ToString();
                    p[4] = string.Join("|", p4);

                    // The slot records the item's AllPropdata index, not its inventory row.
                    eq[i] = bestId.ToString();

                    // Takes one from the chosen stack and removes the row when none remain. The
                    // next slot's scan runs over the updated list, so the same stack can supply
                    // several slots while it lasts.
                    int 余 = int.Parse(Mainload.Prop_have[best][1]) - 1;
                    if (余 > 0) Mainload.Prop_have[best][1] = 余.ToString();
                    else Mainload.Prop_have.RemoveAt(best);
                    // FamilyData[5] goes up by one for each item equipped.
                    Mainload.FamilyData[5] = (int.Parse(Mainload.FamilyData[5]) + 1).ToString();
                }
                catch { }
            }

            // Empty fields are written back as "null" so a later run treats them as free slots.
            for (int i = 0; i < 3; i++) if (string.IsNullOrEmpty(eq[i])) eq[i] = "null";
            p[29] = string.Join("|", eq);

            try
            {
                // Clamps columns 21, 11 and 20 to the range -100..100 once all slots are done;
                // e.g. 130 becomes "100". A non-numeric value skips the clamps that follow it.
                if (int.Parse(p[21]) > 100) p[21] = "100"; else if (int.Parse(p[21]) < -100) p[21] = "-100";
                if (int.Parse(p[11]) > 100) p[11] = "100"; else if (int.Parse(p[11]) < -100) p[11] = "-100";
                if (int.Parse(p[20]) > 100) p[20] = "100"; else if (int.Parse(p[20]) < -100) p[20] = "-100";
            }
            catch { }
        }

        // 读行里某列，读不到就当 "0"；写入时钳在上下限之间
        private static string 读城市(List<string> 行, int 列)
        {
            // Returns "0" for a null row, an out-of-range column or any exception; the text is
            // returned without parsing.
            try { if (行 != null && 列 >= 0 && 列 < 行.Count) return 行[列]; } catch { }
            return "0";
        }
        /// <summary>
        /// The lower bound is applied before the upper, so if 下限 is above 上限 the upper bound wins.
        /// E.g. 150 with bounds 0..100 writes "100"; a bad row or column writes nothing.
        /// </summary>
        private static void 写城市(List<string> 行, int 列, int 值, int 下限, int 上限)
        {
            try
            {
                if (行 == null || 列 < 0 || 列 >= 行.Count) return;
                if (值 < 下限) 值 = 下限;
                if (值 > 上限) 值 = 上限;
                行[列] = 值.ToString();
            }
            catch { }
        }

        // =================================================================
        //  画面设置（分辨率 · 窗口模式 · 菜单背景 · 菜单大小）
        // =================================================================
        private void 绘制画面页(float x, float y, float w, float h)
        {
            // Lays out the page top to bottom by advancing 当前y after each section, so changing one
            // section's height moves every section below it.
            GUI.Label(new Rect(x, y, w, 44), "画面设置", 标题样式);

            // Seeds the chosen size once from the current window, with a floor of 640×480, so the
            // Windowed button has a size before any preset is clicked.
            if (!分辨率已初始化)
            {
                选宽 = Mathf.Max(640, Screen.width);
                选高 = Mathf.Max(480, Screen.height);
                分辨率已初始化 = true;
            }

            GUI.Label(new Rect(x, y + 44, w, 30),
                "当前窗口：" + Screen.width + " × " + Screen.height
                + "\u3000\u3000模式：" + 当前模式名(), 正文样式);
            GUI.Label(new Rect(x, y + 76, w, 26),
                "显示器最大：" + Screen.currentResolution.width + " × " + Screen.currentResolution.height, 提示样式);

            float 当前y = y + 108;

            // --- 窗口模式 ---
            GUI.Label(new Rect(x, 当前y, w, 30), "窗口模式", 副标题样式);
            当前y += 32;
            // Both fullscreen buttons use the monitor's current resolution; only Windowed uses the
            // remembered 选宽 × 选高.
            if (GUI.Button(new Rect(x, 当前y, 150, 34), "独占全屏", 按钮样式))
            {
                应用分辨率(Screen.currentResolution.width, Screen.currentResolution.height, FullScreenMode.ExclusiveFullScreen);
            }
            if (GUI.Button(new Rect(x + 162, 当前y, 150, 34), "无边框全屏", 按钮样式))
            {
                应用分辨率(Screen.currentResolution.width, Screen.currentResolution.height, FullScreenMode.FullScreenWindow);
            }
            if (GUI.Button(new Rect(x + 324, 当前y, 150, 34), "窗口模式", 按钮样式))
            {
                应用分辨率(选宽, 选高, FullScreenMode.Windowed);
            }
            当前y += 54;

            // --- 分辨率 ---
            GUI.Label(new Rect(x, 当前y, w, 30), "分辨率（点一下立即应用，窗口模式不变）", 副标题样式);
            当前y += 34;
            // Twelve presets are drawn four per row. Index i goes to column i % 4 and row i / 4,
            // so i = 5 lands at (x + 162, 当前y + 44).
            int[][] 常用分辨率 = new int[][]
            {
                new int[] { 1024, 768 },
                new int[] { 1280, 720 },
                new int[] { 1280, 800 },
                new int[] { 1366, 768 },
                new int[] { 1440, 900 },
                new int[] { 1600, 900 },
                new int[] { 1680, 1050 },
                new int[] { 1920, 1080 },
                new int[] { 1920, 1200 },
                new int[] { 2560, 1080 },
                new int[] { 2560, 1440 },
                new int[] { 3840, 2160 },
            };
            for (int i = 0; i < 常用分辨率.Length; i++)
            {
                int 列 = i % 4;
                int 行 = i / 4;
                float bx = x + 列 * 162, by = 当前y + 行 * 44;
                string 标 = 常用分辨率[i][0] + " × " + 常用分辨率[i][1];
                if (GUI.Button(new Rect(bx, by, 150, 34), 标, 按钮样式))
                {
                    选宽 = 常用分辨率[i][0];
                    选高 = 常用分辨率[i][1];
                    // Resolution presets keep the current fullscreen mode and only change the
                    // size.
                    应用分辨率(选宽, 选高, Screen.fullScreenMode);
                }
            }
            // The advance is fixed at three rows, which matches the twelve presets; adding more
            // would overlap the next section.
            当前y += 3 * 44 + 10;

            if (GUI.Button(new Rect(x, 当前y, 300, 34), "桌面分辨率 " + Screen.currentResolution.width + " × " + Screen.currentResolution.height, 按钮样式))
            {
                选宽 = Screen.currentResolution.width;
                选高 = Screen.currentResolution.height;
                应用分辨率(选宽, 选高, Screen.fullScreenMode);
            }
            当前y += 44;

            // --- 菜单背景透明度 ---
            GUI.Label(new Rect(x, 当前y, 160, 30), "菜单背景透明度", 副标题样式);
            Rect 滑条区 = new Rect(x + 164, 当前y + 9, 240, 22);
            // 按钮区 spans the three percentage buttons drawn from x + 412 to x + 584.
            Rect 按钮区 = new Rect(x + 412, 当前y, 180, 30);
            禁止拖动区域.Add(滑条区);
            禁止拖动区域.Add(按钮区);
            float 新值 = GUI.HorizontalSlider(滑条区, 菜单背景透明, 0f, 1f);
            // Writes config only when the slider has really moved, not on every repaint. The
            // stored value is a rounded percentage, e.g. 0.456 becomes 46.
            if (Mathf.Abs(新值 - 菜单背景透明) > 0.001f)
            {
                菜单背景透明 = 新值;
                配置_菜单背景透明.Value = Mathf.Round(菜单背景透明 * 100f);
            }
            // Each preset sets both the in-memory fraction and the stored percentage so the two
            // stay in step.
            if (GUI.Button(new Rect(x + 412, 当前y, 56, 30), "100%", 小按钮样式)) { 菜单背景透明 = 1f; 配置_菜单背景透明.Value = 100f; }
            if (GUI.Button(new Rect(x + 470, 当前y, 56, 30), "80%", 小按钮样式)) { 菜单背景透明 = 0.8f; 配置_菜单背景透明.Value = 80f; }
            if (GUI.Button(new Rect(x + 528, 当前y, 56, 30), "60%", 小按钮样式)) { 菜单背景透明 = 0.6f; 配置_菜单背景透明.Value = 60f; }
            GUI.Label(new Rect(x + 590, 当前y, 62, 30), Mathf.RoundToInt(菜单背景透明 * 100f) + "%", 正文样式);
            当前y += 44;

            // --- 本菜单大小 ---
            GUI.Label(new Rect(x, 当前y, 400, 30), "本菜单大小（点一下立即生效）", 副标题样式);
            当前y += 36;
            int[][] 常用窗体 = new int[][]
            {
                new int[] { 900, 840 }, new int[] { 1000, 800 }, new int[] { 1200, 900 },
                new int[] { 1280, 960 }, new int[] { 1400, 1000 }, new int[] { 1600, 1200 },
            };
            for (int i = 0; i < 常用窗体.Length; i++)
            {
                float bx = x + (i % 3) * 200, by = 当前y + (i / 3) * 40;
                // A preset is highlighted when the menu size matches it to within one pixel in
                // each direction.
                bool 当前 = Mathf.Abs(菜单宽 - 常用窗体[i][0]) < 1f && Mathf.Abs(菜单高 - 常用窗体[i][1]) < 1f;
                if (GUI.Button(new Rect(bx, by, 190, 34), 常用窗体[i][0] + " × " + 常用窗体[i][1], 当前 ? 选中按钮样式 : 按钮样式))
                {
                    菜单宽 = 常用窗体[i][0];
                    菜单高 = 常用窗体[i][1];
                    配置_菜单宽.Value = 菜单宽;
                    配置_菜单高.Value = 菜单高;
                    // Keeps the typed-size fields in step as whole-number text, e.g. 1200 becomes
                    // "1200". 窗口位置已设置 is cleared after the size change.
                    菜单宽输入 = 菜单宽.ToString("f0");
                    菜单高输入 = 菜单高.ToString("f0");
                    窗口位置已设置 = false;
                    提示文字 = "菜单大小已设为 " + 常用窗体[i][0] + " × " + 常用窗体[i][1];
                    提示倒计时 = 300;
                }
            }
            当前y += 2 * 40 + 8;

            GUI.Label(new Rect(x, 当前y, w, 26), "提示：无边框全屏切屏不闪；窗口模式可以自己拉大小。游戏设置里的分辨率列表也加了这些选项。", 提示样式);
            if (提示倒计时 > 0)
            {
                GUI.Label(new Rect(x, 当前y + 30, w, 26), 提示文字, 提示样式);
            }
        }

        /// <summary>
        /// Applies the mode first, then remembers the size and mirrors it into game settings. If
        /// SetResolution throws, 选宽 and 选高 are left as they were and the hint shows the error.
        /// </summary>
        private void 应用分辨率(int 宽, int 高, FullScreenMode 模式)
        {
            try
            {
                Screen.SetResolution(宽, 高, 模式);
                选宽 = 宽; 选高 = 高;
                记录到游戏设置(宽, 高, 模式);
                提示文字 = "已切换到 " + 宽 + " × " + 高 + "（" + 模式中文名(模式) + "）";
                提示倒计时 = 300;
            }
            catch (Exception e)
            {
                提示文字 = "切换失败：" + e.Message;
                提示倒计时 = 300;
            }
        }

        private static string 当前模式名()
        {
            return 模式中文名(Screen.fullScreenMode);
        }
        /// <summary>
        /// Windowed falls through to the default label along with any other value.
        /// </summary>
        private static string 模式中文名(FullScreenMode 模式)
        {
            switch (模式)
            {
                case FullScreenMode.ExclusiveFullScreen: return "独占全屏";
                case FullScreenMode.FullScreenWindow: return "无边框全屏";
                case FullScreenMode.MaximizedWindow: return "最大化窗口";
                default: return "窗口";
            }
        }

        // 切分辨率时记一份游戏设置，不然游戏退出/重启自己那套设置会把窗口打回去。
        private static void 记录到游戏设置(int 宽, int 高, FullScreenMode 模式)
        {
            // Stores the index of the first AllFenBData entry whose width and height match. With
            // no match, SetData[2] keeps its old value, while SetData[3] is always written: 0 for
            // windowed or maximized, 1 for either fullscreen mode.
            try
            {
                if (Mainload.AllFenBData != null)
                {
                    for (int i = 0; i < Mainload.AllFenBData.Count; i++)
                    {
                        if (Mainload.AllFenBData[i] != null && Mainload.AllFenBData[i].Count >= 2
                            && Mainload.AllFenBData[i][0] == 宽 && Mainload.AllFenBData[i][1] == 高)
                        {
                            Mainload.SetData[2] = i;
                            break;
                        }
                    }
                }
                Mainload.SetData[3] = (模式 == FullScreenMode.Windowed || 模式 == FullScreenMode.MaximizedWindow) ? 0 : 1;
                SaveData.SaveSetData();
            }
            catch (Exception e)
            {
                日志.LogWarning("同步游戏设置失败：" + e.Message);
            }
        }

        /// <summary>
        /// Runs only when SceneID is "M|n" with n a non-negative int; e.g. "M|3" gives scene 3 and
        /// anything else returns silently. If Fudi_now has no row n, the loop is skipped but a
        /// result of zeros can still be shown.
        /// </summary>
        private void 执行自动伺候(bool 显示结果)
        {
            int sceneNo;
            try
            {
                if (Mainload.AllBuilddata == null) return;
                string sid = Mainload.SceneID;
                if (string.IsNullOrEmpty(sid)) return;
                string[] s = sid.Split(new char[] { '|' });
                if (s.Length < 2 || s[0] != "M") return;
                if (!int.TryParse(s[1], out sceneNo) || sceneNo < 0) return;
            }
            catch { return; }

            bool validScene = false;
            try { validScene = Mainload.Fudi_now != null && sceneNo < Mainload.Fudi_now.Count; } catch { }
            int done = 0, fenpuDone = 0, monthlyDone = 0;
            // Limit caps total upgrades across all buildings in one pass, while 保险 caps the steps
            // for each building at 100.
            int Limit = 9999;

            var 列表 = Mainload.BuildInto_m;
            if (validScene && 列表 != null)
            for (int i = 0; i < 列表.Count; i++)
            {
                try
                {
                    List<string> r = 列表[i];
                    // A row needs eight columns, a building index inside AllBuilddata, and a
                    // non-negative int in column 6; that column only gates the row.
                    if (r == null || r.Count < 8) continue;
                    int d;
                    if (!int.TryParse(r[1], out d)) continue;
                    if (d < 0 || d >= Mainload.AllBuilddata.Count) continue;

                    // Column 5 of the building data gives the kind. "8" and "10" get staffing, and
                    // 该建筑最高级 maps the kind to its level cap.
                    string 类 = Mainload.AllBuilddata[d][5];
                    bool 是住宅 = 类 == "8";
                    bool 是普房 = 类 == "10";

                    int 等;
                    if (!int.TryParse(r[6], out 等) || 等 < 0) continue;

                    int 今等 = 取整(r[2]);
                    int 上限 = 该建筑最高级(类);

                    if (自动升满)
                    {
                        int 保险 = 0;
                        // Each step prices the current level, stops on a negative cost or too few
                        // coins, and pays before raising the level. E.g. at level 3 with cap 5 and
                        // coins for one step, it pays UpBuildCost(d, 3), writes "4", then stops.
                        while (今等 < 上限 && 保险++ < 100 && done < Limit)
                        {
                            int 费;
                            try { 费 = FormulaData.UpBuildCost(d, 今等); } catch { break; }
                            if (费 < 0) break;
                            if (FormulaData.GetCoinsNum() < 费) break;
                            FormulaData.ChangeCoins(-费);
                            今等++;
                            r[2] = 今等.ToString();
                            try { FormulaData.BuildM_AddData(sceneNo, i, 2, true, false); } catch { }
                            done++;
                        }
                    }

                    if (自动月例 && 是住宅)
                    {
                        // Residences below 5 in column 4 are raised to "5" and 更新成员月例 is called
                        // with column 0; values of 5 or more are left alone.
                        if (取整(r[4]) < 5)
                        {
                            r[4] = "5";
                            更新成员月例(r[0], "5");
                            monthlyDone++;
                        }
                    }

                    if (自动配仆)
                    {
                        int 现员 = 取整(r[3]);
                        int 理应 = 0;
                        try
                        {
                            // An exception here skips only the staffing part of this row; its
                            // upgrades and column 4 change already stand.
                            理应 = 是住宅 ? FormulaData.PuNumForZhuZhai(i)
                                 : 是普房 ? FormulaData.PuNum_PuFang(d, 今等)
                                 : 0;
                        }
                        catch { continue; }
                        if ((是住宅 || 是普房) && 理应 > 0)
                        {
                            // A zero or negative 差 leads to 补 ≤ 0, and then nothing is written.
                            int 差 = 理应 - 现员;
                            int 补 = 0;
                            int 已住户 = 取整(Mainload.Fudi_now[sceneNo][2]);
                            int 已补 = 取整(Mainload.Fudi_now[sceneNo][4]);
                            if (是住宅)
                            {
                                // For a residence, 补 is limited by Fudi_now column 2 minus column
                                // 4. E.g. 10 and 7 with 差 = 5 gives 补 = 3, adds 3 to r[3] and sets
                                // column 4 to 10.
                                int 还缺 = Mathf.Max(0, 已住户 - 已补);
                                补 = Mathf.Min(差, 还缺);
                                if (补 > 0)
                                {
                                    r[3] = (现员 + 补).ToString();
                                    Mainload.Fudi_now[sceneNo][4] = (已补 + 补).ToString();
                                }
                            }
                            else
                            {
                                int 可住 = 0;
                                // FamilyData[2] divided by 5 is rounded up and then multiplied by
                                // 200, so 12 gives 3 × 200 = 600. A parse failure leaves 0 and no
                                // staff is added.
                                try { 可住 = Mathf.CeilToInt(float.Parse(Mainload.FamilyData[2]) / 5f) * 200; } catch { }
                                int 空闲 = 取整(Mainload.Fudi_now[sceneNo][3]);
                                if (可住 > 已住户 && 空闲 > 0)
                                {
                                    // 补 is the smallest of the shortfall, the room left under 可住,
                                    // and column 3. E.g. 差 4, 可住 600, column 2 at 598 and column 3
                                    // at 10 give 2.
                                    补 = Mathf.Min(差, Mathf.Min(可住 - 已住户, 空闲));
                                    if (补 > 0)
                                    {
                                        r[3] = (现员 + 补).ToString();
                                        Mainload.Fudi_now[sceneNo][2] = (已住户 + 补).ToString();
                                        Mainload.Fudi_now[sceneNo][3] = (空闲 - 补).ToString();
                                        Mainload.Fudi_now[sceneNo][4] = (已补 + 补).ToString();
                                        try
                                        {
                                            // PLNQCanShowNow grows by the same amount but never
                                            // goes above MemberQShowNum[0].
                                            Mainload.PLNQCanShowNow += 补;
                                            if (Mainload.PLNQCanShowNow >= Mainload.MemberQShowNum[0]) Mainload.PLNQCanShowNow = Mainload.MemberQShowNum[0];
                                        }
                                        catch { }
                                    }
                                }
                            }
                            // Only positive additions are counted in the summary.
                            fenpuDone += Mathf.Max(0, 补);
                        }
                    }
                }
                catch { }
            }

            // Without 显示结果 the pass runs with no hint and no log.
            if (显示结果)
            {
                提示文字 = "执行完成：升级 " + done + " 级，分配仆人 " + fenpuDone + "，月例 " + monthlyDone + " 间";
                提示倒计时 = 300;
                日志.LogDebug("手动执行：场景=" + sceneNo + "，府邸有效=" + validScene + "，建筑行=" + (Mainload.BuildInto_m == null ? 0 : Mainload.BuildInto_m.Count) + "，升级=" + done);
            }
        }

        // 农庄场景（SceneID 形如 Z|甲|乙）里把建筑在铜钱够用时逐级升到上限
        private void 执行农场自动升级(bool 显示结果)
        {
            // Needs SceneID "Z|a|b" with both parts parsing as ints. A single try covers every
            // row, so one exception ends the whole pass, and unlike the manor pass there is no
            // overall upgrade limit.
            int 庄甲, 庄乙;
            try
            {
                string[] s = (Mainload.SceneID ?? "").Split(new char[] { '|' });
                if (s.Length < 3 || s[0] != "Z") return;
                庄甲 = int.Parse(s[1]);
                庄乙 = int.Parse(s[2]);
            }
            catch { return; }
            if (Mainload.BuildInto_z == null || Mainload.AllBuilddata == null) return;

            int done = 0;
            try
            {
                for (int i = 0; i < Mainload.BuildInto_z.Count; i++)
                {
                    List<string> r = Mainload.BuildInto_z[i];
                    // Only columns 1 and 2 are read here, so rows need just three columns.
                    if (r == null || r.Count < 3) continue;
                    int d;
                    if (!int.TryParse(r[1], out d)) continue;
                    if (d < 0 || d >= Mainload.AllBuilddata.Count) continue;
                    int 今等;
                    if (!int.TryParse(r[2], out 今等)) continue;

                    string 类 = Mainload.AllBuilddata[d][5];
                    int 上限 = 该建筑最高级(类);
                    int 保险 = 0;
                    while (今等 < 上限 && 保险++ < 100)
                    {
                        int 费;
                        try { 费 = FormulaData.UpBuildCost(d, 今等); } catch { break; }
                        if (费 < 0) break;
                        if (FormulaData.GetCoinsNum() < 费) break;
                        FormulaData.ChangeCoins(-费);
                        今等++;
                        r[2] = 今等.ToString();
                        try { FormulaData.BuildZ_AddData(庄甲, 庄乙, i, 2, true, false); } catch { }
                        done++;
                    }
                }
            }
            catch (Exception e)
            {
                日志.LogWarning("农场自动升级出错：" + e.Message);
            }

            if (显示结果)
            {
                提示文字 = "农场升级完成：升了 " + done + " 级";
                提示倒计时 = 300;
                日志.LogDebug("农场自动升级：农庄=" + 庄甲 + "|" + 庄乙 + "，升级=" + done);
            }
        }

        /// <summary>
        /// Kinds "7", "6", "11" and "33" read LvMax from a panel type, falling back to 20, 5, 5 and
        /// 5 when that fails. Every other kind uses Mainload.BuildLvMax.
        /// </summary>
        private static int 该建筑最高级(string 类)
        {
            if (类 == "7") return 读面板等级上限("H_KuFangM_PanelA", 20);
            else if (类 == "6") return 读面板等级上限("H_HorseRoom_PanelA", 5);
            else if (类 == "11") return 读面板等级上限("H_AnimalRoom_PanelA", 5);
            else if (类 == "33") return 读面板等级上限("H_NongRoom_PanelA", 5);
            else return Mainload.BuildLvMax;
        }

        /// <summary>
        /// Takes the first loaded assembly that defines the type by its full name. It then returns
        /// the first positive int LvMax found on any loaded instance, including inactive ones, and
        /// uses 默认值 when no instance has one.
        /// </summary>
        private static int 读面板等级上限(string 类型名, int 默认值)
        {
            try
            {
                Type t = null;
                Assembly[] 全部 = AppDomain.CurrentDomain.GetAssemblies();
                for (int 第 = 0; 第 < 全部.Length; 第++)
                {
                    t = 全部[第].GetType(类型名, false);
                    if (t != null) break;
                }
                if (t == null) return 默认值;
                UnityEngine.Object[] 全面板 = Resources.FindObjectsOfTypeAll(t);
                if (全面板 == null) return 默认值;
                FieldInfo 等级上限字段 = t.GetField("LvMax", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                if (等级上限字段 == null) return 默认值;
                for (int i = 0; i < 全面板.Length; i++)
                {
                    MonoBehaviour 面板 = 全面板[i] as MonoBehaviour;
                    if (面板 == null) continue;
                    object v = 等级上限字段.GetValue(面板);
                    if (v is int && (int)v > 0) return (int)v;
                }
            }
            catch { }
            return 默认值;
        }

        /// <summary>文本 → 长整；读不出当 0，负数当 0，封顶 2×10^18</summary>
        internal static long 取长整(string 文本)
        {
            // A fractional value is cut toward zero by the cast, e.g. "12.9" gives 12. The 2×10^18
            // cap is below long.MaxValue, so the cast cannot overflow.
            decimal n;
            if (!decimal.TryParse((文本 ?? "").Trim(), out n)) return 0L;
            if (n < 0) n = 0;                       // 不接受负数
            if (n > 2000000000000000000m) n = 2000000000000000000m;
            return (long)n;
        }
    }
}
