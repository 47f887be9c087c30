/*
 * Builds Group objects from two comma-separated text assets. One chart prefab is instantiated for
 * each myChartScripts slot. Each data row adds a point index to the group numbered in its second
 * field. Each name row renames the chart numbered in its first field. Every non-empty field first
 * loses its first and last character, which strips quoting.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class ChartImport : MonoBehaviour {

	public Transform[] myCharts;
	public Transform chartPrefab;
	public Group[] myChartScripts;
	public TextAsset myText;
	public TextAsset myNames;
	public bool importing;

	public virtual void  Start (){if(importing) {ImportCharts(myText.text); } }

	public virtual void  ImportCharts ( string startString  ){var tempArray = startString.Split(new string[]{"\r\n","\r","\n"},System.StringSplitOptions.None);

		// myCharts must have at least as many slots as myChartScripts.
		for (var i = 0; i < myChartScripts.Length;i++) {
			myCharts[i] = Instantiate(chartPrefab, Vector3.zero, Quaternion.identity);
			myChartScripts[i] = myCharts[i].gameObject.GetComponent("Group") as Group; }

		for (var i = 0; i < tempArray.Length;i++) {
			var pointArray = tempArray[i].Split(","[0]);
			for(var j=0;j<pointArray.Length;j++) {if(pointArray[j].Length>0) {//get rid of extra characters (usually from excel creating "#,##" instead of 2,3)
					// A field such as "12" with its surrounding quotes becomes 12.
					pointArray[j] = pointArray[j].Substring(1,pointArray[j].Length-1);
					pointArray[j] = pointArray[j].Substring(0,pointArray[j].Length-1); } }
			// The second and third fields are 1-based group and point numbers, each reduced by
			// one. A row "a","2","5" adds point 4 to the second group. Rows with a single field,
			// such as blank lines, are skipped.
			if(pointArray.Length>1) {myChartScripts[UnityBuiltins.parseInt(pointArray[1])-1].AddPoint(UnityBuiltins.parseInt(pointArray[2])-1); }
			// Charts are parented under this object one per row, so charts beyond the row count
			// stay unparented.
			if(i < myCharts.Length) {myCharts[i].parent = transform; } }

		var nameLines = myNames.text.Split(new string[]{"\r\n","\r","\n"},System.StringSplitOptions.None);
		for (var i = 0; i < nameLines.Length;i++) {
			var pointInfo = nameLines[i].Split(","[0]);
			for(var j=0;j<pointInfo.Length;j++) {if(pointInfo[j].Length>0) {//get rid of extra characters (usually from excel creating "#,##" instead of 2,3)
					pointInfo[j] = pointInfo[j].Substring(1,pointInfo[j].Length-1);
					pointInfo[j] = pointInfo[j].Substring(0,pointInfo[j].Length-1); } }
			// Each name row holds a 1-based chart number and then the name.
			if(pointInfo.Length>1) {myCharts[UnityBuiltins.parseInt(pointInfo[0])-1].name = pointInfo[1]; } } }
}
