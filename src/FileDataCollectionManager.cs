/*
 * Keeps an in-memory list of FileData entries and mirrors it to FileDownloadStatus.JSON in the
 * app's persistent data folder. LoadFromFile replaces the list from disk. UpdateToFile and
 * RemoveFile change the list and then rewrite the whole file through SaveToFile. Entries are
 * matched by Name, so changes made through UpdateToFile keep one entry per name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WyrmTale;

public class FileDataCollectionManager
{
	public List<FileData> FileDataList;
	public string DataPath;

	public FileDataCollectionManager ()
	{
		FileDataList = new List<FileData> ();

		DataPath = Path.Combine (Application.persistentDataPath, "FileDownloadStatus.JSON");
	}

	public bool LoadFromFile ()
	{
		// Returns false only when the file is missing. An empty file returns true and leaves the
		// list untouched.
		if (!File.Exists (DataPath)) {
			return false;
		}

		string jsonString = File.ReadAllText (DataPath);

		if (jsonString != string.Empty) 
		{
			JSON jsonObject = new JSON();
			jsonObject.serialized = jsonString;

			FileData[] dataFiles = FileData.Array( jsonObject.ToArray<JSON>("FileDataArray"));

			// The list is cleared only after parsing, so loaded entries replace what is in memory
			// instead of being appended to it.
			FileDataList.Clear();

			for (int i = 0; i < dataFiles.Length; i++) 
			{
				FileDataList.Add(dataFiles[i]);
			}
		}
		return true;
	}

	public bool SaveToFile ()
	{
		JSON mainObj = new JSON();
		// All entries are written under one FileDataArray key, which is the key LoadFromFile reads
		// back.
		mainObj["FileDataArray"] = new JSON[FileDataList.Count];

		for (int i = 0; i < FileDataList.Count; i++) 
		{
			(mainObj["FileDataArray"] as JSON[])[i] = (JSON)FileDataList[i];
		}

		if (mainObj.serialized != string.Empty) 
		{
			if (!File.Exists (DataPath)) {
				FileStream fileStream = File.Create (DataPath);
				fileStream.Close ();
				fileStream.Dispose ();
			}

			File.WriteAllText (DataPath, mainObj.serialized);
		}

		return true;
	}

	public void UpdateToFile(FileData Data)
	{
		if (FileDataList.Count > 0) {
			// A Name match replaces the whole stored entry. For example, a.zip with IsDone false
			// is overwritten by a new a.zip with IsDone true.
			int index = FileDataList.FindIndex (pdata => pdata.Name == Data.Name);
			if (index != -1) {		//If pdata that we need to add exists already then only status is need to change
				FileDataList [index] = Data;
			} else {				//If pdata does not exists then we need to add this pdata
				FileDataList.Add (Data);
			}
		} else {
			FileDataList.Add (Data);
		}
		SaveToFile ();
	}

	public void RemoveFile(FileData Data)
	{
		if (FileDataList.Count > 0) {
			// Only the first entry with the same Name is removed, and the file is rewritten only
			// when such an entry was found.
			int index = FileDataList.FindIndex (pdata => pdata.Name == Data.Name);
			if (index != -1) {		//If pdata exists then remove it
				FileDataList.RemoveAt (index);
				SaveToFile ();
			}
		} 
	}
}
