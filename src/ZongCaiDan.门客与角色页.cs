/*
 * Manages retainers and edits family members for the mod's IMGUI menu, working directly on the
 * game's string-list tables Mainload.MenKe_Now, Member_now, CityData_now and Fengdi_now. Retainer
 * rows are read by fixed field positions: field 2 is a '|'-separated profile, field 9 a
 * "city|soldier|teacher" slot string, and field 10 the job state ("0" idle, "1" teacher, "17" to
 * "20" city jobs whose bonus goes to the city's segments 0 to 3). 门客自动安排 moves idle retainers into
 * a city job and adds their stats to the city's bonus string. 解除门客工作 subtracts them again and
 * records the ID in 门客工作排除, so automatic passes skip that retainer until a manual pass clears the
 * set. 自动选先生 falls back to 生成门客, which the creation button also uses, and the character page
 * writes straight into a Member_now row.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CybeRix
{
    public partial class ZongCaiDan : BaseUnityPlugin
    {
        /// <summary>
        /// Gives the clicked family member (Mainload.MemberIndex_click) a teacher of the preferred
        /// skill kind 培养偏好. It returns early when some retainer's slot already names that member as
        /// teacher. Otherwise it takes the first idle retainer that matches, or creates one, and
        /// binds it through FormulaData.ChangeTeacher. Any exception is logged as a warning and
        /// leaves whatever was already written.
        /// </summary>
        internal static void 自动选先生()
        {
            // 期望技能 0 = 总管，不干预游戏原版行为
            if (培养偏好 <= 0) return;
            try
            {
                int 目标 = Mainload.MemberIndex_click;
                if (目标 < 0 || 目标 >= Mainload.Member_now.Count) return;
                // Field 0 of the member row is the ID that retainer slot strings point to.
                string 目标ID = Mainload.Member_now[目标][0];

                // ① 这人已经有先生了 → 不挑/不生成
                int 先生 = -1;
                // A third slot segment equal to the member's ID means a retainer already serves as
                // that member's teacher.
                for (int k = 0; k < Mainload.MenKe_Now.Count; k++)
                {
                    string[] 位置 = Mainload.MenKe_Now[k][9].Split('|');
                    if (位置.Length >= 3 && 位置[2] == 目标ID) { 先生 = k; break; }
                }
                if (先生 >= 0) return;

                // ② 全家门客里挑：对路 / 年轻 / 这身份还没当先生
                int 挑中 = -1;
                // Takes the first retainer in list order that passes every check; rows with fewer
                // than 17 fields are skipped because fields up to 16 are read.
                for (int k = 0; k < Mainload.MenKe_Now.Count; k++)
                {
                    List<string> 门客 = Mainload.MenKe_Now[k];
                    if (门客 == null || 门客.Count < 17) continue;
                    string[] 技能 = 门客[2].Split('|');
                    if (技能.Length < 7) continue;
                    // TryParse leaves 0 on bad text, and 种类 0 never matches because 培养偏好 is
                    // positive past the early return.
                    int 种类; int.TryParse(技能[6], out 种类);
                    if (种类 != 培养偏好) continue;                       // 对路
                    // Field 16 must parse to a positive number; unparsable text gives 0 and the
                    // row is skipped.
                    int 年龄; int.TryParse(门客[16], out 年龄);
                    if (年龄 <= 0) continue;                              // 年轻
                    if (门客[10] != "0") continue;                 // 空闲（在城里打工/交易的不挑）
                    string[] 位置 = 门客[9].Split('|');                   // 0城市/1士兵/2学制
                    if (位置.Length >= 3 && 位置[2] != "null") continue;  // 这身份已有先生
                    挑中 = k; break;
                }
                // 没有对路的就生成一名
                if (挑中 < 0)
                {
                    // Gender is random, while talent 0 and 品性 5 are passed as fixed values.
                    int 性别 = TrueRandom.GetRanom(2);   // 0/1
                    挑中 = 生成门客(性别, 培养偏好, 0, 5);
                    if (挑中 >= 0) 日志?.LogDebug("全家没有对应门客，已自动生成一名：" + 技能名[培养偏好]);
                }
                if (挑中 < 0) return;

                // The game's ChangeTeacher gets the member index, -1 and the retainer index; the
                // slot string and state are then written here too, so step ① finds this teacher
                // next time and the idle checks skip it.
                FormulaData.ChangeTeacher(目标, -1, 挑中);
                List<string> 先生行 = Mainload.MenKe_Now[挑中];
                string[] 位置0 = 先生行[9].Split('|');
                // Keeps the city and soldier segments and puts the member's ID in the teacher
                // segment, e.g. "0|null|null" for member "12" becomes "0|null|12".
                先生行[9] = 位置0[0] + "|" + 位置0[1] + "|" + 目标ID;// 岗位：这是<主人>的先生
                先生行[10] = "1";                                // 先生
                日志?.LogDebug("自动安排先生：" + 技能名[培养偏好] + "（门客 " + 挑中 + "）");
            }
            catch (Exception 异常) { 日志?.LogWarning("自动安排先生失败：" + 异常.Message); }
        }

        /// <summary>
        /// Appends a new idle retainer to MenKe_Now and returns its index, or -1 when it can't.
        /// 性别 is the gender (0/1), 技能 the skill kind 1..6, 天赋 0 = 无, 品性 0 = 随机.
        /// </summary>
        internal static int 生成门客(int 性别, int 技能, int 天赋, int 品性)
        {
            try
            {
                // Skill kinds below 1 or at or past 技能名.Length are refused, so index 0 of 技能名 can
                // never be created.
                if (Mainload.MenKe_Now == null || 技能 < 1 || 技能 >= 技能名.Length) return -1;
                long 最大 = 0;
                // The new ID is one more than the largest numeric field 0 in the list; non-numeric
                // or empty IDs are ignored, and an empty list yields "1".
                foreach (List<string> 行 in Mainload.MenKe_Now) { long 号; if (行 != null && 行.Count > 0 && long.TryParse(行[0], out 号) && 号 > 最大) 最大 = 号; }
                string 新ID = (最大 + 1).ToString();
                // An out-of-range 品性, including 0, is replaced by TrueRandom.GetRanom(品性名.Length -
                // 1) + 1.
                if (品性 <= 0 || 品性 >= 品性名.Length) 品性 = TrueRandom.GetRanom(品性名.Length - 1) + 1;
                // A talent value is rolled only when a talent kind is given; otherwise it is 0.
                int 天赋值 = 天赋 > 0 ? 50 + TrueRandom.GetRanom(51) : 0;
                // [2] is laid out as Member_now[4]: name|品性|天赋|天赋值|性别|寿元|技能|幸运|0|喜好.
                string 资料 = "门客" + 新ID + "|" + 品性 + "|" + 天赋 + "|" + 天赋值 + "|" + 性别 + "|" + (60 + TrueRandom.GetRanom(21)) + "|" + 技能 + "|" + TrueRandom.GetRanom(101) + "|0|0";
                // The row has 17 fields: the ID, the profile in field 2, stats 经商/乡务/管家 in fields
                // 4 to 6 (each 10 plus GetRanom(51)), slot "0|null|null" in field 9, state "0" in
                // field 10, and "20" in fields 3 and 16. With these values the new row passes the
                // idle and slot checks in both 自动选先生 and 门客自动安排.
                Mainload.MenKe_Now.Add(new List<string> {
                    新ID, "0", 资料, "20",
                    (10 + TrueRandom.GetRanom(51)).ToString(), (10 + TrueRandom.GetRanom(51)).ToString(), (10 + TrueRandom.GetRanom(51)).ToString(),
                    "0", "0", "0|null|null", "0", "0", "0", "0", "0", "0", "20" });
                // The new row is appended last, so its index is Count - 1.
                return Mainload.MenKe_Now.Count - 1;
            }
            catch (Exception 异常) { 日志?.LogWarning("生成门客失败：" + 异常.Message); return -1; }
        }

        /// <summary>
        /// Null or unparsable text reads as 0, so bad stat or bonus fields count as zero instead of
        /// throwing.
        /// </summary>
        private static float 读浮点(string 文本)
        {
            float 值; return float.TryParse(文本, out 值) ? 值 : 0f;
        }

        /// <summary>
        /// Assigns idle retainers to jobs in the current scene's city and adds their stats into
        /// that city's bonus string. Passing 清排除 as true empties 门客工作排除 first, so retainers
        /// released by 解除门客工作 are considered again.
        /// </summary>
        private void 门客自动安排(bool 清排除)
        {
            try
            {
                string 场景 = Mainload.SceneID;
                if (string.IsNullOrEmpty(场景)) return;
                // SceneID must be "S|n" or "C|n" with n a valid CityData_now index; in any other
                // scene nothing happens.
                string[] 段 = 场景.Split('|');
                if (段.Length < 2 || (段[0] != "S" && 段[0] != "C")) return;
                int 城; if (!(int.TryParse(段[1], out 城) && 城 >= 0 && 城 < Mainload.CityData_now.Count)) return;
                if (!门客打工开 && !门客交易开) return;

                if (清排除) 门客工作排除.Clear();

                int 安排数 = 0;
                for (int k = 0; k < Mainload.MenKe_Now.Count; k++)
                {
                    List<string> 门客 = Mainload.MenKe_Now[k];
                    if (门客 == null || 门客.Count < 17) continue;
                    if (门客工作排除.Contains(门客[0])) continue;
                    // Only idle retainers (state 10 "0") are assigned. A teacher set by 自动选先生 has "1",
                    // so it is never taken.
                    if (门客[10] != "0") continue;                 // 空闲
                    string[] 身份 = 门客[9].Split('|');
                    // Retainers holding a soldier or teacher slot are left alone, since only the
                    // city segment is written below.
                    if (身份.Length >= 3 && (身份[1] != "null" || 身份[2] != "null")) continue;

                    float 经商 = 读浮点(门客[4]); float 乡务 = 读浮点(门客[5]); float 管家 = 读浮点(门客[6]);
                    string 选中 = ""; int 城下标 = 0; float 加到 = 0f;
                    // Trade ("18") wins when enabled and 管家 is at least both other stats, ties
                    // included; otherwise work ("17") is chosen when enabled, adding 经商 + 乡务. With
                    // trade on and work off, a retainer whose 管家 is not highest gets no job.
                    if (门客交易开 && 管家 >= 经商 && 管家 >= 乡务)
                    { 选中 = "18"; 城下标 = 1; 加到 = 管家; }
                    else if (门客打工开)
                    { 选中 = "17"; 城下标 = 0; 加到 = 经商 + 乡务; }

                    if (选中 == "") continue;

                    // Example: bonus "10|5|0|0" plus a worker with 经商 20 and 乡务 30 becomes
                    // "60|5|0|0"; 解除门客工作 later subtracts the same fields.
                    string[] 城加成 = Mainload.CityData_now[城][0][16].Split('|');   // 0打工|1交易|2重建|3保甲
                    if (城加成.Length < 4) continue;
                    城加成[城下标] = (读浮点(城加成[城下标]) + 加到).ToString();
                    Mainload.CityData_now[城][0][16] = string.Join("|", 城加成);

                    // 解除门客工作 reads the city index in segment 0 to find which city's bonus to
                    // reduce.
                    门客[9] = 城.ToString() + "|null|null";              // 只按城占坑，士兵/先生继续是 null
                    门客[10] = 选中;
                    门客[12] = "1";                                // 门客工作状态
                    安排数++;
                }

                if (安排数 > 0)
                {
                    // The city number shown to the player is 1-based.
                    提示文字 = "已安排 " + 安排数 + " 名门客工作（城市 " + (城 + 1) + "）";
                    提示倒计时 = 300;
                    日志.LogDebug("门客自动安排：" + 安排数 + " 名，城市=" + 城);
                }
            }
            catch (Exception 异常) { 日志.LogWarning("门客自动安排失败：" + 异常.Message); }
        }

        /// <summary>
        /// Takes the retainer at 索引 off a city job (states 17 to 20), subtracts its contribution
        /// from the city bonus, resets it to idle and adds its ID to 门客工作排除. It returns false
        /// without changes for other states, bad indices or malformed city data, and false on any
        /// exception.
        /// </summary>
        private bool 解除门客工作(int 索引)
        {
            try
            {
                if (索引 < 0 || 索引 >= Mainload.MenKe_Now.Count) return false;
                List<string> 行 = Mainload.MenKe_Now[索引];
                if (行 == null || 行.Count < 17) return false;
                string 状态 = 行[10];
                if (状态 != "17" && 状态 != "18" && 状态 != "19" && 状态 != "20") return false;

                int 城; string[] 位置 = 行[9].Split('|');
                if (位置.Length < 1 || !int.TryParse(位置[0], out 城)) return false;
                if (城 < 0 || 城 >= Mainload.CityData_now.Count) return false;
                string[] 城加成 = Mainload.CityData_now[城][0][16].Split('|');
                if (城加成.Length < 4) return false;

                // States 17 and 18 subtract the same fields that 门客自动安排 added; 19 and 20 subtract
                // field 15 from segments 2 and 3. Each result is clamped at 0, so a bonus of 40
                // minus stats of 60 becomes 0, not -20.
                float 经商 = 读浮点(行[4]), 乡务 = 读浮点(行[5]), 管家 = 读浮点(行[6]), 加成 = 读浮点(行[15]);
                if (状态 == "17") 城加成[0] = Mathf.Max(0f, 读浮点(城加成[0]) - 经商 - 乡务).ToString();
                else if (状态 == "18") 城加成[1] = Mathf.Max(0f, 读浮点(城加成[1]) - 管家).ToString();
                else if (状态 == "19") 城加成[2] = Mathf.Max(0f, 读浮点(城加成[2]) - 加成).ToString();
                else if (状态 == "20") 城加成[3] = Mathf.Max(0f, 读浮点(城加成[3]) - 加成).ToString();
                Mainload.CityData_now[城][0][16] = string.Join("|", 城加成);

                行[9] = "0|null|null";
                行[10] = "0";                   // 状态=0，不是工作
                行[12] = "1";
                // Without this entry, the next automatic pass would put the now idle retainer
                // straight back to work.
                门客工作排除.Add(行[0]);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Draws the retainer page on each IMGUI call: filters, a scrolling list, a creation form
        /// and the auto-job toggles. Pressing "解除工作…" switches to 绘制门客解除页 and stops drawing this
        /// page for the frame.
        /// </summary>
        private void 绘制门客页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 40), "门客修改", 标题样式);
            if (GUI.Button(new Rect(x + w - 150, y + 2, 150, 34), "解除工作…", 小按钮样式)) { 门客解除面板开 = true; return; }
            float 行y = y + 44;
            GUI.Label(new Rect(x, 行y + 2, 60, 28), "性别", 正文样式);
            string[] 性别名 = { "全部", "女", "男" };
            // Gender filter -1 means all; 0 and 1 are compared with profile segment 4, and the
            // list shows "1" as male.
            for (int i = -1; i <= 1; i++)
                if (选择钮(new Rect(x + 62 + (i + 1) * 56, 行y, 52, 28), 性别名[i + 1], 门客_性别筛选 == i)) 门客_性别筛选 = i;
            GUI.Label(new Rect(x + 240, 行y + 2, 60, 28), "技能", 正文样式);
            // Skill filter 0 is drawn as 技能名[0] but applies no filtering, since only values above
            // 0 are compared.
            for (int i = 0; i < 技能名.Length; i++)
                if (选择钮(new Rect(x + 300 + i * 56, 行y, 52, 28), 技能名[i], 门客_技能筛选 == i)) 门客_技能筛选 = i;
            行y += 32;
            GUI.Label(new Rect(x, 行y + 2, 60, 28), "天赋", 正文样式);
            for (int i = -1; i < 天赋名.Length; i++)
                if (选择钮(new Rect(x + 62 + (i + 1) * 56, 行y, 52, 28), i < 0 ? "全部" : 天赋名[i], 门客_天赋筛选 == i)) 门客_天赋筛选 = i;
            行y += 34;

            // A retainer passes when each filter is "all" or matches its name segment: 4 gender, 6 skill, 2 talent.
            List<List<string>> 表 = new List<List<string>>();
            // If scanning fails partway, the list keeps whatever was collected up to that point.
            try
            {
                foreach (List<string> 门客 in Mainload.MenKe_Now)
                {
                    if (门客 == null || 门客.Count < 17) continue;
                    string[] 段 = 门客[2].Split('|');
                    if (段.Length < 7) continue;
                    if (门客_性别筛选 >= 0 && 段[4] != 门客_性别筛选.ToString()) continue;
                    if (门客_技能筛选 > 0 && 段[6] != 门客_技能筛选.ToString()) continue;
                    if (门客_天赋筛选 >= 0 && 段[2] != 门客_天赋筛选.ToString()) continue;
                    表.Add(门客);
                }
            }
            catch { }
            GUI.Label(new Rect(x, 行y, w, 26), "符合条件的门客：" + 表.Count + " 名", 正文样式);
            行y += 28;
            // The list takes the remaining height minus 186 pixels kept for the form and toggles
            // below it, but never less than 120.
            float 列表高 = Mathf.Max(120, h - (行y - y) - 186);
            Rect 视口 = new Rect(x, 行y, w, 列表高);
            禁止拖动区域.Add(视口);
            // Content height grows by 28 pixels per row so the view can scroll; the scroll
            // position is shared with the release page.
            门客解除滚动 = GUI.BeginScrollView(视口, 门客解除滚动, new Rect(0, 0, w - 20, Mathf.Max(列表高, 表.Count * 28 + 4)));
            for (int n = 0; n < 表.Count; n++)
            {
                string 行文 = "";
                try
                {
                    string[] 段 = 表[n][2].Split('|');
                    int 技, 赋; int.TryParse(段[6], out 技); int.TryParse(段[2], out 赋);
                    // A malformed row shows as an empty line because the catch leaves 行文 blank; an
                    // out-of-range skill or talent shows "?".
                    行文 = 段[0] + "　" + (段[4] == "1" ? "男" : "女") + "　" + (技 > 0 && 技 < 技能名.Length ? 技能名[技] : "?") + "　天赋 " + (赋 >= 0 && 赋 < 天赋名.Length ? 天赋名[赋] : "?")
                        + "　" + 表[n][3] + " 岁　经商 " + 表[n][4] + " 乡务 " + 表[n][5] + " 管家 " + 表[n][6] + (表[n][10] == "0" ? "　空闲" : "");
                }
                catch { }
                GUI.Label(new Rect(4, n * 28 + 2, w - 30, 26), 行文, 正文样式);
            }
            GUI.EndScrollView();
            行y += 列表高 + 6;

            GUI.Label(new Rect(x, 行y + 2, 80, 28), "新增门客", 副标题样式);
            for (int i = 0; i <= 1; i++)
                if (选择钮(new Rect(x + 90 + i * 56, 行y, 52, 28), 性别名[i + 1], 门客_新增性别 == i)) 门客_新增性别 = i;
            // The creation form offers skills from 1 up, matching what 生成门客 accepts; 品性 index 0 is
            // also offered.
            for (int i = 1; i < 技能名.Length; i++)
                if (选择钮(new Rect(x + 210 + (i - 1) * 56, 行y, 52, 28), 技能名[i], 门客_新增技能 == i)) 门客_新增技能 = i;
            for (int i = 0; i < 天赋名.Length; i++)
                if (选择钮(new Rect(x + 560 + i * 56, 行y, 52, 28), 天赋名[i], 门客_新增天赋 == i)) 门客_新增天赋 = i;
            行y += 32;
            // 品性 buttons wrap after 8 per row, e.g. index 9 sits in column 1 of the second row.
            for (int i = 0; i < 品性名.Length; i++)
                if (选择钮(new Rect(x + (i % 8) * 62, 行y + (i / 8) * 32, 58, 28), 品性名[i], 门客_新增品性 == i)) 门客_新增品性 = i;
            GUI.Label(new Rect(x + 510, 行y + 34, 50, 28), "数量", 正文样式);
            门客_数量输入 = 画输入框(new Rect(x + 560, 行y + 32, 70, 30), 门客_数量输入, 3);
            if (GUI.Button(new Rect(x + 640, 行y + 32, 110, 30), "生成", 按钮样式))
            {
                // An empty or bad count makes one; at most 100 at a time.
                int 数 = Mathf.Clamp(取整(门客_数量输入), 1, 100), 成 = 0;
                // Creations that return -1 are not counted in the message.
                for (int i = 0; i < 数; i++) if (生成门客(门客_新增性别, 门客_新增技能, 门客_新增天赋, 门客_新增品性) >= 0) 成++;
                提示文字 = "已生成 " + 成 + " 名门客"; 提示倒计时 = 300;
            }
            行y += 72;

            门客打工开 = GUI.Toggle(new Rect(x, 行y, 200, 28), 门客打工开, " 空闲门客自动打工", 开关样式);
            门客交易开 = GUI.Toggle(new Rect(x + 210, 行y, 200, 28), 门客交易开, " 空闲门客自动交易", 开关样式);
            // The config entries are written from the toggle values on every frame.
            配置_门客打工.Value = 门客打工开;
            配置_门客交易.Value = 门客交易开;
            // A manual pass sends true, so previously released retainers are assigned again.
            if (GUI.Button(new Rect(x + 420, 行y - 2, 150, 32), "立即安排一次", 按钮样式)) 门客自动安排(true);
            永远20岁开 = GUI.Toggle(new Rect(x + 590, 行y, 200, 28), 永远20岁开, " 门客永远 20 岁", 开关样式);
            配置_永远20岁.Value = 永远20岁开;
            行y += 32;
            GUI.Label(new Rect(x, 行y, w, 26), "自动安排只在城市 / 商业街场景里进行，每 2 秒一次；手动安排会把解除过的门客重新算进来。", 提示样式);
            if (提示倒计时 > 0) GUI.Label(new Rect(x, 行y + 28, w, 26), 提示文字, 提示样式);
        }

        /// <summary>
        /// Lists retainers in states 17 to 20 with checkboxes and releases the checked ones through
        /// 解除门客工作. 门客解除勾选 holds MenKe_Now indices, not IDs.
        /// </summary>
        private void 绘制门客解除页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 40), "门客修改 · 解除工作", 标题样式);
            if (GUI.Button(new Rect(x + w - 110, y + 2, 110, 34), "返回", 小按钮样式))
            { 门客解除面板开 = false; return; }

            int 语言 = 0;
            // SetData[4] selects the text language; 0 is used when it can't be read.
            try { 语言 = Mainload.SetData[4]; } catch { }
            List<int> 工作中 = new List<int>();
            try
            {
                for (int i = 0; i < Mainload.MenKe_Now.Count; i++)
                {
                    List<string> 门客 = Mainload.MenKe_Now[i];
                    if (门客 == null || 门客.Count < 17) continue;
                    string 状态 = 门客[10];
                    if (状态 == "17" || 状态 == "18" || 状态 == "19" || 状态 == "20") 工作中.Add(i);
                }
            }
            catch { }
            GUI.Label(new Rect(x, y + 44, w, 28), "正在工作的门客：" + 工作中.Count + " 名（勾选后点「解除勾选的工作」，可以多选）", 正文样式);

            if (GUI.Button(new Rect(x, y + 76, 90, 30), "全选", 小按钮样式))
                foreach (int i in 工作中) 门客解除勾选.Add(i);
            if (GUI.Button(new Rect(x + 96, y + 76, 90, 30), "清空勾选", 小按钮样式))
                门客解除勾选.Clear();
            if (GUI.Button(new Rect(x + 192, y + 76, 170, 30), "解除勾选的工作", 按钮样式))
            {
                int 做了 = 0;
                // A copy of the checked set is iterated, and the set is then cleared whether or
                // not each release succeeded.
                foreach (int i in new List<int>(门客解除勾选))
                {
                    if (解除门客工作(i)) 做了++;
                }
                门客解除勾选.Clear();
                提示文字 = "已解除 " + 做了 + " 名门客的工作";
                提示倒计时 = 300;
            }

            // The list starts below the header and buttons and keeps at least 100 pixels of
            // height.
            float 列表顶 = y + 116, 列表高 = Mathf.Max(100, h - 116 - 8);
            Rect 视口 = new Rect(x, 列表顶, w, 列表高);
            Rect 内容 = new Rect(0, 0, w - 20, Mathf.Max(列表高, 工作中.Count * 36 + 8));
            禁止拖动区域.Add(视口);
            门客解除滚动 = GUI.BeginScrollView(视口, 门客解除滚动, 内容);
            for (int n = 0; n < 工作中.Count; n++)
            {
                int i = 工作中[n];
                List<string> 行 = Mainload.MenKe_Now[i];
                string 名字 = "", 工作 = "", 城 = "";
                try
                {
                    名字 = 行[2].Split('|')[0];
                    // The state in field 10 indexes the state text. On any failure the catch leaves the
                    // labels empty.
                    工作 = AllText.Text_AllMemberState[int.Parse(行[10])][语言];
                    // The city label is the part of the city name before its first '~'.
                    int 城下; if (int.TryParse(行[9].Split('|')[0], out 城下)) 城 = AllText.Text_City[城下][语言].Split('~')[0];
                }
                catch { }
                bool 勾 = 门客解除勾选.Contains(i);
                bool 新勾 = GUI.Toggle(new Rect(2, n * 36 + 4, w - 30, 30), 勾, " " + 名字 + "　" + 工作 + (城.Length > 0 ? "　" + 城 : ""), 开关样式);

                // The set changes only when the toggle's value changes, so untouched rows keep
                // their state.
                if (新勾 != 勾) { if (新勾) 门客解除勾选.Add(i); else 门客解除勾选.Remove(i); }
            }
            GUI.EndScrollView();

            if (提示倒计时 > 0) GUI.Label(new Rect(x, 列表顶 + 列表高 - 26, w, 24), 提示文字, 提示样式);
        }
        /// <summary>
        /// Draws the character page for the Member_now row chosen by 角色目标: title dropdowns, numeric
        /// fields with set and lock buttons, trait dropdowns, a fill-all button and auto options.
        /// All edits are written straight into the row's string fields.
        /// </summary>
        private void 绘制角色页(float x, float y, float w, float h)
        {
            GUI.Label(new Rect(x, y, w, 44), "角色属性", 标题样式);

            int 总数 = 0;
            try { 总数 = Mainload.Member_now == null ? 0 : Mainload.Member_now.Count; } catch { }
            if (总数 <= 0) { GUI.Label(new Rect(x, y + 44, w, 30), "还没读到家族成员。", 正文样式); return; }
            if (角色目标 < 0 || 角色目标 >= 总数) 角色目标 = 0;

            // Arrows wrap around: with 5 members, ◀ from 0 gives (0 - 1 + 5) % 5 = 4. Setting
            // 角色输入缓存 to -1 forces the inputs to reload.
            if (GUI.Button(new Rect(x, y + 44, 34, 30), "◀", 小按钮样式)) { 角色目标 = (角色目标 - 1 + 总数) % 总数; 角色输入缓存 = -1; }
            if (GUI.Button(new Rect(x + 44, y + 44, 34, 30), "▶", 小按钮样式)) { 角色目标 = (角色目标 + 1) % 总数; 角色输入缓存 = -1; }

            List<string> 行 = null;
            try { 行 = Mainload.Member_now[角色目标]; } catch { }
            if (行 == null) { GUI.Label(new Rect(x, y + 86, w, 30), "读取成员数据失败。", 正文样式); return; }

            string 姓名 = "?"; string 性别 = "?";
            // Segment 4 of field 4 is gender, with "1" shown as male, as on the retainer page.
            try { string[] 信息 = 行[4].Split('|'); 姓名 = 信息[0]; 性别 = (信息.Length > 4 && 信息[4] == "1") ? "男" : "女"; } catch { }
            GUI.Label(new Rect(x + 90, y + 47, w - 90, 30), "目标：" + 姓名 + "（" + 性别 + "）· 第 " + (角色目标 + 1) + " / " + 总数 + " 位", 副标题样式);

            float 行顶 = y + 44 + 40;

            // 功名 / 封地 / 爵位 / 官服：小标签 + 大按钮，点开是下拉
            GUI.Label(new Rect(x, 行顶 + 3, 60, 26), "功名", 正文样式);
            // Opening one dropdown closes the others; an open dropdown is drawn and the method
            // returns, so nothing below it is drawn that frame.
            if (GUI.Button(new Rect(x + 62, 行顶, 300, 28), 功名名(行) + " ▼", 小按钮样式)) { 关全部下拉(); 功名下拉开 = true; }
            if (功名下拉开) { 画功名下拉(x + 62, 行顶 + 30, 行); return; }
            行顶 += 30;

            GUI.Label(new Rect(x, 行顶 + 3, 60, 26), "封地", 正文样式);
            if (GUI.Button(new Rect(x + 62, 行顶, 300, 28), 所选封地名(行) + " ▼", 小按钮样式)) { 关全部下拉(); 封地下拉开 = true; }
            if (封地下拉开) { 画封地下拉(x + 62, 行顶 + 30, 行); return; }
            行顶 += 30;

            GUI.Label(new Rect(x, 行顶 + 3, 60, 26), "爵位", 正文样式);
            if (GUI.Button(new Rect(x + 62, 行顶, 300, 28), 爵位名(行) + " ▼", 小按钮样式)) { 关全部下拉(); 爵位下拉开 = true; }
            if (爵位下拉开) { 画爵位下拉(x + 62, 行顶 + 30, 行); return; }
            行顶 += 30;

            GUI.Label(new Rect(x, 行顶 + 3, 60, 26), "官服", 正文样式);
            if (GUI.Button(new Rect(x + 62, 行顶, 300, 28), 官服名(行) + " ▼", 小按钮样式)) { 关全部下拉(); 官服下拉开 = true; }
            if (官服下拉开) { 画官服下拉(x + 62, 行顶 + 30, 行); return; }
            行顶 += 30;

            // Inputs reload only when the target changes, so typed text survives from frame to
            // frame.
            if (角色输入缓存 != 角色目标)
            {
                角色输入缓存 = 角色目标;
                for (int i = 0; i < 角色数值列.Length; i++) { string v = "0"; try { v = 行[角色数值列[i]]; } catch { } 角色数值输入[i] = v; }
                try { 幸运输入 = 行[4].Split('|')[7]; } catch { 幸运输入 = "0"; }
                // 爵位选封地 takes the fief segment of field 14; unparsable text leaves TryParse's 0.
                try { int.TryParse(行[14].Split('|')[1], out 爵位选封地); } catch { 爵位选封地 = 0; }
                // 天赋/技能：读当前值，读不到写 0
                try { 天赋值输入 = 行[4].Split('|')[3]; } catch { 天赋值输入 = "0"; }
                try { 技能等级输入 = 行[33]; } catch { 技能等级输入 = "0"; }
            }

            string 成员ID = ""; try { 成员ID = 行[0]; } catch { }
            // The returned array is the one stored in 成员锁, so changes to 锁 below persist for this
            // member ID.
            int[] 锁 = 取锁(成员ID);

            // 数值：当前 + 输入值 + 设置（+ 锁）
            float 录顶 = 行顶;
            for (int i = 0; i < 角色数值名.Length; i++)
            {
                string 当前 = "0"; try { 当前 = 行[角色数值列[i]]; } catch { }
                GUI.Label(new Rect(x, 录顶 + 4, 64, 26), 角色数值名[i], 正文样式);
                GUI.Label(new Rect(x + 66, 录顶 + 4, 130, 26), "当前：" + 当前, 正文样式);
                角色数值输入[i] = 画输入框(new Rect(x + 200, 录顶, 90, 28), 角色数值输入[i], 12);

                if (GUI.Button(new Rect(x + 294, 录顶, 54, 28), "设置", 小按钮样式))
                {
                    // Values are clamped to 0..999999 before writing, e.g. "-5" is written as 0.
                    int v = 取整(角色数值输入[i]); if (v < 0) v = 0; if (v > 999999) v = 999999;
                    try { 行[角色数值列[i]] = v.ToString(); } catch { }
                    角色数值输入[i] = v.ToString();
                    提示文字 = 姓名 + " 的" + 角色数值名[i] + "已设为 " + v;
                    提示倒计时 = 240;
                }

                // Only stats with a lock slot get a lock button.
                int f = 锁位找(i);
                if (f >= 0)
                {
                    bool 锁住 = 锁[f] >= 0;
                    if (GUI.Button(new Rect(x + 352, 录顶, 58, 28), 锁住 ? "已锁" : "锁", 锁住 ? 选中按钮样式 : 小按钮样式))
                    {
                        // Locking stores the current value (0 if unparsable); -1 means unlocked.
                        if (锁住) 锁[f] = -1; else { int 值; int.TryParse(当前, out 值); 锁[f] = 值; }
                        提示文字 = 锁住 ? 角色数值名[i] + "已解锁" : 角色数值名[i] + "已锁在 " + 锁[f];
                        提示倒计时 = 240;
                    }
                }
                录顶 += 28;
            }

            // 幸运
            string 幸值 = "0"; try { 幸值 = 行[4].Split('|')[7]; } catch { }
            GUI.Label(new Rect(x, 录顶 + 4, 64, 26), "幸运", 正文样式);
            GUI.Label(new Rect(x + 66, 录顶 + 4, 130, 26), "当前：" + 幸值, 正文样式);
            幸运输入 = 画输入框(new Rect(x + 200, 录顶, 90, 28), 幸运输入, 9);
            if (GUI.Button(new Rect(x + 294, 录顶, 54, 28), "设置", 小按钮样式))
            {
                int v = 取整(幸运输入); if (v < 0) v = 0; if (v > 999999) v = 999999;
                // Luck is segment 7 of the profile in field 4, the same place the display above
                // reads it from.
                写资料串(行, 7, v.ToString());
                幸运输入 = v.ToString(); 提示文字 = 姓名 + " 的幸运已设为 " + v; 提示倒计时 = 240;
            }
            录顶 += 28;

            // 喜好 / 品性 / 天赋 / 技能
            const float 键宽 = 300, 按钮宽 = 240;
            GUI.Label(new Rect(x, 录顶 + 3, 60, 26), "喜好", 正文样式);
            if (GUI.Button(new Rect(x + 62, 录顶, 键宽, 28), 喜好名(行) + " ▼", 小按钮样式)) { 关全部下拉(); 喜好下拉开 = true; }
            if (喜好下拉开) { 画喜好下拉(x + 62, 录顶 + 30, 行); return; }
            录顶 += 28;
            GUI.Label(new Rect(x, 录顶 + 3, 60, 26), "品性", 正文样式);
            if (GUI.Button(new Rect(x + 62, 录顶, 键宽, 28), 成员品性名(行) + " ▼", 小按钮样式)) { 关全部下拉(); 品性下拉开 = true; }
            if (品性下拉开) { 画品性下拉(x + 62, 录顶 + 30, 行); return; }
            录顶 += 28;
            GUI.Label(new Rect(x, 录顶 + 3, 60, 26), "天赋", 正文样式);
            if (GUI.Button(new Rect(x + 62, 录顶, 按钮宽, 28), 成员天赋名(行) + "（100）▼", 小按钮样式)) { 关全部下拉(); 天赋下拉开 = true; }
            if (天赋下拉开) { 画天赋下拉(x + 62, 录顶 + 30, 行); return; }
            录顶 += 28;
            GUI.Label(new Rect(x, 录顶 + 3, 60, 26), "技能", 正文样式);
            if (GUI.Button(new Rect(x + 62, 录顶, 按钮宽, 28), 成员技能名(行) + "（等级10）▼", 小按钮样式)) { 关全部下拉(); 技能下拉开 = true; }
            if (技能下拉开) { 画技能下拉(x + 62, 录顶 + 30, 行); return; }
            录顶 += 28;

            if (GUI.Button(new Rect(x, 录顶, 300, 34), "全属性一键满（按游戏上限）", 按钮样式))
            {
                全属性满(行);
                // After filling, slot 0 (年龄) is locked at field 6's value and the other three at
                // 20, 100 and 100; the inputs are then refreshed from the row.
                try { 锁[0] = 取整(行[6]); } catch { }
                锁[1] = 20; 锁[2] = 100; 锁[3] = 100;
                for (int i = 0; i < 角色数值列.Length; i++) { try { 角色数值输入[i] = 行[角色数值列[i]]; } catch { } }
                try { 幸运输入 = 行[4].Split('|')[7]; } catch { }
                提示文字 = "已拉满并锁住 年龄/体力/健康/心情"; 提示倒计时 = 240;
            }
            录顶 += 38;

            // 物品数量
            int 寿丹 = 读物品数量(68), 极品 = 读物品数量(72);
            string 寿元 = "0"; try { 寿元 = 行[4].Split('|')[5]; } catch { }
            GUI.Label(new Rect(x, 录顶 + 2, 260, 26), "长寿丹 " + 寿丹 + "　极品 " + 极品 + "　寿元 " + 寿元, 提示样式);
            录顶 += 30;

            // Each toggle is copied into its config entry every frame.
            成人自动装备 = GUI.Toggle(new Rect(x, 录顶, 210, 28), 成人自动装备, " 成年人进档自动装备", 开关样式); 配置_成人自动装备.Value = 成人自动装备;
            自动配马 = GUI.Toggle(new Rect(x + 220, 录顶, 150, 28), 自动配马, " 自动配马", 开关样式); 配置_自动配马.Value = 自动配马;
            自动吃长寿丹 = GUI.Toggle(new Rect(x + 380, 录顶, 200, 28), 自动吃长寿丹, " 自动吃长寿丹", 开关样式); 配置_自动吃丹.Value = 自动吃长寿丹;
            自动全满族人 = GUI.Toggle(new Rect(x + 590, 录顶, 280, 28), 自动全满族人, " 读档自动全满全族", 开关样式); 配置_自动全满族人.Value = 自动全满族人;
            录顶 += 30;
            GUI.Label(new Rect(x, 录顶, w, 26), "体力按年龄上限、其余封顶 100，年龄不动；年龄/体力/健康/心情可点「锁」锁住。", 提示样式);
            录顶 += 26;
            GUI.Label(new Rect(x, 录顶, w, 26), "「读档自动全满全族」：每次加载存档时，把 Member_now 里所有家族成员的属性拉满一次。", 提示样式);

            if (提示倒计时 > 0) GUI.Label(new Rect(x, 录顶 + 24, w, 26), 提示文字, 提示样式);
        }
        // 锁的顺序：0..3 → 年龄/体力/健康/心情
        private static int 锁位找(int i)
        {
            // Matching is by display name, so any stat with a different name gets -1 and no lock
            // button.
            if (角色数值名[i] == "年龄") return 0;
            if (角色数值名[i] == "体力") return 1;
            if (角色数值名[i] == "健康") return 2;
            if (角色数值名[i] == "心情") return 3;
            return -1;
        }

        /// <summary>
        /// Returns the lock array for a member ID, creating and storing {-1,-1,-1,-1} (all
        /// unlocked) when the entry is missing or null; an empty ID gets its own entry too.
        /// </summary>
        private int[] 取锁(string 成员ID)
        {
            int[] 列;
            if (!成员锁.TryGetValue(成员ID, out 列) || 列 == null) { 列 = new[] { -1, -1, -1, -1 }; 成员锁[成员ID] = 列; }
            return 列;
        }

        /// <summary>
        /// Field 13 is the rank index: a value below 0 or past the table shows "无", and a parse or
        /// lookup failure shows "?".
        /// </summary>
        private static string 功名名(List<string> 行)
        {
            try
            {
                int k = int.Parse(行[13]);
                if (k < 0 || k >= AllText.Text_All_GongMing.Count) return "无";
                return AllText.Text_All_GongMing[k][Mainload.SetData[4]];
            }
            catch { return "?"; }
        }

        /// <summary>
        /// Steps the rank by 步 through -1 ("无") to n-1 with wrap-around; for n = 5, 4 + 1 gives -1
        /// and -1 - 1 gives 4.
        /// </summary>
        private void 循环功名(List<string> 行, int 步)
        {
            try
            {
                int n = AllText.Text_All_GongMing.Count;
                int k = int.Parse(行[13]) + 步;
                if (k < -1) k = n - 1;      // 再往前就回到最后一个
                if (k >= n) k = -1;         // 再往后就回到"无"
                行[13] = k.ToString();
                提示文字 = "功名：" + 功名名(行);
                提示倒计时 = 240;
            }
            catch { }
        }

        // 爵位在文本里是"某位@某地"两条串拼出来的
        private static string 爵位名(List<string> 行)
        {
            try
            {
                string[] 包 = 行[14].Split('|');
                // Field 14 holds "title|fief". "0|0" means none.
                int 位 = int.Parse(包[0]); int 地 = int.Parse(包[1]);
                if (位 == 0 && 地 == 0) return "无";
                // The title text holds '@', which is replaced by the fief name in the same
                // language.
                return AllText.Text_AllJueWei[位][Mainload.SetData[4]].Replace("@", AllText.Text_AllFengdi[地][Mainload.SetData[4]]);
            }
            catch { return "?"; }
        }

        // 爵位必须跟一块封地才算落地；优先用角色自己那块，没有就在领地里找一块空的给它占上
        private void 循环爵位(List<string> 行, int 步)
        {
            try
            {
                // Wraps within 0..n-1; landing on 0 removes the title through 循环爵位设置.
                int n = AllText.Text_AllJueWei.Count;
                int j = 爵位当前值(行) + 步;
                if (j < 0) j = n - 1;
                if (j >= n) j = 0;
                循环爵位设置(行, j);
                提示倒计时 = 240;
            }
            catch { }
        }

        /// <summary>
        /// An unparsable rank reads as -1 (无), and an unparsable title as 0.
        /// </summary>
        private static int 功名当前值(List<string> 行) { int v; return int.TryParse(行[13], out v) ? v : -1; }
        private static int 爵位当前值(List<string> 行) { try { return int.Parse(行[14].Split('|')[0]); } catch { return 0; } }

        // 爵位（只给爵位本身）：位=爵名下标，地=角色自己那块封地（-1 沿用）
        // 优先用角色自己那块的封地号；没有（或是-1）就沿用已记录的；还没有才去找一块空封地
        private void 循环爵位设置(List<string> 行, int j, int 优先封地 = -1)
        {
            try
            {
                // Index 0 or below frees the recorded fief and clears field 14 to "0|0", the same value
                // 爵位名 shows as "无".
                if (j <= 0) { try { int 旧 = int.Parse(行[14].Split('|')[1]); if (旧 > 0) Mainload.Fengdi_now[旧][0] = "0"; } catch { } 行[14] = "0|0"; 提示文字 = "爵位：无"; return; }          // -- 无 → 摘掉
                // The fief is chosen in this order: 优先封地 if positive, else the recorded one, else
                // the first free slot from 1 up; slot 0 is never picked.
                int i = 优先封地;                                                              // 角色自己那块
                if (i <= 0) { try { int.TryParse(行[14].Split('|')[1], out i); } catch { } } // 或者已记录的
                if (i <= 0)                                                                    // 还没有 → 挑一块空的
                {
                    int i空 = -1;
                    // A slot counts as free when its field 0 is "0"; taking it marks it "1".
                    try { for (int s = 1; s < Mainload.Fengdi_now.Count; s++) if (Mainload.Fengdi_now[s][0] == "0") { i空 = s; break; } } catch { }
                    // With no free slot, the row is left unchanged.
                    if (i空 <= 0) { 提示文字 = "没有空封地可封（要先去占城/扩张）"; return; }
                    try { Mainload.Fengdi_now[i空][0] = "1"; } catch { }
                    i = i空;
                }
                行[14] = j + "|" + i;                                                    // 爵位 = j（满不满级都给）
                // Maps title index to the level written into the look, field 12: 4→1, 3→4, 2→5, 1→6. Any other
                // index gets level 0 and the "0@0@0@-1@-1|0" form. For example, j=3 writes
                // "5@4@0@-1@-1|0".
                try { int 级 = 0; if (j == 4) 级 = 1; else if (j == 3) 级 = 4; else if (j == 2) 级 = 5; else if (j == 1) 级 = 6;
                       行[12] = 级 > 0 ? "5@" + 级 + "@0@-1@-1|0" : "0@0@0@-1@-1|0"; } catch { }
                提示文字 = "爵位：" + 爵位名(行);
            }
            catch { }
        }

        // ---------------------------------------------------------- 下拉（手机/PC 通用）
        // 展开后下面的内容不再画；下拉本身是个滚动框，不用去找滚轮

        // 画一个滚动选择框。选项是 (值, 名字)；返回 true = 这一帧选了一项
        private bool 画下拉(float x, float y, float 宽, List<KeyValuePair<int, string>> 选项, int 选中值, ref Vector2 滚动, out int 选中)
        {
            // Draws up to 9 visible option rows in a scrolling box. On a click it sets 选中 to the
            // picked key and ends the scroll view before returning true, so Begin and End stay
            // paired. Without a click, 选中 keeps 选中值 and the result is false.
            选中 = 选中值;
            float 行高 = 28;
            int 可见 = Mathf.Min(选项.Count, 9);
            // The height fits the visible rows, e.g. 3 options give 3 * 28 + 6 = 90, and is at
            // least 34 for an empty list.
            Rect 框 = new Rect(x, y, 宽, Mathf.Max(34, 可见 * 行高 + 6));
            禁止拖动区域.Add(框);

            // GUI.color is restored after the background is drawn so later controls aren't tinted.
            Color 老 = GUI.color;
            GUI.color = new Color(0.09f, 0.08f, 0.07f, 0.98f);
            GUI.DrawTexture(框, Texture2D.whiteTexture);
            GUI.color = 老;

            Rect 视口 = new Rect(框.x + 2, 框.y + 3, 框.width - 4, 框.height - 6);
            Rect 内容 = new Rect(0, 0, 框.width - 18, 选项.Count * 行高);
            滚动 = GUI.BeginScrollView(视口, 滚动, 内容);
            for (int i = 0; i < 选项.Count; i++)
            {
                bool 这项 = 选项[i].Key == 选中值;
                if (GUI.Button(new Rect(0, i * 行高, 内容.width, 行高 - 2), 选项[i].Value, 这项 ? 选中按钮样式 : 小按钮样式))
                { 选中 = 选项[i].Key; GUI.EndScrollView(); return true; }
            }
            GUI.EndScrollView();
            return false;
        }

        /// <summary>
        /// Builds the rank dropdown: "无" as -1, then one entry per rank text in the current
        /// language ("?" when unreadable). Picking an entry writes field 13 and closes the
        /// dropdown.
        /// </summary>
        private void 画功名下拉(float x, float y, List<string> 行)
        {
            List<KeyValuePair<int, string>> 选项 = new List<KeyValuePair<int, string>>();
            选项.Add(new KeyValuePair<int, string>(-1, "无"));
            int n = 0;
            try { n = AllText.Text_All_GongMing.Count; } catch { }
            for (int i = 0; i < n; i++)
            {
                string 名字 = "?";
                try { 名字 = AllText.Text_All_GongMing[i][Mainload.SetData[4]]; } catch { }
                选项.Add(new KeyValuePair<int, string>(i, 名字));
            }
            int 选中;
            if (画下拉(x, y, 220, 选项, 功名当前值(行), ref 功名下滚, out 选中))
            {
                行[13] = 选中.ToString(); 功名下拉开 = false;
                提示文字 = "功名：" + 功名名(行); 提示倒计时 = 240;
            }
        }
    }
}
