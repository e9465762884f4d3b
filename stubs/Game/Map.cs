// Stands in for the game's map classes: PerBackMapScene (the buildings in view), PerBuildScene, CameraMove, AddClickBack (placing) and DragBT (moving).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;

public class PerBuildScene : MonoBehaviour
{
    public string BuildBigClass, buildClassID;
    public int PosiA, PosiB;
}

/// <summary>The map: buildings of M, Z, H, L rows under BuildShow, S under BuildShop, C under BuildCity, each named by its row.</summary>
public class PerBackMapScene : MonoBehaviour
{
    void Awake()
    {
        foreach (string n in new[] { "BuildShow", "BuildShop", "BuildCity" }) new GameObject(n).transform.SetParent(transform, false);
    }

    /// <summary>The game redraws the map once something raised Mainload.isUpdateScene.</summary>
    void Update()
    {
        if (!Mainload.isUpdateScene) return;
        Mainload.isUpdateScene = false;
        GameScene.EnterScene(Mainload.SceneID);
    }

    Transform Container(string cls) { return transform.Find(cls == "S" ? "BuildShop" : cls == "C" ? "BuildCity" : "BuildShow"); }

    /// <summary>One child per row of the classes the scene shows: "M|n" M, "S|n" S and C, "Z|…" Z and L, else its own class.</summary>
    internal void initShow()
    {
        string scene = Mainload.SceneID.Split('|')[0];
        foreach (string cls in new[] { "M", "Z", "S", "C", "H", "L" })
            if (cls == scene || scene == "S" && cls == "C" || scene == "Z" && cls == "L")
                for (int i = 0; i < FormulaData.Rows(cls).Count; i++) AddShow(cls, i);
    }

    internal void AddShow(string cls, int row)
    {
        List<string> r = FormulaData.Rows(cls)[row];
        string[] ab = r[FormulaData.Layout(cls)[1]].Split('|');
        GameObject go = Instantiate(Resources.Load<GameObject>("PerBuildScene"), Container(cls));
        go.name = row.ToString();
        PerBuildScene p = go.GetComponent<PerBuildScene>();
        p.BuildBigClass = cls;
        p.buildClassID = r[1];
        p.PosiA = FormulaData.Num(ab[0]);
        p.PosiB = FormulaData.Num(ab[1]);
        go.transform.localPosition = FormulaData.GetBuildPosi(p.PosiA, p.PosiB);
        if (cls == "Z" && Mainload.AllBuilddata[FormulaData.Num(r[1])][5] == "9")
        {
            GameObject crops = new GameObject("CaiTian");
            crops.transform.SetParent(go.transform, false);
            crops.AddComponent<CaiTianShow>();
        }
    }

    /// <summary>The visual of a row, or null.</summary>
    internal Transform Show(string cls, int row)
    {
        Transform c = Container(cls);
        for (int i = 0; i < c.childCount; i++)
        {
            Transform ch = c.GetChild(i);
            if (ch.gameObject.name == row.ToString() && ch.GetComponent<PerBuildScene>().BuildBigClass == cls) return ch;
        }
        return null;
    }

    /// <summary>The map cell under a GUI point: the inverse of FormulaData.GetBuildPosi in the class's container.</summary>
    internal string CellAt(Vector2 gui, string cls)
    {
        Camera cam = Camera.main;
        Vector3 local = Container(cls).InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(gui.x, Screen.height - gui.y, -cam.transform.position.z)));
        float sum = -local.y / 0.41f - 182f, diff = local.x / 0.82f;
        return Mathf.RoundToInt((sum - diff) / 2f) + "|" + Mathf.RoundToInt((sum + diff) / 2f);
    }

    /// <summary>The pointer handlers' source: left-button GUI events while the EventSystem takes input.</summary>
    internal static void Pointer(Action down, Action drag, Action up)
    {
        Event e = Event.current;
        if (e == null || e.button != 0 || EventSystem.current == null || !EventSystem.current.enabled) return;
        if (e.type == EventType.MouseDown) down();
        else if (e.type == EventType.MouseDrag) drag();
        else if (e.type == EventType.MouseUp) up();
    }
}

