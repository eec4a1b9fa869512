/*
 * Holds the download state of one named file, with an optional language tag. Converts it to and
 * from a WyrmTale JSON object under the keys Name, Status, Path and Tag, where Status carries
 * IsDone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WyrmTale;

public class FileData
{
	public string Name;
	public string FilePath;
	public bool IsDone;

	//if file is for specific language
	public string Tag;

	public FileData ()
	{
		this.Name = string.Empty;
		this.IsDone = false;
	}

	public static implicit operator JSON (FileData Rhs)
	{
		JSON result = new JSON ();
		result ["Name"] = Rhs.Name;
		result ["Status"] = Rhs.IsDone;
		result ["Path"] = Rhs.FilePath;
		result ["Tag"] = Rhs.Tag;

		return result;
	}

	/// <summary>
	/// Reverses the implicit conversion by reading back the same four keys.
	/// </summary>
	public static explicit operator FileData (JSON Rhs)
	{
		FileData result = new FileData ();
		result.Name = Rhs.ToString ("Name");
		result.IsDone = Rhs.ToBoolean ("Status");
		result.FilePath = Rhs.ToString ("Path");
		result.Tag = Rhs.ToString ("Tag");

		return result;
	}

	/// <summary>
	/// Converts each JSON element in order, so the result has the same length as the input.
	/// </summary>
	public static FileData[] Array (JSON[] Rhs)
	{
		List<FileData> dataList = new List<FileData> ();
		for (int i = 0; i < Rhs.Length; i++) {
			dataList.Add ((FileData)Rhs [i]);
		}

		return dataList.ToArray ();
	}
}
