// The scene of VR-Experiment, built in code as the Unity scene would hold it (the scene file is not in the repo).
using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the scene in code and returns its file loader: four prefabs, a camera controller with
/// captions in five languages, an ear on layer 8 holding the point controller with its chart and
/// protocol importers, and an arrow gizmo. Text files come from a Data folder beside the program.
/// The three imports run during Build, points first, and the gizmo is then placed on
/// control.myPoints[0]. Scripts' Start methods wait for the player's first frame.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Resolved against the program's own directory (AppContext.BaseDirectory), not the working
    /// directory, so running from another folder finds the same files.
    /// </summary>
    static readonly string data = Path.Combine(AppContext.BaseDirectory, "Data");

    /// <summary>
    /// Reads the whole file into a TextAsset; a missing file makes File.ReadAllText throw and stops
    /// Build.
    /// </summary>
    static TextAsset Text(string file) => new TextAsset(File.ReadAllText(Path.Combine(data, file)));

    /// <summary>
    /// Position and scale are set while the shape has no parent, so they are its world values; the
    /// color goes to the new Renderer's material.
    /// </summary>
    static GameObject Shape(string name, Vector3 position, Vector3 scale, Color color)
    {
        var shape = new GameObject(name);
        shape.transform.position = position;
        shape.transform.localScale = scale;
        shape.AddComponent<Renderer>().material.color = color;
        return shape;
    }

    // a handle of the arrow gizmo along one axis, its forward along that axis
    static Transform Handle(Transform gizmo, string name, Vector3 axis, Quaternion rotation)
    {
        // The handle's centre is .35 along the axis and its scale is stretched along it: for
        // Vector3.right, (.08, .08, .08) + (.42, 0, 0) = (.5, .08, .08), a bar reaching from .1 to
        // .6 from the gizmo.
        var handle = Shape(name, gizmo.position + axis * .35f, Vector3.one * .08f + axis * .42f, Color.white);
        // The collider lets raycasts hit the handle; it stays on layer 0, outside earMask.
        handle.AddComponent<Collider>();
        handle.transform.rotation = rotation;
        handle.transform.parent = gizmo;
        return handle.transform;
    }

    // builds the scene; its scripts start in the player's first frame, in this order
    public static ImportFile Build()
    {
        var point = Player.Prefab(Shape("Point", Vector3.zero, Vector3.one * .2f, Color.white));
        point.AddComponent<Point>();
        // Clones copy the disabled renderer, so instantiated points start hidden.
        point.GetComponent<Renderer>().enabled = false;
        var label = Player.Prefab(Shape("Label", Vector3.zero, Vector3.one, Color.white));
        label.AddComponent<TextMesh>();
        var userPoint = Player.Prefab(Shape("User Point", Vector3.zero, Vector3.one * .2f, Color.green));
        userPoint.AddComponent<Point>().oldColor = Color.green;
        var group = Player.Prefab(new GameObject("Group"));
        group.AddComponent<Group>();

        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        var view = camera.AddComponent<CameraControl>();
        view.tempPoint = userPoint.transform;
        view.minZoom = -5;
        view.maxZoom = 6;
        view.quitOnExit = true;
        // Each language pair follows the English order: two button captions, then the modes Move,
        // Add, Remove, Name.
        view.buttonNames = new[] { "Edit", "OK" };
        view.modeString = new[] { "Move", "Add", "Remove", "Name" };
        view.frenchButtons = new[] { "Editer", "Valider" };
        view.frenchMode = new[] { "Deplacer", "Ajouter", "Supprimer", "Nommer" };
        view.germanButtons = new[] { "Bearbeiten", "OK" };
        view.germanMode = new[] { "Verschieben", "Hinzufuegen", "Entfernen", "Benennen" };
        view.portugueseButtons = new[] { "Editar", "OK" };
        view.portugueseMode = new[] { "Mover", "Adicionar", "Remover", "Nomear" };
        view.spanishButtons = new[] { "Editar", "Aceptar" };
        view.spanishMode = new[] { "Mover", "Anadir", "Quitar", "Nombrar" };
        view.toolBackground = new Texture();
        view.myLight = new GameObject("Light").AddComponent<Light>();

        var ear = Shape("Ear", Vector3.zero, new Vector3(6, 6, .2f), new Color(1, .8f, .7f));
        ear.AddComponent<Collider>();
        // earMask is 1 << 8 = 256, and only the ear is put on layer 8 here, so that mask sees no
        // other collider built in this scene.
        ear.layer = 8;
        view.ear = ear.transform;
        view.earMask = 1 << ear.layer;
        var points = new GameObject("Points");
        points.transform.parent = ear.transform;
        var control = points.AddComponent<PointControl>();
        control.pointPrefab = point.transform;
        control.myText = label.transform;
        control.points = Text("points.txt");
        control.myLangImports = new[] { "FR.txt", "DE.txt", "BP.txt", "ES.txt" }.Select(f => Path.Combine(data, f)).ToArray();
        control.ImportPoints(control.points.text);

        view.altEar = new GameObject("Alt Ear").transform;
        view.altEarScale = new GameObject("Alt Ear Scale").transform;
        view.altEarScale.parent = view.altEar;
        var title = new GameObject("Title").AddComponent<TextMesh>();
        title.transform.position = new Vector3(0, 3.5f, 0);

        control.myCharts = new GameObject("Charts").AddComponent<ChartImport>();
        control.myCharts.chartPrefab = group.transform;
        control.myCharts.myText = Text("charts.txt");
        control.myCharts.myNames = Text("chartNames.txt");
        control.myCharts.myCharts = new Transform[Lines(control.myCharts.myNames)];
        control.myCharts.myChartScripts = new Group[control.myCharts.myCharts.Length];
        control.myCharts.ImportCharts(control.myCharts.myText.text);
        control.myProtocols = new GameObject("Protocols").AddComponent<ProtocolImport>();
        control.myProtocols.protocolPrefab = group.transform;
        control.myProtocols.myText = Text("protocols.txt");
        control.myProtocols.myNames = Text("protocolNames.txt");
        control.myProtocols.myProtocols = new Transform[Lines(control.myProtocols.myNames)];
        control.myProtocols.myProtocolScripts = new Group[control.myProtocols.myProtocols.Length];
        control.myProtocols.ImportProtocols(control.myProtocols.myText.text);

        var gizmo = new GameObject("Arrows").transform;
        gizmo.position = control.myPoints[0].position;
        var arrows = gizmo.gameObject.AddComponent<ArrowScript>();
        arrows.myObject = gizmo;
        arrows.moveSpeed = .01f;
        arrows.myArrows = new[] {
            Handle(gizmo, "Arrow X", Vector3.right, Quaternion.AngleAxis(90, Vector3.up)),
            Handle(gizmo, "Arrow Y", Vector3.up, Quaternion.AngleAxis(-90, Vector3.right)),
            Handle(gizmo, "Arrow Z", Vector3.forward, Quaternion.identity) };
        arrows.AttachArrows(control.myPoints[0].gameObject);

        var load = new GameObject("Load").AddComponent<ImportFile>();
        load.master = control;
        load.masterText = title;
        return load;
    }

    /// <summary>
    /// Counts lines longer than one character, so blank lines and a lone \r from Windows line ends
    /// drop out: "Head\r\nNeck\r\n" splits into "Head\r", "Neck\r" and "" and gives 2. A
    /// one-character line is not counted either.
    /// </summary>
    static int Lines(TextAsset names) => names.text.Split('\n').Count(line => line.Length > 1);
}
