/*
 * Adds an on-screen button that writes the public fields of the scene's Menuswitcher to a text
 * file and to the console, one entry per field, sorted by name.
 */
using UnityEngine;
using System;
using System.Reflection;

public class MenuswitcherDump : 	MonoBehaviour{
	/// <summary>
	/// {0} is replaced by the Menuswitcher object's name, so differently named objects get separate
	/// files.
	/// </summary>
	string fileName = "Assets/scripts/AI/Data/Out/MenusitcherDump-{0}.txt";
	
	void OnGUI(){
		if(GUI.Button(new Rect(10,10,200,30),"DumpTheMenuSwitcher!")){
			this.DumpObject();	
		}
	}
	
	private void DumpObject(){
		int	linesWritten = 0;
		Menuswitcher go = Component.FindObjectOfType<Menuswitcher>();
		string fileFullPath = string.Format(fileName , 	go.name);
		// An existing file is deleted first, so each dump replaces the previous one.
		if (System.IO.File.Exists(fileFullPath)){
			System.IO.File.Delete(fileFullPath);
		}
		System.IO.StreamWriter file = System.IO.File.CreateText(	fileFullPath);
				
		FieldInfo[] fis = typeof(Menuswitcher).GetFields();
		Array.Sort(fis, delegate(FieldInfo fieldInfo1, FieldInfo fieldInfo2)
        {
            return fieldInfo1.Name.CompareTo(fieldInfo2.Name);
        });	
		string str;
		foreach( FieldInfo fi in fis){
			if (fi.IsPublic)
			{
				
				str = string.Empty;
				str += fi.Name;
				str +="\t";
				// Each entry is the name, a tab, a kind letter (V value type, A array, C class)
				// and the value; arrays add the element type, the length and one line per element,
				// with nulls marked.
				if (fi.FieldType.IsValueType){
					str += "V" + "\t" + fi.GetValue(go);
				}else if (fi.FieldType.IsArray){
					str += "A" + "\t" + fi.GetValue(go);
					str += "\n";
					
					Array theArray =  fi.GetValue(go) as Array;
					str += "\t" + "---ElementTypes: " + theArray.GetType().GetElementType();
					str += "\n";
					str += "\t" + "---ArrayLength: " + theArray.Length;
					str += "\n";
					
					str += "\t"+ "---ArrayElements:";
					str += "\n";
					foreach(var element in theArray){
						if (element != null){
							str += "\t\t" + ": " + element.ToString();
							str += "\n";
						}else{
							str += "\t\t" + " *** MISSING REFERENCE ****" + "\n";
						}
					}	
				}else if (fi.FieldType.IsClass){
					str += "C" + "\t" + fi.GetValue(go);
				}else{
					// Other field types only log a warning, and the entry then holds just the name
					// and a tab.
					Debug.LogWarning(fi.FieldType.BaseType);
				}
				
				Debug.Log( str);
				file.WriteLine(str);
				linesWritten++;
			}
		}
		
		file.Close();
		
		Debug.Log("wrote " + linesWritten + " lines to " +  string.Format(fileName, go.name));
	}
}
