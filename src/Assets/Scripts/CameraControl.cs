/*
 * Drives an orbit view of an ear model and the editing of user-placed points. Each frame Update
 * turns keys and mouse drags into clamped rotation, pan and zoom values. It resets the camera and
 * both ears to their start poses and reapplies those values. When editing, it moves, adds, removes
 * or selects points according to editMode. OnGUI draws a right-hand panel 0.44 of the screen
 * height wide, and clicks over that panel never reach point editing. Points are saved to
 * PlayerPrefs as a delimited string keyed by ImportFile's current type and id, and are loaded back
 * in Start.
 */
using UnityEngine;
using UnityScript.Lang;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;

[System.Serializable]
public class CameraControl : MonoBehaviour {

	public float curX;
	public float curY;
	public float maxX = 60;
	public float maxY = 60;
	public float curZoom;
	public float curPanX;
	public float curPanY;
	public float maxZoom = 60;
	public float minZoom = 3;
	public float maxPanX = 60;
	public float maxPanY = 60;
	public float rotSpeed = 45;
	public float zoomAccel = 10;
	public float moveAccel = 10;
	public int editMode;
	public int pointFocus = -1;
	public string[] modeString;
	public string[] frenchMode;
	public string[] spanishMode;
	public string[] portugueseMode;
	public string[] germanMode;
	public string nameString;
	public string testString;
	public string[] buttonNames;
	public string[] frenchButtons;
	public string[] spanishButtons;
	public string[] portugueseButtons;
	public string[] germanButtons;
	public bool inverted = true;
	public bool leftRight;
	public bool editing;
	public bool naming;
	public bool movePoint;
	public bool quitOnExit;
	public bool noDrag;
	public Texture toolBackground;
	public Texture upArrow;
	public Texture downArrow;
	public Texture leftArrow;
	public Texture rightArrow;
	public Texture plusIcon;
	public Texture minusIcon;
	public Transform ear;
	public Transform altEar;
	public Transform altEarScale;
	public Transform earName;
	public Transform tempPoint;
	public Vector3 startPos;
	public Quaternion startRot;
	public Quaternion altEarStart;
	public Quaternion earStart;
	public Light myLight;
	public LayerMask earMask;
	public bool invertXRot;
	public bool invertYRot;
	public bool animateEar;
	[System.NonSerialized]
	public static CameraControl myself;

	/// <summary>
	/// Start records the start poses that Update rebuilds from every frame. It waits one frame
	/// before reading ImportFile.myself, then loads saved points only when lastMajor is above -1.
	/// </summary>
	public virtual IEnumerator Start (){myself = this;
		Application.targetFrameRate = 50;
		startPos = transform.position;
		startRot = transform.rotation;
		earStart = ear.rotation;
		altEarStart = altEar.rotation;
		yield return null;
		if(ImportFile.myself.lastMajor>-1) {LoadUserInfo(); } }

