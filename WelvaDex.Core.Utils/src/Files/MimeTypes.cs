/*
 * Maps file extensions to MIME types through a fixed table and tells image or video MIME strings
 * apart by their prefix.
 */
using System.Collections.Generic;

namespace WelvaDex.Core.Utils.Files
{
	public static class MimeTypes
	{
		const string DEFAULT_MIME_TYPE = "application/octet-stream";

		static readonly Dictionary<string, string> types = new Dictionary<string, string>
		{
			{ ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" },
			{ ".bmp", "image/bmp" }, { ".webp", "image/webp" }, { ".mp4", "video/mp4" }, { ".mov", "video/quicktime" },
			{ ".3gp", "video/3gpp" }, { ".wav", "audio/wav" }, { ".mp3", "audio/mpeg" }, { ".json", "application/json" },
			{ ".txt", "text/plain" }, { ".pdf", "application/pdf" },
		};

		/// <summary>
		/// The extension is taken with or without its dot; an unknown one gives application/octet-stream.
		/// </summary>
		public static string GetMimeTypeForExtension(string extension)
		{
			// A null or blank extension gives the default type instead of failing.
			if (string.IsNullOrWhiteSpace(extension))
				return DEFAULT_MIME_TYPE;
			// Adds the missing dot and lowercases, so "PNG" and ".png" both find image/png; an
			// extension not in the table gives the default type.
			var key = (extension.StartsWith(".") ? extension : "." + extension).ToLowerInvariant();
			return types.TryGetValue(key, out var mime) ? mime : DEFAULT_MIME_TYPE;
		}

		/// <summary>
		/// The prefix test ignores case, and a null mime gives false; the video check works the
		/// same way.
		/// </summary>
		public static bool IsImageTypeMime(string mime) => mime?.ToLowerInvariant().StartsWith("image/") ?? false;

		public static bool IsVideoTypeMime(string mime) => mime?.ToLowerInvariant().StartsWith("video/") ?? false;
	}
}
