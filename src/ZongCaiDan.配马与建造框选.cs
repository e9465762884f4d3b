/*
 * Adds horses to Mainload.Horse_Have, puts equipment on adult members, gives free horses to adults
 * who have none, and draws the IMGUI toolbar and input layer shown while the build panel is open.
 * 绘制建造框选 runs each GUI event: it watches the panel's open and close edges, places the toolbar
 * above the active build popup, turns key and mouse events into select, delete, copy, paste, move
 * and exit actions, and draws the drag rectangle. Selections are strings of the form "class|index"
 * kept in 框选选中. The flags 框选开, 粘贴待定 and 拖框中 are kept apart so the left button means only one thing
 * at a time. A scene change clears the selection and the cached scene objects, both here and in
 * 刷新场景缓存. 绘制建筑标签 uses the same containers and screen projection to number some building types on
 * the map.
 */
using BepInEx;
using BepInEx.Logging;
using BepInEx.Configuration;
using UnityEngine;
using HarmonyLib;
using System.Collections.Generic;
using System;

namespace CybeRix
{
    public partial class ZongCaiDan : BaseUnityPlugin
    {
        /// <summary>
        /// Appends a seven-string horse record: the type, the 品 and 年 values, the three stats at
        /// indices 3 to 5 that 马属性和 adds up, and "null" at index 6, which 自动给族人配马 treats as a free
        /// slot. A negative 类型 asks for a random type.
        /// </summary>
        private void 添加马(int 类型)
        {
            try
            {
                // Mathf.Max keeps the bound at 1 or more, even when AllHorseShowNum is zero or
                // negative.
                int n = Mathf.Max(1, Mainload.AllHorseShowNum);
                if (类型 < 0) 类型 = TrueRandom.GetRanom(n);
                int 品 = TrueRandom.GetRanom(5) + 1;
                int 年 = 18 + TrueRandom.GetRanom(8);
                // Each of the three stats gets its own random draw plus an offset of 5.
                int 速 = TrueRandom.GetRanom(46) + 5, 力 = TrueRandom.GetRanom(46) + 5, 智 = TrueRandom.GetRanom(46) + 5;
                Mainload.Horse_Have.Add(new List<string>
                {
                    类型.ToString(), 品.ToString(), 年.ToString(), 速.ToString(), 力.ToString(), 智.ToString(), "null"
                });
                提示文字 = "已加一匹马（类型 " + 类型 + "，属性 " + 速 + "/" + 力 + "/" + 智 + "）";
                // The failure path below sets a longer countdown of 300, so error messages stay on
                // screen longer.
                提示倒计时 = 240;
            }
            catch (Exception e) { 提示文字 = "加马失败：" + e.Message; 提示倒计时 = 300; }
        }

        // 给所有成年人（>=18）自动穿装备
        private void 自动给成年人穿装备()
        {
            try
            {
                // With no member list the method returns before the debug log is written.
                if (Mainload.Member_now == null) return;
                for (int i = 0; i < Mainload.Member_now.Count; i++)
                {
                    List<string> M = Mainload.Member_now[i];
                    // Age is read from index 6, so rows with fewer than seven fields are skipped.
                    if (M == null || M.Count < 7) continue;
                    int age;
                    // A non-numeric age is treated the same as an underage one.
                    if (!int.TryParse(M[6], out age) || age < 18) continue;  // 跳过未成年
                    // The inner catch keeps one member's failure from stopping the loop, and that
                    // error is not logged.
                    try { 自动穿装备(i); } catch { }
                }
                // The count logged is the whole member list, not only the adults who were checked.
                日志.LogDebug("成年人自动装备：检查了 " + Mainload.Member_now.Count + " 人");
            }
            catch (Exception e) { 日志.LogWarning("成年人自动装备失败：" + e.Message); }
        }

        /// <summary>
        /// Adds the stat fields 3 to 5 of horse i, treating a field that does not parse as 0. For
        /// example "20", "30", "x" gives 50. Any exception, such as a bad index or a null row,
        /// makes the whole sum 0.
        /// </summary>
        private static int 马属性和(int i) { try { var 马 = Mainload.Horse_Have[i]; int s = 0; for (int k = 3; k <= 5; k++) { int v; if (int.TryParse(马[k], out v)) s += v; } return s; } catch { return 0; } }

