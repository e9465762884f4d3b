// Stand-in only, for no game class: the scene the game has once a save is loaded, and its scene change and build panel.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class GameScene
{
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>The UI root; its children are named after their component: MainUI_RTopUI, MainUI_DownBT, ZhuanFastKey, PerBuildTip (active),
    /// BuildPanel, SetPanel, ShopPanelA, H_MinJuPanelA, Event_1_PanelA, InitGameUI, FengdiPanelA and the H_*_PanelA (inactive until opened).</summary>
    public static Transform Canvas { get; private set; }

    /// <summary>Main Camera (at (0,0,-10), CameraMove), EventSystem, MainUpdate, MapScene (the buildings of SceneID, placing and moving), Canvas;
    /// Resources "PerBuildScene" (the building prefab) and "AllProp/id" (item sprites). A scene built before is destroyed first.</summary>
    public static void Build()
    {
        foreach (GameObject g in roots) Object.Destroy(g);
        roots.Clear();
        GameObject prefab = new GameObject("PerBuildScene");
        prefab.AddComponent<PerBuildScene>();
        prefab.AddComponent<SpriteRenderer>().size = new Vector3(1.2f, 0.9f, 0f);
        Resources.Register("PerBuildScene", prefab);
        Texture2D icons = new Texture2D(32 * AllText.Text_AllProp.Count, 32) { name = "PropIcons" };
        for (int i = 0; i < AllText.Text_AllProp.Count; i++)
            if (AllText.Text_AllProp[i][0] != "") Resources.Register("AllProp/" + i, new Sprite(icons, new Rect(32 * i, 0, 32, 32), "PropIcon" + i));

        GameObject cam = Root("Main Camera");
        cam.transform.localPosition = new Vector3(0f, 0f, -10f);
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraMove>();
        Root("EventSystem").AddComponent<EventSystem>();
        Root("MainUpdate").AddComponent<MainUpdate>();
        GameObject map = Root("MapScene");
        map.transform.localPosition = FormulaData.GetBuildPosi(16, 16) * -1f; // cell (16,16) at the centre of the view
        map.AddComponent<PerBackMapScene>().initShow();
        map.AddComponent<AddClickBack>();
        map.AddComponent<DragBT>();
        GameObject canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        Canvas = canvas.transform;
        UI<MainUI_RTopUI>(true); UI<MainUI_DownBT>(true); UI<ZhuanFastKey>(true); UI<PerBuildTip>(true);
        UI<BuildPanel>(false); UI<SetPanel>(false); UI<ShopPanelA>(false); UI<H_MinJuPanelA>(false); UI<Event_1_PanelA>(false);
        UI<InitGameUI>(false); UI<FengdiPanelA>(false);
        UI<H_KuFangM_PanelA>(false); UI<H_HorseRoom_PanelA>(false); UI<H_AnimalRoom_PanelA>(false); UI<H_NongRoom_PanelA>(false);
    }

    /// <summary>Goes to another scene ("M|n", "S|city", "C|city", "Z|fief|farm", …): SceneID set and the map's buildings shown anew.</summary>
    public static void EnterScene(string sceneId)
    {
        Mainload.SceneID = sceneId;
        PerBackMapScene map = Object.FindObjectOfType<PerBackMapScene>();
        foreach (string n in new[] { "BuildShow", "BuildShop", "BuildCity" })
        {
            Transform c = map.transform.Find(n);
            for (int i = c.childCount - 1; i >= 0; i--) Object.Destroy(c.GetChild(i).gameObject);
        }
        map.initShow();
    }

    public static void OpenBuildPanel() { SetBuildPanel(true); }
    public static void CloseBuildPanel() { SetBuildPanel(false); }

    static void SetBuildPanel(bool open)
    {
        Mainload.isBuildPanelOpen = Mainload.isBuildMode = open;
        Canvas.Find("BuildPanel").gameObject.SetActive(open);
    }

    static GameObject Root(string name)
    {
        GameObject g = new GameObject(name);
        roots.Add(g);
        return g;
    }

    static void UI<T>(bool active) where T : Component
    {
        GameObject g = new GameObject(typeof(T).Name);
        g.SetActive(active);
        g.transform.SetParent(Canvas, false);
        g.AddComponent<T>();
    }

    /// <summary>A component T on a new object at path under parent ("a/b/c"), making the objects on the way.</summary>
    internal static T Make<T>(Transform parent, string path) where T : Component
    {
        foreach (string n in path.Split('/'))
        {
            Transform next = parent.Find(n);
            if (next == null) { next = new GameObject(n).transform; next.SetParent(parent, false); }
            parent = next;
        }
        return parent.gameObject.AddComponent<T>();
    }

    /// <summary>Segment i of SceneID as a number (0 when missing).</summary>
    internal static int SceneNum(int i)
    {
        string[] s = Mainload.SceneID.Split('|');
        return s.Length > i ? FormulaData.Num(s[i]) : 0;
    }
}