	public virtual void  Update (){//test for ear animation
		// curX swings toward 10 then back toward -40, and curY between 30 and -30, at a third of
		// rotSpeed. Each reverses once it passes its limit.
		if(animateEar) {if(!invertXRot) {curX += rotSpeed*Time.deltaTime/3;
				if(curX > 10) {invertXRot = true; } }
			else {curX -= rotSpeed*Time.deltaTime/3;
				if(curX < -40) {invertXRot = false; } }
			if(!invertYRot) {curY += rotSpeed*Time.deltaTime/3;
				if(curY > 30) {invertYRot = true; } }
			else {curY -= rotSpeed*Time.deltaTime/3;
				if(curY < -30) {invertYRot = false; } } }
		//drag handles
		if(Input.GetMouseButtonDown(0)) {if(Input.mousePosition.y>Screen.height) {noDrag = true; } }
		// noDrag is set by a press that starts above the top of the screen and cleared whenever
		// the pointer is below the top. Such presses therefore never rotate, pan or zoom.
		if(Input.mousePosition.y<Screen.height) {noDrag = false; }
		// While an arrow handle is being dragged, the camera and ears are left exactly as they
		// are.
		if(!ArrowScript.movingPoint) {//movement
			//switch handedness
			if(Input.GetKeyDown(KeyCode.Tab)) {leftRight = !leftRight; altEarScale.localScale = new Vector3(altEarScale.localScale.x*-1,altEarScale.localScale.y,altEarScale.localScale.z); ear.localScale = new Vector3(ear.localScale.x*-1,ear.localScale.y,ear.localScale.z); }
			// Keys turn at rotSpeed degrees per second. Up/W wins over down/S, and left/A wins
			// over right/D.
			if(Input.GetKey(KeyCode.W)||Input.GetKey(KeyCode.UpArrow)) {curX += rotSpeed * Time.deltaTime;
				}else if (Input.GetKey(KeyCode.S)||Input.GetKey(KeyCode.DownArrow)) {curX -= rotSpeed * Time.deltaTime; }
			if(Input.GetKey(KeyCode.A)||Input.GetKey(KeyCode.LeftArrow)) {curY += rotSpeed * Time.deltaTime;
				}else if (Input.GetKey(KeyCode.D)||Input.GetKey(KeyCode.RightArrow)) {curY -= rotSpeed * Time.deltaTime; }
			// A drag with Control held zooms, and a drag with Shift held pans. Panning is reversed
			// while inverted is true. Any other drag rotates at twice rotSpeed.
			if(Input.GetMouseButton(0)&&!noDrag) {if(Input.GetKey(KeyCode.RightControl)||Input.GetKey(KeyCode.LeftControl)) {//zoom
					curZoom += Input.GetAxis("Mouse Y")*zoomAccel*Time.deltaTime;
					curZoom -= Input.GetAxis("Mouse X")*zoomAccel*Time.deltaTime;
					}
				else if (Input.GetKey(KeyCode.RightShift)||Input.GetKey(KeyCode.LeftShift)) {//pan
					if(!inverted) {
						curPanX += Input.GetAxis("Mouse X")*moveAccel*Time.deltaTime;
						curPanY += Input.GetAxis("Mouse Y")*moveAccel*Time.deltaTime;
						}
					else {
						curPanX -= Input.GetAxis("Mouse X")*moveAccel*Time.deltaTime;
						curPanY -= Input.GetAxis("Mouse Y")*moveAccel*Time.deltaTime; }
					}
				else {//rotate
					curX += Input.GetAxis("Mouse Y")*rotSpeed*2*Time.deltaTime;
					curY -= Input.GetAxis("Mouse X")*rotSpeed*2*Time.deltaTime; } }
			//pin rotation to bounds
			if(curY>maxY) {curY = maxY; }else if(curY<-maxY) {curY = -maxY; }
			// Rotation and pan are clamped symmetrically around zero, and zoom is clamped to the
			// range minZoom to maxZoom. With maxX 60, for example, curX 75 becomes 60.
			if(curX>maxX) {curX = maxX; }else if(curX<-maxX) {curX = -maxX; }
			if(curZoom>maxZoom) {curZoom = maxZoom; }else if(curZoom<minZoom) {curZoom = minZoom; }
			if(curPanX>maxPanX) {curPanX = maxPanX; }else if(curPanX<-maxPanX) {curPanX = -maxPanX; }
			if(curPanY>maxPanY) {curPanY = maxPanY; }else if(curPanY<-maxPanY) {curPanY = -maxPanY; }
			//execute
			transform.position = startPos;
			// Because everything is rebuilt from the start poses each frame, curX and curY act as
			// absolute angles, not per-frame deltas. Both ears turn about the world origin, first
			// about X, then about Y.
			transform.rotation = startRot;
			ear.rotation = earStart;
			altEar.rotation = altEarStart;
			ear.RotateAround(Vector3.zero,Vector3.right,curX);
			ear.RotateAround(Vector3.zero,Vector3.up,curY);
			altEar.RotateAround(Vector3.zero,Vector3.right,curX);
			altEar.RotateAround(Vector3.zero,Vector3.up,curY);
			//pan
			transform.position += curPanX*Vector3.right + curPanY*Vector3.up + curZoom*Vector3.forward; }
		//point and label handling
		if(editing) {
			// Moving a point takes two clicks. The first click picks the first user point whose
			// renderer bounds the ray crosses and marks it yellow. The second click raycasts
			// against earMask and, on a hit, places the point there, turns it green and saves.
			if(editMode == 0) {//move label
				// A click at or right of Screen.width minus 0.44 times Screen.height lands on the
				// GUI panel and is ignored.
				if(Input.GetMouseButtonDown(0)) {if(Input.mousePosition.x < Screen.width - Screen.height*.44f) {
					var pointClick = 0;
					var theRay = Camera.main.ScreenPointToRay(Input.mousePosition);
					if(!movePoint) {
						// pointClick counts along with the loop, so pointFocus ends up as the
						// index of the first point hit.
						foreach(var onePoint in PointControl.myself.userPoints) {
							if(onePoint.GetComponent<Renderer>().bounds.IntersectRay(theRay)) {movePoint = true; pointFocus = pointClick;
								PointControl.myself.userPoints[pointFocus].GetComponent<Renderer>().material.color = Color.yellow;
								break; }
							pointClick++; } }
					else {RaycastHit hit;
						// If the ray misses the ear, movePoint stays true and the next click tries
						// the placement again.
						if(Physics.Raycast(theRay,out hit,1000,earMask)) {
							PointControl.myself.userPoints[pointFocus].position = hit.point;
							movePoint = false;
							PointControl.myself.userPoints[pointFocus].GetComponent<Renderer>().material.color = Color.green;
							StartCoroutine(SaveUserInfo());
							} }
				} } }
			else if(editMode == 1&&!naming) {//add label
				if(Input.GetMouseButtonDown(0)) {if(Input.mousePosition.x < Screen.width - Screen.height*.44f) {
						var newRay = Camera.main.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;
						if(Physics.Raycast(newRay,out hit,1000,earMask)) {
							// Creates a tempPoint copy at the hit, parented like myPoints[5].
							// userPoints and myUserPointScripts are rebuilt one entry longer with
							// the new point last. Then naming opens the name field for that last
							// index.
							var theNew = Instantiate(tempPoint,hit.point,Quaternion.identity);
							theNew.GetComponent<Renderer>().material.color = Color.green;
							theNew.parent = PointControl.myself.myPoints[5].parent;
							var newArrayUser = new Transform[PointControl.myself.userPoints.Length + 1];
							var newArrayPointScript = new Point[PointControl.myself.userPoints.Length + 1];
							var curUser = 0;
							foreach(var oldPoint in PointControl.myself.userPoints) {
								newArrayUser[curUser] = oldPoint;
								newArrayPointScript[curUser] = (Point)oldPoint.gameObject.GetComponent("Point");
								curUser++; }
							newArrayUser[curUser] = theNew;
							newArrayPointScript[curUser] = (Point)theNew.gameObject.GetComponent("Point");
							PointControl.myself.userPoints = newArrayUser;
							PointControl.myself.myUserPointScripts = newArrayPointScript;
						naming = true;
						pointFocus = PointControl.myself.userPoints.Length-1; } } } }
			else if(editMode == 2) {
				if(Input.GetMouseButtonDown(0)) {if(Input.mousePosition.x < Screen.width - Screen.height*.44f) {
						RemovePoint(Camera.main.ScreenPointToRay(Input.mousePosition),0,false); } } }
			else {if(!naming) {if(Input.GetMouseButtonDown(0)) {if(Input.mousePosition.x < Screen.width - Screen.height*.44f) {
					var theRay = Camera.main.ScreenPointToRay(Input.mousePosition);
					var pointClick = 0;
					foreach(var onePoint in PointControl.myself.userPoints) {
						if(onePoint.GetComponent<Renderer>().bounds.IntersectRay(theRay)) {naming = true; pointFocus = pointClick; break; }
						pointClick++; } } } } } }
		//zoom on light
		myLight.intensity = (7-curZoom)*.1f; }

