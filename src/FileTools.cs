using System.IO;
using UnityEngine;

/// <summary>
/// Paths of the files the game keeps on the device.
/// </summary>
public static class FileTools
{
	public static string GetFullPath(string filename)
	{
		return Path.Combine(Application.persistentDataPath, filename);
	}
}
