/*
 * Provides box-selection editing of buildings in the map scene: it marks the selected buildings,
 * deletes them, copies them, and pastes them for their build price, keeping the PerBuildScene
 * visuals in the Build* containers in step with the Mainload.BuildInto_* row lists. A selection
 * key is "class|row", for example "M|12", and a visual is found by its GameObject name, which is
 * its row index. Pasting runs in three stages: 重建粘贴预览 clones matching visuals as ghosts, 更新粘贴预览
 * moves them with the mouse each frame, and 执行框选粘贴 charges the price and adds the rows. Most
 * methods need 场景组件缓存 to be set and return early without it. Two coroutines handle follow-up
 * automation after building and the newborn panel.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace CybeRix
{
    public partial class ZongCaiDan : BaseUnityPlugin
    {
        /// <summary>
        /// Draws a 26-pixel square outline at the screen centre of each selected visual. It uses
        /// IMGUI calls, which only work during OnGUI.
        /// </summary>
        void 画选中标记()
        {
            if (框选选中.Count == 0) return;
            Camera c = Camera.main;
            if (c == null || 场景组件缓存 == null) return;
            // The copy gives constant-time lookups for keys built from the PerBuildScene class and
            // the object name, such as "M|12".
            HashSet<string> s = new HashSet<string>(框选选中);
            GUI.color = new Color(1f, 0.85f, 0.3f, 0.95f);
            foreach (Transform root in 建造容器们())
            {
                if (root == null) continue;
                for (int i = 0; i < root.childCount; i++)
                {
                    Transform vis = root.GetChild(i);
                    PerBuildScene pbs = vis.GetComponent<PerBuildScene>();
                    if (pbs == null || !s.Contains(pbs.BuildBigClass + "|" + vis.gameObject.name)) continue;
                    bool valid; Vector3 sp = 建筑屏幕中心(vis, c, out valid);
                    if (!valid) continue;
                    // The rectangle is centred on sp: it starts 13 pixels up and left and is 26
                    // wide, so sp (400, 300) gives a box from (387, 287) to (413, 313).
                    画矩形边框(new Rect(sp.x - 13f, sp.y - 13f, 26f, 26f), 2f);
                }
            }
            // Resets the tint so later GUI drawing is not coloured.
            GUI.color = Color.white;
        }

        // 建筑视觉层（PerBuildScene 渲染块）直接挂在各 Build* 容器下，容器由原版 initShow 创建
        Transform 建筑容器(string 类)
        {
            // Returns null when the scene is not cached, and every caller then gives up quietly.
            if (场景组件缓存 == null) return null;
            Transform ct = 场景组件缓存.transform;
            // "S" maps to BuildShop and "C" to BuildCity. Any other class falls through to
            // BuildShow, so several classes share one container and names can repeat there.
            if (类 == "S") return ct.Find("BuildShop");
            if (类 == "C") return ct.Find("BuildCity");
            return ct.Find("BuildShow"); // M / Z / H / L
        }
        /// <summary>
        /// Builds the visual for the last row of the class list, which is the row AddBuildNew has
        /// just appended. The paste loop calls it once after each add.
        /// </summary>
        void 添加建筑视觉(string 类)
        {
            try
            {
                List<List<string>> tgt = null;
                // The default position column is 3. An unknown class leaves tgt null, and the
                // method returns.
                int di = 3;
                switch (类)
                {
                    // di is the position column of each class, the same indices as in
                    // 执行框选复制.
                    case "M": tgt = Mainload.BuildInto_m; di = 5; break;
                    case "Z": tgt = Mainload.BuildInto_z; di = 3; break;
                    case "S": tgt = Mainload.BuildInto_s; di = 4; break;
                    case "C": tgt = Mainload.BuildInto_c; di = 3; break;
                    case "H": tgt = Mainload.BuildInto_h; di = 3; break;
                    case "L": tgt = Mainload.BuildInto_l; di = 3; break;
                }
                if (tgt == null || tgt.Count == 0) return;
                // With 10 rows, rr is 9, so the visual is named "9" and matches the "class|9" key
                // used elsewhere.
                int rr = tgt.Count - 1;
                List<string> nr = tgt[rr];
                string[] xy = nr[di].Split('|');
                int PA, PB;
                // A position that is not "A|B" with two integers skips the visual entirely.
                if (xy.Length < 2 || !int.TryParse(xy[0], out PA) || !int.TryParse(xy[1], out PB)) return;
                Transform parent = 建筑容器(类);
                if (parent == null) return;
                GameObject prefab = Resources.Load<GameObject>("PerBuildScene");
                if (prefab == null) return;
                GameObject go = UnityEngine.Object.Instantiate(prefab);
                PerBuildScene pbs = go.GetComponent<PerBuildScene>();
                if (pbs != null) { pbs.BuildBigClass = 类; pbs.buildClassID = nr[1]; pbs.PosiA = PA; pbs.PosiB = PB; }
                go.name = rr.ToString();
                go.transform.SetParent(parent);
                go.transform.localScale = Vector3.one;
                // Position is in the container's local space, which is the same space 算锚点 inverts.
                go.transform.localPosition = FormulaData.GetBuildPosi(PA, PB);
            }
            catch (Exception e) { 日志.LogWarning("添加建筑视觉失败：" + e.Message); }
        }
        /// <summary>
        /// Destroys only the first child whose name is the row and whose class matches. A child
        /// without PerBuildScene is also taken, and any exception is swallowed.
        /// </summary>
        void 删建筑视觉(string 类, int 行)
        {
            try
            {
                Transform parent = 建筑容器(类);
                if (parent == null) return;
                string nm = 行.ToString();
                for (int i = 0; i < parent.childCount; i++)
                {
                    Transform ch = parent.GetChild(i);
                    if (ch.gameObject.name != nm) continue;
                    PerBuildScene pbs = ch.GetComponent<PerBuildScene>();
                    // The class check matters because BuildShow holds several classes whose rows
                    // can share a number.
                    if (pbs != null && pbs.BuildBigClass != 类) continue;
                    // Destroy is deferred to the end of the frame, so the child is still counted
                    // until then.
                    UnityEngine.Object.Destroy(ch.gameObject);
                    return;
                }
            }
            catch { }
        }
        /// <summary>
        /// Moves the visual for a row to a new AB position and keeps its PerBuildScene PosiA and
        /// PosiB in step. Like 删建筑视觉, it only acts on the first match.
        /// </summary>
        void 挪建筑视觉(string 类, int 行, int A, int B)
        {
            try
            {
                Transform parent = 建筑容器(类);
                if (parent == null) return;
                string nm = 行.ToString();
                for (int i = 0; i < parent.childCount; i++)
                {
                    Transform ch = parent.GetChild(i);
                    if (ch.gameObject.name != nm) continue;
                    PerBuildScene pbs = ch.GetComponent<PerBuildScene>();
                    if (pbs != null && pbs.BuildBigClass != 类) continue;
                    ch.localPosition = FormulaData.GetBuildPosi(A, B);
                    if (pbs != null) { pbs.PosiA = A; pbs.PosiB = B; }
                    return;
                }
            }
            catch { }
        }
        /// <summary>
        /// Throws away every building visual and calls the scene's own initShow to rebuild them
        /// from the current lists.
        /// </summary>
        void 刷新建造显示()
        {
            try
            {
                // Finds the scene lazily, so this can also initialise the cache.
                if (场景组件缓存 == null) 场景组件缓存 = UnityEngine.Object.FindObjectOfType<PerBackMapScene>();
                if (场景组件缓存 == null) return;
                // 先停掉原版正在跑的增量加物件协程（可能还叠着上一份未完成的），再清空容器，再重建——否则会"叠着加一份"
                foreach (string cm in new string[] { "AddBuildM", "AddBuildZ", "AddBuildS", "AddBuildC", "AddBuildH", "AddBuildL" })
                    场景组件缓存.StopCoroutine(cm);
                // 先解绑(SetParent)再销毁，让容器立刻变空
                foreach (Transform root in 建造容器们())
                {
                    if (root == null) continue;
                    for (int i = root.childCount - 1; i >= 0; i--)
                    {
                        Transform ch = root.GetChild(i);
                        // Detaching first empties childCount at once, because Destroy only takes
                        // effect at the end of the frame.
                        try { ch.SetParent(null, false); } catch { }
                        UnityEngine.Object.Destroy(ch.gameObject);
                    }
                }
                // Reflection is used because initShow may be non-public. If it is not found, the
                // containers stay empty.
                MethodInfo init = typeof(PerBackMapScene).GetMethod("initShow", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (init != null) init.Invoke(场景组件缓存, null);
            }
            catch (Exception e) { 日志.LogWarning("刷新建造显示失败：" + e.Message); }
        }

        /// <summary>
        /// Deletes every selected building through the game's RemoveBuildNew and removes its
        /// visual. Occupied residences are skipped.
        /// </summary>
        void 执行框选删除()
        {
            if (框选选中.Count == 0) return;
            int sceneIndex = 0, field = 0;
            // SceneID is read as "class|index|field": "Z|2|1" gives sceneIndex 2 and field 1, and
            // "M|0" leaves field at 0. Any parse error leaves both at 0.
            try { string[] l = (Mainload.SceneID ?? "").Split('|'); sceneIndex = int.Parse(l[1]); if (l.Length > 2) field = int.Parse(l[2]); } catch { }
            // 按类分组并按行号倒序删（RemoveBuildNew 直接按索引取 List[index]，删除会让后面的行号前移，所以必须倒序）
            Dictionary<string, List<int>> byClass = new Dictionary<string, List<int>>();
            foreach (string sel in 框选选中)
            {
                string[] p = sel.Split('|'); int r;
                // A malformed key is ignored, and so is one that does not count toward skip.
                if (p.Length < 2 || !int.TryParse(p[1], out r)) continue;
                if (!byClass.ContainsKey(p[0])) byClass[p[0]] = new List<int>();
                byClass[p[0]].Add(r);
            }
            int ok = 0, skip = 0;
            foreach (KeyValuePair<string, List<int>> kv in byClass)
            {
                List<int> rows = kv.Value;
                rows.Sort(); // 升序再倒着取
                for (int k = rows.Count - 1; k >= 0; k--)
                {
                    int rr = rows[k];
                    try
                    {
                        // 住宅有人居住/使用就拒绝拆
                        if (kv.Key == "M" && 住宅被占用(rr, sceneIndex)) { skip++; continue; }
                        // For Z and L, field goes in the third argument and the row in the fourth.
                        // Other classes pass the row third and 0 fourth.
                        if (kv.Key == "Z" || kv.Key == "L") FormulaData.RemoveBuildNew(kv.Key, sceneIndex, field, rr, false, false);
                        else FormulaData.RemoveBuildNew(kv.Key, sceneIndex, rr, 0, false, false);
                        // Only the deleted row's visual is removed. The names of the others go
                        // stale until the scene is redrawn.
                        删建筑视觉(kv.Key, rr); ok++;
                    }
                    catch (Exception e) { skip++; 日志.LogWarning("框选删除 " + kv.Key + " 行" + rr + " 失败：" + e.Message); }
                }
            }
            // Cleared because deletions have shifted the row numbers the remaining keys point to; the map
            // is redrawn so each visual is named by its row again.
            框选选中.Clear();
            // The redraw is requested only if at least one building was removed.
            if (ok > 0) Mainload.isUpdateScene = true;
            框选提示 = "已拆 " + ok + " 座" + (skip > 0 ? "，跳过 " + skip + " 座（有人居住/使用中）" : "") + "，退一半钱";
        }

        // ===== 清空本场景建筑 =====
        // 逐座走原版 RemoveBuildNew，按行号倒序删；府邸里有人居住/使用的住宅跳过。
        void 清空本场景建筑()
        {
            // Clears every building of the current scene, but only in M, Z or L scenes. Other
            // classes just get a message.
            string cur = 当前场景类();
            if (cur != "M" && cur != "Z" && cur != "L") { 框选提示 = "这个按钮用于府邸/农庄/墓地场景"; return; }
            int sceneIndex = 0, field = 0;
            try { string[] l = (Mainload.SceneID ?? "").Split('|'); sceneIndex = int.Parse(l[1]); if (l.Length > 2) field = int.Parse(l[2]); } catch { }
            int ok = 0, skip = 0;
            // Walks BuildInto_m backwards, so each removal leaves the indices still to visit
            // unchanged.
            if (cur == "M")
            {
                try
                {
                    for (int r = Mainload.BuildInto_m.Count - 1; r >= 0; r--)
                    {
                        try
                        {
                            if (住宅被占用(r, sceneIndex)) { skip++; continue; }
                            // No visual is removed here, because the isUpdateScene flag set below
                            // redraws the whole scene.
                            FormulaData.RemoveBuildNew("M", sceneIndex, r, 0, false, false); ok++;
                        }
                        catch { skip++; }
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    for (int r = Mainload.BuildInto_z.Count - 1; r >= 0; r--)
                    {
                        // A failed Z or L removal is silently dropped and counted in neither ok
                        // nor skip.
                        try { FormulaData.RemoveBuildNew("Z", sceneIndex, field, r, false, false); ok++; } catch { }
                    }
                }
                catch { }
                try
                {
                    for (int r = Mainload.BuildInto_l.Count - 1; r >= 0; r--)
                    {
                        try { FormulaData.RemoveBuildNew("L", sceneIndex, field, r, false, false); ok++; } catch { }
                    }
                }
                catch { }
            }
            try { 框选选中.Clear(); Mainload.isUpdateScene = true; } catch { }
            int left = 0;
            // left counts the rows still in the lists, which shows skipped and failed buildings
            // together.
            try { left = cur == "M" ? Mainload.BuildInto_m.Count : Mainload.BuildInto_z.Count + Mainload.BuildInto_l.Count; } catch { }
            框选提示 = "本场景已清空 " + ok + " 座" + (skip > 0 ? "，跳过 " + skip + " 座（有人居住/使用中）" : "") + "；剩余 " + left + " 座";
        }

        // 住宅/建筑是否有人居住或在使用；读不出来时按占用处理
        static bool 住宅被占用(int 行, int 场景索引)
        {
            // Kind comes from column 5 of the building's AllBuilddata row. Kinds 8, 3 and 4 look
            // for a member or retainer whose position field holds this building's id. Kind 5
            // checks the book entry, and kind 10 checks whether row[3] is positive. Any other kind
            // counts as free.
            try
            {
                // Rows are always taken from BuildInto_m, so the index must be a residence row. An
                // out-of-range index throws and counts as occupied.
                List<string> row = Mainload.BuildInto_m[行];
                string id = row[0];
                string kind = Mainload.AllBuilddata[int.Parse(row[1])][5];
                if (kind == "8")
                {
                    foreach (List<string> m in Mainload.Member_now) { try { if (m[3].Split('|')[1] == id) return true; } catch { } }
                    foreach (List<string> q in Mainload.Member_qu) { try { if (q[4].Split('|')[1] == id) return true; } catch { } }
                }
                else if (kind == "3")
                {
                    foreach (List<string> m in Mainload.Member_now) { try { if (m[3].Split('|')[2] == id) return true; } catch { } }
                    foreach (List<string> mk in Mainload.MenKe_Now) { try { if (mk[9].Split('|')[1] == id) return true; } catch { } }
                }
                else if (kind == "4")
                {
                    foreach (List<string> mk in Mainload.MenKe_Now) { try { if (mk[9].Split('|')[1] == id) return true; } catch { } }
                }
                else if (kind == "5")
                {
                    // A scene index with no book data throws, and the building is treated as
                    // occupied.
                    List<string> books = Mainload.CangShuGeData_Now[场景索引];
                    for (int i = 0; i < books.Count; i++)
                    {
                        try
                        {
                            // The first entry with this id decides the result: it is free only if
                            // all twelve fields after the id are "null".
                            if (books[i].Split('|')[0] == id) return books[i] != id + "|null|null|null|null|null|null|null|null|null|null|null|null";
                        }
                        catch { }
                    }
                }
                else if (kind == "10")
                {
                    if (int.Parse(row[3]) > 0) return true;
                }
            }
            catch { return true; }
            return false;
        }

        /// <summary>
        /// Replaces the clipboard with one entry per readable selected row: [class, build id, A, B,
        /// column zh, column dcol]. Columns differ by class; for M the position is column 5, zh is
        /// 6 and dcol is 7.
        /// </summary>
        void 执行框选复制()
        {
            框选剪贴板.Clear();
            foreach (string sel in 框选选中)
            {
                string[] pa = sel.Split('|'); int rr;
                if (pa.Length < 2 || !int.TryParse(pa[1], out rr)) continue;
                try
                {
                    List<string> nr = null; int di = 3, zh = 4, dcol = 5;
                    switch (pa[0])
                    {
                        case "M": nr = Mainload.BuildInto_m[rr]; di = 5; zh = 6; dcol = 7; break;
                        case "Z": nr = Mainload.BuildInto_z[rr]; dcol = 10; break;
                        case "S": nr = Mainload.BuildInto_s[rr]; di = 4; zh = 5; dcol = 11; break;
                        case "C": nr = Mainload.BuildInto_c[rr]; dcol = 6; break;
                        case "H": nr = Mainload.BuildInto_h[rr]; dcol = 5; break;
                        case "L": nr = Mainload.BuildInto_l[rr]; dcol = 5; break;
                    }
                    // An unknown class leaves nr null, and the key is skipped.
                    if (nr == null) continue;
                    string[] AB = nr[di].Split('|');
                    // A position without "|" makes AB[1] throw, so that building is left out
                    // silently. The same happens for a row that no longer exists.
                    框选剪贴板.Add(new string[] { pa[0], nr[1], AB[0], AB[1], nr[zh], nr[dcol] });
                }
                catch { }
            }
            框选提示 = "已复制 " + 框选剪贴板.Count + " 座。点“粘贴”后左键点地面放下（按建造价扣钱）";
        }

        static string 当前场景类()
        {
            // A null SceneID becomes "", and the first part is then "".
            try { return (Mainload.SceneID ?? "").Split('|')[0]; } catch { return ""; }
        }
        /// <summary>
        /// In a shop scene, both S and C entries can be placed. Otherwise the class must equal the
        /// scene class, so an "M|0" scene accepts only M.
        /// </summary>
        static bool 此类可粘贴(string 类)
        {
            string cur = 当前场景类();
            if (cur == "S") return 类 == "S" || 类 == "C"; // 商铺商业街里能摆商铺/城市
            return 类 == cur;
        }
        // Price column 1 is "coins|ingots"; "1200|5" adds 1200 coins and 5 ingots. A part that
        // doesn't parse throws, so it and any part after it add nothing.
        static void 加建造价(string 建筑ID, ref long 钱, ref long 元宝)
        {
            string[] 价 = Mainload.AllBuilddata[int.Parse(建筑ID)][1].Split('|'); 钱 += long.Parse(价[0]); if (价.Length > 1) 元宝 += long.Parse(价[1]);
        }
        int 可粘贴数量()
        {
            // Uses the same filter as the paste, so the count matches what would be placed.
            int n = 0;
            foreach (string[] t in 框选剪贴板) if (此类可粘贴(t[0])) n++;
            return n;
        }

        // 按按下瞬间的鼠标位置把它们放下；锚点 = 按下点折算出的 AB，其余按复制时的相对 AB 偏移
        void 执行框选粘贴(Vector2 鼠标)
        {
            // Charges the whole price up front, then adds each building with AddBuildNew and its
            // visual. The price of any building that fails is refunded afterwards.
            Camera c = Camera.main;
            if (c == null || 场景组件缓存 == null) { 框选提示 = "找不到镜头或场景，无法粘贴"; return; }
            // 只放"本场景能放"的建筑：府邸建筑进府邸，商铺/城市建筑进(商业街里的)城市街道；其余丢弃
            List<string[]> cb = new List<string[]>();
            foreach (string[] t in 框选剪贴板) if (此类可粘贴(t[0])) cb.Add(t);
            if (cb.Count == 0) { 框选提示 = "剪贴板里没有当前场景能放的建筑（府邸建筑只能放府邸，商铺/城市建筑放城市街道）"; 粘贴待定 = false; return; }
            // 全部放下所需建造价（按当前场景实际会加进去的那批算）
            long needJ = 0, needB = 0;
            // An entry whose price cannot be read adds nothing to the total.
            foreach (string[] t in cb) { try { 加建造价(t[1], ref needJ, ref needB); } catch { } }
            long j = 读金钱(), b = 读元宝();
            // Both coins and ingots must cover the total. Otherwise nothing is charged or placed.
            if (j < needJ || b < needB) { 框选提示 = "钱不够：这次粘贴要 " + 大数显示(needJ) + " 钱" + (needB > 0 ? " + " + 大数显示(needB) + " 元宝" : "") + "，你现在只有 " + 大数显示(j) + " 钱" + (needB > 0 ? " / " + 大数显示(b) + " 元宝" : ""); return; }
            if (needJ > 0) 写金钱(j - needJ);
            if (needB > 0) 写元宝(b - needB);
            int sceneIndex = 0, field = 0;
            try { string[] l = (Mainload.SceneID ?? "").Split('|'); sceneIndex = int.Parse(l[1]); if (l.Length > 2) field = int.Parse(l[2]); } catch { }
            try
            {
                // Shop scenes use BuildShop and all others BuildShow, falling back to the scene
                // root.
                Transform tParent = 场景组件缓存.transform.Find(当前场景类() == "S" ? "BuildShop" : "BuildShow");
                if (tParent == null) tParent = 场景组件缓存.transform;
                int eA, eB;
                if (!算锚点(鼠标, tParent, out eA, out eB)) { 框选提示 = "算不出落点，换个位置再点"; return; }
                // The first entry's AB is the anchor. If it is (10,4) and the click gives (30,20),
                // an entry copied at (12,5) lands at (32,21).
                int cA = int.Parse(cb[0][2]), cB = int.Parse(cb[0][3]);
                int ok = 0, fail = 0; long 退J = 0, 退B = 0;
                foreach (string[] d in cb)
                {
                    try
                    {
                        int posA = eA + int.Parse(d[2]) - cA, posB = eB + int.Parse(d[3]) - cB;
                        string posi = posA + "|" + posB;
                        // A missing or empty column is passed on as the text "null".
                        string qArg = (d.Length > 5 && !string.IsNullOrEmpty(d[5])) ? d[5] : "null";
                        if (d[0] == "Z" || d[0] == "L") FormulaData.AddBuildNew(d[0], sceneIndex, d[1], posi, field, d[4], true, qArg);
                        else FormulaData.AddBuildNew(d[0], sceneIndex, d[1], posi, 0, d[4], true, qArg);
                        // Called right after AddBuildNew so it picks up the row just appended.
                        添加建筑视觉(d[0]); ok++;
                    }
                    catch (Exception e) { fail++; try { 加建造价(d[1], ref 退J, ref 退B); } catch { } 日志.LogWarning("框选粘贴失败：" + e.Message); }
                }
                // A building that failed to go down is refunded its price.
                if (退J > 0) 写金钱(读金钱() + 退J);
                if (退B > 0) 写元宝(读元宝() + 退B);
                // needJ minus 退J is what was kept after refunds.
                框选提示 = "已粘贴 " + ok + " 座，扣了 " + 大数显示(needJ - 退J) + " 钱" + (fail > 0 ? "，失败 " + fail : "") + "。空格或 Esc 结束粘贴";
            }
            catch (Exception e) { 框选提示 = "粘贴出错：" + e.Message; 日志.LogWarning("框选粘贴出错：" + e); }
        }

        // 把鼠标屏幕坐标折算成该容器 Transform 下的 AB 点坐标（与游戏 MouseMoveInput 同逻辑的逆）
        static bool 算锚点(Vector2 鼠标屏, Transform 根, out int 锚A, out int 锚B)
        {
            // Inverts the AB-to-local layout. After the inversion, ab equals A+B and ba equals
            // B−A. Local (1.64, −82.82) gives ab = 202−182 = 20 and ba = 2, so A = 9 and B = 11.
            // It returns false only when the camera or root is missing.
            锚A = 0; 锚B = 0;
            Camera c = Camera.main;
            if (c == null || 根 == null) return false;
            // Mouse y is flipped because GUI coordinates start at the top-left. The depth is the
            // camera's distance from z = 0.
            Vector3 wp = c.ScreenToWorldPoint(new Vector3(鼠标屏.x, Screen.height - 鼠标屏.y, Mathf.Abs(c.transform.position.z)));
            Vector3 lp = 根.InverseTransformPoint(wp);
            float ab = (-lp.y) / 0.41f - 182f, ba = lp.x / 0.82f;
            锚A = Mathf.RoundToInt((ab - ba) / 2f); 锚B = Mathf.RoundToInt((ab + ba) / 2f);
            return true;
        }

        // 当前同类型建筑里找一座现成的当预览模板
        Transform 找同类建筑视觉(string 类, string 分类号)
        {
            // Returns the first visual of the same class and build id, or null. With null, that
            // building gets no preview.
            try
            {
                foreach (Transform root in 建造容器们())
                {
                    if (root == null) continue;
                    for (int i = 0; i < root.childCount; i++)
                    {
                        Transform ch = root.GetChild(i);
                        PerBuildScene pbs = ch.GetComponent<PerBuildScene>();
                        if (pbs == null) continue;
                        if (pbs.BuildBigClass == 类 && pbs.buildClassID == 分类号) return ch;
                    }
                }
            }
            catch { }
            return null;
        }

        // 重建粘贴预览：克隆几座同类真实建筑当预览体（关掉脚本/碰撞/图形射线，alpha 0.55）
        void 重建粘贴预览()
        {
            // Clears the previous ghosts first, so rebuilding never stacks previews.
            销毁粘贴预览();
            try
            {
                // 粘贴只显示本场景能放的建筑的预览（剪贴板是总的）
                List<string[]> cb = new List<string[]>();
                foreach (string[] t in 框选剪贴板) if (此类可粘贴(t[0])) cb.Add(t);
                if (cb.Count == 0) return;
                int cA = int.Parse(cb[0][2]), cB = int.Parse(cb[0][3]);
                foreach (string[] d in cb)
                {
                    Transform src = 找同类建筑视觉(d[0], d[1]);
                    if (src == null) continue;
                    // The shared root is made once and copies the local transform of the first
                    // template's container, so the local AB positions line up with real buildings.
                    if (预览根 == null && 场景组件缓存 != null)
                    { // 挂到场景根下，位置/旋转/缩放照抄模板所在容器
                        预览根 = new GameObject("框选粘贴预览根");
                        预览根.transform.SetParent(场景组件缓存.transform, false);
                        Transform aParent = src.parent; if (aParent != null) { 预览根.transform.localPosition = aParent.localPosition; 预览根.transform.localRotation = aParent.localRotation; 预览根.transform.localScale = aParent.localScale; }
                    }
                    GameObject pg = UnityEngine.Object.Instantiate(src.gameObject, 预览根 != null ? 预览根.transform : src.parent);
                    pg.name = "框选粘贴预览";
                    // Disabling scripts, colliders and raycast targets stops ghosts from acting or
                    // catching the paste click.
                    foreach (MonoBehaviour mb in pg.GetComponentsInChildren<MonoBehaviour>(true)) mb.enabled = false;
                    foreach (Collider co in pg.GetComponentsInChildren<Collider>(true)) co.enabled = false;
                    foreach (Collider2D co2 in pg.GetComponentsInChildren<Collider2D>(true)) co2.enabled = false;
                    foreach (Graphic g in pg.GetComponentsInChildren<Graphic>(true)) g.raycastTarget = false;
                    // Sets alpha to 0.55 and raises the sorting order by 50 to draw ghosts above
                    // real buildings.
                    foreach (SpriteRenderer sr in pg.GetComponentsInChildren<SpriteRenderer>(true))
                    { Color cc = sr.color; sr.color = new Color(cc.r, cc.g, cc.b, 0.55f); sr.sortingOrder += 50; }
                    pg.transform.localScale = Vector3.one;
                    // Stores each ghost's AB offset from the first entry, the same anchor the
                    // paste uses.
                    预览物.Add(new KeyValuePair<GameObject, Vector2Int>(pg, new Vector2Int(int.Parse(d[2]) - cA, int.Parse(d[3]) - cB)));
                }
            }
            catch (Exception e) { 日志.LogWarning("粘贴预览失败：" + e.Message); 销毁粘贴预览(); }
        }
        // 每帧把预览物放到跟鼠标对应的位置（相对复制锚点的偏移照旧）
        void 更新粘贴预览(Vector2 鼠标屏)
        {
            // Each ghost is placed from its own parent's AB grid, at the mouse anchor plus its
            // stored offset.
            if (预览物.Count == 0) return;
            try
            {
                for (int i = 0; i < 预览物.Count; i++)
                {
                    GameObject o = 预览物[i].Key;
                    if (o == null) continue;
                    Transform prt = o.transform.parent; // AB坐标以父节点为基准
                    int aA, aB;
                    if (!算锚点(鼠标屏, prt, out aA, out aB)) continue;
                    o.transform.localPosition = FormulaData.GetBuildPosi(aA + 预览物[i].Value.x, aB + 预览物[i].Value.y);
                }
            }
            catch { }
        }
        /// <summary>
        /// Destroys every ghost and the root and clears the list. The next rebuild then starts from
        /// nothing.
        /// </summary>
        void 销毁粘贴预览()
        {
            for (int i = 0; i < 预览物.Count; i++)
            {
                try { if (预览物[i].Key != null) UnityEngine.Object.Destroy(预览物[i].Key); } catch { }
            }
            预览物.Clear();
            try { if (预览根 != null) UnityEngine.Object.Destroy(预览根); } catch { }
            预览根 = null;
        }

        // 建造完稍等片刻，再按需自动伺候/农场升级/商铺处理
        internal IEnumerator 建造后自动(bool 府邸, bool 商铺)
        {
            // A realtime wait, so a paused time scale does not hold it up.
            yield return new WaitForSecondsRealtime(0.6f);
            if (府邸)
            {
                try
                {
                    string sid = Mainload.SceneID ?? "";
                    // Farm scenes ("Z|…") run the farm upgrade; other scenes run 执行自动伺候. The shop
                    // step runs independently of this.
                    if (sid.StartsWith("Z|")) 执行农场自动升级(false);
                    else 执行自动伺候(false);
                }
                catch (Exception e) { 日志.LogWarning("建造后自动伺候出错：" + e.Message); }
            }
            if (商铺)
            {
                try { 执行自动商铺(false); }
                catch (Exception e) { 日志.LogWarning("建造后自动商铺出错：" + e.Message); }
            }
        }

        // 新生儿面板：自动配置、取名并确认，不弹窗
        internal IEnumerator 新生儿极速流程(Event_1_PanelA 面板)
        {
            // Waits one frame before reading the panel's fields.
            yield return null;
            try
            {
                const BindingFlags 全部实例 = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                int 宝宝 = -1;
                FieldInfo f = typeof(Event_1_PanelA).GetField("memberIndex_Child", 全部实例);
                if (f != null)
                {
                    object v = f.GetValue(面板);
                    if (v is int) 宝宝 = (int)v;
                }
                // If the panel's index is missing or out of range, the first event's baby id is
                // looked up in Member_now.
                if ((宝宝 < 0 || 宝宝 >= Mainload.Member_now.Count) && Mainload.Event_now != null && Mainload.Event_now.Count > 0)
                {
                    string 宝宝ID = Mainload.Event_now[0][1].Split('|')[0];
                    for (int i = 0; i < Mainload.Member_now.Count; i++)
                        if (Mainload.Member_now[i][0] == 宝宝ID) { 宝宝 = i; break; }
                }
                if (宝宝 >= 0 && 宝宝 < Mainload.Member_now.Count)
                {
                    // MemberIndex_click is set before the configuration runs.
                    Mainload.MemberIndex_click = 宝宝;
                    自动配置新生儿(宝宝);
                    if (培养偏好 > 0) 自动选先生();
                }
                Type t = typeof(Event_1_PanelA);
                FieldInfo 名字字段 = t.GetField("childName", 全部实例);
                string 名字 = 名字字段 == null ? null : 名字字段.GetValue(面板) as string;
                // A missing name, or the text "null", gets a random one through the panel's
                // RandBT.
                if (string.IsNullOrEmpty(名字) || 名字 == "null")
                {
                    MethodInfo rand = t.GetMethod("RandBT", 全部实例);
                    if (rand != null) rand.Invoke(面板, null);
                }
                MethodInfo sure = t.GetMethod("SureBT", 全部实例);
                // SureBT confirms the panel without showing it. If it is not found, nothing is
                // confirmed.
                if (sure != null) sure.Invoke(面板, null);
                日志.LogDebug("新生儿已静默处理（不弹窗）");
            }
            catch (Exception e) { 日志.LogWarning("新生儿静默处理失败：" + e.Message); }
        }
    }
}
