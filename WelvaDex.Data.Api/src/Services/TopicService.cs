/*
 * Calls the topic routes through the inherited Get, Post, Put and Delete helpers, each of which
 * gives an envelope with IsSuccess, Data and ErrorCode. The code mapped to an exception follows
 * the kind of route: 3 on group list and creation routes, 4 on topic routes, 6 on member routes.
 * Any other code becomes null, false or a silent return. Logo upload builds its own multipart
 * body, which can report progress, and sends it with SendContentAsync. Its exceptions are
 * rewrapped as PostRequestException or BaseException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WelvaDex.Core.REST;
using WelvaDex.Core.REST.Exceptions;
using WelvaDex.Core.Utils.Files;
using WelvaDex.Data.Api.Exceptions.Group;
using WelvaDex.Data.Api.Exceptions.Topic;
using WelvaDex.Data.Api.Exceptions.User;
using WelvaDex.Data.Api.Requests.Topic;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;
using System.IO;

namespace WelvaDex.Data.Api.Services
{
    /// <summary>
    /// Wraps the topic endpoints. Each call returns the response data on success, throws a typed
    /// exception for a recognised error code, and returns null for any other failure.
    /// </summary>
    public class TopicService : ServiceBase, ITopicService
    {
        #region Constants

        /// <summary>
        /// Server error code meaning the group does not exist; the same value as in GroupService.
        /// </summary>
        private const int GROUP_NOT_FOUND_ERROR_CODE = 3;
        /// <summary>
        /// Server error code meaning the topic does not exist.
        /// </summary>
        private const int TOPIC_NOT_FOUND_ERROR_CODE = 4;
        /// <summary>
        /// Server error code meaning the membership does not exist; the same value as in
        /// GroupService.
        /// </summary>
        private const int USER_NOT_FOUND_ERROR_CODE = 6;
        #endregion

        #region Group topics

        public async Task<Topic> CreateTopic(long groupId, string name, bool privateTopic)
        {
            // The group id travels in the body rather than the route, so a missing group comes
            // back as error code 3.
            var result = await PostAsync<CreateTopicRequest, Topic>("topics", new CreateTopicRequest
            {
                GroupId = groupId,
                Name = name,
                Locked = privateTopic
            }).ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            if (result.ErrorCode == GROUP_NOT_FOUND_ERROR_CODE)
                throw new GroupNotFoundException();
            return null;
        }

        /// <summary>
        /// The topics of the group the current user is a member of.
        /// </summary>
        public async Task<IEnumerable<TopicWithFirstOwner>> GetGroupTopics(long groupId)
        {
            return await GetTopicList($"topics/group/{groupId}").ConfigureAwait(false);
        }

        public async Task<IEnumerable<TopicWithFirstOwner>> GetAllGroupTopics(long groupId)
        {
            // Same handling as GetGroupTopics, on the /all route.
            return await GetTopicList($"topics/group/{groupId}/all").ConfigureAwait(false);
        }

        /// <summary>
        /// The role goes in the route by its name, e.g. "owner".
        /// </summary>
        public async Task<IEnumerable<TopicWithFirstOwner>> GetTopicsForRole(long groupId, UserRole forRole)
        {
            // The enum is placed in the route through ToString, so an undefined numeric value
            // would appear as its number.
            return await GetTopicList($"topics/group/{groupId}/role/{forRole}").ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by the three list calls. A missing group throws GroupNotFoundException, and any
        /// other failure returns null, so callers must check for null before enumerating.
        /// </summary>
        private async Task<IEnumerable<TopicWithFirstOwner>> GetTopicList(string path)
        {
            var result = await GetAsync<TopicWithFirstOwnerCollection>(path).ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            if (result.ErrorCode == GROUP_NOT_FOUND_ERROR_CODE)
                throw new GroupNotFoundException();
            return null;
        }

        #endregion

        #region Topic

        public async Task<Topic> GetTopic(long id)
        {
            var result = await GetAsync<Topic>($"topics/{id}").ConfigureAwait(false);
            return ReadTopicResult(result);
        }

        public async Task<Topic> Join(long topicId)
        {
            // Join and Leave are bodyless PUTs that return the updated topic.
            var result = await PutAsync<Topic>($"topics/{topicId}/join").ConfigureAwait(false);
            return ReadTopicResult(result);
        }

        public async Task<Topic> Leave(long topicId)
        {
            var result = await PutAsync<Topic>($"topics/{topicId}/leave").ConfigureAwait(false);
            return ReadTopicResult(result);
        }

        /// <summary>
        /// Returns the envelope's success flag; the response carries no data.
        /// </summary>
        public async Task<bool> InviteUserOnTopic(long topicId, IEnumerable<string> emailsToInvite, bool asOwner)
        {
            // A null emailsToInvite makes ToArray throw before any request is sent; an empty list
            // sends an empty array.
            var result = await PostAsync<InviteUsersOnTopicRequest>($"topics/{topicId}/invite", new InviteUsersOnTopicRequest
            {
                Emails = emailsToInvite.ToArray(),
                AsOwner = asOwner
            }).ConfigureAwait(false);
            if (result.IsSuccess)
                return true;
            if (result.ErrorCode == TOPIC_NOT_FOUND_ERROR_CODE)
                throw new TopicNotFoundException();
            return false;
        }

        public async Task<Topic> RenameTopic(long id, string name)
        {
            // RenameTopic and EditTopic use the same route and differ only in the body they send.
            var result = await PutAsync<RenameTopicRequest, Topic>($"topics/{id}", new RenameTopicRequest
            {
                Name = name
            }).ConfigureAwait(false);
            return ReadTopicResult(result);
        }

        public async Task<Topic> EditTopic(long id, string summary, bool isLocked)
        {
            var result = await PutAsync<EditTopicRequest, Topic>($"topics/{id}", new EditTopicRequest
            {
                Summary = summary,
                Locked = isLocked
            }).ConfigureAwait(false);
            return ReadTopicResult(result);
        }

        public async Task<Topic> UpdateSummary(long id, string summary)
        {
            var result = await PutAsync<UpdateTopicSummaryRequest, Topic>($"topics/{id}/summary", new UpdateTopicSummaryRequest
            {
                Summary = summary
            }).ConfigureAwait(false);
            return ReadTopicResult(result);
        }

        /// <summary>
        /// When the error code is not 4, the failure is silent.
        /// </summary>
        public async Task LockTopic(long id, bool locked)
        {
            // With a single type argument the envelope carries no data, only success and an error
            // code.
            var result = await PutAsync<LockTopicRequest>($"topics/{id}/lock", new LockTopicRequest
            {
                Locked = locked
            }).ConfigureAwait(false);
            if (result.IsSuccess)
                return;
            if (result.ErrorCode == TOPIC_NOT_FOUND_ERROR_CODE)
                throw new TopicNotFoundException();
        }

        public async Task<Topic> ChangeTopicState(long id, TopicState state)
        {
            var result = await PutAsync<ChangeTopicStateRequest, Topic>($"topics/{id}/state", new ChangeTopicStateRequest
            {
                State = state
            }).ConfigureAwait(false);
            return ReadTopicResult(result);
        }

        /// <summary>
        /// When the error code is not 4, the failure is silent.
        /// </summary>
        public async Task RemoveTopic(long id)
        {
            // Returns nothing on success; only code 4 is raised as an exception.
            var result = await DeleteAsync($"topics/{id}").ConfigureAwait(false);
            if (result.IsSuccess)
                return;
            if (result.ErrorCode == TOPIC_NOT_FOUND_ERROR_CODE)
                throw new TopicNotFoundException();
        }

        /// <summary>
        /// Data on success, TopicNotFoundException for code 4, null otherwise.
        /// </summary>
        private Topic ReadTopicResult(DataResponseBase<Topic> result)
        {
            // Used by every call that returns a Topic except CreateTopic. For example, code 4
            // throws, while code 3 or 6 on these routes gives null.
            if (result.IsSuccess)
                return result.Data;
            if (result.ErrorCode == TOPIC_NOT_FOUND_ERROR_CODE)
                throw new TopicNotFoundException();
            return null;
        }

        #endregion

        #region Topic members

        public async Task<TopicMember> ChangeUserRole(long topicMemberId, UserRole role)
        {
            // The member id goes both in the route and in the request body.
            var result = await PutAsync<ChangeTopicUserRoleRequest, TopicMember>($"topics/user/{topicMemberId}", new ChangeTopicUserRoleRequest
            {
                Id = topicMemberId,
                NewRole = role
            }).ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            // Member routes report a missing member with code 6, not the topic code 4.
            if (result.ErrorCode == USER_NOT_FOUND_ERROR_CODE)
                throw new UserNotFoundException();
            return null;
        }

        /// <summary>
        /// When the error code is not 6, the failure is silent.
        /// </summary>
        public async Task RemoveUserFromTopic(long id)
        {
            // Uses the same member route as ChangeUserRole, so id is the topic member id.
            var result = await DeleteAsync($"topics/user/{id}").ConfigureAwait(false);
            if (result.IsSuccess)
                return;
            if (result.ErrorCode == USER_NOT_FOUND_ERROR_CODE)
                throw new UserNotFoundException();
        }

        #endregion

        #region Logo

        /// <summary>
        /// A bodyless PUT on the picture route clears the logo.
        /// </summary>
        public async Task<Topic> RemoveLogo(long topicId)
        {
            var result = await PutAsync<Topic>($"topics/{topicId}/picture").ConfigureAwait(false);
            return ReadTopicResult(result);
        }

        public async Task<Topic> PostLogoFile(long topicId, Stream fileStream, string filePath)
        {
            // Uploads without progress or completion callbacks.
            return await PostLogoFile(topicId, fileStream, filePath, null, null);
        }

        public async Task<Topic> PostLogoFile(long topicId, Stream fileStream, string filePath,
            Action<double> onProgress, Action<bool> onComplete)
        {
            try
            {
                // The name and extension come only from filePath; the bytes come from fileStream.
                var fileName = Path.GetFileName(filePath);
                var mimetype = MimeTypes.GetMimeTypeForExtension(Path.GetExtension(filePath));

                var postContent = new MultipartFormDataContent(GetBoundary("ClientMobile"));
                // The stream is only read when the request is sent, so it must stay open until the
                // call returns.
                HttpContent fileContent = new StreamContent(fileStream);

                if (onProgress != null)
                {
                    // The wrapper forwards each Progress event's Percentage to onProgress.
                    fileContent = new ProgressStreamContent(fileContent);
                    ((ProgressStreamContent)fileContent).Progress += (sender, e) =>
                    {
                        onProgress(e.Percentage);
                    };
                }

                // A MIME string that Parse rejects throws, and the general catch below turns it
                // into a BaseException.
                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(mimetype);
                // The file is sent in the form field named picture, under its original file name.
                fileContent.Headers.ContentDisposition
                    = new ContentDispositionHeaderValue("form-data") { FileName = fileName, Name = "picture" };
                postContent.Add(fileContent);

                // Sent as a PUT on the same picture route that RemoveLogo uses.
                var result = await SendContentAsync<Topic>(postContent, HttpMethod.Put, $"topics/{topicId}/picture");

                // onComplete receives the success flag only when a response came back; it is not
                // called when an exception is thrown first.
                if (onComplete != null)
                    onComplete(result.IsSuccess);

                // No error code is mapped here, so a missing topic gives null rather than
                // TopicNotFoundException.
                if (result.IsSuccess)
                    return result.Data;
            }
            catch (HttpRequestException hur)
            {
                throw new PostRequestException($"topics/{topicId}/picture", "An error occurred during post topic logo", hur);
            }
            catch (Exception ex)
            {
                // This also wraps exceptions thrown by the onProgress or onComplete callbacks.
                throw new BaseException(ex);
            }
            return null;
        }

        #endregion

        public TopicService() : base("application/json")
        {
        }
    }
}