	/// <summary>
	/// The top button toggles editing. While editing, one button per modeString entry sets editMode
	/// to that index. While naming, a text field and a confirm button label the point at
	/// pointFocus.
	/// </summary>
	public virtual void  OnGUI (){var panel = new Rect(Screen.width - Screen.height*.44f,0,Screen.height*.44f,Screen.height);
		GUI.DrawTexture(panel,toolBackground);
		if(GUI.Button(new Rect(panel.x+10,10,panel.width-20,40),buttonNames[0])) {editing = !editing; }
		if(editing) {for(var i=0;i<modeString.Length;i++) {if(GUI.Button(new Rect(panel.x+10,60+i*50,panel.width-20,40),modeString[i])) {editMode = i; } } }
		if(naming) {nameString = GUI.TextField(new Rect(panel.x+10,270,panel.width-20,40),nameString);
			if(GUI.Button(new Rect(panel.x+10,320,panel.width-20,40),buttonNames[1])) {
				Point pointScript = (Point)PointControl.myself.userPoints[pointFocus].gameObject.GetComponent("Point");
				// If the point already has a label, its TextMesh is reused. Otherwise myText is
				// instantiated 0.15 units above the point along the camera's up vector, linked to
				// the Point script and coloured green.
				if(pointScript.myTextObject) {pointScript.myTextObject.GetComponent<TextMesh>().text = nameString; }
				else {
					Transform theNameObject = Instantiate(PointControl.myself.myText,PointControl.myself.userPoints[pointFocus].position + Camera.main.transform.up * 0.15f,Quaternion.identity);
					theNameObject.GetComponent<TextMesh>().text = nameString;
					theNameObject.parent = PointControl.myself.transform.parent;
					pointScript.myTextObject = theNameObject;
					theNameObject.GetComponent<Renderer>().material.color = Color.green; }
				// Confirming closes naming, empties the field and saves.
				naming = false;
				nameString = String.Empty;
				StartCoroutine(SaveUserInfo()); } } }

