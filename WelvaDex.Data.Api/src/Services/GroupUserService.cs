/*
 * Updates a group member through the REST API: the summary text, and the avatar picture, which is
 * removed by a bodyless PUT or uploaded as a multipart PUT on the same route. Successful responses
 * return the GroupUser from Data. Error code 6 is mapped to UserNotFoundException only on removal,
 * and other failures return null. The upload follows the same build, wrap and send sequence as the
 * group logo upload, with the same optional progress and completion callbacks.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WelvaDex.Core.REST;
using WelvaDex.Core.REST.Exceptions;
using WelvaDex.Core.Utils.Files;
using WelvaDex.Data.Api.Exceptions.Group;
using WelvaDex.Data.Api.Exceptions.User;
using WelvaDex.Data.Api.Requests.GroupUser;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;
using System.IO;

namespace WelvaDex.Data.Api.Services
{
    public class GroupUserService : ServiceBase, IGroupUserService
    {
        /// <summary>
        /// Checked only by RemoveAvatar; the update and upload paths never map it.
        /// </summary>
        private const int GROUPUSER_NOT_FOUND_ERROR_CODE = 6;

        public async Task<GroupUser> UpdateGroupUserSummary(long groupUserId, string summary)
        {
            var result = await
                PutAsync<GroupUserUpdateRequest, GroupUser>
                    ($"groups/user/{groupUserId}", new GroupUserUpdateRequest {Summary = summary});
            // No error code is checked here, so every failure, including an unknown member, comes
            // back as null.
            if (result.IsSuccess)
                return result.Data;
            return null;
        }

        public async Task<GroupUser> RemoveAvatar(long groupUserId)
        {
            // Bodyless PUT on the avatar route; PostAvatarFile sends its multipart body to this
            // same route.
            var response = await PutAsync<GroupUser>($"groups/user/{groupUserId}/picture").ConfigureAwait(false);
            var userResponse = response;

            if (userResponse.IsSuccess)
                return userResponse.Data;
            if (userResponse.ErrorCode == GROUPUSER_NOT_FOUND_ERROR_CODE)
                throw new UserNotFoundException();
            return null;
        }

        public async Task<GroupUser> PostAvatarFile(long groupUserId, Stream fileStream, string filePath)
        {
            // With null callbacks, no progress wrapper is created and no completion callback runs.
            return await PostAvatarFile(groupUserId, fileStream, filePath, null, null);
        }

        public async Task<GroupUser> PostAvatarFile(long groupUserId, Stream fileStream, string filePath,
            Action<double> onProgress, Action<bool> onComplete)
        {
            // HttpRequestException becomes PostRequestException naming the route; any other
            // exception, including one thrown by a callback, is wrapped in BaseException.
            try
            {
                var fileName = Path.GetFileName(filePath);
                var mimetype = MimeTypes.GetMimeTypeForExtension(Path.GetExtension(filePath));

                var postContent = new MultipartFormDataContent(GetBoundary("ClientMobile"));
                HttpContent fileContent = new StreamContent(fileStream);

                if (onProgress != null)
                {
                    // The wrapper is created before the headers are set because the headers must
                    // sit on the part that is added to the form.
                    fileContent = new ProgressStreamContent(fileContent);
                    ((ProgressStreamContent) fileContent).Progress += (sender, e) =>
                    {
                        onProgress(e.Percentage);
                    };
                }

                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(mimetype);
                fileContent.Headers.ContentDisposition
                    = new ContentDispositionHeaderValue("form-data") {FileName = fileName, Name = "picture"};
                postContent.Add(fileContent);
                
                var result = await SendContentAsync<GroupUser>(postContent, HttpMethod.Put, $"groups/user/{groupUserId}/picture");

                // onComplete sees only the response's success flag and is skipped when the send
                // throws.
                if (onComplete != null)
                    onComplete(result.IsSuccess);

                if (result.IsSuccess)
                    return result.Data;
            }
            catch (HttpRequestException hur)
            {
                throw new PostRequestException($"groups/user/{groupUserId}/picture", "An error occurred during post group user avatar", hur);
            }
            catch (Exception ex)
            {
                throw new BaseException(ex);
            }
            // An unsuccessful upload response ends here as null.
            return null;
        }
        
        public GroupUserService() : base("application/json")
        {
        }
    }
}
