// Stands in for the game's FormulaData: its formulas over the loaded save (prices, capacities, revenue, taxes, coins, building rows).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class FormulaData
{
    internal static int Num(string text) { int v; int.TryParse(text, out v); return v; }

    /// <summary>The building rows of a class: M mansion, Z farm, S shop, C city, H, L.</summary>
    internal static List<List<string>> Rows(string cls)
    {
        switch (cls)
        {
            case "M": return Mainload.BuildInto_m;
            case "Z": return Mainload.BuildInto_z;
            case "S": return Mainload.BuildInto_s;
            case "C": return Mainload.BuildInto_c;
            case "H": return Mainload.BuildInto_h;
            case "L": return Mainload.BuildInto_l;
        }
        return null;
    }

    /// <summary>Row layout per class: cell count, then the columns of "A|B", of zh and of extra.</summary>
    internal static int[] Layout(string cls)
    {
        switch (cls)
        {
            case "M": return new[] { 8, 5, 6, 7 };
            case "Z": return new[] { 11, 3, 4, 10 };
            case "S": return new[] { 12, 4, 5, 11 };
            case "C": return new[] { 7, 3, 4, 6 };
        }
        return new[] { 6, 3, 4, 5 };
    }

    static string Kind(int buildId) { return Mainload.AllBuilddata[buildId][5]; }

    /// <summary>Per-level capacity of a building (AllBuilddata[id][4]) times its level, for buildings of that kind only.</summary>
    static int Capacity(int buildId, int level, string kind) { return Kind(buildId) == kind ? Num(Mainload.AllBuilddata[buildId][4]) * level : 0; }

    public static Vector3 GetBuildPosi(int posA, int posB)
    {
        return new Vector3((posB - posA) * 0.82f, -(posA + posB + 182) * 0.41f, 0f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void AddBuildNew(string ClassId, int sceneIndex, string buildId, string posi, int field, string zh, bool flag, string extra)
    {
        int[] lay = Layout(ClassId);
        int id = 0;
        foreach (string c in new[] { "M", "Z", "S", "C", "H", "L" })
            foreach (List<string> r in Rows(c)) id = Math.Max(id, Num(r[0]));
        List<string> row = new List<string>();
        for (int i = 0; i < lay[0]; i++) row.Add("0");
        row[0] = (id + 1).ToString();
        row[1] = buildId;
        row[2] = "1";
        row[lay[1]] = posi;
        row[lay[2]] = zh;
        row[lay[3]] = extra;
        if (ClassId == "S") { row[6] = "-1"; row[8] = "10"; }
        Rows(ClassId).Add(row);
        StoreCapacity(row, 0, 1);
    }

    /// <summary>Z and L rows are named by rowOrZero, the others by fieldOrRow; half the build price comes back.</summary>
    public static void RemoveBuildNew(string classId, int sceneIndex, int fieldOrRow, int rowOrZero, bool f1, bool f2)
    {
        List<List<string>> rows = Rows(classId);
        int r = classId == "Z" || classId == "L" ? rowOrZero : fieldOrRow;
        List<string> row = rows[r];
        string[] price = Mainload.AllBuilddata[Num(row[1])][1].Split('|');
        rows.RemoveAt(r);
        StoreCapacity(row, Num(row[2]), 0);
        ChangeCoins(Num(price[0]) / 2);
        if (price.Length > 1) Mainload.CGNum[1] = (Num(Mainload.CGNum[1]) + Num(price[1]) / 2).ToString();
    }

    /// <summary>Warehouse and stable capacity is kept as a running total in FamilyData[5] / [6].</summary>
    static void StoreCapacity(List<string> row, int fromLevel, int toLevel)
    {
        int b = Num(row[1]);
        Mainload.FamilyData[5] = (Num(Mainload.FamilyData[5]) + CunNum_KuFang(b, toLevel) - CunNum_KuFang(b, fromLevel)).ToString();
        Mainload.FamilyData[6] = (Num(Mainload.FamilyData[6]) + MaNum_HorseRoom(b, toLevel) - MaNum_HorseRoom(b, fromLevel)).ToString();
    }

    /// <summary>A shop's revenue in int, so big inputs overflow.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int GetShopLiRun(int IndexA, int IndexB)
    {
        List<string> shop = Mainload.BuildInto_s[IndexB];
        int fudi = 0;
        foreach (List<string> f in Mainload.Fudi_now) fudi += Num(f[8]);
        int percent = 100 + Math.Min(100, fudi / 2) + Num(Mainload.ShangHui_now[IndexA][3]) / 2;
        int city = Num(Mainload.CityData_now[IndexA][0][10]);
        int mult = Num(Mainload.AllBuilddata[Num(shop[1])][3].Split('|')[1]);
        int level = Num(shop[2]), staff = Num(shop[3]);
        return unchecked((10 + level + staff) * percent * (150 + city / 5) * mult / 100 - staff * Num(shop[8]));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string NumShow(long num) { return num.ToString(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int CunNum_KuFang(int buildId, int level) { return Capacity(buildId, level, "7"); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int PuNum_PuFang(int buildId, int level) { return Capacity(buildId, level, "10"); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int MaNum_HorseRoom(int buildId, int level) { return Capacity(buildId, level, "6"); }

    /// <summary>Farmer places of the farm in view: its farmhouses (kind 33).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int NongNum_NongRoom()
    {
        int n = 0;
        foreach (List<string> r in Mainload.BuildInto_z) n += Capacity(Num(r[1]), Num(r[2]), "33");
        return n;
    }

    /// <summary>Buys a farm outside the fiefs: a new row in NongZ_now[0] with its first farmers.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void CreatNewNongZOutFengdi()
    {
        List<List<string>> farms = Mainload.NongZ_now[0];
        List<string> row = new List<string>();
        for (int i = 0; i < 25; i++) row.Add("0");
        int id = 0;
        foreach (List<List<string>> map in Mainload.NongZ_now) foreach (List<string> r in map) id = Math.Max(id, Num(r[0]));
        row[0] = (id + 1).ToString();
        row[3] = "1";
        row[6] = "农庄" + row[0];
        row[7] = "10";
        row[24] = (1 + TrueRandom.GetRanom(3)) + "|" + (1 + TrueRandom.GetRanom(3)) + "|" + TrueRandom.GetRanom(3);
        farms.Add(row);
    }

    /// <summary>A fief's taxes from its rates "land|poll|commerce" (Fengdi_now[fief][2]), in int so big rates overflow.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int FengdiGetCoins(int fengdiIndex, int p1, float p2, float p3)
    {
        string[] rate = Mainload.Fengdi_now[fengdiIndex][2].Split('|');
        if (p1 <= 0) return 0;
        return unchecked((int)p2 * 1000 * Num(rate[0]) / 100 + p1 * 50 * Num(rate[1]) / 100 + (int)p3 * 2000 * Num(rate[2]) / 100);
    }

    /// <summary>Soldier places of the own fiefs' barracks: 50 per unit of area.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int JunNumMax_JY()
    {
        int n = 0;
        for (int f = 1; f < Mainload.Fengdi_now.Count; f++)
            if (Mainload.Fengdi_now[f][0] == "1") foreach (List<string> j in Mainload.JunYing_now[f]) n += Num(j[1]) * 50;
        return n;
    }

    /// <summary>Strength of the own fiefs' soldiers, weighted by loyalty.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float ZhanLi_SiBing()
    {
        float s = 0f;
        for (int f = 1; f < Mainload.Fengdi_now.Count; f++)
            if (Mainload.Fengdi_now[f][0] == "1") foreach (List<string> j in Mainload.JunYing_now[f]) s += Num(j[2]) * (0.5f + Num(j[4]) / 100f);
        return s;
    }

    public static int CityRenNum_Max(int city11, int minYuan8) { return Math.Max(1000, 20000 + city11 * 100 - minYuan8 * 100); }

    public static int UpBuildCost(int buildId, int level) { return Num(Mainload.AllBuilddata[buildId][1].Split('|')[0]) * (level + 1) / 2; }

    public static int GetShopManNumMax(int buildId, int level) { return Num(Mainload.AllBuilddata[buildId][4]) * level; }

    public static int PuNumForZhuZhai(int buildIntoMRow)
    {
        List<string> r = Mainload.BuildInto_m[buildIntoMRow];
        return Capacity(Num(r[1]), Num(r[2]), "8");
    }

    public static long GetCoinsNum() { return long.Parse(Mainload.CGNum[0]) + long.Parse(Mainload.CGNum[2]) * 1000000000L; }

    public static void ChangeCoins(int delta)
    {
        long v = Math.Max(0L, GetCoinsNum() + delta);
        Mainload.CGNum[0] = (v % 1000000000L).ToString();
        Mainload.CGNum[2] = (v / 1000000000L).ToString();
    }

    public static void BuildS_AddData(int city, int row, int col, int add, bool f1, bool f2) { Mainload.isUpdateScene = true; }

    public static void BuildM_AddData(int sceneNo, int row, int col, bool f1, bool f2)
    {
        List<string> r = Mainload.BuildInto_m[row];
        StoreCapacity(r, Num(r[col]) - 1, Num(r[col]));
    }

    public static void BuildZ_AddData(int zA, int zB, int row, int col, bool f1, bool f2)
    {
        List<string> r = Mainload.BuildInto_z[row];
        StoreCapacity(r, Num(r[col]) - 1, Num(r[col]));
    }

    /// <summary>House price in percent: dearer in a more prosperous city.</summary>
    public static int FangziPrice(int city) { return 100 + Num(Mainload.CityData_now[city][0][10]) / 10; }

    public static void ChangeTeacher(int memberIndex, int oldTeacher, int menKeIndex)
    {
        if (oldTeacher >= 0) Mainload.MenKe_Now[oldTeacher][10] = "0";
        Mainload.MenKe_Now[menKeIndex][10] = "1";
    }

    /// <summary>Adds delta to a 0..100 stat.</summary>
    public static string YiBaiNumChange(string current, string delta, bool flag) { return Math.Clamp(Num(current) + Num(delta), 0, 100).ToString(); }
}
