/*
 * Wraps one page of rows of a model type, with the page number, flags for the neighbouring pages
 * and the total count, mapped to short camel-case JSON keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelvaDex.Data.Models
{
    public class Pagination<TObject> : ModelBase where TObject : ModelBase
    {
        [JsonProperty("page")]
        public int Page { get; set; }
        [JsonProperty("rows")]
        public IEnumerable<TObject> Rows { get; set; }
        [JsonProperty("hasPrev")]
        public bool HasPrevious { get; set; }
        [JsonProperty("hasNext")]
        public bool HasNext { get; set; }
        [JsonProperty("totalCount")]
        public int Total { get; set; }
    }
}