	/// <summary>
	/// After one frame, each user point is written as its local x,y,z (invariant culture), then
	/// "_", then "1," plus the escaped label or "0", then "+". An unlabelled point at (1,2,3) gives
	/// "1,2,3_0+". Labels are URI-escaped and underscores become %5F, so "_", "+" and "," inside a
	/// label never split a record.
	/// </summary>
	public virtual IEnumerator SaveUserInfo (){yield return null;
		string infoString = null;
		foreach(var onePoint in PointControl.myself.userPoints) {
			Point pointScript = (Point)onePoint.gameObject.GetComponent("Point");
			infoString = infoString + (onePoint.localPosition.x.ToString(CultureInfo.InvariantCulture)+",")+(onePoint.localPosition.y.ToString(CultureInfo.InvariantCulture)+",")+(onePoint.localPosition.z.ToString(CultureInfo.InvariantCulture))+"_";
			if(pointScript.myTextObject) {infoString = infoString + ("1,"+Uri.EscapeDataString(pointScript.myTextObject.GetComponent<TextMesh>().text).Replace("_","%5F")); }
				else {infoString = infoString + "0"; }
			infoString = infoString + "+"; }
		// The key is the concatenated type and id at index lastMajor, so each imported entry keeps
		// its own points.
		PlayerPrefs.SetString(ImportFile.myself.types[ImportFile.myself.lastMajor].ToString()+ImportFile.myself.ids[ImportFile.myself.lastMajor].ToString(),infoString); }

