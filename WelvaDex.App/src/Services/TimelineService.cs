/*
 * Wraps the timeline data source for reading pages, posting messages and files, and editing or
 * removing messages. It adds overloads that take a Topic object or fall back to the session's
 * current topic. Topic-based overloads read topic.Id, so a null Topic throws before any call is
 * made. Topic lookups go to a TopicService instance the class creates itself.
 */
using System.Threading.Tasks;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Data.Models;
using System;
using System.IO;

namespace WelvaDex.App.Services
{
	public class TimelineService : ServiceBase<Data.Source.ITimelineService>, ITimelineService
	{
		private TopicService topicService;

		public TimelineService()
		{
			// This TopicService is constructed directly rather than resolved through the service
			// factory, and it gets its own data source from ServiceBase.
			topicService = new TopicService();
		}

		#region ITimelineService PreviousPage Methods

		public async Task<TimelinePage> GetPreviousPage(DateTime fromDate, int pageNumber)
		{
			// Reads the session's topic at call time, so the page follows whichever topic is
			// current then.
			return await GetPreviousPage(Core.Application.Current.Session.Topic.Id, fromDate, pageNumber).ConfigureAwait(false);
		}
		
		public async Task<TimelinePage> GetPreviousPage(Topic topic, DateTime fromDate, int pageNumber)
		{
			return await GetPreviousPage(topic.Id, fromDate, pageNumber).ConfigureAwait(false);
		}

		/// <summary>
		/// A topic id of 0 means no topic is selected, so null is returned without asking the
		/// server; Get and PostFile follow the same rule.
		/// </summary>
		public async Task<TimelinePage> GetPreviousPage(long topicId, DateTime fromDate, int pageNumber)
		{
			if (topicId == 0)
				return null;

			return await service.GetPreviousPage(topicId, fromDate, pageNumber).ConfigureAwait(false);
		}

		#endregion


		#region ITimelineService Methods

		public async Task<TimelinePage> GetForCurrentTopic(DateTime fromDate)
		{
			return await Get(Core.Application.Current.Session.Topic.Id, fromDate).ConfigureAwait(false); 
		}

		public async Task<TimelinePage> Get(Topic topic, DateTime fromDate)
		{
			return await Get(topic.Id, fromDate).ConfigureAwait(false); 
		}

		public async Task<TimelinePage> Get(long topicId, DateTime fromDate)
		{
			if (topicId == 0)
				return null;

			return await service.GetTimelinePage(topicId, fromDate).ConfigureAwait(false);
        }
		#endregion
			
		#region ITimelineService POST Methods

		public async Task<Message> PostFile(long topicId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete)
		{
			if (topicId == 0)
				return null;

			// Progress and completion are reported through the callbacks, which are passed
			// straight to the data source.
			return await service.PostFile(topicId, fileStream, filePath, onProgress, onComplete);
		}

		public async Task<Message> PostInCurrentTopic(string content)
		{
			return await Post(Core.Application.Current.Session.Topic.Id, content);
		}
		
		public async Task<Message> Post(Topic topic, string content)
		{
			return await Post(topic.Id, content);
		}

		public async Task<Message> Post(long topicId, string content)
		{
			return await service.PostMessage(topicId, content).ConfigureAwait(false);
		}

		#endregion ITimelineService POST Methods

		#region ITimelineService CRUD methods

		/// <summary>
		/// Existence is inferred from GetTopic returning non-null; each call goes through
		/// TopicService.GetTopic.
		/// </summary>
		public async Task<bool> IsTopicExists(long topicId)
		{
			var topic = await topicService.GetTopic(topicId).ConfigureAwait(false);
			return topic != null;
		}

		/// <summary>
		/// Returns null when the topic lookup returns null.
		/// </summary>
		public async Task<string> GetTopicName(long topicId)
		{
			var topic = await topicService.GetTopic(topicId).ConfigureAwait(false);
			return topic?.Name;
		}

		public async Task DeleteMessage(long messageId)
		{
			await service.Remove(messageId).ConfigureAwait(false);
		}

		public async Task<Message> EditMessage(long messageId, string content)
		{
			return await service.EditMessage(messageId, content).ConfigureAwait(false);
		}

		public async Task<bool> HasNews(long topicId, DateTime since)
		{
			return await service.HasNews(topicId, since).ConfigureAwait(false);
		}

		public async Task<Message> GetMessageAsync(long id)
		{
			return await service.GetMessage(id).ConfigureAwait(false);
		}


		#endregion ITimelineService CRUD methods
	}
}
