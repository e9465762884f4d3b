// Stands in for the game's UI panels: SetPanel, ShopPanelA, H_MinJuPanelA, Event_1_PanelA, InitGameUI, FengdiPanelA, CaiTianShow, MainUI_RTopUI, MainUI_DownBT, ZhuanFastKey, PerBuildTip, the H_* building panels and BuildPanel.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class SetPanel : MonoBehaviour
{
    Dropdown resolutions;
    void Awake() { resolutions = GameScene.Make<Dropdown>(transform, "FenB/AllClass"); }
    void OnEnable() { OnEnableShow(); }

    /// <summary>The resolution list is the game's own one; the selection is SetData[2].</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnableShow()
    {
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        for (int i = 0; i < Mainload.GameFenBCount; i++) options.Add(new Dropdown.OptionData(Mainload.AllFenBData[i][0] + "x" + Mainload.AllFenBData[i][1]));
        resolutions.options = options;
        resolutions.SetValueWithoutNotify(Mainload.SetData[2] < options.Count ? Mainload.SetData[2] : 0);
    }
}

/// <summary>A shop of the street in view (SceneID "S|city"), row Mainload.BuildIndex_click of BuildInto_s.</summary>
public class ShopPanelA : MonoBehaviour
{
    int ShopStreetIndex;
    Text revenue;
    void Awake() { revenue = GameScene.Make<Text>(transform, "Coins/Num"); }
    void OnEnable() { ShopStreetIndex = GameScene.SceneNum(1); LiRunShow(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LiRunShow()
    {
        int money = unchecked(FormulaData.GetShopLiRun(ShopStreetIndex, Mainload.BuildIndex_click) + FormulaData.Num(Mainload.BuildInto_s[Mainload.BuildIndex_click][9]));
        revenue.text = AllText.Text_UIA[778][Mainload.SetData[4]].Replace("@", FormulaData.NumShow(money));
    }
}

/// <summary>Buying the house at row Mainload.BuildIndex_click of BuildInto_c in the city in view.</summary>
public class H_MinJuPanelA : MonoBehaviour
{
    int BuyMunjuCost;
    Text buyCost, selectCost;
    void Awake()
    {
        buyCost = GameScene.Make<Text>(transform, "0/BuyBT/Coins/Num");
        selectCost = GameScene.Make<Text>(transform, "1/SelectB/Coins/Num");
    }
    void OnEnable() { OnEnableData(); OnEnableShow(); }

    /// <summary>Base price × FangziPrice / 100, in int: a dear city overflows it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnableData()
    {
        int house = FormulaData.Num(Mainload.BuildInto_c[Mainload.BuildIndex_click][1]);
        BuyMunjuCost = unchecked(FormulaData.Num(Mainload.AllBuilddata[house][1].Split('|')[0]) * FormulaData.FangziPrice(GameScene.SceneNum(1)) / 100);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnableShow()
    {
        buyCost.text = BuyMunjuCost.ToString();
        selectCost.text = BuyMunjuCost + "）";
    }
}

/// <summary>The newborn event (Event_now[0][1] = "childId|fatherId|motherId"): the child becomes the clicked member; name it and confirm.</summary>
public class Event_1_PanelA : MonoBehaviour
{
    const string GivenNames = "安平宁远明德文华康乐嘉瑞清和";
    int memberIndex_Child = -1;
    string childName = "null";

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnEnable()
    {
        string[] ids = Mainload.Event_now.Count > 0 ? Mainload.Event_now[0][1].Split('|') : new[] { "" };
        memberIndex_Child = Mainload.Member_now.FindIndex(m => m[0] == ids[0]);
        if (memberIndex_Child >= 0) Mainload.MemberIndex_click = memberIndex_Child;
        childName = "null";
    }

    /// <summary>The father's family name and two random given-name characters.</summary>
    public void RandBT()
    {
        string father = Mainload.Event_now[0][1].Split('|')[1];
        List<string> f = Mainload.Member_now.Find(m => m[0] == father);
        string surname = f == null ? "" : f[4].Substring(0, 1);
        childName = surname + GivenNames[TrueRandom.GetRanom(GivenNames.Length)] + GivenNames[TrueRandom.GetRanom(GivenNames.Length)];
    }

    public void SureBT()
    {
        if (childName == "null" || memberIndex_Child < 0) return;
        List<string> child = Mainload.Member_now[memberIndex_Child];
        string[] info = child[4].Split('|');
        info[0] = childName;
        child[4] = string.Join("|", info);
        Mainload.Event_now.RemoveAt(0);
        gameObject.SetActive(false);
    }
}

/// <summary>The new-game screen: trait points to spend.</summary>
public class InitGameUI : MonoBehaviour
{
    int CiTaio_Point_Have;
    void OnEnable() { InitData(); }

    /// <summary>Ten points per family level (FamilyData[0]).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitData() { CiTaio_Point_Have = 10 * FormulaData.Num(Mainload.FamilyData[0]); }
}

/// <summary>A fief's tax sliders (land, poll, commerce), 0..100.</summary>
public class FengdiPanelA : MonoBehaviour
{
    int FengdiIndex;
    readonly Slider[] taxes = new Slider[3];
    void Awake()
    {
        string[] names = { "TaxA", "TaxB", "TaxC" };
        for (int i = 0; i < 3; i++) { taxes[i] = GameScene.Make<Slider>(transform, "AllTaxBili/" + names[i] + "/Slider"); taxes[i].maxValue = 100f; }
    }

    /// <summary>The fief of the farm in view ("Z|fief|…"), else the first own fief.</summary>
    void OnEnable()
    {
        FengdiIndex = Mainload.SceneID.StartsWith("Z|") && GameScene.SceneNum(1) > 0 ? GameScene.SceneNum(1) : Mainload.Fengdi_now.FindIndex(1, f => f[0] == "1");
        TaxShow();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TaxShow()
    {
        string[] rates = Mainload.Fengdi_now[FengdiIndex][2].Split('|');
        for (int i = 0; i < 3; i++) taxes[i].value = FormulaData.Num(rates[i]);
    }
}

/// <summary>The crops of a farm field: its building is the parent, whose sibling index is its BuildInto_z row.</summary>
public class CaiTianShow : MonoBehaviour
{
    /// <summary>The field's row as last read.</summary>
    public List<string> Field;
    void OnEnable() { UpdateData(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateData() { Field = Mainload.BuildInto_z[transform.parent.GetSiblingIndex()]; }
}

/// <summary>Top bar: coins, ingots, retainers, servants, refreshed every frame.</summary>
public class MainUI_RTopUI : MonoBehaviour
{
    Text _Coins, _Golds, _Menke_Num, _Nuli_Num;
    void Awake()
    {
        _Coins = GameScene.Make<Text>(transform, "Coins");
        _Golds = GameScene.Make<Text>(transform, "Golds");
        _Menke_Num = GameScene.Make<Text>(transform, "MenkeNum");
        _Nuli_Num = GameScene.Make<Text>(transform, "NuliNum");
    }
    void Update() { UpdateShow(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateShow()
    {
        _Coins.text = FormulaData.GetCoinsNum().ToString();
        _Golds.text = Mainload.CGNum[1];
        _Menke_Num.text = Mainload.MenKe_Now.Count.ToString();
        _Nuli_Num.text = Mainload.NuLiNum.ToString();
    }
}

/// <summary>Bottom bar; Space pauses or resumes the game (Time.timeScale 0 / 1).</summary>
public class MainUI_DownBT : MonoBehaviour
{
    void Update() { UpdateShow(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateShow() { if (Input.GetKeyDown(KeyCode.Space)) Time.timeScale = Time.timeScale == 0f ? 1f : 0f; }
}

/// <summary>In build mode Space turns the building about to be placed.</summary>
public class ZhuanFastKey : MonoBehaviour
{
    /// <summary>The direction (0/1) new buildings are placed with: their zh cell.</summary>
    public static int Dir;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update() { if (Mainload.isBuildMode && Input.GetKeyDown(KeyCode.Space)) Dir = 1 - Dir; }
}

/// <summary>The tip over the building being edited (EditBuildShiliID "class|row"): Space flips its direction (zh cell).</summary>
public class PerBuildTip : MonoBehaviour
{
    void Update() { if (Mainload.isBuildEdit && Mainload.EditBuildShiliID != "null" && Input.GetKeyDown(KeyCode.Space)) SwitchDir(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SwitchDir()
    {
        string[] sel = Mainload.EditBuildShiliID.Split('|');
        List<string> row = FormulaData.Rows(sel[0])[FormulaData.Num(sel[1])];
        int c = FormulaData.Layout(sel[0])[2];
        row[c] = (1 - FormulaData.Num(row[c])).ToString();
    }
}

#pragma warning disable CS0414 // LvMax is read by the panels' own upgrade buttons, here only by reflection
/// <summary>Upgrade panel of a warehouse (kind 7).</summary>
public class H_KuFangM_PanelA : MonoBehaviour { int LvMax = 20; }
/// <summary>Upgrade panel of a stable (kind 6).</summary>
public class H_HorseRoom_PanelA : MonoBehaviour { int LvMax = 5; }
/// <summary>Upgrade panel of an animal pen (kind 11).</summary>
public class H_AnimalRoom_PanelA : MonoBehaviour { int LvMax = 5; }
/// <summary>Upgrade panel of a farmhouse (kind 33).</summary>
public class H_NongRoom_PanelA : MonoBehaviour { int LvMax = 5; }
#pragma warning restore CS0414

/// <summary>The build pop-up: its first page "PanelA" is a RectTransform.</summary>
public class BuildPanel : MonoBehaviour
{
    void Awake()
    {
        GameObject page = new GameObject("PanelA", typeof(RectTransform));
        page.transform.SetParent(transform, false);
        page.transform.localPosition = new Vector3(960f, 200f, 0f);
        ((RectTransform)page.transform).size = new Vector2(1200f, 360f);
    }
}
