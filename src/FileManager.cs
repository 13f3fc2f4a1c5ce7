/*
 * Static helpers for file work: writers, readers and deletion resolve a bare file name against
 * Application.persistentDataPath, while the editor reader uses Application.dataPath instead.
 * Readers return null and deletion returns false when the file is absent, so callers check the
 * result rather than catch exceptions. A separate helper maps the tab-separated column names of a
 * header line to their column indexes, and CopyFolder copies a directory tree by copying its files
 * and then recursing into each subfolder.
 */
using System.IO;
using System.Collections.Generic;
using System;
using UnityEngine;

public static class FileManager
{
    public static StreamWriter OpenWriteFile(string fileName)
    {
		// File.CreateText creates the file or truncates an existing one; the caller owns the
		// returned writer and must dispose it to flush.
		return File.CreateText (Application.persistentDataPath + "/" + fileName);
	}

	public static StreamReader OpenReadFile(string fileName)
	{
		string filepath = Application.persistentDataPath + "/" + fileName;
		// A missing file gives null instead of an exception, so every caller must test the result
		// before reading.
		if (File.Exists (filepath)) {
			return new StreamReader (filepath);
		} else {
			return null;
		}
    }

    public static StreamReader OpenReadFileInEditor(string fileName)
	{
		string filepath = Application.dataPath + "/" + fileName;
		if (File.Exists (filepath)) {
			return new StreamReader (filepath);
		} else {
			return null;
		}
	}
    
    public static bool DeleteFile(string fileName)
	{
		string filepath = Application.persistentDataPath + "/" + fileName;
		if (File.Exists (filepath)) {
			File.Delete (filepath);
			return true;
		} else {
			Debug.Log("Don't find the file");
			return false;
		}
    }

    /// <summary>
    /// Each column name is lowercased before lookup, so the dictionary keys must be lowercase; for
    /// "ID\tName" with keys "id" and "name", id becomes 0 and name 1. Unknown columns are logged
    /// and skipped, and a repeated name keeps the last index.
    /// </summary>
    public static void IdentifyProperty(string propertyLine, Dictionary<string, int> propertyDict)
    {
		string[] parts = propertyLine.Split (new char[] {'\t'});
		string sProperty = "";
		for (int index = 0; index < parts.Length; ++index) {
			sProperty = parts [index].ToLower ();
			if (propertyDict.ContainsKey (sProperty)) {
				propertyDict [sProperty] = index;
			} else {
				Debug.LogError("Don't Contain Property:" + sProperty);
			}
		}
    }

	public static void CopyFilesFromFolder(string srcPath, string dstPath)
	{
		string[] filenamelst = Directory.GetFiles(srcPath);
		foreach (string name in filenamelst)
		{
			// Keeps only the file name of each path and places it under dstPath, e.g.
			// "A\x.txt" gives "x.txt".
			string destFile = Path.Combine(dstPath, Path.GetFileName(name));
			// File.Copy without the overwrite flag throws when the target exists, hence the two
			// branches.
			if (File.Exists( destFile))
			{
				File.Copy(name, destFile, true);
			}
			else
			{
				File.Copy(name, destFile);
			}
		}
	}

	public static void CopyFolder(string srcPath, string dstPath)
	{
		if (Directory.Exists(srcPath) == false)
		{
			Debug.LogError("Can't find source folder:" + srcPath);
			return;
		}
		if (Directory.Exists(dstPath) == false)
		{
			Directory.CreateDirectory(dstPath);
		}
		// Files at this level are copied before recursing, and the destination folder already
		// exists by then.
		CopyFilesFromFolder(srcPath, dstPath);

		string[] folderNameList = Directory.GetDirectories(srcPath);
		foreach (string folderName in folderNameList)
		{
			// Strips srcPath and one separator from the subfolder path, joining the rest with a
			// backslash: srcPath "A" and folder "A\B" give dstPath + "\B".
			string dstName = dstPath + "\\" + folderName.Substring(srcPath.Length +1);
			CopyFolder(folderName, dstName);
		}
	}
}
