/*
 * Shapes for deserializing a Gravatar profile JSON response: a list of entries, each with an id, a
 * thumbnail URL and typed photo links.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelvaDex.Core.Utils.Gravatar
{
	public class GravatarProfile
	{
		public IEnumerable<Entry> entry { get; set; }
	}

	public class Entry
	{
		public long id { get; set; }

		public string thumbnailUrl { get; set; }

		public IEnumerable<Photo> photos { get; set; }
	}

	public class Photo
	{
		public string value { get; set; }

		public string type { get; set; }
	}
}
