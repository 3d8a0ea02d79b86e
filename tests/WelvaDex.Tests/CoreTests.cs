/*
 * Tests of Core pieces: how request objects are turned into form fields, how HTTP status codes map
 * to exceptions, closing websocket clients cleanly against the server, and parsing speech-service
 * messages into headers and a body.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WelvaDex.Core;
using WelvaDex.Core.REST;
using WelvaDex.Core.Transcription;
using WelvaDex.Core.Transcription.Messages;
using WelvaDex.Core.Websocket;
using Xunit;

namespace WelvaDex.Tests
{
    public class CoreTests
    {
        class BaseRequest { public string Inherited { get; set; } = "x"; }
        /// <summary>
        /// Inherited is set to "x" on the base class, yet the expected keys leave it out. So only
        /// properties declared on the request's own type are encoded, and Hidden is dropped through
        /// JsonIgnore.
        /// </summary>
        class FormRequest : BaseRequest
        {
            public string Name { get; set; }
            public long[] Ids { get; set; }
            [JsonIgnore] public string Hidden { get; set; }
        }

        [Fact]
        public void FormEncodingTakesDeclaredPropertiesLowerCasedWithIndexedArrays()
        {
            var form = RESTServiceBase.GetRequest(new FormRequest { Name = "Team", Ids = new long[] { 4, 9 }, Hidden = "h" });
            // Each array element gets its own indexed key: Ids { 4, 9 } gives ids[0] = "4" and
            // ids[1] = "9".
            Assert.Equal(new[] { "name", "ids[0]", "ids[1]" }, form.Keys);
            Assert.Equal("9", form["ids[1]"]);
        }

        [Fact]
        public async Task HttpErrorsMapToTheirExceptions()
        {
            // A 401 becomes a plain Exception whose message is the response body. A 500 becomes an
            // HttpRequestException. A 200 with no content completes without throwing.
            var unauthorized = await Assert.ThrowsAsync<Exception>(() => RESTServiceBase.HandleResponse(new HttpResponseMessage(HttpStatusCode.Unauthorized) { Content = new StringContent("denied") }));
            Assert.Equal("denied", unauthorized.Message);
            await Assert.ThrowsAsync<HttpRequestException>(() => RESTServiceBase.HandleResponse(new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent("boom") }));
            await RESTServiceBase.HandleResponse(new HttpResponseMessage(HttpStatusCode.OK));
        }

        [Fact]
        public async Task WebsocketClosedByTheAppReportsNoError()
        {
            var token = await Env.SignUpAsync(Env.NewEmail("ws-"));
            var errors = new List<Exception>();
            // Twenty clients are each opened with the bearer token of a fresh sign-up, then closed
            // and disposed. Any Error event from any of them fails the test, including one raised
            // during the second of waiting afterwards.
            for (var i = 0; i < 20; i++)
            {
                var client = new WebSocketClient();
                client.Error += (s, e) => errors.Add(e.Exception);
                await client.Open(Settings.WSSServiceEndpoint, null, new KeyValuePair<string, string>("Authorization", "Bearer " + token));
                client.Close();
                client.Dispose();
            }
            await Task.Delay(1000);
            Assert.Empty(errors);
        }

        [Fact]
        public void SpeechMessageReaderSplitsHeadersAndBody()
        {
            // Header lines end in CRLF and a blank line comes before the JSON body.
            // "speech.phrase" maps to SpeechPhrase, and X-RequestId becomes RequestID.
            using (var reader = new MessageReader("X-RequestId:abc\r\nContent-Type:application/json\r\nPath:speech.phrase\r\n\r\n{\"RecognitionStatus\":\"Success\",\"DisplayText\":\"Hello there.\"}"))
            {
                Assert.Equal(Headers.PathKind.SpeechPhrase, reader.Path);
                Assert.Equal("abc", reader.RequestID);
                Assert.Contains("Hello there.", reader.GetBodyObject<Newtonsoft.Json.Linq.JObject>().ToString());
            }
            // A message whose body is empty, here a turn.end, gives a null body object rather than
            // throwing.
            using (var reader = new MessageReader("Path:turn.end\r\n\r\n"))
            {
                Assert.Equal(Headers.PathKind.TurnEnd, reader.Path);
                Assert.Null(reader.GetBodyObject<Newtonsoft.Json.Linq.JObject>());
            }
        }
    }
}
