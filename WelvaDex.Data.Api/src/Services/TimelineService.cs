/*
 * Reads a topic's timeline pages and contributions, and creates, edits and deletes contributions
 * through the REST API. A timeline page is requested by a reference date in the "s" pattern plus a
 * row count, and older pages add a skip of rowNumber times page. The shorter overloads fill in 20
 * rows and the current local time. ReadResponseAsync is overridden so responses parsed through it
 * use TimelineObjectConverter. File contributions are posted as multipart forms, and error code 2
 * is mapped to MessageNotFoundException on edit and delete.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WelvaDex.Core.REST;
using WelvaDex.Core.REST.Exceptions;
using WelvaDex.Core.Utils.Files;
using WelvaDex.Core.Utils.Serialization;
using WelvaDex.Data.Api.Exceptions.Group;
using WelvaDex.Data.Api.Exceptions.Message;
using WelvaDex.Data.Api.Requests.Message;
using WelvaDex.Data.Models;
using WelvaDex.Data.Models.Converters;
using WelvaDex.Data.Source;
using Newtonsoft.Json;

namespace WelvaDex.Data.Api.Services
{
    public class TimelineService : ServiceBase, ITimelineService
    {
        /// <summary>
        /// Default row count for both timeline pages and contribution lists when none is given.
        /// </summary>
        private const int DEFAULT_ROW_COUNT_PER_PAGES = 20;
        /// <summary>
        /// Compared only by EditMessage and Remove.
        /// </summary>
        private const int MESSAGE_NOT_FOUND_ERROR_CODE = 2;


        #region Timeline GET

        public async Task<TimelinePage> GetPreviousPage(long topicId, DateTime fromDate, int page)
        {
            return await GetPreviousPage(topicId, fromDate, DEFAULT_ROW_COUNT_PER_PAGES, page);
        }

        public async Task<TimelinePage> GetPreviousPage(long topicId, DateTime fromDate, int rowNumber, int page)
        {
            // The skip is rowNumber * page, so page 0 gives skip 0, and page 3 with 20 rows gives
            // skip 60.
            var result =
                await
                    GetAsync<TimelinePage>(
                        $"timeline/topic/{topicId}/from/{fromDate.ToString("s")}/rows/{rowNumber}/skip/{rowNumber*page}")
                        .ConfigureAwait(false);
            // A null result is tolerated as well as an unsuccessful one; both give null.
            if (result != null && result.IsSuccess)
            {
                return result.Data;
            }
            return null;
        }

        public async Task<TimelinePage> GetTimelinePage(long topicId)
        {
            // The reference time is the current local time, written without an offset by the "s"
            // format.
            return await GetTimelinePage(topicId, DateTime.Now.ToLocalTime(), DEFAULT_ROW_COUNT_PER_PAGES)
                .ConfigureAwait(false);
        }

        public async Task<TimelinePage> GetTimelinePage(long topicId, int rowNumber)
        {
            return await GetTimelinePage(topicId, DateTime.Now.ToLocalTime(), rowNumber).ConfigureAwait(false);
        }

        public async Task<TimelinePage> GetTimelinePage(long topicId, DateTime fromDate)
        {
            return await GetTimelinePage(topicId, fromDate, DEFAULT_ROW_COUNT_PER_PAGES).ConfigureAwait(false);
        }

        public async Task<TimelinePage> GetTimelinePage(long topicId, DateTime fromDate, int rowNumber)
        {
            // Unlike GetPreviousPage, no skip segment is sent, so this asks only for rows counted
            // from fromDate.
            var result =
                await
                    GetAsync<TimelinePage>(
                        $"timeline/topic/{topicId}/from/{fromDate.ToString("s")}/rows/{rowNumber}")
                        .ConfigureAwait(false);
            if (result != null && result.IsSuccess)
            {
                return result.Data;
            }
            return null;
        }

        /// <summary>
        /// Replaces the base reader for this service: the body is read as a string and unserialized
        /// into DataResponseBase&lt;TResponse&gt; with TimelineObjectConverter added.
        /// </summary>
        protected override async Task<DataResponseBase<TResponse>> ReadResponseAsync<TResponse>(HttpContent requestContent)
        {
            return JSONSerializer.UnserializeObjectWithConverters<DataResponseBase<TResponse>>(
                await requestContent.ReadAsStringAsync().ConfigureAwait(false),
                new JsonConverter[] {new TimelineObjectConverter()});
        }

        #endregion


        public async Task<bool> HasNews(long topicId, DateTime since)
        {
            // Every exception, whether from the network or from parsing, is swallowed and reported
            // as false, so false does not prove there is nothing new.
            try
            {
                return
                    await GetBooleanAsync(
                        $"/api/timeline/news/topic/{topicId}/from/{since.ToString("s")}");
            }
            catch
            {
                return false;
            }
        }

        #region Messages GET

        public async Task<Pagination<Message>> GetMessages(long topicId)
        {
            return await GetMessages(topicId, 0, DEFAULT_ROW_COUNT_PER_PAGES).ConfigureAwait(false);
        }

        public async Task<Pagination<Message>> GetMessages(long topicId, int page)
        {
            return await GetMessages(topicId, page, DEFAULT_ROW_COUNT_PER_PAGES).ConfigureAwait(false);
        }

        public async Task<Pagination<Message>> GetMessages(long topicId, int page, int rows)
        {
            // Page and row count go into the route as given; no skip is computed here, unlike the
            // timeline.
            var result =
                await
                    GetAsync<Pagination<Message>>($"contributions/topic/{topicId}/page/{page}/rows/{rows}")
                        .ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            return null;
        }

        #endregion

        public async Task<Message> PostFile(long topicId, Stream fileStream, string filePath)
        {
            return await PostFile(topicId, fileStream, filePath, null, null);
        }
        public async Task<Message> PostFile(long topicId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete)
        {
            // HttpRequestException becomes PostRequestException naming "contributions"; any other
            // exception, including one from a callback, is wrapped in BaseException.
            try
            {
                var fileName = Path.GetFileName(filePath);
                var mimetype = MimeTypes.GetMimeTypeForExtension(Path.GetExtension(filePath));

                var postContent = new MultipartFormDataContent(GetBoundary("ClientMobile"));
                HttpContent fileContent = new StreamContent(fileStream);

                if (onProgress != null)
                {
                    // The wrapper is created before the headers are set, so they sit on the part
                    // that is actually added.
                    fileContent = new ProgressStreamContent(fileContent);
                    ((ProgressStreamContent)fileContent).Progress += (sender, e) =>
                    {
                        onProgress(e.Percentage);
                    };
                }

                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(mimetype);
                fileContent.Headers.ContentDisposition
                    = new ContentDispositionHeaderValue("form-data") { FileName = fileName, Name = "Attachment" };
                postContent.Add(fileContent);
                // TopicId and Content are sent as plain form fields beside the file; Content
                // always carries the fixed "< Picture content >" text, whatever the file type.
                postContent.Add(new StringContent($"{topicId}"), "TopicId");
                postContent.Add(new StringContent("< Picture content >"), "Content");

                // Sent with POST to the same "contributions" route that PostMessage uses for text,
                // with the multipart body distinguishing the two.
                var result = await SendContentAsync<Message>(postContent, HttpMethod.Post, $"contributions");

                if (onComplete != null)
                    onComplete(result.IsSuccess);

                if (result.IsSuccess)
                    return result.Data;
            }
            catch (HttpRequestException hur)
            {
                throw new PostRequestException("contributions", "An error occurred during post file contribution", hur);
            }
            catch (Exception ex)
            {
                throw new BaseException(ex);
            }
            // An unsuccessful response returns null; error code 2 is not checked on this path.
            return null;
        }

        #region Message GET

        public async Task<Message> GetMessage(long messageId)
        {
            var result = await GetAsync<Message>($"contributions/{messageId}").ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            return null;
        }

        #endregion

        public async Task<Message> PostMessage(long topicId, string content)
        {
            var result =
                await
                    PostAsync<PostMessageRequest, Message>("contributions", new PostMessageRequest
                    {
                        Content = content,
                        TopicId = topicId
                    }).ConfigureAwait(false);
            // The null-conditional comparison treats a null result as a failure instead of
            // throwing.
            if (result?.IsSuccess == true)
                return result.Data;
            return null;
        }

        public async Task<Message> EditMessage(long id, string content)
        {
            var result =
                await PutAsync<EditMessageRequest, Message>($"contributions/{id}", new EditMessageRequest
                {
                    Content = content
                }).ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            // Code 2 becomes MessageNotFoundException; other failures return null.
            if (result.ErrorCode == MESSAGE_NOT_FOUND_ERROR_CODE)
                throw new MessageNotFoundException();
            return null;
        }

        public async Task Remove(long id)
        {
            var result = await DeleteAsync($"contributions/{id}").ConfigureAwait(false);
            if (result.IsSuccess)
                return;
            // Only code 2 throws; any other failure returns normally, just like success.
            if (result.ErrorCode == MESSAGE_NOT_FOUND_ERROR_CODE)
                throw new MessageNotFoundException();
        }

        #region Constructors

        public TimelineService() : base("application/json")
        {
        }

        #endregion
    }
}
