/*
 * Holds a list of point indices and, optionally, a parallel array of optional flags. ShowGroup
 * passes them to the shared PointControl, using the optional-aware call only when flags exist.
 * Points are appended by copying into an array one entry longer.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Group : MonoBehaviour {

	public int[] myPoints;
	public int id;
	public PointControl myControl;
	public bool testGroup;
	public bool[] pointOptional;

	public virtual void  ShowGroup (){if(pointOptional.Length>0) {myControl.EnablePointsOptional(myPoints,pointOptional); }
		else {myControl.EnablePoints(myPoints); } }

	public virtual void  Start (){myControl = PointControl.myself;
		if(testGroup) {ShowGroup(); } }

	public virtual void  AddPoint ( int newPoint  ){var newArray = new int[myPoints.Length + 1];
		for(var i=0;i<myPoints.Length;i++) {newArray[i] = myPoints[i]; }
		newArray[newArray.Length-1] = newPoint;
		myPoints = newArray; }

	/// <summary>
	/// Keeps pointOptional parallel to myPoints, and any value other than 0 counts as optional.
	/// pointOptional must be at least as long as myPoints, and AddPoint doesn't extend it.
	/// </summary>
	public virtual void  AddPointDetailed ( int newPoint , int optional  ){var newArray = new int[myPoints.Length + 1];
		var newOption = new bool[myPoints.Length + 1];
		for(var i=0;i<myPoints.Length;i++) {
			newArray[i] = myPoints[i];
			newOption[i] = pointOptional[i]; }
		newArray[newArray.Length-1] = newPoint;
		if(optional==0) {newOption[newArray.Length-1] = false; }
		else {newOption[newArray.Length-1] = true; }
		myPoints = newArray;
		pointOptional = newOption; }
}
