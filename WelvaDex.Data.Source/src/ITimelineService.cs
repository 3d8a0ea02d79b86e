using System.Threading.Tasks;
using System.IO;
using System;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Source
{
    /// <summary>
    /// Topic timeline and messages.
    /// </summary>
    public interface ITimelineService : ISource
    {
        /// <summary>
        /// Loads the page of entries older than fromDate; page selects which page.
        /// </summary>
        Task<TimelinePage> GetPreviousPage(long topicId, DateTime fromDate, int page);
        
        /// <summary>
        /// rowNumber sets how many rows each page holds.
        /// </summary>
        Task<TimelinePage> GetPreviousPage(long topicId, DateTime fromDate, int rowNumber, int page);

        /// <summary>
        /// Overloads without fromDate load the newest page; rowNumber sets its size.
        /// </summary>
        Task<TimelinePage> GetTimelinePage(long topicId);

        Task<TimelinePage> GetTimelinePage(long topicId, int rowNumber);

        Task<TimelinePage> GetTimelinePage(long topicId, DateTime fromDate);

        Task<TimelinePage> GetTimelinePage(long topicId, DateTime fromDate, int rowNumber);

        /// <summary>
        /// Lets callers check for entries after since before reloading the timeline.
        /// </summary>
        Task<bool> HasNews(long topicId, DateTime since);

        /// <summary>
        /// Permet de récupérer la liste des messages
        /// </summary>
        Task<Pagination<Message>> GetMessages(long topicId);

        /// <summary>
        /// Permet de récupérer la liste des messages
        /// </summary>
        Task<Pagination<Message>> GetMessages(long topicId, int page);

        /// <summary>
        /// Permet de récupérer la liste des messages
        /// </summary>
        Task<Pagination<Message>> GetMessages(long topicId, int page, int rows);

        /// <summary>
        /// Posts a file into the topic as a message.
        /// </summary>
        Task<Message> PostFile(long topicId, Stream fileStream, string filePath);
        /// <summary>
        /// onProgress reports upload progress; onComplete reports success.
        /// </summary>
        Task<Message> PostFile(long topicId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete);

        /// <summary>
        /// Permet de récuperer un message
        /// </summary>
        Task<Message> GetMessage(long messageId);

        /// <summary>
        /// Permet d'envoyer un message
        /// </summary>
        Task<Message> PostMessage(long topicId, string content);

        /// <summary>
        /// Permet d'éditer un message
        /// </summary>
        Task<Message> EditMessage(long id, string content);

        /// <summary>
        /// Permet de supprimer un message
        /// </summary>
        Task Remove(long id);
    }
}
