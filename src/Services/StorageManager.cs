/*
 * Reads and writes byte files by name under the app files path from AJavaTools.GameInfo.
 */
using System.IO;

namespace Services
{
	public static class StorageManager
	{
		public static string GetPath(string name)
		{
			return Path.Combine(AJavaTools.GameInfo.GetFilesPath(), name);
		}

		public static byte[] Read(string name)
		{
			return ReadFromLocation(GetPath(name));
		}

		public static byte[] ReadFromLocation(string path)
		{
			return File.ReadAllBytes(path);
		}

		public static void Write(string name, byte[] data)
		{
			string path = GetPath(name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// The data first goes to a temporary file, such as save.dat.tmp for save.dat. If that
			// write fails, the file already at the final path is left untouched.
			string temp = path + ".tmp";
			File.WriteAllBytes(temp, data);
			File.Move(temp, path, true);
		}
	}
}
