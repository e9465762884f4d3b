/*
 * Draws four IMGUI pages of the plugin menu (farm edits, item adding, storage multipliers and
 * horse adding) plus helpers they share. The farm page flattens Mainload.NongZ_now into (map,
 * index) pairs, keeps the chosen position in 农场目标 and writes string cells of that farm's row in
 * place; 农场输入缓存 records which position the input drafts were loaded for, and 原始值表 keeps a
 * first-seen snapshot per farm for restoring. The item page filters a lazily built ID→name list,
 * toggles rows into 物品勾选 and adds the selected items to Mainload.Prop_have. The storage page
 * passes validated multipliers to apply methods that top up saved capacity totals by the
 * difference. Every page reports through 提示文字 and shows it while 提示倒计时 is positive.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HarmonyLib;

namespace CybeRix
{
    public partial class ZongCaiDan : BaseUnityPlugin
    {
        // ===================== 界面 =====================

        // 农场页：选一座农庄，改地租倍率 / 农户上限 / 环境 / 安全 / 便捷
        private void 绘制农场页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "农场修改（农庄）", 标题样式);
            // 把所有地图里的农庄摊平成一列
            var 农庄列表 = new List<int[]>();
            // Enumeration is wrapped so missing game data leaves the list empty and the page shows
            // the "no data" label instead of throwing.
            try
            {
                for (int 地图 = 0; 地图 < Mainload.NongZ_now.Count; 地图++)
                {
                    for (int 下标 = 0; 下标 < Mainload.NongZ_now[地图].Count; 下标++)
                    {
                        // Each entry stores {map index, farm index}, so later code reaches the row
                        // as NongZ_now[pair[0]][pair[1]].
                        农庄列表.Add(new[] { 地图, 下标 });
                    }
                }
            }
            catch { }
            if (农庄列表.Count == 0) { GUI.Label(new Rect(x, y + 44f, w, 30f), "还没读到农庄数据。", 正文样式); return; }
            // Out of range happens on first use or after the farm count shrinks; the selection
            // falls back to 0 and then tries to follow the current scene.
            if (农场目标 < 0 || 农场目标 >= 农庄列表.Count)
            {
                农场目标 = 0;
                // 默认指向当前场景所在的农庄
                try
                {
                    string[] 坐标 = (Mainload.SceneID ?? "").Split('|');
                    int 地图 = 0, 下标 = 0;
                    // Only a scene ID shaped like "Z|map|index" is matched; for example "Z|1|3"
                    // selects the pair {1,3}, and any other shape keeps position 0.
                    if (坐标.Length >= 3 && 坐标[0] == "Z" && int.TryParse(坐标[1], out 地图) && int.TryParse(坐标[2], out 下标))
                    {
                        for (int i = 0; i < 农庄列表.Count; i++) if (农庄列表[i][0] == 地图 && 农庄列表[i][1] == 下标) 农场目标 = i;
                    }
                }
                catch { }
            }
            // 上一座 / 下一座
            if (GUI.Button(new Rect(x, y + 44f, 34f, 30f), "◀", 小按钮样式)) { 农场目标 = (农场目标 - 1 + 农庄列表.Count) % 农庄列表.Count; 农场输入缓存 = -1; }
            // Wraps around: with 4 farms, ▶ from position 3 gives (3+1)%4 = 0. Resetting 农场输入缓存 to
            // -1 forces the drafts to reload for the new farm.
            if (GUI.Button(new Rect(x + 44f, y + 44f, 34f, 30f), "▶", 小按钮样式)) { 农场目标 = (农场目标 + 1) % 农庄列表.Count; 农场输入缓存 = -1; }
            string 名称 = "农庄 " + (农场目标 + 1);
            // Column 6 of the row is shown as the name; if it can't be read, the numbered fallback
            // stays.
            try { 名称 = Mainload.NongZ_now[农庄列表[农场目标][0]][农庄列表[农场目标][1]][6]; } catch { }
            GUI.Label(new Rect(x + 90f, y + 47f, w - 90f, 30f), "目标：" + 名称 + "（第 " + (农场目标 + 1) + " 座）", 副标题样式);

            List<string> 农庄行 = null;
            try { 农庄行 = Mainload.NongZ_now[农庄列表[农场目标][0]][农庄列表[农场目标][1]]; } catch { }
            if (农庄行 == null) { GUI.Label(new Rect(x, y + 86f, w, 30f), "读取农庄数据失败。", 正文样式); return; }
            // Drafts reload only when the selection differs from the cached one, so text typed
            // into the boxes survives the many OnGUI passes per frame.
            if (农场输入缓存 != 农场目标)
            {
                农场输入缓存 = 农场目标;
                for (int i = 0; i < 农场列.Length; i++) 农场输入[i] = 读农场(农庄行, 农场列[i]);
                // 记下本座农庄第一次打开时的值（供「恢复原值」）
                string 键 = "农场|" + 农庄列表[农场目标][0] + "|" + 农庄列表[农场目标][1];
                // The snapshot is taken only the first time a farm key is seen, so later edits
                // never overwrite it; unparsable cells are stored as 0 by TryParse.
                if (!原始值表.ContainsKey(键))
                {
                    int[] 快照 = new int[农场列.Length];
                    for (int i = 0; i < 农场列.Length; i++) { int.TryParse(读农场(农庄行, 农场列[i]), out 快照[i]); }
                    原始值表[键] = 快照;
                }
            }
            // 当前农户行：顶部放实时读数（下方表单是输入草稿，关了不会自己改）
            int 实时农户 = 0, 上限 = 0;
            // Column 24 holds three '|'-separated counts that are summed, e.g. "3|2|1" gives 6. If
            // any part fails to parse, both readouts stay 0 because column 7 is read afterwards.
            try { string[] 拆 = 农庄行[24].Split('|'); 实时农户 = int.Parse(拆[0]) + int.Parse(拆[1]) + int.Parse(拆[2]); int.TryParse(农庄行[7], out 上限); } catch { }
            GUI.Label(new Rect(x, y + 78f, w, 24f), "当前农户 " + 实时农户 + " / 上限 " + 上限 + "（当前＝种植＋养殖＋手工）", 提示样式);
            float 行y = y + 110f;
            string[] 字段名 = { "地租倍率", "农户上限", "环境", "安全", "便捷" };
            // Only the first five entries of 农场列 are shown and edited here, while the snapshot and
            // restore steps cover all of 农场列.
            for (int i = 0; i < 5; i++)
            {
                GUI.Label(new Rect(x, 行y + 6f, 90f, 30f), 字段名[i], 正文样式);
                GUI.Label(new Rect(x + 94f, 行y + 6f, 150f, 30f), "当前：" + 读农场(农庄行, 农场列[i]), 正文样式);
                农场输入[i] = 画输入框(new Rect(x + 250f, 行y, 150f, 30f), 农场输入[i], 12);
                if (GUI.Button(new Rect(x + 406f, 行y, 70f, 30f), "设置", 小按钮样式))
                {
                    // Input is clamped to 0..999999, so -5 becomes 0 and 1234567 becomes 999999,
                    // before it is written back as a string.
                    int 值 = 取整(农场输入[i]); if (值 < 0) 值 = 0; if (值 > 999999) 值 = 999999;
                    try { 农庄行[农场列[i]] = 值.ToString(); } catch { }
                    // The draft is re-read from the row so it shows what was actually stored, or
                    // "0" when the write failed.
                    农场输入[i] = 读农场(农庄行, 农场列[i]);
                    提示文字 = 字段名[i] + "已设为 " + 农场输入[i] + "（上限 999999）"; 提示倒计时 = 240;
                }
                行y += 42f;
            }
            行y += 8f;
            if (GUI.Button(new Rect(x, 行y, 250f, 34f), "环境/安全/便捷 一键 999999", 小按钮样式))
            {
                // Indices 2 to 4 are 环境, 安全 and 便捷 in 字段名; 地租倍率 and 农户上限 are left unchanged.
                for (int i = 2; i < 5; i++) { try { 农庄行[农场列[i]] = "999999"; } catch { } }
                for (int i = 0; i < 5; i++) 农场输入[i] = 读农场(农庄行, 农场列[i]);
                提示文字 = "环境 / 安全 / 便捷 已设为 999999"; 提示倒计时 = 240;
            }
            if (GUI.Button(new Rect(x + 260f, 行y, 130f, 34f), "恢复原值", 小按钮样式))
            {
                // The key is built the same way as the snapshot key, so it restores only the
                // currently selected farm.
                int[] 原 = null; 原始值表.TryGetValue("农场|" + 农庄列表[农场目标][0] + "|" + 农庄列表[农场目标][1], out 原);
                // Every column in 农场列 is written back from the snapshot, then the five drafts are
                // refreshed to match.
                if (原 != null) { for (int i = 0; i < 农场列.Length; i++) { try { 农庄行[农场列[i]] = 原[i].ToString(); } catch { } } for (int i = 0; i < 5; i++) 农场输入[i] = 读农场(农庄行, 农场列[i]); 提示文字 = "已恢复为本局第一次打开时的值"; }
                else 提示文字 = "还没记下原值";
                提示倒计时 = 240;
            }
            行y += 46f;
            // —— 农舍住宿倍率 ——
            GUI.Label(new Rect(x, 行y, w, 30f), "农舍住宿倍率（只改农户上限）", 副标题样式);
            行y += 32f;
            GUI.Label(new Rect(x, 行y + 3f, 60f, 28f), "倍率", 正文样式);
            GUI.Label(new Rect(x + 66f, 行y + 3f, 110f, 28f), "当前 ×" + 农场住房倍数.ToString("0.##"), 正文样式);
            农场住房倍输入 = 画输入框(new Rect(x + 182f, 行y, 80f, 30f), 农场住房倍输入, 6);
            if (GUI.Button(new Rect(x + 270f, 行y, 70f, 30f), "应用", 小按钮样式))
            {
                float 倍;
                // Accepts 0.1 to 1000; "2.5" is applied and redisplayed as "2.5", while "0" or
                // non-numbers only show the range message.
                if (float.TryParse((农场住房倍输入 ?? "").Trim(), out 倍) && 倍 >= 0.1f && 倍 <= 1000f)
                {
                    // The multiplier is applied first and then written to the config entry, so the
                    // field, the config and the box agree.
                    应用农场住房倍数(倍); 配置_农场住房倍.Value = 倍; 农场住房倍输入 = 倍.ToString("0.##");
                }
                else { 提示文字 = "倍数填 0.1 ~ 1000 之间的数"; 提示倒计时 = 300; }
            }
            if (GUI.Button(new Rect(x + 350f, 行y, 120f, 30f), "立即升级一次", 小按钮样式))
            {
                执行农场自动升级(true);
            }
            if (GUI.Button(new Rect(x + 480f, 行y, 120f, 30f), "农户清零", 小按钮样式))
            {
                // Resets column 24 to "0|0|0" only when the row has more than 24 entries; column
                // 7, shown as the limit, is untouched. The message is set inside the try, so
                // nothing is shown on failure.
                try { List<string> 田 = Mainload.NongZ_now[农庄列表[农场目标][0]][农庄列表[农场目标][1]]; if (田.Count > 24) 田[24] = "0|0|0"; 提示文字 = "本农庄当前农户已清零（上限不变）"; 提示倒计时 = 240; } catch { }
            }
            行y += 40f;
            GUI.Label(new Rect(x, 行y, w, 24f), "农舍倍率只乘上限；当前农户按环境/安全/便捷的概率自己来投靠，新买农庄从 0 户开始。", 提示样式);
            行y += 24f;
            GUI.Label(new Rect(x, 行y, w, 24f), "地租倍率＝产出乘数；环境/安全/便捷影响投靠概率。各项上限 999999。", 提示样式);
            if (提示倒计时 > 0) GUI.Label(new Rect(x, 行y + 28f, w, 26f), 提示文字, 提示样式);
        }

        /// <summary>
        /// Any bad index or null row yields "0", so callers display and parse zero instead of
        /// throwing.
        /// </summary>
        private static string 读农场(List<string> 行, int 列)
        {
            try { return 行[列]; } catch { return "0"; }
        }

        // 物品名表（ID → 名称），按当前语言读物品文本（无副作用）
        private void 确保物品名表()
        {
            // A non-empty list is reused; an empty result is rebuilt on the next call. The
            // language index comes from SetData[4] and defaults to 0.
            if (物品名表 != null && 物品名表.Count > 0) return;
            物品名表 = new List<KeyValuePair<int, string>>();
            int 语言 = 0;
            try { 语言 = Mainload.SetData[4]; } catch { }
            try
            {
                for (int i = 0; i < AllText.Text_AllProp.Count; i++)
                {
                    string 名 = "";
                    try { 名 = AllText.Text_AllProp[i][语言]; } catch { }
                    // Items with no text in the chosen language are skipped, so IDs stay equal to
                    // their text index but can have gaps.
                    if (string.IsNullOrEmpty(名)) continue;
                    物品名表.Add(new KeyValuePair<int, string>(i, 名));
                }
            }
            catch (Exception e) { 日志.LogWarning("读取物品名表失败：" + e.Message); }
        }

        // 当前库存里某个物品的数量
        private static int 读物品数量(int 物品ID)
        {
            // Scans Prop_have linearly for the first entry whose column 0 equals the ID and
            // returns column 1; a missing entry or an unparsable count gives 0. The item page
            // calls this for every listed item on each pass.
            try
            {
                string key = 物品ID.ToString();
                for (int i = 0; i < Mainload.Prop_have.Count; i++)
                {
                    List<string> 条 = Mainload.Prop_have[i];
                    if (条 != null && 条.Count >= 2 && 条[0] == key) { int n; int.TryParse(条[1], out n); return n; }
                }
            }
            catch { }
            return 0;
        }

        // 加进物品栏：已有就加在数量上，没有就新插一行（数量是字符串）
        private void 添加物品(int 物品ID, int 数量)
        {
            try
            {
                string key = 物品ID.ToString();
                for (int i = 0; i < Mainload.Prop_have.Count; i++)
                {
                    List<string> 条 = Mainload.Prop_have[i];
                    if (条 != null && 条.Count >= 2 && 条[0] == key)
                    {
                        // Sums in long so a large count cannot wrap: "2147483000" plus 1000 is
                        // stored as "2147484000". An unparsable existing count is treated as 0,
                        // and only the first matching entry is changed.
                        long 原; long.TryParse(条[1], out 原);
                        条[1] = (原 + 数量).ToString();
                        return;
                    }
                }
                // A new entry has exactly two fields, ID then count, which is the shape 读物品数量
                // expects.
                Mainload.Prop_have.Add(new List<string> { key, 数量.ToString() });
            }
            catch (Exception e) { 日志.LogWarning("添加物品失败：" + e.Message); }
        }

        // 容量放大：值×倍，四舍五入，封顶 int 上限（防溢出变负）
        internal static int 倍数放大(float 倍, int 值)
        {
            if (Mathf.Abs(倍 - 1f) < 0.0001f) return 值;   // 倍率 1 原样返回，免得大数经 double 会在舍入时变样
            // Math.Round uses banker's rounding, so 7 × 1.5 = 10.5 becomes 10. Results beyond int
            // range are clamped, e.g. 2,000,000,000 × 2 becomes int.MaxValue.
            long v = (long)Math.Round((double)值 * 倍);
            if (v > int.MaxValue) v = int.MaxValue;
            if (v < int.MinValue) v = int.MinValue;
            return (int)v;
        }

        // —— 取物品图标（Resources/AllProp/<id>/ …）：先精灵，没有再用贴图 ——
        private bool 取物品图标资源(int 物品ID, out Sprite 精, out Texture 贴)
        {
            精 = null; 贴 = null;
            try
            {
                // Cached results are checked first: a non-null sprite, then a non-null texture.
                if (物品图标.TryGetValue(物品ID, out 精) && 精 != null) return true;
                if (物品贴图.TryGetValue(物品ID, out 贴) && 贴 != null) return true;
                string 路径 = "AllProp/" + 物品ID;
                // Lookup order is a Sprite asset at the path, then the prefab's "Icon" child, then
                // any child Image, then SpriteRenderer, then RawImage.
                try { 精 = Resources.Load<Sprite>(路径); } catch { }
                if (精 == null)
                {
                    GameObject 物 = Resources.Load<GameObject>(路径);
                    if (物 != null)
                    {
                        Transform 图 = 物.transform.Find("Icon");
                        if (图 != null)
                        {
                            Image 图片 = 图.GetComponent<Image>();
                            if (图片 != null && 图片.sprite != null) 精 = 图片.sprite;
                        }
                        // AllProp 预制体多数 UI 是 Icon + ItemSample。要选正式 PropIcon，不能拿第一个 KuaC 轮廓。
                        if (精 == null)
                        {
                            // The true argument includes inactive children. The first non-KuaC
                            // sprite is kept as a fallback, but the loop keeps scanning until a
                            // PropIcon sprite replaces it.
                            Image[] 精灵 = 物.GetComponentsInChildren<Image>(true);
                            for (int i = 0; i < 精灵.Length; i++)
                            {
                                if (精灵[i] == null || 精灵[i].sprite == null) continue;
                                if (精灵[i].sprite.name == "KuaC") continue;
                                if (精灵[i].sprite.name.StartsWith("PropIcon")) { 精 = 精灵[i].sprite; break; }
                                if (精 == null) 精 = 精灵[i].sprite;
                            }
                        }
                        if (精 == null)
                        {
                            SpriteRenderer[] 渲染 = 物.GetComponentsInChildren<SpriteRenderer>(true);
                            for (int i = 0; i < 渲染.Length; i++) if (渲染[i] != null && 渲染[i].sprite != null) { 精 = 渲染[i].sprite; break; }
                        }
                        if (精 == null)
                        {
                            RawImage[] 贴图 = 物.GetComponentsInChildren<RawImage>(true);
                            for (int i = 0; i < 贴图.Length; i++) if (贴图[i] != null && 贴图[i].texture != null) { 贴 = 贴图[i].texture; break; }
                        }
                    }
                }
                // Each successful result is cached in the dictionary for its kind, so the next
                // call returns at the lookups above.
                if (精 != null) { 物品图标[物品ID] = 精; return true; }
                if (贴 != null) { 物品贴图[物品ID] = 贴; return true; }
                物品图标[物品ID] = null;  // 记下没有，免得一帧反复读盘
                // Warnings are logged only while the icon cache holds 10 or fewer entries, which
                // limits log volume once many items have been tried.
                if (物品图标.Count <= 10) 日志?.LogWarning("物品图标没取到：AllProp/" + 物品ID);
            }
            catch (Exception e)
            {
                if (物品图标.Count <= 10) 日志?.LogWarning("物品图标异常：" + e.Message);
            }
            return false;
        }

        // 把精灵画在 r 里（按精灵在贴图里的矩形取纹理坐标）
        private void 画图标(Rect r, int 物品ID)
        {
            Sprite 精; Texture 贴;
            if (!取物品图标资源(物品ID, out 精, out 贴)) return;
            try
            {
                if (精 != null && 精.texture != null)
                {
                    Texture2D tex = 精.texture;
                    Rect full = 精.textureRect;
                    // Sprite pixel rects are converted to normalized UVs so only the sprite's part
                    // of a shared atlas is drawn; e.g. x=64 and width 32 in a 256-wide texture
                    // give 0.25 and 0.125.
                    GUI.DrawTextureWithTexCoords(r, tex, new Rect(full.x / tex.width, full.y / tex.height, full.width / tex.width, full.height / tex.height));
                }
                else if (贴 != null)
                {
                    GUI.DrawTexture(r, 贴);
                }
            }
            catch { }
        }

        private void 绘制物品页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "物品添加", 标题样式);
            确保物品名表();
            // 搜索 + 数量
            GUI.Label(new Rect(x, y + 46f, 46f, 30f), "搜索", 正文样式);
            物品搜索 = 画输入框(new Rect(x + 46f, y + 44f, 150f, 30f), 物品搜索, 12);
            GUI.Label(new Rect(x + 208f, y + 46f, 40f, 30f), "数量", 正文样式);
            物品数量输入 = 画输入框(new Rect(x + 248f, y + 44f, 70f, 30f), 物品数量输入, 9);
            // An empty, non-numeric or non-positive quantity becomes 1, so "0" and "abc" both add
            // one of each item.
            int 数量 = 1; int.TryParse((物品数量输入 ?? "").Trim(), out 数量); if (数量 <= 0) 数量 = 1;
            string 搜索词 = (物品搜索 ?? "").Trim();
            // 按搜索筛出的物品
            var 过滤 = new List<KeyValuePair<int, string>>();
            foreach (var 项 in 物品名表)
            {
                // Case-insensitive substring match; an empty search keeps every item.
                if (搜索词.Length > 0 && 项.Value.IndexOf(搜索词, StringComparison.OrdinalIgnoreCase) < 0) continue;
                过滤.Add(项);
            }
            if (GUI.Button(new Rect(x + 330f, y + 44f, 70f, 30f), "全选", 小按钮样式))
            {
                // Only the currently filtered items are added, so a search followed by 全选 selects
                // just the matches.
                foreach (var 项 in 过滤) 物品勾选.Add(项.Key);
            }
            if (GUI.Button(new Rect(x + 406f, y + 44f, 80f, 30f), "清空勾选", 小按钮样式))
            {
                物品勾选.Clear();
            }
            if (GUI.Button(new Rect(x + 492f, y + 44f, 140f, 30f), "添加勾选(" + 物品勾选.Count + ")", 按钮样式))
            {
                int 加 = 0;
                // Iterates over a copy of the selection, then clears it; 加 counts the entries
                // processed.
                foreach (int 物 in new List<int>(物品勾选)) { 添加物品(物, 数量); 加++; }
                物品勾选.Clear();
                提示文字 = "已添加 " + 加 + " 种物品 ×" + 数量; 提示倒计时 = 300;
            }
            GUI.Label(new Rect(x, y + 76f, w, 22f), "点物品行勾选（可多选），再点「添加勾选」；点单个物品也是勾选，不再直接加。", 提示样式);
            float 列表y = y + 100f;
            float 列表h = Mathf.Max(120f, h - (100f + 8f));
            float 列宽 = (w - 24f) / 3f;
            // Rows round up for three columns, e.g. 7 items give (7+2)/3 = 3 rows.
            int 行数 = (过滤.Count + 2) / 3;
            Rect 可视域 = new Rect(x, 列表y, w, 列表h);
            // Content is at least as tall as the viewport, with 36 px per row plus 8 px padding,
            // so the scroll view scrolls only when rows overflow.
            Rect 内容域 = new Rect(0, 0, w - 20f, Mathf.Max(列表h, 行数 * 36f + 8f));
            // The viewport rectangle is added to 禁止拖动区域 on every draw of this page.
            禁止拖动区域.Add(可视域);
            物品滚动 = GUI.BeginScrollView(可视域, 物品滚动, 内容域);
            for (int 序 = 0; 序 < 过滤.Count; 序++)
            {
                int 行 = 序 / 3;
                int 列 = 序 % 3;
                float 按x = 列 * 列宽 + 2f;
                float 按y = 行 * 36f;
                float 按宽 = 列宽 - 8f;
                var 项 = 过滤[序];
                int 已有 = 读物品数量(项.Key);
                bool 已勾 = 物品勾选.Contains(项.Key);
                Rect 按r = new Rect(按x, 按y, 按宽, 32f);
                // An unlabeled button covers the whole cell and toggles the item; the icon and
                // label are drawn on top of it afterwards.
                if (GUI.Button(按r, "", 小按钮样式))
                {
                    if (已勾) 物品勾选.Remove(项.Key); else 物品勾选.Add(项.Key);
                }
                画图标(new Rect(按r.x + 3f, 按r.y + 3f, 26f, 26f), 项.Key);
                string 显示名 = 项.Value + (已有 > 0 ? " (" + 已有 + ")" : "");
                GUI.Label(new Rect(按r.x + 32f, 按r.y + 6f, 按r.width - 34f, 22f), (已勾 ? "✓ " : "   ") + 显示名, 正文样式);
                if (已勾)
                {
                    // 已勾选：外面再套一个金边框
                    Color 原色 = GUI.color;
                    // The tint is set only for the border and restored right after, so later
                    // controls are not drawn gold.
                    GUI.color = new Color(1f, 0.85f, 0.3f, 0.95f);
                    画矩形边框(按r, 2f);
                    GUI.color = 原色;
                }
            }
            GUI.EndScrollView();
            // Drawn after EndScrollView, so it sits over the bottom of the list area in window
            // coordinates.
            GUI.Label(new Rect(x, 列表y + 列表h - 24f, w, 22f), "共 " + 过滤.Count + " 种物品（游戏全部物品）", 提示样式);
            if (提示倒计时 > 0) GUI.Label(new Rect(x, 列表y + 列表h - 46f, w, 22f), 提示文字, 提示样式);
        }

        private void 绘制库存页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "库存修改（容量倍数）", 标题样式);
            GUI.Label(new Rect(x, y + 44f, w, 26f), "调倍数放大每类建筑的容量；建得越多加得越多。改倍数会把差额直接补到现有容量上。", 提示样式);
            float 行y = y + 84f;
            // Each row gets a callback that applies the multiplier and stores it in the matching
            // config entry; the config is written even when the apply method returns early because
            // the value is unchanged.
            绘制倍数行(x, 行y, w, "仓库（库房）容量", 仓库容量倍数, ref 仓库倍输入, m => { 应用仓库倍数(m); 配置_仓库倍.Value = m; }); 行y += 64f;
            绘制倍数行(x, 行y, w, "厢房（仆人）容量", 厢房容量倍数, ref 厢房倍输入, m => { 应用厢房倍数(m); 配置_厢房倍.Value = m; }); 行y += 64f;
            绘制倍数行(x, 行y, w, "马厩（马匹）容量", 马厩容量倍数, ref 马厩倍输入, m => { 应用马厩倍数(m); 配置_马厩倍.Value = m; }); 行y += 76f;
            GUI.Label(new Rect(x, 行y, w, 26f), "仓库 / 马厩的总容量是建造时累加进存档的，改倍数会当场补差额；以后新建、升级也按倍数加。", 提示样式); 行y += 28f;
            GUI.Label(new Rect(x, 行y, w, 26f), "厢房是每间单独算容量，倍数直接生效。", 提示样式);
            if (提示倒计时 > 0) GUI.Label(new Rect(x, 行y + 32f, w, 26f), 提示文字, 提示样式);
        }

        /// <summary>
        /// 输入 is passed by ref so the typed text persists in the caller's field between passes.
        /// </summary>
        private void 绘制倍数行(float x, float y, float w, string 名, float 当前, ref string 输入, Action<float> 应用)
        {
            GUI.Label(new Rect(x, y, 200f, 30f), 名, 副标题样式);
            GUI.Label(new Rect(x + 204f, y, 110f, 30f), "当前 ×" + 当前.ToString("0.##"), 正文样式);
            输入 = 画输入框(new Rect(x + 320f, y, 90f, 30f), 输入, 6);
            if (GUI.Button(new Rect(x + 416f, y, 70f, 30f), "应用", 按钮样式))
            {
                float 值;
                // On valid input the box is normalized to "0.##", e.g. "2.500" becomes "2.5";
                // anything outside 0.1 to 1000 shows the range message.
                if (float.TryParse((输入 ?? "").Trim(), out 值) && 值 >= 0.1f && 值 <= 1000f) { 应用(值); 输入 = 值.ToString("0.##"); }
                else { 提示文字 = "倍数填 0.1 ~ 1000 之间的数"; 提示倒计时 = 300; }
            }
            GUI.Label(new Rect(x + 496f, y, w - 496f, 30f), "（填几倍点应用）", 提示样式);
        }

        // 仓库：总容量是建造时累加进存档的 → 改倍数时把差额补到 FamilyData[5]
        private void 应用仓库倍数(float 新倍)
        {
            try
            {
                float 旧 = 仓库容量倍数;
                // Changes smaller than 0.001 return before any message or update.
                if (Mathf.Abs(新倍 - 旧) < 0.001f) return;
                long 基础 = 0;
                foreach (List<string> 条 in Mainload.BuildInto_m)
                {
                    // Entries with fewer than 3 fields, unparsable indices or non-positive
                    // capacity add nothing to the base.
                    if (条 == null || 条.Count < 3) continue;
                    int 地, 下;
                    if (!int.TryParse(条[1], out 地) || !int.TryParse(条[2], out 下)) continue;
                    int 当前 = FormulaData.CunNum_KuFang(地, 下);
                    if (当前 <= 0) continue;
                    // Each building's capacity is divided by the old multiplier to recover an
                    // unscaled base; Mathf.Max guards against dividing by zero.
                    基础 += (long)Math.Round(当前 / Mathf.Max(0.0001f, 旧));
                }
                // Example: old ×1 with buildings of 100 and 50 gives a base of 150; switching to
                // ×3 gives a difference of 300, so a stored total of 400 becomes 700.
                long 差额 = (long)Math.Round((新倍 - 旧) * 基础);
                if (差额 != 0)
                {
                    long 现; long.TryParse(Mainload.FamilyData[5], out 现);
                    // Lowering the multiplier can make the difference negative; the stored total
                    // is clamped at 0, and an unparsable total counts as 0.
                    long 改 = 现 + 差额; if (改 < 0) 改 = 0;
                    Mainload.FamilyData[5] = 改.ToString();
                }
                // The multiplier is stored even when the difference rounds to 0.
                仓库容量倍数 = 新倍;
                提示文字 = "仓库容量 ×" + 新倍.ToString("0.##") + " 已应用（补了 " + 大数显示(差额) + " 容量）"; 提示倒计时 = 300;
            }
            catch (Exception e) { 提示文字 = "改倍数失败：" + e.Message; 提示倒计时 = 300; }
        }

        // 马厩：总容量是建造时累加进存档的 → 改倍数时把差额补到 FamilyData[6]
        private void 应用马厩倍数(float 新倍)
        {
            // Same procedure as the warehouse, but it sums MaNum_HorseRoom and adjusts
            // FamilyData[6], reporting the difference as a raw number.
            try
            {
                float 旧 = 马厩容量倍数;
                if (Mathf.Abs(新倍 - 旧) < 0.001f) return;
                long 基础 = 0;
                foreach (List<string> 条 in Mainload.BuildInto_m)
                {
                    if (条 == null || 条.Count < 3) continue;
                    int 地, 下;
                    if (!int.TryParse(条[1], out 地) || !int.TryParse(条[2], out 下)) continue;
                    int 当前 = FormulaData.MaNum_HorseRoom(地, 下);
                    if (当前 <= 0) continue;
                    基础 += (long)Math.Round(当前 / Mathf.Max(0.0001f, 旧));
                }
                long 差额 = (long)Math.Round((新倍 - 旧) * 基础);
                if (差额 != 0)
                {
                    long 现; long.TryParse(Mainload.FamilyData[6], out 现);
                    long 改 = 现 + 差额; if (改 < 0) 改 = 0;
                    Mainload.FamilyData[6] = 改.ToString();
                }
                马厩容量倍数 = 新倍;
                提示文字 = "马厩容量 ×" + 新倍.ToString("0.##") + " 已应用（补了 " + 差额 + " 个马位）"; 提示倒计时 = 300;
            }
            catch (Exception e) { 提示文字 = "改倍数失败：" + e.Message; 提示倒计时 = 300; }
        }

        // 厢房：每间单独算容量，倍数直接生效
        private void 应用厢房倍数(float 新倍)
        {
            // Only the field changes; no saved total is adjusted here.
            厢房容量倍数 = 新倍;
            提示文字 = "厢房容量 ×" + 新倍.ToString("0.##") + " 已应用"; 提示倒计时 = 300;
        }

        // 农舍住宿倍率：只改倍数，不动当前农户数
        private void 应用农场住房倍数(float 新倍)
        {
            try
            {
                // An unchanged value returns early; no stored counts are touched in either case.
                if (Mathf.Abs(新倍 - 农场住房倍数) < 0.001f) return;
                农场住房倍数 = 新倍;
                提示文字 = "农舍住宿 ×" + 新倍.ToString("0.##") + " 已应用（只影响农舍容量，不改农户上限）";
                提示倒计时 = 300;
            }
            catch (Exception e) { 提示文字 = "改倍数失败：" + e.Message; 提示倒计时 = 300; }
        }

        private void 绘制马匹页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44f), "马匹添加", 标题样式);
            int 款数 = 1;
            // At least one type button is drawn, even if the count is missing or zero.
            try { 款数 = Mathf.Max(1, Mainload.AllHorseShowNum); } catch { }
            int 已养 = 0, 容量 = 0;
            try { 已养 = Mainload.Horse_Have.Count; } catch { }
            // FamilyData[6] is shown as how many more horses fit, and the +100 button raises the
            // same value.
            try { int.TryParse(Mainload.FamilyData[6], out 容量); } catch { }
            GUI.Label(new Rect(x, y + 44f, w, 26f), "现有 " + 已养 + " 匹，还能养 " + 容量 + " 匹（不够就点容量 +100）", 正文样式);
            // Passes -1 to 添加马 for the random buttons, while the type buttons pass their own
            // index.
            if (GUI.Button(new Rect(x, y + 76f, 180f, 32f), "随机加一匹", 按钮样式)) 添加马(-1);
            if (GUI.Button(new Rect(x + 190f, y + 76f, 180f, 32f), "随机加 10 匹", 按钮样式)) { for (int 次 = 0; 次 < 10; 次++) 添加马(-1); }
            if (GUI.Button(new Rect(x + 380f, y + 76f, 120f, 32f), "容量 +100", 小按钮样式))
            {
                // If FamilyData[6] is not an integer, int.Parse throws and is caught, so nothing
                // changes and no message appears.
                try { Mainload.FamilyData[6] = (int.Parse(Mainload.FamilyData[6]) + 100).ToString(); 提示文字 = "马匹容量 +100"; 提示倒计时 = 240; } catch { }
            }
            GUI.Label(new Rect(x, y + 118f, w, 24f), "按类型加（类型就是立绘编号，随机品质/年龄/三项属性）：", 提示样式);
            const int 每行 = 8;
            float 按宽 = (w - 20f) / 每行;
            float 列表h = Mathf.Max(200f, h - 146f);
            // Rows round up for 8 per row, e.g. 20 types give 3 rows.
            int 行数 = (款数 + 每行 - 1) / 每行;
            Rect 可视域 = new Rect(x, y + 146f, w, 列表h);
            Rect 内容域 = new Rect(0, 0, w - 20f, Mathf.Max(列表h, 行数 * 40f + 8f));
            禁止拖动区域.Add(可视域);
            // The scroll position is shared with the item page through 物品滚动, so switching pages
            // keeps the same offset.
            物品滚动 = GUI.BeginScrollView(可视域, 物品滚动, 内容域);
            for (int 种 = 0; 种 < 款数; 种++)
            {
                int 行 = 种 / 每行;
                int 列 = 种 % 每行;
                float 按x = 列 * 按宽 + 2f;
                float 按y = 行 * 40f;
                if (GUI.Button(new Rect(按x, 按y, 按宽 - 6f, 32f), "马 " + 种, 小按钮样式))
                {
                    添加马(种);
                }
            }
            GUI.EndScrollView();
            if (提示倒计时 > 0) GUI.Label(new Rect(x, y + 146f + 列表h - 26f, w, 24f), 提示文字, 提示样式);
        }
    }
}