	public virtual void  LoadUserInfo (){string infoString = PlayerPrefs.GetString(ImportFile.myself.types[ImportFile.myself.lastMajor].ToString()+ImportFile.myself.ids[ImportFile.myself.lastMajor].ToString(),String.Empty);
		// A saved string of length 0 or 1 loads nothing. The trailing "+" leaves an empty last
		// piece, which is why the array has one slot fewer than the pieces. Pieces of length 1 or
		// less are skipped.
		if(infoString.Length>1) {
			var pointStrings = infoString.Split("+"[0]);
			Transform[] newUserPoints = new Transform[pointStrings.Length-1];
			var curPoint = 0;
			foreach(var pointString in pointStrings) {if(pointString.Length>1) {
					string[] posAndName = pointString.Split("_"[0]);
					// "0" means the point has no label. Otherwise the text after the comma is
					// unescaped and placed 0.15 units above the point's world position.
					if(posAndName[1] == "0") {
						string[] splitCoords = posAndName[0].Split(","[0]);
						Transform newObject = Instantiate(tempPoint,Vector3.zero,Quaternion.identity);
						newObject.GetComponent<Renderer>().material.color = Color.green;
						newObject.parent = PointControl.myself.myPoints[5].parent;
						newUserPoints[curPoint] = newObject;
						newObject.localPosition = new Vector3(UnityBuiltins.parseFloat(splitCoords[0]),UnityBuiltins.parseFloat(splitCoords[1]),UnityBuiltins.parseFloat(splitCoords[2])); }
					else {
						Transform tempObject = Instantiate(tempPoint,Vector3.zero,Quaternion.identity);
						tempObject.GetComponent<Renderer>().material.color = Color.green;
						tempObject.parent = PointControl.myself.myPoints[5].parent;
						newUserPoints[curPoint] = tempObject;
						string[] coordinates = posAndName[0].Split(","[0]);
						tempObject.localPosition = new Vector3(UnityBuiltins.parseFloat(coordinates[0]),UnityBuiltins.parseFloat(coordinates[1]),UnityBuiltins.parseFloat(coordinates[2]));
						Transform theNameObject = Instantiate(PointControl.myself.myText,newUserPoints[curPoint].position + Camera.main.transform.up * 0.15f,Quaternion.identity);
						theNameObject.GetComponent<TextMesh>().text = Uri.UnescapeDataString(posAndName[1].Split(","[0])[1]);
						theNameObject.parent = PointControl.myself.transform.parent;
						((Point)newUserPoints[curPoint].gameObject.GetComponent("Point")).myTextObject = theNameObject;
						theNameObject.GetComponent<Renderer>().material.color = Color.green; }
					curPoint++; } }
			PointControl.myself.userPoints = newUserPoints;
			Point[] newUserScripts = new Point[newUserPoints.Length];
			for(var pointScriptInc=0;pointScriptInc<newUserPoints.Length;pointScriptInc++) {
				newUserScripts[pointScriptInc] = (Point)newUserPoints[pointScriptInc].gameObject.GetComponent("Point");
				// Every loaded point's Point script gets green as its oldColor.
				newUserScripts[pointScriptInc].oldColor = Color.green; }
			PointControl.myself.myUserPointScripts = newUserScripts; } }

	/// <summary>
	/// Removes one user point, together with its label, and compacts userPoints. When usePoint is
	/// false it takes the first point whose bounds the ray crosses; otherwise it takes index
	/// pointNum. It saves whether or not anything was deleted.
	/// </summary>
	public virtual void  RemovePoint ( Ray myRay , int pointNum , bool usePoint  ){var oldSize = PointControl.myself.userPoints.Length;
		bool deleted = false;
		var pointInc = 0;
		if(!usePoint) {
			foreach(var userPoint in PointControl.myself.userPoints) {
				if(userPoint.GetComponent<Renderer>().bounds.IntersectRay(myRay)) {
					if(((Point)PointControl.myself.userPoints[pointInc].gameObject.GetComponent("Point")).myTextObject) {Destroy(((Point)PointControl.myself.userPoints[pointInc].gameObject.GetComponent("Point")).myTextObject.gameObject); }
					Destroy(userPoint.gameObject);
					deleted = true;
					oldSize--;
					break; }
				pointInc++; } }
		else {if(((Point)PointControl.myself.userPoints[pointNum].gameObject.GetComponent("Point")).myTextObject) {Destroy(((Point)PointControl.myself.userPoints[pointNum].gameObject.GetComponent("Point")).myTextObject.gameObject); }
			Destroy(PointControl.myself.userPoints[pointNum].gameObject);
			deleted = true;
			oldSize--;
			pointInc = pointNum; }
		if(deleted) {
			var newArray = new Transform[oldSize];
			var checker = 0;
			// The removed index is skipped, and pointInc is then set to -1 so no later index
			// matches. Removing index 1 from three points keeps points 0 and 2.
			foreach(var onePoint in PointControl.myself.userPoints) {if(checker!=pointInc) {
					newArray[checker] = onePoint;
					checker++; }
				else {pointInc = -1; } }
			PointControl.myself.userPoints = newArray; }
		StartCoroutine(SaveUserInfo()); }

	/// <summary>
	/// Losing focus quits the application only when quitOnExit is set.
	/// </summary>
	public virtual void  OnApplicationFocus ( bool newFocus  ){if(!newFocus) {if(quitOnExit) {Application.Quit(); } } }
}
