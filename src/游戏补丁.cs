/*
 * Harmony patches on the game's settings, city, shop, housing, building-input and UI methods, each
 * written as a static class whose Prefix or Postfix Harmony finds by name. Most read toggles,
 * multipliers and formatters from ZongCaiDan and game state from Mainload, then write back through
 * __result, into the game's string data lists, or straight into UI Text components. A Prefix
 * returning false makes Harmony skip the original method, but Postfixes still run, so the two
 * GetShopLiRun patches stack: the recomputed revenue is then scaled by the fee-rate postfix. Most
 * bodies sit in try/catch so a failure leaves the game's own result in place.
 */
using System;
using System.Collections.Generic;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace CybeRix {
    /// <summary>
    /// 设置面板打开时按 Mainload.AllFenBData 重建分辨率下拉，并按 SetData[2] 恢复选中项。
    /// </summary>
    [HarmonyPatch(typeof(SetPanel), nameof(SetPanel.OnEnableShow))]
    static class 补丁_设置面板分辨率下拉 {
        /// <summary>setdata 里收着玩家上次选过的分辨率序号，所以清单一变就得把分辨率选项一起重建。</summary>
        static void Postfix(SetPanel __instance) {
            try {
                // The dropdown is reached by the path FenB/AllClass under the panel; any missing
                // node ends the patch and keeps the existing options.
                Transform 页 = __instance.transform.Find("FenB");
                if (页 == null) return;
                Transform 下拉节点 = 页.Find("AllClass");
                if (下拉节点 == null) return;
                Dropdown 下拉 = 下拉节点.GetComponent<Dropdown>();
                if (下拉 == null) return;

                var 全部 = Mainload.AllFenBData;
                if (全部 == null) return;

                var 选项 = new List<Dropdown.OptionData>();
                for (int i = 0; i < 全部.Count; i++) {
                    var 组 = 全部[i];
                    // Entries with fewer than two values are skipped, so option indexes can drift
                    // from AllFenBData indexes; the saved index below is checked against the
                    // option count, not the data count.
                    if (组 == null || 组.Count < 2) continue;
                    // An entry holding 1920 and 1080 becomes the label "1920 × 1080".
                    选项.Add(new Dropdown.OptionData(组[0] + " × " + 组[1]));
                }
                下拉.options = 选项;            // options 一赋值，Dropdown 自己会去 RefreshShownValue

                // 再按存档把选中项拉回去；越界就不动它
                var 存档 = Mainload.SetData;
                if (存档 != null && 存档.Count > 2) {
                    int 选中 = 存档[2];
                    // SetValueWithoutNotify selects without firing onValueChanged, so restoring
                    // does not trigger the panel's change handler; with 5 options a saved 3
                    // selects the fourth, a saved 7 is ignored.
                    if (选中 >= 0 && 选中 < 选项.Count) 下拉.SetValueWithoutNotify(选中);
                }
            } catch (Exception e) {
                // 重建失败就用原来的清单顶着
                if (ZongCaiDan.日志 != null)
                    ZongCaiDan.日志.LogWarning("重建分辨率下拉失败：" + e.Message);
            }
        }
    }

    /// <summary>
    /// ReadSetData 读存档前先从 FW/SetData.es3 里取出 "SetData" 第 3 项（分辨率序号），
    /// 读完后若该序号在 AllFenBData 范围内就写回 SetData[2]，免得被截断成默认值。
    /// </summary>
    [HarmonyPatch(typeof(SaveData), nameof(SaveData.ReadSetData))]
    static class 补丁_设置分辨率不被截断 {
        /// <summary>
        /// Harmony hands __state from this Prefix to the Postfix of the same call; -1 means nothing
        /// usable was read and the Postfix does nothing.
        /// </summary>
        static void Prefix(out int __state) {
            __state = -1;
            try {
                string 文件 = System.IO.Path.Combine(Application.persistentDataPath, "FW/SetData.es3");
                if (!System.IO.File.Exists(文件)) return;    // 没有存档 → 原版会写默认值，别插手
                string 全文 = System.IO.File.ReadAllText(文件);
                // The save file is scanned as plain text, not deserialized: find the "SetData"
                // key, then the first "value":[ after it, then the next ']'.
                int 段首 = 全文.IndexOf("\"SetData\"", StringComparison.Ordinal);
                if (段首 < 0) return;
                int 值首 = 全文.IndexOf("\"value\":[", 段首, StringComparison.Ordinal);
                if (值首 < 0) return;
                // 9 is the length of the literal "value":[ so 内首 lands on the first element; for
                // "value":[0,1,3,2] the slice is "0,1,3,2" and 项[2] is "3".
                int 内首 = 值首 + 9, 内尾 = 全文.IndexOf(']', 内首);
                if (内尾 < 0) return;
                string[] 项 = 全文.Substring(内首, 内尾 - 内首).Split(',');
                if (项.Length <= 2) return;                   // 没有分辨率项
                int 原始;
                // Whitespace and quotes are trimmed so both 3 and "3" parse; a non-numeric cell
                // leaves __state at -1.
                if (int.TryParse(项[2].Trim().Trim('"'), out 原始)) __state = 原始;   // 记下文件里那格本来写的值
            } catch { }
        }
        static void Postfix(int __state) {
            try {
                // Runs after ReadSetData has filled Mainload.SetData, so the raw file value
                // overrides whatever the original stored there.
                if (__state < 0 || Mainload.AllFenBData == null || Mainload.SetData == null) return;
                // With 8 resolutions a raw value of 6 is written back; with 5 it is left as the
                // original set it.
                if (__state >= Mainload.AllFenBData.Count) return;   // 指过头的原始值不动
                Mainload.SetData[2] = __state;                     // 复原
                if (ZongCaiDan.日志 != null)
                    ZongCaiDan.日志.LogDebug("恢复上次分辨率序号：" + __state);
            } catch { }
        }
    }

    /// <summary>
    /// 城市增长倍率：人口增量按该城倍率乘以所属封地倍率放大，民怨增量按该城倍率放大；
    /// 人口再按 FormulaData.CityRenNum_Max 钳到上限，民怨钳在 0~100。
    /// </summary>
    [HarmonyPatch(typeof(MainUpdate), "updateCityData_A")]
    static class 补丁_城市增长倍率 {
        /// <summary>
        /// State passes from Prefix to Postfix in static fields shared by all calls, so it is only
        /// meaningful for the Postfix that directly follows its Prefix; 有效 tells the Postfix
        /// whether the Prefix captured anything.
        /// </summary>
        private static bool 有效;
        private static int 城市, 原人口, 原民怨;
        private static float 城市封倍 = 1f;
        /// <summary>
        /// __4 is the fifth argument of updateCityData_A, used as the city index into CityData_now
        /// and both multiplier arrays.
        /// </summary>
        static void Prefix(int __4) {
            有效 = false;
            try {
                if (__4 < 0 || __4 >= Mainload.CityData_now.Count) return;
                int 封id = ZongCaiDan.城所属封地(__4);
                // Fief multipliers apply only for an id above 0 and inside the array; otherwise 1.
                float 封倍 = (封id > 0 && 封id < ZongCaiDan.封地人口倍率.Length) ? ZongCaiDan.封地人口倍率[封id] : 1f;
                if (ZongCaiDan.人口增长倍率[__4] == 1f && ZongCaiDan.民怨增长倍率[__4] == 1f && 封倍 == 1f) return;   // 都为 1 就省掉开销
                城市封倍 = 封倍;
                城市 = __4;
                // Values at slots 7 and 8 are captured before the original runs so the Postfix can
                // isolate the change it made.
                var 城数据 = Mainload.CityData_now[__4][0];
                原人口 = ZongCaiDan.取整(城数据[7]);
                原民怨 = ZongCaiDan.取整(城数据[8]);
                有效 = true;
            } catch { }
        }
        static void Postfix() {
            if (!有效) return;
            try {
                float 人口倍 = ZongCaiDan.人口增长倍率[城市] * 城市封倍;
                float 民怨倍 = ZongCaiDan.民怨增长倍率[城市];
                // A zero or negative multiplier is treated as 1.
                if (人口倍 <= 0f) 人口倍 = 1f;
                if (民怨倍 <= 0f) 民怨倍 = 1f;
                var 城数据 = Mainload.CityData_now[城市][0];
                if (人口倍 != 1f) {
                    int 记 = ZongCaiDan.取整(城数据[7]);
                    // Only the change made by the original is scaled: start 1000, original writes
                    // 1100, multiplier 2 gives 1000 + round(100 × 2) = 1200; a drop is scaled the
                    // same way.
                    int 新 = 原人口 + Mathf.RoundToInt((记 - 原人口) * 人口倍);
                    if (新 < 1) 新 = 1;
                    try {
                        // The cap uses slot 11 and slot 8 as they stand now, before the unrest
                        // block below rewrites slot 8; a failing or non-positive cap leaves the
                        // value uncapped.
                        int rmax = FormulaData.CityRenNum_Max(ZongCaiDan.取整(城数据[11]), ZongCaiDan.取整(城数据[8]));
                        if (rmax > 0 && 新 > rmax) 新 = rmax;   // 再钳一次，防越过上限
                    } catch { }
                    城数据[7] = 新.ToString();
                }
                if (民怨倍 != 1f) {
                    int 记 = ZongCaiDan.取整(城数据[8]);
                    // Start 40, original writes 45, multiplier 3 gives 40 + 15 = 55, then clamped
                    // to 0–100.
                    int 新 = 原民怨 + Mathf.RoundToInt((记 - 原民怨) * 民怨倍);
                    if (新 < 0) 新 = 0;
                    if (新 > 100) 新 = 100;
                    城数据[8] = 新.ToString();
                }
            } catch { }
        }
    }

    /// <summary>
    /// 建造后自动：建好 M/Z/C/H/L 类或 S 类建筑后，交给协程自动安排。
    /// </summary>
    [HarmonyPatch(typeof(FormulaData), "AddBuildNew")]
    static class 补丁_建造后自动 {
        /// <summary>
        /// Harmony binds ClassId by parameter name; the coroutine is started on ZongCaiDan.实例 so it
        /// outlives this call, with one flag per building group.
        /// </summary>
        static void Postfix(string ClassId) {
            try {
                if (ZongCaiDan.实例 == null) return;
                bool 要门客 = ClassId == "M" || ClassId == "Z" || ClassId == "C" || ClassId == "H" || ClassId == "L";
                bool 要灶火 = ClassId == "S";
                if (!要门客 && !要灶火) return;
                ZongCaiDan.实例.StartCoroutine(ZongCaiDan.实例.建造后自动(要门客, 要灶火));
            } catch { }
        }
    }

    /// <summary>
    /// 商铺营收费率：BuildInto_s[IndexB][6]=="-1" 的商铺，把 GetShopLiRun 的结果乘以费率并钳在 int 范围内。
    /// </summary>
    [HarmonyPatch(typeof(FormulaData), nameof(FormulaData.GetShopLiRun))]
    static class 补丁_商铺营收费率 {
        /// <summary>
        /// __1 is the second argument, IndexB; only entries whose slot 6 is "-1" are scaled.
        /// </summary>
        static void Postfix(int __1, ref int __result) {
            if (ZongCaiDan.商铺营收费率 == 1f) return;
            try {
                if (__1 < 0 || Mainload.BuildInto_s == null || __1 >= Mainload.BuildInto_s.Count) return;
                var s = Mainload.BuildInto_s[__1];
                if (s == null || s.Count <= 6 || s[6] != "-1") return;
                float 费 = ZongCaiDan.商铺营收费率; if (费 <= 0f) 费 = 1f;
                // Multiplying in double avoids int overflow: 2,000,000,000 × 1.5 = 3e9, clamped to
                // int.MaxValue.
                long 整 = (long)Math.Round(__result * (double)费);
                if (整 > int.MaxValue) 整 = int.MaxValue;
                if (整 < int.MinValue) 整 = int.MinValue;
                __result = (int)整;
            } catch { }
        }
    }

    /// <summary>
    /// 主界面顶栏：铜钱/金条改用 ZongCaiDan.大数显示 / 大数英文 显示，门客数与奴隶数照常显示。
    /// </summary>
    [HarmonyPatch(typeof(MainUI_RTopUI), "UpdateShow")]
    static class 补丁_顶栏大数显示 {
        /// <summary>
        /// Private Text fields are resolved once when the class loads; if a name is absent,
        /// GetValue throws inside the try, the labels stay as they were, and the original is still
        /// skipped.
        /// </summary>
        private static readonly System.Reflection.FieldInfo F_Coins = typeof(MainUI_RTopUI).GetField("_Coins", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        private static readonly System.Reflection.FieldInfo F_Golds = typeof(MainUI_RTopUI).GetField("_Golds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        private static readonly System.Reflection.FieldInfo F_Menke = typeof(MainUI_RTopUI).GetField("_Menke_Num", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        private static readonly System.Reflection.FieldInfo F_Nuli = typeof(MainUI_RTopUI).GetField("_Nuli_Num", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        static bool Prefix(MainUI_RTopUI __instance) {
            try {
                long 高 = 0L, 低 = 0L, 金 = 0L;
                long.TryParse(Mainload.CGNum[0], out 高);
                long.TryParse(Mainload.CGNum[2], out 低);
                long.TryParse(Mainload.CGNum[1], out 金);
                // Copper is split across two slots, slot 2 counting billions: slot 0 "500" and
                // slot 2 "3" give 3,000,000,500. An unparseable slot counts as 0 because TryParse
                // outputs 0 on failure.
                long 铜 = 高 + 低 * 1000000000L;
                // SetData[4] == 0 picks the Chinese formatter, any other value the English one;
                // the same switch is used throughout.
                bool 中 = Mainload.SetData[4] == 0;
                var c = F_Coins.GetValue(__instance) as Text; if (c != null) c.text = 中 ? ZongCaiDan.大数显示(铜) : ZongCaiDan.大数英文(铜);
                var g = F_Golds.GetValue(__instance) as Text; if (g != null) g.text = 中 ? ZongCaiDan.大数显示(金) : ZongCaiDan.大数英文(金);
                var k = F_Menke.GetValue(__instance) as Text; if (k != null) k.text = (Mainload.MenKe_Now == null ? 0 : Mainload.MenKe_Now.Count).ToString();
                var n = F_Nuli.GetValue(__instance) as Text; if (n != null) n.text = Mainload.NuLiNum.ToString();
            } catch { }
            // The return sits outside the try, so the original never runs, even after an
            // exception.
            return false;   // 原方法不再执行
        }
    }

    /// <summary>
    /// 数字单位链：FormulaData.NumShow 按 Mainload.SetData[4] 交给 ZongCaiDan.大数显示（中文）或 ZongCaiDan.大数英文（英文）；
    /// 出错时照原版。
    /// </summary>
    [HarmonyPatch(typeof(FormulaData), nameof(FormulaData.NumShow))]
    static class 补丁_数字单位链 {
        static bool Prefix(long num, ref string __result) {
            try {
                // On any exception the Prefix returns true and the original NumShow runs instead.
                __result = Mainload.SetData[4] == 0 ? ZongCaiDan.大数显示(num) : ZongCaiDan.大数英文(num);
                return false;
            } catch { return true; }
        }
    }

    /// <summary>
    /// 商铺营收重算：用 ZongCaiDan.商铺真营收 算出真值，钳到 int 范围后直接作为 GetShopLiRun 的结果。
    /// </summary>
    [HarmonyPatch(typeof(FormulaData), nameof(FormulaData.GetShopLiRun))]
    static class 补丁_营收大数重算 {
        static bool Prefix(int IndexA, int IndexB, ref int __result) {
            // NaN is the signal to fall back to the original; finite values are rounded and
            // clamped like the fee-rate postfix.
            double 真 = ZongCaiDan.商铺真营收(IndexA, IndexB);
            if (double.IsNaN(真)) return true;                     // 算不出就照原版
            long 整 = (long)Math.Round(真);
            if (整 > int.MaxValue) 整 = int.MaxValue;
            if (整 < int.MinValue) 整 = int.MinValue;
            __result = (int)整;
            return false;
        }
    }

    /// <summary>
    /// Text 文本大数兜底：赋给 Text 的值若是纯数字、长度 ≥6、绝对值 ≥10000，且节点名不含 "Num"，
    /// 就改写成大数显示（中文）或大数英文（英文）。
    /// </summary>
    [HarmonyPatch(typeof(Text), "text", MethodType.Setter)]
    static class 补丁_文本大数兜底 {
        /// <summary>
        /// This Postfix fires on every assignment to any Text, so the cheapest checks come first.
        /// Assigning __instance.text below re-enters this same Postfix with the formatted string.
        /// </summary>
        static void Postfix(Text __instance, string value) {
            try {
                if (value == null || value.Length < 6) return;                // 短串/空串直接跳过
                char 头 = value[0];
                if (头 != '-' && (头 < '0' || 头 > '9')) return;              // 不是数开头一律跳过
                // A minus sign is accepted only at position 0; every later character must be a
                // digit.
                for (int 位 = (头 == '-' ? 1 : 0); 位 < value.Length; 位++) if (value[位] < '0' || value[位] > '9') return;   // 任何非数都跳过
                try {
                    // The inner try keeps a failing name lookup from ending the patch; the match
                    // ignores case.
                    if (__instance.gameObject.name.IndexOf("Num", StringComparison.OrdinalIgnoreCase) >= 0) return;   // 名含 Num 的节点不动
                } catch { }
                long 值;
                // TryParse rejects digit strings beyond long range, e.g. twenty digits.
                if (!long.TryParse(value, out 值)) return;                    // 不是能解析成 long 的就跳过
                // "000123" passes the length and digit checks but parses to 123 and is left alone;
                // "-1234" is already cut by the length check.
                if (值 < 10000 && 值 > -10000) return;                        // 小于 10000 的显示不动
                __instance.text = Mainload.SetData[4] == 0
                    ? ZongCaiDan.大数显示(值)
                    : ZongCaiDan.大数英文(值);
            } catch { }
        }
    }

    /// <summary>
    /// 商铺面板营收：用 ZongCaiDan.商铺真营收 加上 BuildInto_s[..][9] 的值，封顶后填进 Coins/Num。
    /// </summary>
    [HarmonyPatch(typeof(ShopPanelA), "LiRunShow")]
    static class 补丁_商铺营收真值 {
        static void Postfix(ShopPanelA __instance) {
            try {
                // The private ShopStreetIndex is read through Traverse; the shop index comes from
                // Mainload.BuildIndex_click, the clicked building.
                int 商街序号 = Traverse.Create(__instance).Field("ShopStreetIndex").GetValue<int>();
                double 真 = ZongCaiDan.商铺真营收(商街序号, Mainload.BuildIndex_click);
                if (double.IsNaN(真)) return;
                double 额外营收 = 0d;
                // Slot 9 adds to the revenue; if it does not parse, TryParse leaves 0.
                double.TryParse(Mainload.BuildInto_s[Mainload.BuildIndex_click][9], out 额外营收);
                long 后 = ZongCaiDan.封顶长(真 + 额外营收);
                var c = __instance.transform.Find("Coins").Find("Num");
                // Text_UIA[778] is picked by the same language index, and its "@" placeholder
                // receives the formatted amount.
                var t = c.GetComponent<Text>(); if (t != null) t.text = AllText.Text_UIA[778][Mainload.SetData[4]].Replace("@", Mainload.SetData[4] == 0 ? ZongCaiDan.大数显示(后) : ZongCaiDan.大数英文(后));
            } catch { }
        }
    }

    /// <summary>
    /// 民居价格：真价超过 int 上限时，把 BuyMunjuCost 钳成 int.MaxValue，免得溢出成负数。
    /// </summary>
    [HarmonyPatch(typeof(H_MinJuPanelA), "OnEnableData")]
    static class 补丁_民居价格防负 {
        static void Postfix(H_MinJuPanelA __instance) {
            try {
                double 真值 = ZongCaiDan.民居真价();
                if (double.IsNaN(真值)) return;
                // BuyMunjuCost is only raised to int.MaxValue when the true price exceeds it;
                // otherwise the original value stays.
                if (真值 > int.MaxValue) {
                    Traverse.Create(__instance).Field("BuyMunjuCost").SetValue(int.MaxValue);
                }
            } catch { }
        }
    }

    /// <summary>
    /// After OnEnableShow, both price labels are overwritten with the true price rounded up and
    /// capped by 封顶长; the second label gets a full-width closing parenthesis appended.
    /// </summary>
    [HarmonyPatch(typeof(H_MinJuPanelA), "OnEnableShow")]
    static class 补丁_民居真价显示 {
        static void Postfix(H_MinJuPanelA __instance) {
            try {
                double 真值 = ZongCaiDan.民居真价();
                if (double.IsNaN(真值)) return;
                // Ceiling rounds fractional prices up: 12.3 shows as 13.
                long 真钱 = ZongCaiDan.封顶长(Math.Ceiling(真值));
                string 文本 = Mainload.SetData[4] == 0 ? ZongCaiDan.大数显示(真钱) : ZongCaiDan.大数英文(真钱);
                var c1 = __instance.transform.Find("0").Find("BuyBT").Find("Coins").Find("Num").GetComponent<Text>();
                if (c1 != null) c1.text = 文本;
                var c2 = __instance.transform.Find("1").Find("SelectB").Find("Coins").Find("Num").GetComponent<Text>();
                if (c2 != null) c2.text = 文本 + "）";
            } catch { }
        }
    }

    /// <summary>
    /// 新生儿弹窗打开时启动自动流程；开了「新生不弹窗」就走极速流程。
    /// </summary>
    [HarmonyPatch(typeof(Event_1_PanelA), "OnEnable")]
    static class 补丁_新生儿自动 {
        /// <summary>
        /// The panel instance goes to whichever coroutine the 新生不弹窗 toggle selects; nothing starts
        /// when there is no instance.
        /// </summary>
        static void Postfix(Event_1_PanelA __instance) {
            try {
                if (ZongCaiDan.实例 == null) return;
                if (ZongCaiDan.新生不弹窗) {
                    ZongCaiDan.实例.StartCoroutine(ZongCaiDan.实例.新生儿极速流程(__instance));
                } else {
                    ZongCaiDan.实例.StartCoroutine(ZongCaiDan.实例.新生儿自动流程(__instance));
                }
            } catch { }
        }
    }

    /// <summary>
    /// 初始天赋点：开关打开时，InitData 跑完后用反射把 CiTaio_Point_Have 改成 ZongCaiDan.开局点数值。
    /// </summary>
    [HarmonyPatch(typeof(InitGameUI), "InitData")]
    static class 补丁_开局点数 {
        static void Postfix(InitGameUI __instance) {
            try {
                if (!ZongCaiDan.开局点数开) return;
                // The field is looked up by name, public or not; if it is absent f is null and
                // nothing is written.
                var f = typeof(InitGameUI).GetField("CiTaio_Point_Have",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (f != null) f.SetValue(__instance, ZongCaiDan.开局点数值);
            } catch { }
        }
    }

    /// <summary>
    /// 门客永远 20 岁：开关打开时，每逢换年 updateMenkeData 跑完后把该门客的年龄（下标 3）写回 20。
    /// </summary>
    [HarmonyPatch(typeof(MainUpdate), "updateMenkeData")]
    static class 补丁_门客永远20岁 {
        /// <summary>
        /// Harmony binds both arguments by name; on a year change slot 3 is set to "20",
        /// overwriting whatever the original wrote.
        /// </summary>
        static void Postfix(bool isYearChange, int M_Index) {
            if (!ZongCaiDan.永远20岁开) return;
            if (!isYearChange) return;                     // 只管换年
            try {
                var 列表 = Mainload.MenKe_Now;
                if (列表 == null || M_Index < 0 || M_Index >= 列表.Count) return;
                var 门客 = 列表[M_Index];
                if (门客 == null || 门客.Count <= 3) return;
                门客[3] = "20";
            } catch { }
        }
    }

    /// <summary>
    /// 框选/粘贴时拦住相机：建造面板开着时 Ctrl+右键不给相机；建造拦截中，
    /// 框选或粘贴时只拦左键的按下/拖动/抬起，其余时候全拦。
    /// </summary>
    [HarmonyPatch(typeof(CameraMove), "OnGUI")]
    static class 补丁_框选拦相机 {
        /// <summary>
        /// OnGUI is called per GUI event; returning false keeps this event from the camera.
        /// </summary>
        static bool Prefix() {
            Event 事 = Event.current;
            // Ctrl+right-click is withheld whenever the build panel is open, even without 建造拦截.
            if (ZongCaiDan.建造面板开 && 事 != null && 事.control && 事.button == 1) return false;
            if (!ZongCaiDan.建造拦截) return true;
            // In box-select or pending paste only left-button down, drag and up are withheld, so
            // the wheel and other buttons still reach the camera; under 建造拦截 with neither mode,
            // every event is withheld.
            if (ZongCaiDan.框选开 || ZongCaiDan.粘贴待定) {
                if (事 != null && 事.button == 0
                    && (事.type == EventType.MouseDown || 事.type == EventType.MouseDrag || 事.type == EventType.MouseUp)) return false;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// While 建造拦截 is set, presses on AddClickBack are skipped entirely.
    /// </summary>
    [HarmonyPatch(typeof(AddClickBack), "OnPointerDown")]
    static class 补丁_框选拦按下 {
        static bool Prefix() {
            return !ZongCaiDan.建造拦截;
        }
    }

    /// <summary>
    /// Placement on release needs no pending paste, the pointer not on the toolbar, and no drag
    /// during box-select; a plain click with box-select on still places.
    /// </summary>
    [HarmonyPatch(typeof(AddClickBack), "OnPointerUp")]
    static class 补丁_框选拦放置 {
        static bool Prefix() {
            return !ZongCaiDan.粘贴待定 && !ZongCaiDan.工具条被指 && (!ZongCaiDan.框选开 || !ZongCaiDan.框选有拖动);
        }
    }

    /// <summary>
    /// Same rule as the press handler, so dragging cannot chain placements while intercepting.
    /// </summary>
    [HarmonyPatch(typeof(AddClickBack), "OnDrag")]
    static class 补丁_框选拦连放 {
        static bool Prefix() {
            return !ZongCaiDan.建造拦截;
        }
    }

    /// <summary>建造拦截中，只有按住 FastKey[3] 才放行建筑移动。</summary>
    [HarmonyPatch(typeof(DragBT), "OnPointerDown")]
    static class 补丁_框选拦移动按下 {
        /// <summary>
        /// Holding FastKey[3] lets the move through; if reading the key throws, the event is
        /// blocked.
        /// </summary>
        static bool Prefix() {
            if (!ZongCaiDan.建造拦截) return true;
            try {
                if (Input.GetKey(Mainload.FastKey[3])) return true;
            } catch { }
            return false;
        }
    }

    /// <summary>
    /// The key is checked per event, so releasing it mid-drag blocks the remaining drag and release
    /// events.
    /// </summary>
    [HarmonyPatch(typeof(DragBT), "OnDrag")]
    static class 补丁_框选拦移动 {
        static bool Prefix() {
            if (!ZongCaiDan.建造拦截) return true;
            try {
                if (Input.GetKey(Mainload.FastKey[3])) return true;
            } catch { }
            return false;
        }
    }

    /// <summary>
    /// Same check for the release that ends a move.
    /// </summary>
    [HarmonyPatch(typeof(DragBT), "OnPointerUp")]
    static class 补丁_框选拦移动抬起 {
        static bool Prefix() {
            if (!ZongCaiDan.建造拦截) return true;
            try {
                if (Input.GetKey(Mainload.FastKey[3])) return true;
            } catch { }
            return false;
        }
    }

    /// <summary>
    /// While a paste is pending, this UpdateShow is skipped every frame.
    /// </summary>
    [HarmonyPatch(typeof(MainUI_DownBT), "UpdateShow")]
    static class 补丁_粘贴中拦空格暂停 {
        static bool Prefix() {
            return !ZongCaiDan.粘贴待定;
        }
    }

    /// <summary>
    /// Skipped every frame while a paste is pending.
    /// </summary>
    [HarmonyPatch(typeof(ZhuanFastKey), "Update")]
    static class 补丁_粘贴中拦空格转建筑 {
        static bool Prefix() {
            return !ZongCaiDan.粘贴待定;
        }
    }

    /// <summary>
    /// Direction switching is skipped while a paste is pending.
    /// </summary>
    [HarmonyPatch(typeof(PerBuildTip), "SwitchDir")]
    static class 补丁_粘贴中拦空格换方向 {
        static bool Prefix() {
            return !ZongCaiDan.粘贴待定;
        }
    }

    /// <summary>
    /// Each capacity patch passes the original result and its own multiplier to ZongCaiDan.倍数放大,
    /// with no try/catch.
    /// </summary>
    [HarmonyPatch(typeof(FormulaData), "CunNum_KuFang")]
    static class 补丁_仓库容量倍数 {
        static void Postfix(ref int __result) {
            __result = ZongCaiDan.倍数放大(ZongCaiDan.仓库容量倍数, __result);
        }
    }

    [HarmonyPatch(typeof(FormulaData), "PuNum_PuFang")]
    static class 补丁_厢房容量倍数 {
        static void Postfix(ref int __result) {
            __result = ZongCaiDan.倍数放大(ZongCaiDan.厢房容量倍数, __result);
        }
    }

    [HarmonyPatch(typeof(FormulaData), "MaNum_HorseRoom")]
    static class 补丁_马厩容量倍数 {
        static void Postfix(ref int __result) {
            __result = ZongCaiDan.倍数放大(ZongCaiDan.马厩容量倍数, __result);
        }
    }

    [HarmonyPatch(typeof(FormulaData), "NongNum_NongRoom")]
    static class 补丁_农舍容量倍率 {
        static void Postfix(ref int __result) {
            __result = ZongCaiDan.倍数放大(ZongCaiDan.农场住房倍数, __result);
        }
    }

    /// <summary>新建的农庄：把 NongZ_now[0] 最后一项的下标 24 清成 "0|0|0"。</summary>
    [HarmonyPatch(typeof(FormulaData), "CreatNewNongZOutFengdi")]
    static class 补丁_新农庄农户从零开始 {
        /// <summary>
        /// The last entry of NongZ_now[0] is treated as the farm just created; its slot 24 becomes
        /// three zero fields.
        /// </summary>
        static void Postfix() {
            try {
                if (Mainload.NongZ_now == null || Mainload.NongZ_now.Count == 0) return;
                var 农庄 = Mainload.NongZ_now[0];
                if (农庄 == null || 农庄.Count == 0) return;
                var 新庄 = 农庄[农庄.Count - 1];
                if (新庄 != null && 新庄.Count > 24) 新庄[24] = "0|0|0";
            } catch { }
        }
    }

    /// <summary>封地税率滑条的上限放到 1e9，免得值被滑条截断。</summary>
    [HarmonyPatch(typeof(FengdiPanelA), "TaxShow")]
    static class 补丁_封地税率不被截断 {
        /// <summary>
        /// The sliders under AllTaxBili/TaxA–C get their max raised before TaxShow assigns values,
        /// so Slider does not clamp them; a missing AllTaxBili throws and no slider is changed.
        /// </summary>
        static void Prefix(FengdiPanelA __instance) {
            try {
                string[] 名 = new string[] { "TaxA", "TaxB", "TaxC" };
                for (int i = 0; i < 3; i++) {
                    Transform 滑条 = __instance.transform.Find("AllTaxBili").Find(名[i]).Find("Slider");
                    if (滑条 != null) 滑条.GetComponent<Slider>().maxValue = 1e9f;
                }
            } catch { }
        }
    }

    /// <summary>封地税收用 double 计算，钳在 0 ~ int 上限，避免溢出。</summary>
    [HarmonyPatch(typeof(FormulaData), "FengdiGetCoins")]
    static class 补丁_封地税收不溢出 {
        /// <summary>
        /// Arguments are taken by position: __0 is the fief index, __1–__3 the amounts. Rates come
        /// from slot 2 as "A|B|C". __2=50 with A=20 gives ceil(0.5×100000×0.2)=10000; __1=1000 with
        /// B=10 gives 5000; __3=30 with C=5 gives 3000; total 18000.
        /// </summary>
        static bool Prefix(int __0, int __1, float __2, float __3, ref int __result) {
            try {
                if (Mainload.Fengdi_now == null || __0 < 0 || __0 >= Mainload.Fengdi_now.Count) return true;
                string[] 税率 = Mainload.Fengdi_now[__0][2].Split('|');
                double 率A = double.Parse(税率[0]);
                double 率B = double.Parse(税率[1]);
                double 率C = double.Parse(税率[2]);
                double 税 = Math.Ceiling(__2 / 100d * 100000d * (率A / 100d))
                         + Math.Ceiling(__1 * 50d * (率B / 100d))
                         + Math.Ceiling(__3 / 100d * 200000d * (率C / 100d));
                // A non-positive __1 zeroes the whole tax; parse or index failures fall back to
                // the original.
                if (__1 <= 0 || 税 < 0d) 税 = 0d;
                if (税 > int.MaxValue) 税 = int.MaxValue;
                __result = (int)税;
                return false;
            } catch { return true; }
        }
    }

    [HarmonyPatch(typeof(FormulaData), "JunNumMax_JY")]
    static class 补丁_军营容量倍数 {
        static void Postfix(ref int __result) {
            __result = ZongCaiDan.倍数放大(ZongCaiDan.军营容量倍率, __result);
        }
    }

    [HarmonyPatch(typeof(FormulaData), "ZhanLi_SiBing")]
    static class 补丁_军营战力倍数 {
        static void Postfix(ref float __result) {
            // Multipliers within 0.0001 of 1 leave the result untouched.
            if (Mathf.Abs(ZongCaiDan.军营战力倍率 - 1f) < 0.0001f) return;
            __result = __result * ZongCaiDan.军营战力倍率;
        }
    }

    [HarmonyPatch(typeof(MainUpdate), "updateMemberNowData")]
    static class 补丁_自动吃长寿丹 {
        static void Prefix(bool isYearChange, int M_Index) {
            try {
                // Runs before the member update; the null-conditional call does nothing when there
                // is no instance.
                ZongCaiDan.实例?.吃丹救急(M_Index, isYearChange);
            } catch { }
        }
    }

    /// <summary>菜田显示：父节点序号超出 BuildInto_z 范围时跳过原方法。</summary>
    [HarmonyPatch(typeof(CaiTianShow), "UpdateData")]
    static class 补丁_菜田索引保护 {
        /// <summary>
        /// The parent's sibling index is the BuildInto_z index; a missing parent, list or
        /// out-of-range index, or any exception, skips the original.
        /// </summary>
        static bool Prefix(CaiTianShow __instance) {
            try {
                Transform 父 = __instance.transform.parent;
                if (父 == null) return false;
                int 序 = 父.GetSiblingIndex();
                if (Mainload.BuildInto_z == null) return false;
                if (序 < 0 || 序 >= Mainload.BuildInto_z.Count) return false;
                return true;
            } catch { return false; }
        }
    }
}
