/*
 * Declares timeline operations for topics: fetching timeline pages from a date, posting text or
 * files, editing and deleting messages, and checking for news or whether a topic exists. The page
 * and post methods are overloaded on how the topic is given: as a Topic, as a long id, or not at
 * all.
 */
using WelvaDex.Data.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace WelvaDex.App.Services.Interfaces
{
    public interface ITimelineService : IServiceBase
    {
        Task<TimelinePage> GetPreviousPage(DateTime fromDate, int pageNumber);
        Task<TimelinePage> GetPreviousPage(Topic topic, DateTime fromDate, int pageNumber);
        Task<TimelinePage> GetPreviousPage(long topicId, DateTime fromDate, int pageNumber);

        Task<TimelinePage> GetForCurrentTopic(DateTime fromDate);
        Task<TimelinePage> Get(Topic topic, DateTime fromDate);
        Task<TimelinePage> Get(long topicId, DateTime fromDate);

        /// <summary>
        /// Files can be posted only by topic id. Like the PutImage overloads elsewhere, this method
        /// takes onProgress, which receives a double, and onComplete, which receives a bool.
        /// </summary>
        Task<Message> PostFile(long topicId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete);
        Task<Message> PostInCurrentTopic(string content);
        Task<Message> Post(Topic topic, string content);
        Task<Message> Post(long topicId, string content);

        Task<bool> IsTopicExists(long topicId);
        Task<string> GetTopicName(long topicId);

        Task DeleteMessage(long messageId);
        Task<Message> EditMessage(long messageId, string content);
        Task<bool> HasNews(long topicId, DateTime since);
        Task<Message> GetMessageAsync(long id);
    }
}
