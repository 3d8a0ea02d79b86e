/*
 * File access rooted in the app's Personal folder. Most members resolve their path through
 * GetStorage, which joins it to that folder and creates the parent directory when missing, then
 * hand the result to System.IO. CreateDirectory, RemoveDirectory and IsDirectoryExists accept an
 * absolute path instead when relative is false. The JSON methods wrap JSONSerializer around the
 * text read and write methods.
 */
using System;
using System.IO;
using WelvaDex.Core.Utils.IO;
using WelvaDex.Core.Utils.Serialization;

namespace WelvaDex.Droid.Utils.IO
{
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// For "a/b.txt" this returns Personal/a/b.txt and creates Personal/a if needed, so writes
        /// to nested relative paths work without creating the folder first.
        /// </summary>
        private string GetStorage(string path)
        {
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);
            var sourcePath = Path.GetDirectoryName(filePath);
            
            if (!Directory.Exists(sourcePath))
            {
                // sourcePath is already absolute, and Path.Combine returns a rooted second
                // argument unchanged, so CreateDirectory's relative lookup resolves to this same
                // path and works up the parents until one exists.
                CreateDirectory(sourcePath);
            }

            return filePath;
        }

        public string BasePath(string relativeUri = null)
        {
            // A null argument resolves to the Personal folder itself.
            return GetStorage(relativeUri ?? string.Empty);
        }

        public string ComputePath(string fileName)
        {
            return GetStorage(fileName);
        }

        public void CreateDirectory(string path, bool relative = true)
        {
            var fullPath = relative ? GetStorage(path) : path;
            if (IsDirectoryExists(fullPath))
            {
                return;
            }

            Directory.CreateDirectory(fullPath);
        }

        public void RemoveDirectory(string path, bool relative = true)
        {
            if (relative)
            {
                // Recursive delete: every file and subdirectory inside is removed too.
                Directory.Delete(GetStorage(path), true);
            }
            else
            {
                Directory.Delete(path, true);
            }
        }

        public bool IsDirectoryExists(string path, bool relative = true)
        {
            if (relative)
            {
                // Going through GetStorage creates the parent of the checked directory as a side
                // effect, even when the directory itself does not exist.
                return Directory.Exists(GetStorage(path));
            }

            return Directory.Exists(path);
        }

        public void Copy(string from, string to, bool overrideIfExists = true)
        {
            File.Copy(GetStorage(from), GetStorage(to), overrideIfExists);
        }
        
        public void Move(string from, string to)
        {
            File.Move(GetStorage(from), GetStorage(to));
        }

        public void Delete(string path)
        {
            File.Delete(GetStorage(path));
        }

        public string[] EnumerateFiles(string path)
        {
            return Directory.GetFiles(GetStorage(path));
        }

        public long FileSize(string path)
        {
            // FileInfo.Length throws when the file does not exist.
            return new FileInfo(GetStorage(path))?.Length ?? 0;
        }

        public bool IsFileExists(string path)
        {
            return File.Exists(GetStorage(path));
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(GetStorage(path));
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(GetStorage(path));
        }

        public T ReadJSONObject<T>(string path)
        {
            return JSONSerializer.UnserializeObject<T>(ReadAllText(path));
        }

        public void WriteAllBytes(string path, byte[] content)
        {
            File.WriteAllBytes(GetStorage(path), content);
        }

        public void AppendBytes(string path, byte[] content)
        {
            // Append mode creates the file when missing and writes at its end.
            using (var stream = new FileStream(GetStorage(path), FileMode.Append))
            {
                stream.Write(content, 0, content.Length);
            }
        }

        public void WriteAllText(string path, string content)
        {
            File.WriteAllText(GetStorage(path), content);
        }

        public void WriteJSONObject(string path, object obj, bool minified = true)
        {
            // minified is negated before it reaches the serializer.
            WriteAllText(path, JSONSerializer.SerializeObject(obj, !minified));
        }
    }
}