        // 把空马槽里的马分给无马的成年族人（Horse_Have[i][6] 记骑马的人）。
        // 马按三维之和从好到差分；空槽不够就不分。
        private void 自动给族人配马()
        {
            // Everything runs inside one try, so an exception part-way through keeps any riders
            // already written and logs a warning.
            try
            {
                if (Mainload.Horse_Have == null || Mainload.Horse_Have.Count == 0) return;
                if (Mainload.Member_now == null) return;
                // 谁已经有马了（Horse_Have[i][6] 非空）
                HashSet<string> 有马的人 = new HashSet<string>();
                // A horse counts as ridden when index 6 is neither the literal "null" nor empty.
                // The rider string is matched later against member field 0.
                for (int i = 0; i < Mainload.Horse_Have.Count; i++) { var d = Mainload.Horse_Have[i]; if (d != null && d.Count > 6 && d[6] != "null" && !string.IsNullOrEmpty(d[6])) 有马的人.Add(d[6]); }
                // 空马槽
                List<int> 空槽 = new List<int>();
                // Rows with seven or fewer fields fall into neither set and are never assigned.
                for (int i = 0; i < Mainload.Horse_Have.Count; i++) { var d = Mainload.Horse_Have[i]; if (d != null && d.Count > 6 && (d[6] == "null" || string.IsNullOrEmpty(d[6]))) 空槽.Add(i); }
                // 马按属性和降序排：好马优先分
                空槽.Sort((a, b) => 马属性和(b) - 马属性和(a));
                int 分了 = 0, 槽指针 = 0;
                // Members are visited in list order and the loop ends when the free slots run out,
                // so earlier adults in the list get the better horses.
                for (int i = 0; i < Mainload.Member_now.Count && 槽指针 < 空槽.Count; i++)
                {
                    List<string> M = Mainload.Member_now[i];
                    if (M == null || M.Count < 7) continue;
                    int age;
                    if (!int.TryParse(M[6], out age) || age < 18) continue;          // 跳过未成年
                    if (有马的人.Contains(M[0])) continue;                           // 已有马，跳过
                    // 槽指针 walks the sorted free slots one by one, so no horse is given twice.
                    Mainload.Horse_Have[空槽[槽指针]][6] = M[0];
                    槽指针++; 分了++;
                }
                if (分了 > 0) 日志.LogDebug("自动配马：配了 " + 分了 + " 人");
            }
            catch (Exception e) { 日志.LogWarning("自动配马失败：" + e.Message); }
        }

