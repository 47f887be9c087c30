/*
 * Drives the example scene end to end: each test builds it from a load file through Start, feeds
 * text commands to Player.Run through Play, and reads back the screens it printed. Start resets
 * the player, points PlayerPrefs at one temp file and, unless keepPrefs is set, deletes that file,
 * so saved labels carry over only between a test's own Start calls. Play splits the output on
 * "Main Camera", so each element is one screen dump. A dump also follows the last command, so a
 * run with no show still yields one screen.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// the tests share the stand-in's one scene, so they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneTests
{
    /// <summary>
    /// Blue marks a lit point, and Grey (alpha 0) marks one loaded with a fourth field of 1 or made
    /// optional by its protocol. Red marks the point last clicked.
    /// </summary>
    const string Blue = "RGBA(0.10, 0.10, 1.00, 1.00)", Grey = "RGBA(0.70, 0.70, 0.70, 0.00)", Red = "RGBA(1.00, 0.00, 0.00, 1.00)";
    static readonly string prefs = Path.Combine(Path.GetTempPath(), "vr-experiment-tests.prefs");

    // builds the example's scene with this load file (null: a path that does not exist)
    static ImportFile Start(string load, bool keepPrefs = false)
    {
        Player.Reset();
        PlayerPrefs.path = prefs;
        if (!keepPrefs) File.Delete(prefs);
        // GetTempFileName creates the file, so for a null load it is deleted again to leave a path
        // that does not exist.
        var file = Path.GetTempFileName();
        File.WriteAllText(file, load ?? "");
        if (load == null) File.Delete(file);
        var scene = Scene.Build();
        scene.fileName = file;
        return scene;
    }

    // runs the player on these commands; what each `show` printed
    static string[] Play(string commands)
    {
        var output = new StringWriter();
        Player.Run(new StringReader(commands), output);
        // Text before the first "Main Camera" is dropped, so each element starts with the camera's
        // position, which the StartsWith checks rely on.
        return output.ToString().Split("Main Camera").Skip(1).ToArray();
    }

    static string[] Run(string load, string commands = "") { Start(load); return Play(commands); }

    // a data file as a spreadsheet writes it, with CR LF line ends
    static string CrLf(string text) => text.Replace("\n", "\r\n");

    [Fact]
    public void LoadFileLightsItsPointsWithLabels()
    {
        // Points 2 and 5 are loaded with fourth fields 0 and 1, so they show Blue and Grey; Liver
        // is not loaded and stays off the screen.
        var screen = Run("# a comment\n\"point\",\"2\",\"\",\"0\"\n\"point\",\"5\",\"\",\"1\"\n").Single();
        // Screen spots run 67 pixels per unit around (512, 384): Kidney at x 1 lands at 512 + 67 =
        // 579, and Lung at y 1 at 384 + 67 = 451.
        Assert.Contains("Kidney (1.00, 0.00, 0.00) screen (579, 384) " + Blue, screen);
        Assert.Contains("Lung (1.00, 1.00, 0.00) screen (579, 451) " + Grey, screen);
        Assert.Contains("\"Kidney\"", screen);
        Assert.Contains("\"Lung\"", screen);
        Assert.DoesNotContain("Liver", screen);
    }

    [Fact]
    public void MissingLoadFileLightsNothingAndNothingFails()
    {
        // The path is missing, yet the screen must hold no label and no exception text.
        var screen = Run(null).Single();
        Assert.DoesNotContain("Label", screen);
        Assert.DoesNotContain("Exception", screen);
    }

    [Fact]
    public void ChartShowsItsPointsAndTitle()
    {
        var screen = Run("\"chart\",\"1\",\"\",\"0\"").Single();
        Assert.Contains("Kidney (1.00, 0.00, 0.00) screen (579, 384) " + Blue, screen);
        Assert.Contains("Liver (-1.00, 0.00, 0.00) screen (445, 384) " + Blue, screen);
        Assert.Contains("Title (0.00, 3.50, 0.00) \"Pain\"", screen);
        Assert.DoesNotContain("Heart", screen);
    }

    [Fact]
    public void ProtocolShowsItsPointsOptionalOnesGrey()
    {
        var screen = Run("\"protocol\",\"2\",\"\",\"0\"").Single();
        Assert.Contains("Heart (0.00, -1.00, 0.00) screen (512, 317) " + Blue, screen);
        Assert.Contains("Stomach (-1.00, -1.00, 0.00) screen (445, 317) " + Grey, screen);
        Assert.Contains("Title (0.00, 3.50, 0.00) \"Nausea\"", screen);
    }

    [Fact]
    public void LanguageLineRenamesPointsAndCharts()
    {
        // A first line of FR switches names to French, including the protocol names held by master
        // that no load line shows.
        var screen = Run("FR\n\"chart\",\"2\",\"\",\"0\"").Single();
        Assert.Contains("\"Coeur\"", screen);
        Assert.Contains("\"Poumon\"", screen);
        Assert.Contains("Title (0.00, 3.50, 0.00) \"Sommeil\"", screen);
        Assert.Equal("Nausee", ImportFile.myself.master.myProtocols.myProtocols[1].name);
    }

    [Fact]
    public void PointsImportedFromPointsFileSortedById()
    {
        var points = Start("").master;
        Play("");
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, points.myPointScripts.Select(p => p.id));
        Assert.Equal("Heart", points.myPoints[3].name);
        Assert.Equal("(0.00, -1.00, 0.00)", points.myPoints[3].position.ToString());
        // Reimporting the same data with CR LF line ends must leave Heart where it was.
        points.ImportPoints(CrLf(points.points.text));
        Assert.Equal("(0.00, -1.00, 0.00)", points.myPoints[3].position.ToString());
    }

    [Fact]
    public void ChartsImportedWithPointsAndNames()
    {
        var charts = Start("").master.myCharts;
        Assert.Equal(new[] { "Pain", "Sleep" }, charts.myCharts.Select(c => c.name));
        Assert.Equal(new[] { 3, 4 }, charts.myChartScripts[1].myPoints);
        // Both charts files are rewritten with CR LF ends before a second import, which must give
        // the same names and points.
        charts.myNames = new TextAsset(CrLf(charts.myNames.text));
        charts.ImportCharts(CrLf(charts.myText.text));
        Assert.Equal(new[] { "Pain", "Sleep" }, charts.myCharts.Select(c => c.name));
        Assert.Equal(new[] { 3, 4 }, charts.myChartScripts[1].myPoints);
    }

    [Fact]
    public void ProtocolsImportedWithPointsOptionalFlagsAndNames()
    {
        var protocols = Start("").master.myProtocols;
        Assert.Equal(new[] { "Stress", "Nausea" }, protocols.myProtocols.Select(c => c.name));
        // Protocol one holds points 0 and 5, and only the second is flagged optional.
        Assert.Equal(new[] { 0, 5 }, protocols.myProtocolScripts[0].myPoints);
        Assert.Equal(new[] { false, true }, protocols.myProtocolScripts[0].pointOptional);
        protocols.myNames = new TextAsset(CrLf(protocols.myNames.text));
        protocols.ImportProtocols(CrLf(protocols.myText.text));
        Assert.Equal(new[] { "Stress", "Nausea" }, protocols.myProtocols.Select(c => c.name));
        Assert.Equal(new[] { false, true }, protocols.myProtocolScripts[0].pointOptional);
    }

    [Fact]
    public void ClickTurnsPointRedAgainTurnsItBackAnotherTurnsOthersBack()
    {
        // Kidney's spot is clicked three times and then Liver's is clicked once; screens[2] is the
        // dump after the last command.
        var screens = Run("\"chart\",\"1\",\"\",\"0\"", "click 579 384\nshow\nclick 579 384\nshow\nclick 579 384\nclick 445 384\n");
        Assert.Contains("Kidney (1.00, 0.00, 0.00) screen (579, 384) " + Red, screens[0]);
        // Its label sits 9 pixels above the point and turns red with it.
        Assert.Contains("screen (579, 393) " + Red + " \"Kidney\"", screens[0]);
        Assert.Contains("Kidney (1.00, 0.00, 0.00) screen (579, 384) " + Blue, screens[1]);
        Assert.Contains("Kidney (1.00, 0.00, 0.00) screen (579, 384) " + Blue, screens[2]);
        Assert.Contains("Liver (-1.00, 0.00, 0.00) screen (445, 384) " + Red, screens[2]);
    }

    [Fact]
    public void KeysTurnTheEarCtrlDragZoomsAndDimsTheLight()
    {
        // Holding W for 20 swings Shen Men from (0, 1, 0) by about 18 degrees about x. A ctrl drag
        // of 40 pixels moves the camera from z -10 to -4 and dims the light to 0.10.
        var screen = Run("\"point\",\"1\",\"\",\"0\"", "key W 20\ndrag 200 300 200 340 ctrl").Single();
        Assert.Contains("Shen Men (0.00, 0.95, 0.31)", screen);
        Assert.StartsWith(" (0.00, 0.00, -4.00)", screen);
        Assert.Contains("intensity 0.10", screen);
    }

    [Fact]
    public void TurnStopsAtMaxXShiftDragPansTabMirrors()
    {
        // UpArrow held for 100 stops at 60 degrees, giving (0, 0.50, 0.87). A 10-pixel shift drag
        // pans the camera to x -2, and Tab mirrors Kidney from x 1 to -1.
        var screen = Run("\"point\",\"1\",\"\",\"0\"\n\"point\",\"2\",\"\",\"0\"", "key UpArrow 100\ndrag 200 300 210 300 shift\nkey Tab 1").Single();
        Assert.Contains("Shen Men (0.00, 0.50, 0.87)", screen);
        Assert.Contains("Kidney (-1.00, 0.00, 0.00)", screen);
        Assert.StartsWith(" (-2.00, 0.00, -10.00)", screen);
    }

    [Fact]
    public void AnimateEarSwingsTheEar()
    {
        Start("\"point\",\"1\",\"\",\"0\"");
        Camera.main.GetComponent<CameraControl>().animateEar = true;
        // animateEar is set after the scene is built, and 50 frames must move Shen Men off its
        // rest spot.
        Assert.DoesNotContain("Shen Men (0.00, 1.00, 0.00)", Play("frames 50").Single());
    }

    // the panel: Edit (855, 738), its modes Move, Add, Remove, Name 50 pixels apart below, OK (855, 428)
    const string Protocol2 = "\"protocol\",\"2\",\"\",\"0\"", AddTragus = "click 855 738\nclick 855 638\nclick 400 250\ntype Tragus\nclick 855 428\n";

    [Fact]
    public void LanguageLineSwitchesThePanel()
    {
        // Opening Edit under FR labels its buttons in French.
        var screen = Run("FR", "click 855 738").Single();
        Assert.Contains("Button \"Editer\"", screen);
        Assert.Contains("Button \"Supprimer\"", screen);
    }

    [Fact]
    public void AddMoveNameAndRemoveALabelEachSaved()
    {
        // In Add mode a click at (100, 700) opens no name field.
        Assert.DoesNotContain("TextField", Run(Protocol2, "click 855 738\nclick 855 638\nclick 100 700").Single());
        // The rest of AddTragus places a green point at (400, 250), names it and saves a record
        // under key "22" ending in "_1,Tragus+".
        var added = Play(AddTragus.Replace("click 855 738\nclick 855 638\n", "") + "show").First();
        Assert.Contains("User Point(Clone) (-1.67, -1.99, -0.10) screen (400, 250) RGBA(0.00, 1.00, 0.00, 1.00)", added);
        Assert.Contains("\"Tragus\"", added);
        Assert.EndsWith("_1,Tragus+", PlayerPrefs.GetString("22", ""));
        // In Move mode (855, 688) the first click picks the point and the second gives its new
        // spot; the saved record's leading coordinate follows.
        Assert.Contains("User Point(Clone) (-1.37, 2.02, -0.10)", Play("click 855 688\nclick 400 250\nclick 420 520").Single());
        Assert.StartsWith("-1.36", PlayerPrefs.GetString("22", ""));
        // Name mode (855, 538) renames the point. Remove mode (855, 588) deletes it and leaves the
        // key empty rather than absent.
        Assert.Contains("\"Apex\"", Play("click 855 538\nclick 420 520\ntype Apex\nclick 855 428").Single());
        Assert.EndsWith("_1,Apex+", PlayerPrefs.GetString("22", ""));
        Assert.DoesNotContain("User Point", Play("click 855 588\nclick 420 520").Single());
        Assert.Equal("", PlayerPrefs.GetString("22", null));
        // After a longer edit sequence, clicking Edit again leaves editing, and a click at (600,
        // 300) must turn the point there red.
        var clicked = Play("click 855 638\nclick 400 250\nclick 855 428\nclick 600 300\nclick 855 428\nclick 855 588\nclick 400 250\n"
            + "click 855 638\nclick 420 520\nclick 855 428\nclick 855 738\nclick 600 300").Single();
        Assert.Contains("screen (600, 300) " + Red, clicked);
    }

    [Fact]
    public void LabelsComeBackAtTheNextStartOfTheSameProtocol()
    {
        var culture = CultureInfo.CurrentCulture;
        // A comma decimal separator clashes with the comma between record fields, yet the saved
        // point must still come back at (-1.67, -1.99, -0.10). The culture is restored even on
        // failure.
        CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ","; // as in German or French
        // The name itself holds the record's separators and must come back intact.
        try { Run(Protocol2, AddTragus.Replace("Tragus", "Tragus, left_1+2")); }
        finally { CultureInfo.CurrentCulture = culture; }
        // Keeping prefs across a fresh Start brings the label back for protocol 2 but not for
        // protocol 1.
        Start(Protocol2, keepPrefs: true);
        var screen = Play("").Single();
        Assert.Contains("User Point(Clone) (-1.67, -1.99, -0.10)", screen);
        Assert.Contains("\"Tragus, left_1+2\"", screen);
        Start("\"protocol\",\"1\",\"\",\"0\"", keepPrefs: true);
        Assert.DoesNotContain("User Point", Play("").Single());
    }

    [Fact]
    public void AnUnnamedLabelComesBackAsAPointAlone()
    {
        Start(Protocol2);
        // This record holds position 1,1,0 and a 0, with no name after the underscore.
        PlayerPrefs.SetString("22", "1,1,0_0+");
        var screen = Play("").Single();
        Assert.Contains("User Point(Clone) (1.00, 1.00, 0.00)", screen);
        // Only the protocol's own two labels appear, so the unnamed record adds none.
        Assert.Equal(2, screen.Split("Label(Clone)").Length - 1);
    }

    [Fact]
    public void DraggingAHandleMovesThePointAlongItTheViewHolds()
    {
        // Shen Men rests at screen (512, 451), so the drag starts 23 pixels to its right on a
        // handle. It moves the point to x -0.5 while the camera stays at z -10.
        var arrows = Start("\"point\",\"1\",\"\",\"0\"").master.myPoints[0].parent.GetComponent<ArrowScript>();
        var moved = Play("drag 535 451 585 451").Single();
        Assert.Contains("Shen Men (-0.50, 1.00, 0.00)", moved);
        Assert.StartsWith(" (0.00, 0.00, -10.00)", moved);
        // GoToSleep hides the handles, and WakeKidsUp shows them again.
        arrows.GoToSleep();
        Assert.DoesNotContain("Arrow X", Play("").Single());
        arrows.WakeKidsUp();
        Assert.Contains("Arrow X", Play("").Single());
    }

    [Fact]
    public void LosingFocusQuits()
    {
        // Blur ends the run at once, so neither the show nor the closing dump is printed.
        Assert.Empty(Run("", "blur\nshow"));
    }
}