/// <summary>Drags the map: the camera follows a left or right drag, unless a building is being moved.</summary>
public class CameraMove : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnGUI()
    {
        Event e = Event.current;
        if (e.type != EventType.MouseDrag || e.button > 1 || Mainload.isMoveBuild) return;
        float ppu = GetComponent<Camera>().pixelsPerUnit;
        transform.localPosition = transform.localPosition - new Vector3(e.delta.x / ppu, -e.delta.y / ppu, 0f);
    }
}

/// <summary>Places Mainload.BuildID_CreatNow at the pointer's cell in build mode (on release, and on each new cell while dragging), paying its price.</summary>
public class AddClickBack : MonoBehaviour
{
    string lastCell;

    void OnGUI() { if (Mainload.isBuildMode && Mainload.BuildID_CreatNow != "null") PerBackMapScene.Pointer(OnPointerDown, OnDrag, OnPointerUp); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPointerDown() { lastCell = null; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDrag() { Place(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPointerUp() { Place(); lastCell = null; }

    void Place()
    {
        string cls = Mainload.SceneID.Split('|')[0];
        PerBackMapScene map = GetComponent<PerBackMapScene>();
        string cell = map.CellAt(Event.current.mousePosition, cls);
        if (cell == lastCell) return;
        lastCell = cell;
        string[] price = Mainload.AllBuilddata[FormulaData.Num(Mainload.BuildID_CreatNow)][1].Split('|');
        int coins = FormulaData.Num(price[0]), ingots = price.Length > 1 ? FormulaData.Num(price[1]) : 0;
        if (FormulaData.GetCoinsNum() < coins || FormulaData.Num(Mainload.CGNum[1]) < ingots) return;
        FormulaData.ChangeCoins(-coins);
        Mainload.CGNum[1] = (FormulaData.Num(Mainload.CGNum[1]) - ingots).ToString();
        FormulaData.AddBuildNew(cls, GameScene.SceneNum(1), Mainload.BuildID_CreatNow, cell, GameScene.SceneNum(2), ZhuanFastKey.Dir.ToString(), true, "null");
        map.AddShow(cls, FormulaData.Rows(cls).Count - 1);
    }
}

/// <summary>Moves the building being edited (EditBuildShiliID "class|row") to the pointer's cell: it follows the drag, the row's "A|B" is written on release.</summary>
public class DragBT : MonoBehaviour
{
    void OnGUI() { if (Mainload.isBuildEdit && Mainload.EditBuildShiliID != "null") PerBackMapScene.Pointer(OnPointerDown, OnDrag, OnPointerUp); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPointerDown() { Mainload.isMoveBuild = true; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDrag() { if (Mainload.isMoveBuild) MoveTo(false); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPointerUp()
    {
        if (!Mainload.isMoveBuild) return;
        Mainload.isMoveBuild = false;
        MoveTo(true);
    }

    void MoveTo(bool write)
    {
        string[] sel = Mainload.EditBuildShiliID.Split('|');
        int row = FormulaData.Num(sel[1]);
        PerBackMapScene map = GetComponent<PerBackMapScene>();
        string cell = map.CellAt(Event.current.mousePosition, sel[0]);
        string[] ab = cell.Split('|');
        Transform show = map.Show(sel[0], row);
        if (show != null) show.localPosition = FormulaData.GetBuildPosi(FormulaData.Num(ab[0]), FormulaData.Num(ab[1]));
        if (!write) return;
        FormulaData.Rows(sel[0])[row][FormulaData.Layout(sel[0])[1]] = cell;
        if (show != null) { PerBuildScene p = show.GetComponent<PerBuildScene>(); p.PosiA = FormulaData.Num(ab[0]); p.PosiB = FormulaData.Num(ab[1]); }
    }
}
