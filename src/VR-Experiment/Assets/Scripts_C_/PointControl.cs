/*
 * Owns the point markers and runs the click loop, and also creates labeled markers and applies
 * language files. Start runs as a coroutine: it reorders myPoints so that index equals id minus 1,
 * then loops once per frame. On each left click outside naming mode, it first probes every visible
 * point with CheckClickFast to set toWhite, then calls CheckClick on each one so that hits toggle
 * and misses revert. The Enable methods turn a point on, create a label from myText at the point
 * and hand it to the Point, which then keeps it in place. ImportPoints builds points from text
 * lines, and SetLang renames points, charts and protocols and swaps CameraControl's button and
 * mode strings.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;


[System.Serializable]
public class PointControl : MonoBehaviour
{
    public Transform[] myPoints;
    public Transform[] userPoints;
    public Transform needle;
    public Transform myText;
    public Transform textHolder;
    public Transform pointPrefab;
    public string[] myStringPoints;
    public string[] myLangImports;
    public int curLang;
    public ChartImport myCharts;
    public ProtocolImport myProtocols;
    public Point[] myPointScripts;
    public Point[] myUserPointScripts;
    public TextAsset points;

    [System.NonSerialized]
    public static PointControl myself;

    [System.NonSerialized]
    public static bool toWhite;

    public virtual IEnumerator Start()
    {
        myself = this;

        // Ids must run from 1 to myPoints.Length, and myPointScripts[c] must belong to
        // myPoints[c]. Example: a point with id 4 at index 0 moves to index 3.
        var sortedPoints = new Transform[myPoints.Length];

        //Orders the points by their id
        for (var c = 0; c < myPoints.Length; c++)
        {
            if (myPoints[c])
                sortedPoints[myPointScripts[c].id - 1] = myPoints[c];
        }

        myPoints = sortedPoints;

        // The scripts are rebuilt from the sorted transforms because the old script order no
        // longer matches; empty slots become null.
        for (var a = 0; a < myPoints.Length; a++)
            if (myPoints[a])
                myPointScripts[a] = myPoints[a].gameObject.GetComponent("Point") as Point;
            else
                myPointScripts[a] = null;

        while (true)
        {
            // GetMouseButtonDown(0) is true only on the frame the left button goes down.
            if (Input.GetMouseButtonDown(0) && !CameraControl.myself.naming)
            {
                // Two passes are needed: every hit test finishes before any colors change, so each
                // CheckClick below sees the same toWhite. Both the file points and the user points
                // count.
                toWhite = false;

                foreach (var pointScript in myPointScripts)
                    if (pointScript && pointScript.GetComponent<Renderer>().enabled)
                        if (pointScript.CheckClickFast())
                            toWhite = true;

                foreach (var pointScript in myUserPointScripts)
                    if (pointScript && pointScript.GetComponent<Renderer>().enabled)
                        if (pointScript.CheckClickFast())
                            toWhite = true;

                foreach (var pointScript in myPointScripts)
                    if (pointScript && pointScript.GetComponent<Renderer>().enabled)
                        pointScript.CheckClick();

                foreach (var pointScript in myUserPointScripts)
                    if (pointScript && pointScript.GetComponent<Renderer>().enabled)
                        pointScript.CheckClick();
            }

            // Resumes on the next frame, so the loop checks for clicks once per frame.
            yield return null;
        }
    }

    public virtual void
        EnablePoints(int[] pointsOn) //Turns on points in the array
    {
        // Entries are 0-based indices into myPoints and myPointScripts.
        foreach (var on in pointsOn)
        {
            myPointScripts[on].TurnOn();
            // The label starts 0.15 units up, and Point.Update then moves it to 0.13 units every
            // frame.
            var myTextObject = Instantiate(myText, myPoints[on].position + Camera.main.transform.up * 0.15f,
                Quaternion.identity);
            myTextObject.GetComponent<TextMesh>().text = myPoints[on].name;
            // The label is parented beside the point rather than under it, so TurnOn, TurnOff and
            // CheckClick, which loop over the point's children, do not touch it.
            myTextObject.parent = transform.parent;
            myPointScripts[on].myTextObject = myTextObject;
        }
    }

    //Enables a single point
    public virtual void EnablePoint(int pointOn)
    {
        myPointScripts[pointOn].TurnOn();
        var myTextObject =
            Instantiate(myText, myPoints[pointOn].position + Camera.main.transform.up * 0.15f, Quaternion.identity);
        myTextObject.GetComponent<TextMesh>().text = myPoints[pointOn].name;
        myTextObject.parent = transform.parent;
        myPointScripts[pointOn].myTextObject = myTextObject;
    }

    //If pointBool is false, normal point is enabled, but if it is true, optional point is enabled
    public virtual void EnablePointOptional(int pointOn, bool pointBool)
    {
        // The optional look needs a coroutine because TurnOnOptional waits a frame before coloring
        // the label assigned below.
        if (pointBool == false) myPointScripts[pointOn].TurnOn();
        else StartCoroutine(myPointScripts[pointOn].TurnOnOptional());

        var myTextObject =
            Instantiate(myText, myPoints[pointOn].position + Camera.main.transform.up * 0.15f, Quaternion.identity);
        myTextObject.GetComponent<TextMesh>().text = myPoints[pointOn].name;
        myTextObject.parent = transform.parent;
        myPointScripts[pointOn].myTextObject = myTextObject;
    }

    //Same as above, for every point in the array
    public virtual void EnablePointsOptional(int[] pointsOn, bool[] pointsBool)
    {
        var count = 0;

        foreach (var on in pointsOn)
        {
            // pointsBool runs parallel to pointsOn, and count walks it in step.
            if (pointsBool[count] == false)
                myPointScripts[on].TurnOn();
            else
                StartCoroutine(myPointScripts[on].TurnOnOptional());

            var myTextObject = Instantiate(myText, myPoints[on].position + Camera.main.transform.up * 0.15f,
                Quaternion.identity);
            myTextObject.GetComponent<TextMesh>().text = myPoints[on].name;
            myTextObject.parent = transform.parent;
            myPointScripts[on].myTextObject = myTextObject;
            count++;
        }
    }

    //Gets the file names from the string and creates necessary variables from that
    public virtual void ImportPoints(string startString)
    {
        // Any line-ending style splits lines. An empty line still creates a point, but it skips
        // CreatePoint because it has only one field, so it stays at the origin.
        myStringPoints = startString.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

        myPointScripts = new Point[myStringPoints.Length];
        myPoints = new Transform[myStringPoints.Length];

        for (var count = 0; count < myStringPoints.Length; count++)
        {
            string[] lineStrings;

            //Instantiate new point
            myPoints[count] = Instantiate(pointPrefab, Vector3.zero, Quaternion.identity);
            myPointScripts[count] = myPoints[count].gameObject.GetComponent("Point") as Point;
            // Field order is id, name, x, y, type. Example: "5","A","600","300","0" gives id 5 at
            // x 0, y 3.
            lineStrings = myStringPoints[count].Split(","[0]);

            for (var s = 0; s < lineStrings.Length; s++)
                if (lineStrings[s].Length > 0)
                {
                    // These two steps drop the first and last character of each non-empty field,
                    // usually the quotes.
                    lineStrings[s] = lineStrings[s].Substring(1, lineStrings[s].Length - 1);
                    lineStrings[s] = lineStrings[s].Substring(0, lineStrings[s].Length - 1);
                }

            if (lineStrings.Length > 1)
                //Create new point
                myPointScripts[count].CreatePoint(int.Parse(lineStrings[0]), int.Parse(lineStrings[2]),
                    int.Parse(lineStrings[3]), int.Parse(lineStrings[4]), lineStrings[1]);
            // Setting parent keeps the world position that CreatePoint set.
            myPoints[count].parent = transform;
        }
    }

    //Loads the translated names from the language file and switches the interface language
    public virtual void SetLang(int langNum)
    {
        string[] allLines;

        // myLangImports holds one file path per language index. If the file is missing, nothing
        // changes, not even the buttons.
        if (File.Exists(myLangImports[langNum]))
        {
            allLines = File.ReadAllLines(myLangImports[langNum]);

            foreach (var s in allLines)
            {
                var lineStrings = s.Split(","[0]);

                // Each line holds a quoted kind (0 point, 1 chart, 2 protocol), a 1-based id and a
                // new name. Only the upper bound is checked, so "1","2","X" renames myCharts[1] to
                // X.
                if (lineStrings.Length > 2)
                {
                    lineStrings[0] = lineStrings[0].Substring(1, lineStrings[0].Length - 2);
                    lineStrings[1] = lineStrings[1].Substring(1, lineStrings[1].Length - 2);
                    lineStrings[2] = lineStrings[2].Substring(1, lineStrings[2].Length - 2);

                    if (int.Parse(lineStrings[0]) == 0)
                    {
                        if (int.Parse(lineStrings[1]) - 1 < myPoints.Length)
                            myPoints[int.Parse(lineStrings[1]) - 1].name = lineStrings[2];
                    }
                    else if (int.Parse(lineStrings[0]) == 1)
                    {
                        if (int.Parse(lineStrings[1]) - 1 < myCharts.myCharts.Length)
                            myCharts.myCharts[int.Parse(lineStrings[1]) - 1].name = lineStrings[2];
                    }
                    else if (int.Parse(lineStrings[0]) == 2)
                    {
                        if (int.Parse(lineStrings[1]) - 1 < myProtocols.myProtocols.Length)
                            myProtocols.myProtocols[int.Parse(lineStrings[1]) - 1].name = lineStrings[2];
                    }
                }
            }

            // Any index other than 0, 1 or 2 selects the Spanish button and mode strings.
            if (langNum == 0)
            {
                CameraControl.myself.buttonNames = CameraControl.myself.frenchButtons;
                CameraControl.myself.modeString = CameraControl.myself.frenchMode;
            }
            else if (langNum == 1)
            {
                CameraControl.myself.buttonNames = CameraControl.myself.germanButtons;
                CameraControl.myself.modeString = CameraControl.myself.germanMode;
            }
            else if (langNum == 2)
            {
                CameraControl.myself.buttonNames = CameraControl.myself.portugueseButtons;
                CameraControl.myself.modeString = CameraControl.myself.portugueseMode;
            }
            else
            {
                CameraControl.myself.buttonNames = CameraControl.myself.spanishButtons;
                CameraControl.myself.modeString = CameraControl.myself.spanishMode;
            }
        }
    }
}
