/*
 * A Harmony postfix on Mainload.LoadData that appends common screen resolutions missing from
 * Mainload.AllFenBData, each as a two-element list. A static flag makes it do this only on the
 * first call. A candidate is skipped when an existing entry matches its width and height, so
 * entries already in the table are left unchanged.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CybeRix
{
    // 只补 AllFenBData 里缺的常用分辨率。
    [HarmonyPatch(typeof(Mainload), "LoadData")]
    static class 补丁_更多分辨率
    {
        // 只执行第一次。
        private static bool 已加;
        static void Postfix()
        {
            if (已加) return;
            已加 = true;
            try {
                List<List<int>> 分辨率表 = Mainload.AllFenBData;
                if (分辨率表 == null) return;
                int[][] 补 = new int[][]{
                    new int[]{1024,768}, new int[]{1280,720}, new int[]{1280,800},
                    new int[]{1366,768}, new int[]{1440,900}, new int[]{1600,900},
                    new int[]{1680,1050}, new int[]{1920,1080}, new int[]{1920,1200},
                    new int[]{2560,1080}, new int[]{2560,1440}, new int[]{3840,2160},
                };
                foreach (int[] d in 补) {
                    bool 有 = false;
                    foreach (List<int> e in 分辨率表)
                        if (e != null && e.Count >= 2 && e[0] == d[0] && e[1] == d[1]) { 有 = true; break; }
                    if (!有) 分辨率表.Add(new List<int>{ d[0], d[1] });
                }
                if (ZongCaiDan.日志 != null)
                    ZongCaiDan.日志.LogDebug("已扩展分辨率列表，共 " + 分辨率表.Count + " 项");
            } catch (Exception e) {
                if (ZongCaiDan.日志 != null)
                    ZongCaiDan.日志.LogWarning("扩展分辨率失败：" + e.Message);
            }
        }
    }
}
