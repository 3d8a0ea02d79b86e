/*
 * Contract for platform file access: base paths, directories, and reading or writing files as
 * bytes, text or JSON objects.
 */
namespace WelvaDex.Core.Utils.IO
{
	public interface IFileSystem
	{
		string BasePath(string relativeUri = null);
		string ComputePath(string fileName);
		/// <summary>
		/// All three directory methods take a relative flag that defaults to true.
		/// </summary>
		void CreateDirectory(string path, bool relative = true);
		void RemoveDirectory(string path, bool relative = true);
		bool IsDirectoryExists(string path, bool relative = true);
		/// <summary>
		/// overrideIfExists defaults to true, and minified in WriteJSONObject also defaults to
		/// true.
		/// </summary>
		void Copy(string from, string to, bool overrideIfExists = true);
		void Move(string from, string to);
		void Delete(string path);
		string[] EnumerateFiles(string path);
		long FileSize(string path);
		bool IsFileExists(string path);
		byte[] ReadAllBytes(string path);
		string ReadAllText(string path);
		T ReadJSONObject<T>(string path);
		void WriteAllBytes(string path, byte[] content);
		void AppendBytes(string path, byte[] content);
		void WriteAllText(string path, string content);
		void WriteJSONObject(string path, object obj, bool minified = true);
	}
}
