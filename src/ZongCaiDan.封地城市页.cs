/*
 * Draws two IMGUI editor pages, one for a fief and one for a city, that read and rewrite the
 * game's live tables held in Mainload. Each page first settles on a target index, taking a default
 * from Mainload.SceneID when the stored target is out of range. It then shows figures parsed from
 * string lists and offers buttons that write new strings straight back into those same lists.
 * Input boxes are refilled only when the target changes, tracked by a cache field, so text being
 * typed survives from frame to frame. Multipliers live in arrays and are persisted through 保存倍率设置,
 * and both pages share the status text that is shown while 提示倒计时 is above zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CybeRix
{
    public partial class ZongCaiDan
    {
        /// <summary>
        /// Runs every GUI frame, so all reads are repeated each frame and every failed read falls
        /// back to a placeholder instead of throwing.
        /// </summary>
        void 绘制封地页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44), "封地修改", 标题样式);
            int 数 = 0;
            // Fief entries are used from index 1 upward, so a count of 1 or less leaves nothing to
            // edit; a read that throws leaves the count at 0.
            try { 数 = Mainload.Fengdi_now.Count; } catch { }
            if (数 <= 1) { GUI.Label(new Rect(x, y + 44, w, 30), "还没读到封地数据。", 正文样式); return; }
            // An out-of-range target, such as the initial negative value, picks a default: fief 1,
            // or n when the scene id reads like "Z|3" and 0 < n < count.
            if (封地目标 < 0 || 封地目标 >= 数)
            {
                封地目标 = 1;
                try
                {
                    string[] 段 = (Mainload.SceneID ?? "").Split('|');
                    // int.Parse throws on a non-numeric part, and the catch below then keeps the
                    // default of 1.
                    if (段.Length >= 2) { int 编号 = int.Parse(段[1]); if (段[0] == "Z" && 编号 > 0 && 编号 < 数) 封地目标 = 编号; }
                }
                catch { }
                // Clearing the tax cache makes per-fief tax state recompute for the newly chosen
                // fief.
                封地税缓存 = -1;
            }

            GUI.Label(new Rect(x, y + 44, 60, 30), "郡", 正文样式);
            string 当前 = "封地 " + 封地目标;
            try { 当前 = 封地全名(封地目标); } catch { }
            if (GUI.Button(new Rect(x + 62, y + 44, 360, 30), 当前 + " ▼", 小按钮样式)) 封地下拉开 = !封地下拉开;
            // While the list is open the rest of the page is skipped by the return below, so
            // nothing else draws under the dropdown.
            if (封地下拉开)
            {
                var 表 = new List<KeyValuePair<int, string>>();
                for (int i = 1; i < 数; i++)
                {
                    string 项名 = 封地全名(i);
                    // Column 0 equal to "1" marks the player's own fief and gets a suffix; a
                    // failed read just leaves the plain name.
                    try { if (Mainload.Fengdi_now[i][0] == "1") 项名 += "（自家）"; } catch { }
                    表.Add(new KeyValuePair<int, string>(i, 项名));
                }
                int 选;
                // 画下拉 returns true only when an entry is picked. Picking retargets the page,
                // clears the tax cache and closes the list.
                if (画下拉(x + 62, y + 76, 380, 表, 封地目标, ref 封地下滚, out 选))
                {
                    封地目标 = 选;  封地税缓存 = -1;  封地下拉开 = false;
                    提示文字 = "当前封地：" + 封地全名(封地目标);  提示倒计时 = 240;
                }
                return;
            }

            int 郡 = 封地目标;
            // 封地页缓存 remembers which fief's multiplier is in the box. Refilling only on a change
            // keeps typed text from being overwritten; a missing or non-positive multiplier shows
            // as 1.
            if (封地页缓存 != 郡)
            {
                封地页缓存 = 郡;
                float 倍 = (郡 > 0 && 郡 < 封地人口倍率.Length) ? 封地人口倍率[郡] : 1f; if (倍 <= 0) 倍 = 1f;
                封地人口倍输入 = 倍.ToString("0.##");
            }
            List<string> 封地 = null;
            try { 封地 = Mainload.Fengdi_now[郡]; } catch { }
            // At least three entries are needed because column 2 holds the tax string.
            if (封地 == null || 封地.Count <= 2) { GUI.Label(new Rect(x, y + 44, w, 30), "读取封地数据失败。", 正文样式); return; }

            //  概况（郡下所有村镇的汇总）
            int 村镇数 = 0, 总人口 = 0;
            float 平均幸福 = 0, 平均农业 = 0, 平均商业 = 0;
            // Village and town rows give population at column 2, happiness at 3, commerce at 4 and
            // agriculture at 5. The averages divide by the combined village and town count, so two
            // rows with happiness 80 and 60 show 70.0. A parse failure jumps to the catch, leaving
            // partial, undivided sums on screen.
            try
            {
                村镇数 = Mainload.NongZ_now[郡].Count;
                int 计数 = Mainload.Cun_now[郡].Count + Mainload.Zhen_now[郡].Count;
                for (int i = 0; i < Mainload.Cun_now[郡].Count; i++)
                {
                    List<string> 行 = Mainload.Cun_now[郡][i];
                    总人口 += int.Parse(行[2]); 平均幸福 += float.Parse(行[3]);  平均农业 += float.Parse(行[5]);  平均商业 += float.Parse(行[4]);
                }
                for (int i = 0; i < Mainload.Zhen_now[郡].Count; i++)
                {
                    List<string> 行 = Mainload.Zhen_now[郡][i];
                    总人口 += int.Parse(行[2]); 平均幸福 += float.Parse(行[3]);  平均农业 += float.Parse(行[5]);  平均商业 += float.Parse(行[4]);
                }
                if (计数 > 0) { 平均幸福 /= 计数;  平均农业 /= 计数;  平均商业 /= 计数; }
            }
            catch { }
            GUI.Label(new Rect(x, y + 80, w, 26), "农庄 " + 村镇数 + "　人口 " + 大数显示(总人口) + "　幸福 " + 平均幸福.ToString("f1") + "　农业 " + 平均农业.ToString("f1") + "　商业 " + 平均商业.ToString("f1"), 正文样式);

            //  税率（每郡独立：杂项[2]="地税|丁税|商税"）
            string[] 税串 = 封地[2].Split('|');
            string[] 名 = { "地税", "丁税", "商税" };
            float cy = y + 114;
            GUI.Label(new Rect(x, cy, w, 28), "税率（游戏上限见右）", 副标题样式); cy += 34;
            for (int i = 0; i < 3; i++)
            {
                int 上限 = 100;
                // The game's cap for each tax comes from AllTaxdata[i][0], with 100 used when it
                // cannot be read.
                try { 上限 = int.Parse(Mainload.AllTaxdata[i][0]); } catch { }
                string 当前值 = 税串.Length > i ? 税串[i] : "0";
                GUI.Label(new Rect(x, cy + 4, 70, 26), 名[i], 正文样式);
                GUI.Label(new Rect(x + 74, cy + 4, 220, 26), "当前：" + 当前值 + " / 上限 " + 上限, 正文样式);
                cy += 32;
            }
            GUI.Label(new Rect(x, cy + 4, 70, 26), "倍率", 正文样式);
            封地税倍率输入 = 画输入框(new Rect(x + 74, cy, 90, 28), 封地税倍率输入, 6);
            if (GUI.Button(new Rect(x + 170, cy, 70, 28), "应用", 按钮样式))
            {
                float 倍;
                // Only a factor greater than 0 and at most 10000 is accepted.
                if (!float.TryParse((封地税倍率输入 ?? "").Trim(), out 倍) || 倍 <= 0 || 倍 > 10000) { 提示文字 = "倍率填 0~10000";  提示倒计时 = 300; }
                else
                {
                    // Missing tax parts are padded with "0" so that exactly three values are
                    // written back.
                    string[] 新 = new string[] { 税串.Length > 0 ? 税串[0] : "0", 税串.Length > 1 ? 税串[1] : "0", 税串.Length > 2 ? 税串[2] : "0" };
                    for (int i = 0; i < 3; i++)
                    {
                        // An unparsable part counts as 0. Math.Round rounds halves to even, so 5 ×
                        // 0.5 gives 2 and 30 × 2.5 gives 75. The result is then clamped to
                        // 0..999999999.
                        int 值 = 0; try { int.TryParse(新[i], out 值); } catch { }
                        double 积 = Math.Round((double)值 * 倍);
                        int 结果 = 积 < 0 ? 0 : 积 > 999999999 ? 999999999 : (int)积;
                        新[i] = 结果.ToString();
                    }
                    // Re-splitting 税串 lets the remaining drawing in this frame work from the new
                    // values.
                    封地[2] = 新[0] + "|" + 新[1] + "|" + 新[2];  税串 = 封地[2].Split('|');
                    提示文字 = "税率已按 ×" + 倍 + " 放大（封顶游戏上限）";  提示倒计时 = 240;
                }
            }
            GUI.Label(new Rect(x + 246, cy + 4, w - 246, 26), "当前值 × 倍率，不封顶（游戏滑块显示上限但数据照算）", 提示样式);
            cy += 38;
            if (GUI.Button(new Rect(x, cy, 220, 34), "三种税率一键拉满", 按钮样式))
            {
                string[] 新 = new string[3];
                // Each tax is set to its cap from AllTaxdata, or to 100 when the cap cannot be
                // read.
                for (int i = 0; i < 3; i++) { int 上限 = 100; try { 上限 = int.Parse(Mainload.AllTaxdata[i][0]); } catch { } 新[i] = 上限.ToString(); }
                封地[2] = 新[0] + "|" + 新[1] + "|" + 新[2];  税串 = 封地[2].Split('|');
                提示文字 = "三种税率已拉满";  提示倒计时 = 240;
            }
            if (GUI.Button(new Rect(x + 230, cy, 220, 34), "幸福度一键 100", 按钮样式))
            {
                try
                {
                    // Column 3 is happiness. An exception stops the loop silently, so some rows
                    // may already have been changed.
                    for (int i = 0; i < Mainload.Cun_now[郡].Count; i++) Mainload.Cun_now[郡][i][3] = "100";
                    for (int i = 0; i < Mainload.Zhen_now[郡].Count; i++) Mainload.Zhen_now[郡][i][3] = "100";
                    提示文字 = "村镇幸福度已全部设为 100";  提示倒计时 = 240;
                }
                catch { }
            }
            cy += 44;

            //  军营
            GUI.Label(new Rect(x, cy, w, 26), "军营（军营地）", 副标题样式); cy += 30;
            GUI.Label(new Rect(x, cy + 3, 110, 26), "士兵容量倍率", 正文样式);
            军营容量倍输入 = 画输入框(new Rect(x + 114, cy, 80, 28), 军营容量倍输入, 6);
            if (GUI.Button(new Rect(x + 200, cy, 60, 28), "应用", 小按钮样式))
            {
                float 倍;
                // Accepted range is 0.1 to 1000. The value goes into both the field and its config
                // entry, and the box is normalised to "0.##". Invalid input changes nothing and
                // shows no message.
                if (float.TryParse((军营容量倍输入 ?? "").Trim(), out 倍) && 倍 >= 0.1f && 倍 <= 1000)
                { 军营容量倍率 = 倍;  配置_军营容量倍.Value = 倍;  军营容量倍输入 = 倍.ToString("0.##");  提示文字 = "士兵容量 ×" + 倍;  提示倒计时 = 240; }
            }
            军营战力倍输入 = 画输入框(new Rect(x + 300, cy, 80, 28), 军营战力倍输入, 6);
            if (GUI.Button(new Rect(x + 386, cy, 60, 28), "应用", 小按钮样式))
            {
                float 倍;
                if (float.TryParse((军营战力倍输入 ?? "").Trim(), out 倍) && 倍 >= 0.1f && 倍 <= 1000)
                { 军营战力倍率 = 倍;  配置_军营战力倍.Value = 倍;  军营战力倍输入 = 倍.ToString("0.##");  提示文字 = "战斗力 ×" + 倍;  提示倒计时 = 240; }
            }
            GUI.Label(new Rect(x + 454, cy + 3, w - 454, 26), "←战力倍率", 提示样式);
            cy += 34;
            GUI.Label(new Rect(x, cy + 3, 110, 26), "封地人口倍率", 正文样式);
            封地人口倍输入 = 画输入框(new Rect(x + 114, cy, 80, 28), 封地人口倍输入, 6);
            if (GUI.Button(new Rect(x + 200, cy, 60, 28), "应用", 小按钮样式))
            {
                float 倍;
                if (float.TryParse((封地人口倍输入 ?? "").Trim(), out 倍) && 倍 >= 0.1f && 倍 <= 1000)
                {
                    // The per-fief multiplier is stored only when the index fits the array, but
                    // the settings are saved either way.
                    封地人口倍输入 = 倍.ToString("0.##");  if (郡 > 0 && 郡 < 封地人口倍率.Length) 封地人口倍率[郡] = 倍;  保存倍率设置();
                    提示文字 = "本封地人口增长 ×" + 倍 + "（已保存，重启还在；不改各城自己的倍率）";  提示倒计时 = 240;
                }
            }
            if (GUI.Button(new Rect(x + 300, cy, 110, 28), "忠诚全 100", 小按钮样式))
            {
                // Column 4 of each barracks row is loyalty; column 1, written by the next button,
                // is area.
                try { for (int i = 0; i < Mainload.JunYing_now[郡].Count; i++) Mainload.JunYing_now[郡][i][4] = "100";  提示文字 = "本郡军营忠诚度已全部设为 100";  提示倒计时 = 240; } catch { }
            }
            if (GUI.Button(new Rect(x + 416, cy, 110, 28), "面积全 16", 小按钮样式))
            {
                try { for (int i = 0; i < Mainload.JunYing_now[郡].Count; i++) Mainload.JunYing_now[郡][i][1] = "16";  提示文字 = "本郡军营地面积已全部设为 16";  提示倒计时 = 240; } catch { }
            }
            cy += 34;
            string 物产 = "?";
            // Column 1 of the fief's fixed data indexes the produce text table; SetData[4] selects
            // the language column. "?" remains on any failure.
            try { int 序 = int.Parse(Mainload.AllFengDiData[郡][1]);  物产 = AllText.Text_WuChan[序][Mainload.SetData[4]]; } catch { }
            GUI.Label(new Rect(x, cy + 2, w, 26), "物产：" + 物产 + "（郡的固定数据，只读）", 提示样式); cy += 30;
            GUI.Label(new Rect(x, cy, w, 24), "改哪个郡就开哪个郡的面板看。人口/幸福/农业/商业是村镇算出来的；军营数据在各地块的军营地。", 提示样式); cy += 26;
            GUI.Label(new Rect(x, cy, w, 24), "军营地面积决定能招多少兵（16 最大）；忠诚/战力会随时间涨，慢慢来。", 提示样式); cy += 26;
            GUI.Label(new Rect(x, cy, w, 24), "封地人口倍率改完就存进配置，退出重进还在；换郡会显示那个郡自己的倍率。", 提示样式); cy += 26;

            if (提示倒计时 > 0) GUI.Label(new Rect(x, cy + 28, w, 26), 提示文字, 提示样式);
        }

        /// <summary>
        /// Same target-then-edit flow as the fief page, for the city lists. All field writes go
        /// through 写城市 with explicit bounds.
        /// </summary>
        void 绘制城市页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44), "城市修改", 标题样式);
            int 城数 = 0;
            // A null list counts as no cities.
            try { 城数 = Mainload.CityData_now == null ? 0 : Mainload.CityData_now.Count; } catch { }
            if (城数 <= 0) { GUI.Label(new Rect(x, y + 44, w, 30), "还没读到城市数据。", 正文样式); return; }

            //  目标城市：默认玩家当前待的那座，之后可以切，不用来回进退
            if (城市目标 < 0 || 城市目标 >= 城数)
            {
                城市目标 = 0;
                try
                {
                    string 场景 = Mainload.SceneID;
                    if (!string.IsNullOrEmpty(场景))
                    {
                        string[] 段 = 场景.Split('|');
                        int 编号;
                        // Scene ids like "S|n" or "C|n" with 0 ≤ n < count pick that city;
                        // otherwise city 0 stays.
                        if (段.Length >= 2 && (段[0] == "S" || 段[0] == "C") && int.TryParse(段[1], out 编号) && 编号 >= 0 && 编号 < 城数) 城市目标 = 编号;
                    }
                }
                catch { }
            }
            // Arrows wrap around: with 5 cities, ◀ from 0 gives (0 − 1 + 5) % 5 = 4. Setting
            // 城市输入缓存 to −1 forces the boxes to refill.
            if (GUI.Button(new Rect(x, y + 44, 34, 30), "◀", 小按钮样式)) { 城市目标 = (城市目标 - 1 + 城数) % 城数;  城市输入缓存 = -1; }
            if (GUI.Button(new Rect(x + 44, y + 44, 34, 30), "▶", 小按钮样式)) { 城市目标 = (城市目标 + 1) % 城数;  城市输入缓存 = -1; }
            string 名 = "城市 " + (城市目标 + 1);
            // Uses the localized name up to the first '~'. The fallback label is one-based.
            try { 名 = AllText.Text_City[城市目标][Mainload.SetData[4]].Split('~')[0]; } catch { }
            GUI.Label(new Rect(x + 90, y + 47, w - 90, 30), "目标城市：" + 名 + "（第 " + (城市目标 + 1) + " 座）", 副标题样式);

            List<string> 城市 = null;
            // The editable city row is the first list in that city's entry.
            try { 城市 = Mainload.CityData_now[城市目标][0]; } catch { }
            if (城市 == null) { GUI.Label(new Rect(x, y + 86, w, 30), "读取城市数据失败。", 正文样式); return; }

            //  切城市时把对应的输入框填上它当前的值；只在切换那一下填，不跟着每帧刷新
            if (城市输入缓存 != 城市目标)
            {
                城市输入缓存 = 城市目标;
                城市输入[0] = 读城市(城市, 7);                  //  人口
                城市输入[1] = 读城市(城市, 8);                  //  民怨
                城市输入[2] = 读城市(城市, 10);            //  繁荣度
                城市输入[3] = 读城市(城市, 11);            //  民生度
                城市输入[4] = 读城市(城市, 13);            //  教化度
                城市输入[5] = 读城市(城市, 14);            //  环境
                string 键 = "城市|" + 城市目标;
                // Values are recorded once per city key, the first time that city is shown, so
                // 恢复原值 returns to those values. Unparsable fields are stored as 0.
                if (!原始值表.ContainsKey(键))
                {
                    int[] 位 = { 7, 8, 10, 11, 13, 14 }; var 取值 = new int[位.Length];
                    for (int i = 0; i < 位.Length; i++) { int 数 = 0; int.TryParse(读城市(城市, 位[i]), out 数);  取值[i] = 数; }
                    原始值表[键] = 取值;
                }
                float 倍 = 人口增长倍率[城市目标]; if (倍 <= 0) 倍 = 1f;
                float 倍m = 民怨增长倍率[城市目标]; if (倍m <= 0) 倍m = 1f;
                人口倍率输入 = 倍.ToString("0.##");  民怨倍率输入 = 倍m.ToString("0.##");
            }

            float 行 = y + 92;
            //  人口：固定值 + 全局增长倍率
            GUI.Label(new Rect(x, 行, w, 28), "人口：当前 " + 读城市(城市, 7), 正文样式); 行 += 30;
            GUI.Label(new Rect(x, 行, 62, 30), "固定值", 正文样式);
            城市输入[0] = 画输入框(new Rect(x + 66, 行, 150, 30), 城市输入[0], 12);
            // Population is clamped to 1..999999, then read back so the box and message show what
            // was actually stored.
            if (GUI.Button(new Rect(x + 222, 行, 70, 30), "设置", 小按钮样式)) { 写城市(城市, 7, 取整(城市输入[0]), 1, 999999); 城市输入[0] = 读城市(城市, 7);  提示文字 = "人口已设为 " + 城市输入[0] + "（上限 999999）";  提示倒计时 = 240; }
            GUI.Label(new Rect(x + 306, 行, 76, 30), "全局倍率", 正文样式);
            人口倍率输入 = 画输入框(new Rect(x + 386, 行, 66, 30), 人口倍率输入, 6);
            // No Trim here, unlike the fief page. The clamped factor is copied to every city's
            // entry, so 2000 becomes 1000 everywhere.
            if (GUI.Button(new Rect(x + 458, 行, 66, 30), "应用", 小按钮样式)) { float 倍; if (float.TryParse(人口倍率输入, out 倍)) { 倍 = Mathf.Clamp(倍, 0.1f, 1000f);  for (int 序 = 0; 序 < 人口增长倍率.Length; 序++) 人口增长倍率[序] = 倍;  人口倍率输入 = 倍.ToString("0.##");  保存倍率设置();  提示文字 = "所有城市人口增长倍率 ×" + 人口倍率输入 + "（已保存）";  提示倒计时 = 240; } }
            行 += 40;
            //  民怨
            GUI.Label(new Rect(x, 行, w, 28), "民怨：当前 " + 读城市(城市, 8), 正文样式); 行 += 30;
            GUI.Label(new Rect(x, 行, 62, 30), "固定值", 正文样式);
            城市输入[1] = 画输入框(new Rect(x + 66, 行, 150, 30), 城市输入[1], 12);
            if (GUI.Button(new Rect(x + 222, 行, 70, 30), "设置", 小按钮样式)) { 写城市(城市, 8, 取整(城市输入[1]), 0, 100);  城市输入[1] = 读城市(城市, 8);  提示文字 = "民怨已设为 " + 城市输入[1] + "（范围 0~100）";  提示倒计时 = 240; }
            GUI.Label(new Rect(x + 306, 行, 76, 30), "全局倍率", 正文样式);
            民怨倍率输入 = 画输入框(new Rect(x + 386, 行, 66, 30), 民怨倍率输入, 6);
            // Unlike population, only the current city's grievance multiplier changes.
            if (GUI.Button(new Rect(x + 458, 行, 66, 30), "应用", 小按钮样式)) { float 倍; if (float.TryParse(民怨倍率输入, out 倍)) { 民怨增长倍率[城市目标] = Mathf.Clamp(倍, 0.1f, 1000f);  民怨倍率输入 = 民怨增长倍率[城市目标].ToString("0.##");  保存倍率设置();  提示文字 = "民怨增长倍率 ×" + 民怨倍率输入 + "（已保存）";  提示倒计时 = 240; } }
            行 += 44;
            //  四项数值
            string[] 名字 = { "繁荣", "民生", "教化", "环境" };
            int[] 位置 = { 10, 11, 13, 14 };
            for (int i = 0; i < 名字.Length; i++)
            {
                GUI.Label(new Rect(x, 行 + 6, 60, 30), 名字[i], 正文样式);
                GUI.Label(new Rect(x + 64, 行 + 6, 170, 30), "当前：" + 读城市(城市, 位置[i]), 正文样式);
                城市输入[2 + i] = 画输入框(new Rect(x + 240, 行, 150, 30), 城市输入[2 + i], 12);
                if (GUI.Button(new Rect(x + 396, 行, 70, 30), "设置", 小按钮样式))
                {
                    // 环境 (field 14) may go as low as -999999; the others floor at 0.
                    int 下限 = 位置[i] == 14 ? -999999 : 0;
                    写城市(城市, 位置[i], 取整(城市输入[2 + i]), 下限, 999999);
                    城市输入[2 + i] = 读城市(城市, 位置[i]);  提示文字 = 名字[i] + "已设为 " + 城市输入[2 + i];  提示倒计时 = 240;
                }
                行 += 42;
            }
            行 += 2;
            // Every field gets 999999, with the same lower bound rule as the single-field buttons.
            if (GUI.Button(new Rect(x, 行, 300, 36), "繁荣/民生/教化/环境 一键 999999", 按钮样式))
            {
                for (int i = 0; i < 位置.Length; i++)
                {
                    int 下限 = 位置[i] == 14 ? -999999 : 0;
                    写城市(城市, 位置[i], 999999, 下限, 999999);  城市输入[2 + i] = 读城市(城市, 位置[i]);
                }
                提示文字 = "繁荣 / 民生 / 教化 / 环境 已设为 999999";  提示倒计时 = 240;
            }
            if (GUI.Button(new Rect(x + 310, 行, 130, 36), "恢复原值", 按钮样式))
            {
                int[] 原值 = null;  原始值表.TryGetValue("城市|" + 城市目标, out 原值);
                if (原值 != null)
                {
                    int[] 位 = { 7, 8, 10, 11, 13, 14 };
                    // Values are written directly without 写城市 bounds. Each write has its own try,
                    // so one bad index does not stop the others.
                    for (int i = 0; i < 位.Length; i++) { try { 城市[位[i]] = 原值[i].ToString(); } catch { } }
                    城市输入[0] = 读城市(城市, 7);  城市输入[1] = 读城市(城市, 8);  城市输入[2] = 读城市(城市, 10);  城市输入[3] = 读城市(城市, 11);  城市输入[4] = 读城市(城市, 13);  城市输入[5] = 读城市(城市, 14);
                    提示文字 = "已恢复为本局第一次打开时的值";
                }
                else 提示文字 = "还没记下原值";
                提示倒计时 = 240;
            }
            行 += 46;
            行 += 10;
            GUI.Label(new Rect(x, 行, w, 26), "固定值直接写进城市；人口倍率是全局的，所有城市一起生效（每年自然变化）。", 提示样式); 行 += 28;
            GUI.Label(new Rect(x, 行, w, 26), "门客自动打工 / 写诉状 / 交易的设置已移到「门客」页。", 提示样式);
            if (提示倒计时 > 0)
            {
                GUI.Label(new Rect(x, 行 + 28, w, 26), 提示文字, 提示样式);
            }
        }

    }
}