        // 建造面板打开时的框选工具条和绘制层（每帧画框选矩形、已选高亮）
        private void 绘制建造框选()
        {
            // A read failure leaves the panel counted as closed, which runs the close and reset
            // path.
            bool 面板开 = false;
            try { 面板开 = Mainload.isBuildPanelOpen; } catch { }
            // On the opening edge, box select turns on and the camera rotation is saved, so
            // Ctrl+right-drag rotation can be undone when the panel closes.
            if (面板开 && !上次建造面板开)
            {
                框选开 = true;
                try { if (Camera.main != null) 原镜头旋转 = Camera.main.transform.rotation; } catch { }
            }
            if (!面板开 && 上次建造面板开)
            {
                // 面板关掉时把镜头转回打开前的样子
                try { if (Camera.main != null) Camera.main.transform.rotation = 原镜头旋转; } catch { }
            }
            // This is updated before the early return below, so each open or close edge is handled
            // only once.
            上次建造面板开 = 面板开;
            if (!面板开)
            {
                // The full reset runs only when a mode was active. 右键按下中 is cleared on every
                // closed frame.
                if (框选开 || 粘贴待定 || 拖框中)
                {
                    框选开 = false; 粘贴待定 = false; 拖框中 = false; 框选选中.Clear(); 销毁粘贴预览(); 建造工具条区域 = new Rect(0, 0, 0, 0);
                }
                右键按下中 = false;
                return;
            }
            // 场景切换时把旧场景的选择作废，免得拿上个地图的下标去改新地图的数据
            string 场景 = "";
            try { 场景 = Mainload.SceneID ?? ""; } catch { }
            // Clearing 场景组件缓存 and 建造面板组件 makes the FindObjectOfType calls below look them up again
            // in the new scene.
            if (场景 != 框选场景缓存)
            {
                框选场景缓存 = 场景; 框选选中.Clear(); 场景组件缓存 = null; 建造面板组件 = null;
                销毁粘贴预览();
            }
            // The scene lookup runs only while the cache is null, not on every frame.
            if (场景组件缓存 == null) 场景组件缓存 = FindObjectOfType<PerBackMapScene>();
            // 工具条放在建造弹窗的上方正中
            Rect 工具条 = new Rect(12f, 12f, 856f, 126f);
            try
            {
                if (建造面板组件 == null) 建造面板组件 = FindObjectOfType<BuildPanel>();
                RectTransform 弹窗 = null;
                if (建造面板组件 != null)
                {
                    // The first of these children that is active in the hierarchy wins. If none
                    // is, the panel's own RectTransform is used.
                    foreach (string 名 in new[] { "PanelA", "PanelB", "PanelC" })
                    {
                        Transform t = 建造面板组件.transform.Find(名);
                        if (t != null && t.gameObject.activeInHierarchy && t is RectTransform) { 弹窗 = (RectTransform)t; break; }
                    }
                    if (弹窗 == null) 弹窗 = 建造面板组件.GetComponent<RectTransform>();
                }
                if (弹窗 != null)
                {
                    Vector3[] 角 = new Vector3[4];
                    弹窗.GetWorldCorners(角);                    // 0左下 1左上 2右上 3右下（世界坐标，y 朝屏幕上方）
                    Canvas 画布 = 弹窗.GetComponentInParent<Canvas>();
                    // An overlay canvas needs a null camera for RectTransformUtility. Other render
                    // modes use the canvas camera.
                    Camera 相机 = (画布 != null && 画布.renderMode != RenderMode.ScreenSpaceOverlay) ? 画布.worldCamera : null;
                    Vector2 左上 = RectTransformUtility.WorldToScreenPoint(相机, 角[1]);
                    Vector2 右上 = RectTransformUtility.WorldToScreenPoint(相机, 角[2]);
                    float 弹窗顶 = Screen.height - 左上.y;          // 换成 IMGUI 版坐标（屏幕顶为 0）
                    float 弹窗横心 = (左上.x + 右上.x) * 0.5f;
                    // Centers the toolbar on the popup and clamps it to the screen. With a
                    // 1920-wide screen and the popup centered at 960, x = 960 - 428 = 532, inside
                    // the range [6, 1058].
                    float 条横 = Mathf.Clamp(弹窗横心 - (工具条.width * 0.5f), 6f, Mathf.Max(6f, Screen.width - 工具条.width - 6f));
                    // The toolbar sits 10 px above the popup. If the popup top is at 100, then 100
                    // - 126 - 10 = -36, which is raised to 6 and overlaps the popup.
                    float 条纵 = Mathf.Max(6f, 弹窗顶 - 工具条.height - 10f);
                    工具条 = new Rect(条横, 条纵, 工具条.width, 工具条.height);
                }
            }
            catch { }
            // Stored on every open frame. 关闭框选和建造 and the closed-panel reset set it back to an
            // empty rect.
            建造工具条区域 = 工具条;
            // The background alpha is at least 0.30, whatever 菜单背景透明 holds.
            GUI.color = new Color(0.09f, 0.08f, 0.07f, Mathf.Max(0.30f, 菜单背景透明));
            GUI.DrawTexture(工具条, Texture2D.whiteTexture);
            GUI.color = Color.white;
            float x = 工具条.x + 10f, y = 工具条.y + 8f;
            // Toggling box select always cancels paste, and turning it off also ends any drag in
            // progress.
            if (GUI.Button(new Rect(x, y, 106, 30), 框选开 ? "框选：开" : "框选：关", 框选开 ? 选中按钮样式 : 小按钮样式))
            {
                框选开 = !框选开;
                粘贴待定 = false;       // 两个动作互斥（都用左键，会撞一起）
                if (!框选开) 拖框中 = false;
            }
            x += 116f;
            // 删除/复制都作用在「当前选中」上，没选中时自动灰掉
            GUI.enabled = 框选选中.Count > 0;
            if (GUI.Button(new Rect(x, y, 132, 30), "删除选中(" + 框选选中.Count + ")", 小按钮样式))
            {
                执行框选删除();
            }
            x += 142f;
            // Copy uses the same enabled state as delete, so it is greyed out with no selection.
            if (GUI.Button(new Rect(x, y, 76, 30), "复制", 小按钮样式))
            {
                执行框选复制();
            }
            x += 86f;
            // 粘贴不依赖「框选开关」，剪贴板没东西就灰掉
            GUI.enabled = 框选剪贴板.Count > 0;
            if (GUI.Button(new Rect(x, y, 100, 30), 粘贴待定 ? "粘贴中…" : "粘贴(" + 框选剪贴板.Count + ")", 粘贴待定 ? 选中按钮样式 : 小按钮样式))
            {
                // Toggling paste off removes the ghost preview. Toggling it on rebuilds the
                // preview from the clipboard.
                粘贴待定 = !粘贴待定;
                if (粘贴待定)
                {
                    // 点「粘贴」的那一刻就**收掉框选**：粘贴和「拖拽选框」共用左键，
                    // 全局互斥：粘贴中 = 框选关、没在拖框。
                    框选开 = false; 拖框中 = false;
                    重建粘贴预览();
                }
                else 销毁粘贴预览();
            }
            x += 110f;
            // 「清空选择」：只在有选中时亮着，只丢掉选中列表（不动游戏里的建筑）
            GUI.enabled = 框选选中.Count > 0;
            if (GUI.Button(new Rect(x, y, 90, 30), "清空选择", 小按钮样式))
            {
                框选选中.Clear();
            }
            // GUI.enabled is reset before the label so it is not drawn greyed out.
            GUI.enabled = true;
            x += 100f;
            GUI.Label(new Rect(x, y, 130, 30), "剪贴板 " + 框选剪贴板.Count + " 座", 提示样式);
            // 「清空本场景」只在 M / Z / L 场景可用，别的地图要灰掉
            {
                // This button is placed at a fixed 706 px from the toolbar's left edge, not on the
                // running x cursor.
                GUI.enabled = 当前场景类() == "M" || 当前场景类() == "Z" || 当前场景类() == "L";
                if (GUI.Button(new Rect(工具条.x + 706f, y, 140, 30), "清空本场景", 小按钮样式))
                {
                    清空本场景建筑();
                }
                GUI.enabled = true;
            }
            string 说明, 快捷;
            // The hint text follows mode priority: paste first, then box select, then idle.
            if (粘贴待定)
            {
                说明 = "粘贴：左键点地面放下（可连续点）；空格或 Esc 取消。";
                快捷 = "右键拖镜头，Ctrl+右键转视角；粘贴按建造价扣钱。";
            }
            else if (框选开)
            {
                说明 = "左键单击＝建造，拖动＝框选；Alt+左键＝移动选中；Delete 删除、Ctrl+C 复制、Ctrl+V 粘贴。";
                快捷 = "Ctrl+右键转地图；右键单击退出；「清空本场景」按数据整表清空。";
            }
            else
            {
                说明 = "点「框选：开」打开框选；Delete 删除、Ctrl+C 复制、Ctrl+V 粘贴。";
                快捷 = "Ctrl+右键拖动＝旋转地图；右键单击退出建造。";
            }
            GUI.Label(new Rect(工具条.x + 10f, 工具条.y + 44f, 工具条.width - 20f, 24f), 说明, 提示样式);
            GUI.Label(new Rect(工具条.x + 10f, 工具条.y + 70f, 工具条.width - 20f, 24f), 快捷, 提示样式);
            // The third hint line is drawn only when a message is set.
            if (!string.IsNullOrEmpty(框选提示)) GUI.Label(new Rect(工具条.x + 10f, 工具条.y + 96f, 工具条.width - 20f, 24f), 框选提示, 提示样式);

            // Input is handled after drawing. Each branch that acts calls Use and returns, so
            // later branches never see the same event.
            Event e = Event.current;
            if (e == null) return;
            // Ctrl+右键左右拖：绕 z 轴转画面；只改摄像机，不碰游戏数据
            if (e.type == EventType.MouseDrag && e.button == 1 && e.control)
            {
                try
                {
                    Camera 主相机 = Camera.main;
                    if (主相机 != null) 主相机.transform.Rotate(0f, 0f, -e.delta.x * 0.4f, Space.World);
                }
                catch { }
                e.Use(); return;
            }
            // 键盘：Delete 删除、Ctrl+C 复制、Ctrl+V 粘贴。**用 e.control 标志**判 Ctrl
            if (e.type == EventType.KeyDown)
            {
                // Delete needs no Ctrl. With an empty selection the key is not consumed and passes
                // on to the game.
                if (e.keyCode == KeyCode.Delete && 框选选中.Count > 0) { 执行框选删除(); e.Use(); return; }
                if (e.control && e.keyCode == KeyCode.C && 框选选中.Count > 0) { 执行框选复制(); e.Use(); return; }
                // Ctrl+V enters paste mode even when box select is off. It turns box select off
                // because both use the left button.
                if (e.control && e.keyCode == KeyCode.V && 框选剪贴板.Count > 0)
                {
                    粘贴待定 = true; 框选开 = false; 拖框中 = false;   // 粘贴和框选共用左键，先把框选关掉
                    框选提示 = "粘贴：移动鼠标看预览，左键点地面放下，空格或 Esc 取消";
                    重建粘贴预览();
                    e.Use(); return;
                }
            }
            // 右键：单击 = 退出 ; 按住拖动 = 转地图（不退出）
            if (!粘贴待定)
            {
                // Saves where the right press started and whether Ctrl was held, for the release
                // test below.
                if (e.type == EventType.MouseDown && e.button == 1) { 右键按下中 = true; 右键是Ctrl按下 = e.control; 右键起点 = e.mousePosition; }
                else if (e.type == EventType.MouseUp && e.button == 1 && 右键按下中)
                {
                    右键按下中 = false;
                    // Only a short right click without Ctrl exits. Moving (6, 7) gives 36 + 49 =
                    // 85, under 100, so it exits. Moving (8, 8) gives 128, so it does not.
                    if (!右键是Ctrl按下 && (e.mousePosition - 右键起点).sqrMagnitude < 100f) { 关闭框选和建造(); e.Use(); return; }
                }
            }
            // 粘贴「待定」状态：镜头自由转（不拖框）；空格 / Esc 取消，左键放下
            if (粘贴待定)
            {
                // Called for every event type, not only Repaint.
                更新粘贴预览(e.mousePosition);     // 粘贴待定时每帧让「幽灵预览」跟着鼠标画在地上
                if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Space) { 粘贴待定 = false; 销毁粘贴预览(); e.Use(); return; }
                if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape) { 粘贴待定 = false; 销毁粘贴预览(); e.Use(); return; }
                // Clicks inside the toolbar are left alone so its buttons still work during paste.
                if (e.type == EventType.MouseDown && e.button == 0 && !工具条.Contains(e.mousePosition))
                {
                    销毁粘贴预览();                  // 提交前先收掉预览（免得多一座鬼影）
                    执行框选粘贴(e.mousePosition);
                    // The preview is rebuilt only if 粘贴待定 is still true after the paste call.
                    if (粘贴待定) 重建粘贴预览();     // 还在待定（可连续点贴）则重画
                    e.Use(); return;
                }
                if (e.type == EventType.Repaint)
                {
                    Vector2 m = e.mousePosition;
                    GUI.Label(new Rect(m.x + 14f, m.y - 30f, 400f, 24f), "左键放下 " + 可粘贴数量() + " 座（空格 / Esc 取消，右键拖镜头）", 提示样式);
                }
            }
            if (!粘贴待定 && 框选开)
            {
                // Alt + 左键：移动选中的建筑（把它挪到光标落到的地块上）
                if (e.type == EventType.MouseDown && e.button == 0 && e.alt && !工具条.Contains(e.mousePosition))
                {
                    // Alt is tested first, so an Alt-click never starts a drag box.
                    移动选中建筑(e.mousePosition);
                    e.Use();
                }
                else if (e.type == EventType.MouseDown && e.button == 0 && !工具条.Contains(e.mousePosition))
                {
                    // Without Shift the old selection is marked to be cleared, but only once the
                    // drag passes the threshold, so a plain click does not throw it away. Shift
                    // adds to the selection.
                    拖框中 = true; 框选有拖动 = false; 待清选中 = !e.shift;
                    拖框起点 = e.mousePosition; 拖框当前 = e.mousePosition;
                    e.Use();        // 独占这次左键（拖动会去转镜头的）
                }
                else if (e.type == EventType.MouseDrag && 拖框中)
                {
                    拖框当前 = e.mousePosition;
                    // 36 is 6 squared, so the pointer must move more than 6 px before this counts
                    // as a drag.
                    if (!框选有拖动 && (拖框当前 - 拖框起点).sqrMagnitude > 36f)
                    {
                        框选有拖动 = true;
                        if (待清选中) { 框选选中.Clear(); 待清选中 = false; }
                    }
                    e.Use();
                }
                else if (e.type == EventType.MouseUp && e.button == 0 && 拖框中)
                {
                    拖框当前 = e.mousePosition;
                    拖框中 = false;
                    // A release that never passed the threshold leaves the selection as it was.
                    if (框选有拖动)
                    {
                        框选有拖动 = false;
                        完成框选();
                    }
                    e.Use();
                }
            }
            // The drag box and the selection marks are drawn only on Repaint, after input
            // handling.
            if (e.type == EventType.Repaint)
            {
                if (拖框中)
                {
                    // Normalised so that a box dragged up and to the left still has a positive
                    // size.
                    Rect r = 规范化矩形(拖框起点, 拖框当前);
                    GUI.color = new Color(1f, 0.85f, 0.30f, 0.15f);
                    GUI.DrawTexture(r, Texture2D.whiteTexture);
                    GUI.color = new Color(1f, 0.85f, 0.30f, 0.9f);
                    画矩形边框(r, 2f);
                    GUI.color = Color.white;
                }
                画选中标记();
            }
        }

        /// <summary>
        /// Ends every tool mode, drops the selection and preview, then writes the game's build
        /// flags so that build mode closes as well.
        /// </summary>
        private void 关闭框选和建造()
        {
            框选开 = false; 粘贴待定 = false; 拖框中 = false; 框选有拖动 = false; 右键按下中 = false;
            框选选中.Clear();
            销毁粘贴预览();
            // 工具条区域也一起复位
            建造工具条区域 = new Rect(0, 0, 0, 0);
            try
            {
                // If a game write throws, the local reset above has already happened and only a
                // warning is logged.
                Mainload.isMoveBuild = false;
                Mainload.BuildID_IsYour_Enter[0] = -1;
                Mainload.MemberData_Enter = "null";
                Mainload.isShiFeiMode = false; Mainload.isBuildMode = false; Mainload.isBuildEdit = false;
                Mainload.isBuildPanelOpen = false;
                Mainload.BuildID_CreatNow = "null"; Mainload.EditBuildShiliID = "null"; Mainload.isNoBuild = false;
            }
            catch (Exception ex) { 日志.LogWarning("右键关闭建造出错：" + ex.Message); }
        }

        // 两个角点 → 宽高为正的矩形
        private static Rect 规范化矩形(Vector2 a, Vector2 b)
        {
            // For example a = (200, 50) and b = (100, 150) give a rect at (100, 50) with width 100
            // and height 100.
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }

        /// <summary>
        /// Draws four strips of thickness 粗 inside the rect's edges, so the border never grows past
        /// r.
        /// </summary>
        private static void 画矩形边框(Rect r, float 粗)
        {
            GUI.DrawTexture(new Rect(r.x, r.y, r.width, 粗), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(r.x, r.yMax - 粗, r.width, 粗), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(r.x, r.y, 粗, r.height), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(r.xMax - 粗, r.y, 粗, r.height), Texture2D.whiteTexture);
        }

        /// <summary>
        /// Repeats the scene-change reset from 绘制建造框选 for callers such as 绘制建筑标签 that can run
        /// without it.
        /// </summary>
        private void 刷新场景缓存()
        {
            string 场景 = ""; try { 场景 = Mainload.SceneID ?? ""; } catch { }
            if (场景 != 框选场景缓存)
            {
                框选场景缓存 = 场景; 框选选中.Clear(); 场景组件缓存 = null; 建造面板组件 = null;
                销毁粘贴预览();
            }
            if (场景组件缓存 == null) 场景组件缓存 = FindObjectOfType<PerBackMapScene>();
        }
        /// <summary>
        /// Yields exactly three children. Find may return null, and every caller skips null
        /// containers.
        /// </summary>
        private IEnumerable<Transform> 建造容器们()
        {
            if (场景组件缓存 == null) yield break;
            Transform t = 场景组件缓存.transform;
            yield return t.Find("BuildShow"); yield return t.Find("BuildShop"); yield return t.Find("BuildCity");
        }
        /// <summary>
        /// Uses the center of the combined renderer bounds, or the transform position if there are
        /// no renderers. A point behind the camera (z &lt; 0) returns zero with 有效 false. Y is
        /// flipped into IMGUI space.
        /// </summary>
        private static Vector3 建筑屏幕中心(Transform 子, Camera cam, out bool 有效)
        {
            有效 = false;
            Vector3 点 = 子.position;
            try
            {
                Renderer[] 渲染 = 子.GetComponentsInChildren<Renderer>();
                if (渲染.Length > 0) { Bounds b = 渲染[0].bounds; for (int i = 1; i < 渲染.Length; i++) b.Encapsulate(渲染[i].bounds); 点 = b.center; }
            }
            catch { }
            Vector3 s = cam.WorldToScreenPoint(点);
            if (s.z < 0) return Vector3.zero;
            有效 = true;
            return new Vector3(s.x, Screen.height - s.y, 0);
        }

        // 把选中的「一座建筑」挪到 Alt+左键光标在地图上落到的那块地：
        // 改 BuildInto_x 里该建筑的落点，再挪地图上的实例。
        private void 移动选中建筑(Vector2 鼠标)
        {
            try
            {
                // Needs exactly one selected building. Zero or several sets a hint and does
                // nothing.
                if (框选选中.Count != 1) { 框选提示 = "先框选一座建筑（只选一座）再 Alt+左键移动"; return; }
                if (场景组件缓存 == null) { 框选提示 = "找不到场景"; return; }
                // Keys are "class|index", as built in 完成框选.
                string[] 部分 = 框选选中[0].Split('|');
                int 序号; if (部分.Length < 2 || !int.TryParse(部分[1], out 序号)) return;
                // The position field sits at a different index for each class: 5 for M, 4 for S, 3
                // for the rest.
                List<string> 项 = null; int 下标位置 = 3;
                switch (部分[0])
                {
                    case "M": 项 = Mainload.BuildInto_m[序号]; 下标位置 = 5; break;
                    case "Z": 项 = Mainload.BuildInto_z[序号]; 下标位置 = 3; break;
                    case "S": 项 = Mainload.BuildInto_s[序号]; 下标位置 = 4; break;
                    case "C": 项 = Mainload.BuildInto_c[序号]; 下标位置 = 3; break;
                    case "H": 项 = Mainload.BuildInto_h[序号]; 下标位置 = 3; break;
                    case "L": 项 = Mainload.BuildInto_l[序号]; 下标位置 = 3; break;
                    default: return;
                }
                if (项 == null) return;
                // In the S scene the anchor is worked out against BuildShop, otherwise BuildShow,
                // falling back to the scene root.
                Transform 容器 = 场景组件缓存.transform.Find(当前场景类() == "S" ? "BuildShop" : "BuildShow");
                if (容器 == null) 容器 = 场景组件缓存.transform;
                int 新区, 新点;
                if (!算锚点(鼠标, 容器, out 新区, out 新点)) { 框选提示 = "算不出落点"; return; }
                // The data is written before the visual move, stored as "区|点".
                项[下标位置] = 新区 + "|" + 新点;
                挪建筑视觉(部分[0], 序号, 新区, 新点);
                框选提示 = "已把选中的建筑挪到 " + 新区 + "|" + 新点;
            }
            catch (Exception e) { 框选提示 = "移动失败：" + e.Message; }
        }

        private void 完成框选()
        {
            Rect r = 规范化矩形(拖框起点, 拖框当前);
            // Returns only when both width and height are under 4 px.
            if (r.width < 4f && r.height < 4f) return;
            Camera cam = Camera.main;
            if (cam == null || 场景组件缓存 == null) return;
            int 本次新 = 0;
            foreach (Transform 容器 in 建造容器们())
            {
                if (容器 == null) continue;
                for (int i = 0; i < 容器.childCount; i++)
                {
                    Transform 子 = 容器.GetChild(i);
                    PerBuildScene 脚本 = 子.GetComponent<PerBuildScene>();
                    if (脚本 == null) continue;
                    // Only children whose object name parses as an integer are selectable. That
                    // integer becomes the key's index.
                    int 序号; if (!int.TryParse(子.gameObject.name, out 序号)) continue;
                    bool 有效; Vector3 屏 = 建筑屏幕中心(子, cam, out 有效);
                    if (!有效 || !r.Contains(屏)) continue;
                    // The key includes BuildBigClass, so equal indices in different classes stay
                    // distinct.
                    string 键 = 脚本.BuildBigClass + "|" + 序号;
                    // Buildings already selected are skipped, so 本次新 counts only new additions.
                    if (!框选选中.Contains(键)) { 框选选中.Add(键); 本次新++; }
                }
            }
            框选提示 = "已选 " + 框选选中.Count + " 座" + (本次新 > 0 ? "（本次新选 " + 本次新 + "）" : "");
        }

        // 在地图上给正房 / 厢房 / 库房 / 仓库 / 马厩 / 马圈标编号（左边带颜色的小方块，右边文字）
        private void 绘制建筑标签()
        {
            Event e = Event.current;
            // A null event still draws. Any other non-Repaint event returns.
            if (e != null && e.type != EventType.Repaint) return;      // 只在 Repaint 时画
            if (显示) return;                          // 我的菜单面板打开时不画
            // Labels are hidden while a game panel is shown, unless it is the build panel.
            try { if (Mainload.isShowPanel && !Mainload.isBuildPanelOpen) return; } catch { }
            Camera cam = Camera.main;
            if (cam == null) return;
            刷新场景缓存();
            if (场景组件缓存 == null) return;
            // SetData[4] picks the text column, and a failed read falls back to column 0.
            int curLang = 0; try { curLang = Mainload.SetData[4]; } catch { }
            // 按建筑**类别**分组，同类内按下标排序后从 1 编号
            var 组 = new Dictionary<string, List<KeyValuePair<int, Transform>>>();
            foreach (Transform 容器 in 建造容器们())
            {
                if (容器 == null) continue;
                for (int i = 0; i < 容器.childCount; i++)
                {
                    Transform 子 = 容器.GetChild(i);
                    PerBuildScene 脚本 = 子.GetComponent<PerBuildScene>();
                    if (脚本 == null) continue;
                    int 序号; if (!int.TryParse(子.gameObject.name, out 序号)) continue;
                    string cid = 脚本.buildClassID;
                    if (string.IsNullOrEmpty(cid) || cid == "null") continue;
                    if (!组.ContainsKey(cid)) 组[cid] = new List<KeyValuePair<int, Transform>>();
                    组[cid].Add(new KeyValuePair<int, Transform>(序号, 子));
                }
            }
            foreach (var kv in 组)
            {
                string 名 = "";
                // The display name is the part before the first '|'. A failed lookup leaves it
                // empty, and the filter below drops it.
                try { 名 = AllText.Text_AllBuild[int.Parse(kv.Key)][curLang].Split('|')[0]; } catch { }
                if (名 != "正房" && 名 != "库房" && 名 != "仓库" && 名 != "厢房" && 名 != "马厩" && 名 != "马圈") continue;
                Color c = (名 == "正房") ? new Color(1f, 0.80f, 0.30f)
                        : (名 == "厢房") ? new Color(0.45f, 0.80f, 0.92f)
                        : (名 == "马厩" || 名 == "马圈") ? new Color(0.55f, 0.85f, 0.55f)
                        : new Color(0.82f, 0.62f, 0.36f);
                // Numbers follow ascending index. Indices 7, 2 and 12 get labels 1, 2 and 3 for
                // indices 2, 7 and 12.
                kv.Value.Sort((a, b) => a.Key.CompareTo(b.Key));   // 同一类别内按游戏里的下标排
                for (int i = 0; i < kv.Value.Count; i++)
                {
                    bool 有效;
                    Vector3 屏 = 建筑屏幕中心(kv.Value[i].Value, cam, out 有效);
                    // Skipping off-screen buildings does not shift i, so a label number stays the
                    // same while others are hidden.
                    if (!有效) continue;
                    string 标签 = 名 + (i + 1);     // 同类内按下标顺序编号
                    // 标签宽度按文字长度近似算
                    float w = 标签.Length * 15f;
                    float totalW = 15f + w;
                    float startX = 屏.x - totalW / 2;
                    float cy = 屏.y;
                    画小方块(new Rect(startX, cy - 7, 12f, 12f), c);   // 方块中心落在文字垂直中点
                    GUI.color = new Color(0f, 0f, 0f, 0.85f);
                    // A dark copy offset by 1 px is drawn first, so the white text on top has a
                    // shadow.
                    GUI.Label(new Rect(startX + 16f, cy - 10f, w + 12f, 22f), 标签, 编号样式);
                    GUI.color = Color.white;
                    GUI.Label(new Rect(startX + 15f, cy - 11f, w + 12f, 22f), 标签, 编号样式);
                }
            }
        }

        // 画一个带黑边的小色块
        private static void 画小方块(Rect r, Color 色)
        {
            // The previous GUI.color is saved and restored, so callers keep their tint.
            Color 老 = GUI.color;
            GUI.color = new Color(0f, 0f, 0f, 0.85f);
            GUI.DrawTexture(new Rect(r.x - 1, r.y - 1, r.width + 2, r.height + 2), Texture2D.whiteTexture);
            GUI.color = 色;
            GUI.DrawTexture(r, Texture2D.whiteTexture);
            GUI.color = 老;
        }

        // 建筑包围盒顶部对应的屏幕点（IMGUI 坐标，y 朝下）
        private static Vector3 建筑屏幕顶(Transform 子, Camera cam, out bool 有效)
        {
            有效 = false;
            Vector3 点 = 子.position;
            try
            {
                Renderer[] 渲染 = 子.GetComponentsInChildren<Renderer>();
                if (渲染.Length > 0)
                {
                    Bounds b = 渲染[0].bounds;
                    for (int i = 1; i < 渲染.Length; i++) b.Encapsulate(渲染[i].bounds);
                    // Unlike 建筑屏幕中心, this projects the top center of the bounds, using max.y,
                    // rather than the middle.
                    点 = new Vector3(b.center.x, b.max.y, b.center.z);
                }
            }
            catch { }
            Vector3 s = cam.WorldToScreenPoint(点);
            if (s.z < 0) return Vector3.zero;
            有效 = true;
            return new Vector3(s.x, Screen.height - s.y, 0);     // 屏幕坐标→IMGUI 坐标（y 反转，z 作占位）
        }
    }
}
