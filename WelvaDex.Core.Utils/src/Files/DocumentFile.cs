/*
 * Describes a document by file name and path and keeps two stream factories, the second optional
 * and for external storage. No stream is opened here, and Dispose does nothing.
 */
using System;
using System.IO;

namespace WelvaDex.Core.Utils.Files
{
	public class DocumentFile : IDisposable
	{
		Func<Stream> streamGetter;
		Func<Stream> streamGetterForExternalStorage;

		public string FileName { get; private set; }
		public string Path { get; private set; }

		public DocumentFile(string fileName, string path, Func<Stream> streamGetter, Func<Stream> streamGetterForExternalStorage = null)
		{
			FileName = fileName;
			Path = path;

			this.streamGetter = streamGetter;
			this.streamGetterForExternalStorage = streamGetterForExternalStorage;
		}

		public void Dispose()
		{
		}
	}
}
