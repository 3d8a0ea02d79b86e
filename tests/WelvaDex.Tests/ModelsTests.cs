/*
 * Checks that timeline rows written by one converter read back into their typed classes through
 * another, and that translation lookups and the language list behave as expected. Each test feeds
 * fixed JSON and compares the results.
 */
using System.Linq;
using Newtonsoft.Json;
using WelvaDex.Core.Translate;
using WelvaDex.Data.Models;
using WelvaDex.Data.Models.Converters;
using Xunit;

namespace WelvaDex.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void TimelineRowsRoundTripThroughTheirConverters()
        {
            var written = JsonConvert.SerializeObject(new object[] { new Message { Id = 3 }, new TopicEvent { Id = 4 } }, new TimelinePageObjectConverter());
            // Every closing bracket in the written array gets a third row of kind 7 placed before
            // it, which the reader is expected to return as null rather than fail on.
            var page = JsonConvert.DeserializeObject<TimelinePage>("{\"rows\":" + written.Replace("]", ",{\"kind\":7,\"data\":{}}]") + "}", new TimelineObjectConverter());
            var rows = page.Rows.ToList();
            Assert.Equal(3, Assert.IsType<Message>(rows[0]).Id);
            Assert.Equal(4, Assert.IsType<TopicEvent>(rows[1]).Id);
            Assert.Null(rows[2]);
        }

        [Fact]
        public void TranslationFallsBackToItsKey()
        {
            var file = JsonConvert.DeserializeObject<TranslationFile>("{\"c\":\"en-US\",\"e\":[{\"k\":\"Title\",\"v\":\"Welcome\"}]}");
            // Looking up "title" finds the entry stored as "Title", so key matching ignores case;
            // a key with no entry comes back unchanged.
            Assert.Equal("Welcome", file.GetTranslation("title"));
            Assert.Equal("Missing", file.GetTranslation("Missing"));
            Assert.Contains(TranslationFileCollection.GetAvailableLanguages(), l => l.IsDefault && l.Code == "en-US");
        }
    }
}
