// Stands in for the game's Mainload (the loaded save's statics), AllText (text tables), SaveData (settings file) and TrueRandom.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

public static class Mainload
{
    public static List<List<string>> Member_now, Member_qu, MenKe_Now, Fudi_now, Fengdi_now, ShiJia_Now, ShangHui_now, Event_now,
        Prop_have, Horse_Have, CangShuGeData_Now, BuildInto_m, BuildInto_z, BuildInto_s, BuildInto_c, BuildInto_h, BuildInto_l,
        AllBuilddata, AllPropdata, AllTaxdata, AllFengDiData;
    public static List<List<List<string>>> CityData_now, NongZ_now, Cun_now, Zhen_now, JunYing_now;
    public static List<List<int>> AllFenBData;
    public static List<string> CGNum, FamilyData;
    public static List<int> SetData, PropIDFuFood, MemberQShowNum, BuildID_IsYour_Enter;
    public static List<KeyCode> FastKey;
    public static string SceneID, MemberData_Enter, BuildID_CreatNow, EditBuildShiliID;
    public static int MemberIndex_click, BuildIndex_click, BuildLvMax, AllHorseShowNum, PLNQCanShowNow, NuLiNum;
    public static bool isBuildPanelOpen, isShowPanel, isFengdiDataChange, isUpdateScene, isShiFeiMode, isNoBuild, isMoveBuild, isBuildMode, isBuildEdit;

    /// <summary>How many resolutions the game itself lists (AllFenBData as loaded, before any plug-in adds some).</summary>
    internal static int GameFenBCount;

    static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

    /// <summary>Loads the save (save.json next to the assembly) into Mainload and AllText, each list a fresh one.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void LoadData()
    {
        using JsonDocument save = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "save.json")));
        Fill(typeof(Mainload), save.RootElement.GetProperty("Mainload"));
        Fill(typeof(AllText), save.RootElement.GetProperty("AllText"));
        GameFenBCount = AllFenBData.Count;
    }

    static void Fill(Type type, JsonElement fields)
    {
        foreach (JsonProperty p in fields.EnumerateObject())
        {
            FieldInfo f = type.GetField(p.Name, BindingFlags.Public | BindingFlags.Static);
            f.SetValue(null, p.Value.ValueKind == JsonValueKind.Object ? Sparse(p.Value) : p.Value.Deserialize(f.FieldType, Options));
        }
    }

    /// <summary>A table written as {"index": row}: the rows between are empty texts.</summary>
    static List<List<string>> Sparse(JsonElement rows)
    {
        List<List<string>> table = new List<List<string>>();
        foreach (JsonProperty p in rows.EnumerateObject())
        {
            int i = int.Parse(p.Name);
            while (table.Count <= i) table.Add(new List<string> { "", "" });
            table[i] = p.Value.Deserialize<List<string>>();
        }
        return table;
    }
}

/// <summary>Text tables [id][language], language = Mainload.SetData[4] (0 Chinese, 1 English).</summary>
public static class AllText
{
    public static List<List<string>> Text_City, Text_AllMemberState, Text_All_GongMing, Text_AllJueWei, Text_AllFengdi, Text_AllLike,
        Text_PinXing, Text_AllTianFu, Text_AllMemberSkill, Text_AllProp, Text_WuChan, Text_AllBuild, Text_UIA;
}

public static class SaveData
{
    static string SetDataPath => Path.Combine(Application.persistentDataPath, "FW", "SetData.es3");

    /// <summary>Reads the settings file into SetData; a resolution index past the game's own list falls back to 0.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReadSetData()
    {
        if (!File.Exists(SetDataPath)) { SaveSetData(); return; }
        using JsonDocument file = JsonDocument.Parse(File.ReadAllText(SetDataPath));
        Mainload.SetData = file.RootElement.GetProperty("SetData").GetProperty("value").Deserialize<List<int>>();
        if (Mainload.SetData[2] < 0 || Mainload.SetData[2] >= Mainload.GameFenBCount) Mainload.SetData[2] = 0;
    }

    public static void SaveSetData()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SetDataPath));
        File.WriteAllText(SetDataPath, JsonSerializer.Serialize(new { SetData = new { value = Mainload.SetData } }));
    }
}

public static class TrueRandom
{
    static readonly Random Rng = new Random();

    /// <summary>Uniform over 0..n-1.</summary>
    public static int GetRanom(int n) { return Rng.Next(n); }
}
