/*
 * Reads a comma-separated list file and, through the PointControl in master, shows the points,
 * charts and protocols it names. The file is either set in the inspector or given as the last
 * command-line argument. Start stores the static instance, records the arguments in screenInfo and
 * then calls ImportData. ImportData counts the quoted lines to size four parallel arrays, fills
 * those arrays and switches language on two-letter lines, then walks the arrays to enable each
 * entry.
 */
using UnityEngine;

[System.Serializable]
public class ImportFile : MonoBehaviour {
	
	public string fileName;
	public string[] displayStrings;
	public string screenInfo;
	public TextMesh masterText;
	public int[] types;
	public int[] ids;
	public int[] optional;
	public int lastMajor = -1;
	
	public PointControl master;
	
	[System.NonSerialized()]
	public static ImportFile myself;	
		
    public virtual void  Start() {
		/*
		 * THIS IS THE WAY TO RUN THE PROJECT OUTSIDE OF UNITY 
		 * C:\[Project's Path]\VR-Experiment.exe C:\Tools\loadExample.txt
		 */        
		
		myself = this;
		var args = System.Environment.GetCommandLineArgs();
		
		// The first element of GetCommandLineArgs is the program itself, so a length above 1 means
		// at least one real argument was passed.
		if (args.Length > 1) {
			screenInfo = ("Received information in command line: ");
			foreach (var arg in args) {				
				screenInfo += (System.Environment.NewLine + arg);
			}
			
			// Only the last argument is tried as a path; if no such file exists, fileName keeps
			// its inspector value.
			if (System.IO.File.Exists(args[args.Length - 1])) {
				screenInfo += (System.Environment.NewLine + "Loaded file from above location");
				fileName = args[args.Length - 1];
			}
		}				
		else {
			screenInfo = ("Received no info in command line.");
		}
						
		ImportData();				
	}
		
	//Imports the .txt file
	//uses ',' as a delimiter
	//Has Group Headers
	public virtual void  ImportData() {
	
		string[] allLines;
					
		if (System.IO.File.Exists (fileName)) {		
		
			allLines = System.IO.File.ReadAllLines(fileName);
			
			var count = 0;
			
			//Counts number of actual points
			for (var i = 0; i < allLines.Length; i++) {
				// Lines of one character or less and lines starting with '#' are skipped. Only
				// lines starting with a double quote are entries, and this test must match the
				// filling pass below so that count stays inside the arrays.
				if (allLines[i].Length > 1 && allLines[i][0] != '#') {
					if (allLines[i][0] == '\"') {
						count++;
					}
				}
			}
			
			//Initialize arrays size to count
			types = new int[count];
			ids = new int[count];
			optional = new int[count];
			displayStrings = new string[count];
						
			//Adds lines to their respective array
			count = 0;
			for (var i = 0; i < allLines.Length; i++) {	
				if (allLines[i].Length > 1 && allLines[i][0] != '#') {
					if (allLines[i][0] == '\"') {
						
						// An entry needs at least four fields: a quoted type, a quoted id, a third
						// field that is not read, and a quoted optional flag. Substring(1, Length
						// - 2) drops the first and last characters, so "chart","3",x,"0" gives
						// type 1, id 3, optional 0.
						var lineStrings = allLines[i].Split(","[0]);
						lineStrings[0] = lineStrings[0].Substring(1, lineStrings[0].Length - 2);						
						lineStrings[1] = lineStrings[1].Substring(1, lineStrings[1].Length - 2);
						lineStrings[3] = lineStrings[3].Substring(1, lineStrings[3].Length - 2);
					
						// Any type text other than point or chart is stored as a protocol (2).
						if (lineStrings[0] == "point"){
							types[count] = 0; 
						}
						else 
						if (lineStrings[0] == "chart"){
							types[count] = 1; 
							lastMajor = count;
							// Ids are 1-based, so id 3 reads myCharts[2]; masterText ends up
							// showing the last chart or protocol in the file.
							masterText.text = master.myCharts.myCharts[int.Parse(lineStrings[1]) - 1].name;						
						}
						else {
							types[count] = 2;
							lastMajor = count;
							masterText.text = master.myProtocols.myProtocols[int.Parse(lineStrings[1]) - 1].name;	
						}
					
						ids[count] = int.Parse(lineStrings[1]);
						optional[count] = int.Parse(lineStrings[3]);
												
						count++;
					}
					else				
					if (allLines[i] == "FR"){
						master.SetLang(0);
						screenInfo += (System.Environment.NewLine + System.Environment.NewLine + "New Language is French");
					}
					else
					if (allLines[i] == "DE"){
						master.SetLang(1);
						screenInfo += (System.Environment.NewLine + System.Environment.NewLine + "New Language is German");
					}
					else
					if (allLines[i] == "BP"){
						master.SetLang(2);
						screenInfo += (System.Environment.NewLine + System.Environment.NewLine + "New Language is Portuguese");
					}
					else
					if (allLines[i] == "ES"){
						master.SetLang(3);
						screenInfo += (System.Environment.NewLine + System.Environment.NewLine + "New Language is Spanish");
					}
				}			
			}//End for
		}
						
		//Enables the points, charts and protocols listed in the file
		for (var i = 0; i < types.Length; i++) {
			// Ids are converted to 0-based here. Optional 0 gives the normal blue point, and any
			// other value gives the grey optional look.
			if (types[i] == 0){
				if (optional[i] == 0)
					master.EnablePoint(ids[i] - 1);
				else
					master.EnablePointOptional(ids[i] - 1, true);					
			}
			else
			if (types[i] == 1){
				master.myCharts.myChartScripts[ids[i] - 1].ShowGroup();
			}
			else{
				master.myProtocols.myProtocolScripts[ids[i] - 1].ShowGroup();
			}
		}
	}
	
	
	public virtual void  OnGUI() {
	}
}
