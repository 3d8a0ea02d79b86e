/*
 * Wraps the group endpoints of the REST API. Each method builds a relative route from its ids and
 * calls a typed helper inherited from ServiceBase. A successful response returns its Data, while
 * the error codes 3 and 6 are rethrown as GroupNotFoundException and UserNotFoundException, and in
 * most methods any other failure yields null. The two logo upload overloads build a multipart body
 * by hand and send it with PUT, optionally reporting progress and completion through caller
 * callbacks. The class holds no fields of its own besides these constants.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WelvaDex.Core.REST;
using WelvaDex.Core.REST.Exceptions;
using WelvaDex.Core.Utils.Files;
using WelvaDex.Data.Api.Exceptions.Group;
using WelvaDex.Data.Api.Exceptions.User;
using WelvaDex.Data.Api.Requests.Group;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;
using System.IO;

namespace WelvaDex.Data.Api.Services
{
    public class GroupService : ServiceBase, IGroupService
    {
        #region Constants

        /// <summary>
        /// Error code compared against ErrorCode; wherever a method checks it, a matching response
        /// is rethrown as GroupNotFoundException.
        /// </summary>
        private const int GROUP_NOT_FOUND_ERROR_CODE = 3;
        /// <summary>
        /// Error code 6 is rethrown as UserNotFoundException wherever a method checks it.
        /// </summary>
        private const int GROUPUSER_NOT_FOUND_ERROR_CODE = 6;
        #endregion

        public async Task<Group> CreateGroup(string name, GroupKind kind)
        {
            var response = await PostAsync<CreateGroupRequest, Group>("groups", new CreateGroupRequest
            {
                Name = name,
                Kind = kind
            }).ConfigureAwait(false);

            if (response.IsSuccess)
                return response.Data;
            // Only code 3 raises an exception here; any other error code falls through to null, so
            // callers must null-check the result.
            if (response.ErrorCode == GROUP_NOT_FOUND_ERROR_CODE)
                throw new GroupNotFoundException();
            return null;
        }

        public async Task<SimplifiedGroup> GetSimplifiedGroup(long groupId)
        {
            // Reads the "simplified" sub-route of the group; codes 3 and 6 raise different
            // exceptions, and every other failure returns null.
            var response = await GetAsync<SimplifiedGroup>($"groups/{groupId}/simplified").ConfigureAwait(false);

            if (response.IsSuccess)
                return response.Data;
            if (response.ErrorCode == GROUP_NOT_FOUND_ERROR_CODE)
                throw new GroupNotFoundException();
            if (response.ErrorCode == GROUPUSER_NOT_FOUND_ERROR_CODE)
                throw new UserNotFoundException();
            return null;
        }

        public async Task<GroupUser> GetUserInfosForGroup(long groupId)
        {
            // The group id follows "user" in this route, e.g. groupId 42 gives
            // "groups/user/42/infos".
            var response = await GetAsync<GroupUser>($"groups/user/{groupId}/infos").ConfigureAwait(false);

            if (response.IsSuccess)
                return response.Data;
            if (response.ErrorCode == GROUP_NOT_FOUND_ERROR_CODE)
                throw new GroupNotFoundException();
            if (response.ErrorCode == GROUPUSER_NOT_FOUND_ERROR_CODE)
                throw new UserNotFoundException();
            return null;
        }

        public async Task<IEnumerable<Group>> GetList()
        {
            // The GroupCollection from Data is returned directly as the IEnumerable<Group> result.
            var result = await GetAsync<GroupCollection>("groups/user").ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            // Unlike GetGroup, every failure here throws GroupNotFoundException whatever its
            // ErrorCode, so a failed call never comes back as null.
            throw new GroupNotFoundException();
        }

        public async Task<Group> GetGroup(long id)
        {
            var result = await GetAsync<Group>($"groups/{id}").ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            if (result.ErrorCode == GROUP_NOT_FOUND_ERROR_CODE)
                throw new GroupNotFoundException();
            return null;
        }

        public async Task<Group> RenameGroup(long id, string name)
        {
            // Renaming is a PUT on the group route itself, with only the new name in the body.
            var result = await PutAsync<RenameGroupRequest, Group>($"groups/{id}", new RenameGroupRequest
            {
                Name = name
            }).ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            if (result.ErrorCode == GROUP_NOT_FOUND_ERROR_CODE)
                throw new GroupNotFoundException();
            return null;
        }

        public async Task RemoveUser(long id)
        {
            var result = await DeleteAsync($"groups/user/{id}").ConfigureAwait(false);
            if (result.IsSuccess)
                return;
            // Only code 6 throws; any other failure returns normally, which a caller cannot tell
            // apart from success.
            if (result.ErrorCode == GROUPUSER_NOT_FOUND_ERROR_CODE)
                throw new UserNotFoundException();
        }

        public async Task<IEnumerable<GroupUser>> GetUserList(long id)
        {
            var result = await GetAsync<GroupUserCollection>($"groups/{id}/users").ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            // As in GetList, any failure throws GroupNotFoundException, even when ErrorCode names
            // a different cause.
            throw new GroupNotFoundException();
        }

        public async Task<GroupUser> ChangeUserRole(long id, GroupRoleKind groupUserRole)
        {
            // The same id goes both into the route and into the body's Id field.
            var result = await PutAsync<ChangeUserRoleRequest, GroupUser>($"groups/user/{id}", new ChangeUserRoleRequest
            {
                Id = id,
                NewRole = groupUserRole
            }).ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            if (result.ErrorCode == GROUPUSER_NOT_FOUND_ERROR_CODE)
                throw new UserNotFoundException();
            return null;
        }

        /// <summary>
        /// A bodyless PUT on the picture route clears the logo and returns the group.
        /// </summary>
        public async Task<Group> RemoveLogo(long groupId)
        {
            // This is the same route the logo upload uses; here no content is sent at all.
            var result = await PutAsync<Group>($"groups/{groupId}/picture").ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            if (result.ErrorCode == GROUP_NOT_FOUND_ERROR_CODE)
                throw new GroupNotFoundException();
            return null;
        }

        public async Task<Group> PostLogoFile(long groupId, Stream fileStream, string filePath)
        {
            // Passing null callbacks means the stream is sent without a progress wrapper and no
            // completion callback runs.
            return await PostLogoFile(groupId, fileStream, filePath, null, null);
        }

        public async Task<Group> PostLogoFile(long groupId, Stream fileStream, string filePath,
            Action<double> onProgress, Action<bool> onComplete)
        {
            // Every exception inside this block is rethrown. HttpRequestException becomes
            // PostRequestException with the route, and anything else is wrapped in BaseException,
            // including MIME parsing failures and exceptions from the callbacks.
            try
            {
                // Only the name and extension of filePath are used; the bytes come from
                // fileStream, which is read when the content is sent.
                var fileName = Path.GetFileName(filePath);
                // The Content-Type of the file part is chosen from the extension alone, not from
                // the stream's bytes.
                var mimetype = MimeTypes.GetMimeTypeForExtension(Path.GetExtension(filePath));

                var postContent = new MultipartFormDataContent(GetBoundary("ClientMobile"));
                HttpContent fileContent = new StreamContent(fileStream);

                if (onProgress != null)
                {
                    // Wrapping replaces fileContent, so the headers set below land on the wrapper,
                    // which is the part actually added to the form.
                    fileContent = new ProgressStreamContent(fileContent);
                    ((ProgressStreamContent)fileContent).Progress += (sender, e) =>
                    {
                        onProgress(e.Percentage);
                    };
                }

                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(mimetype);
                fileContent.Headers.ContentDisposition
                    = new ContentDispositionHeaderValue("form-data") { FileName = fileName, Name = "picture" };
                postContent.Add(fileContent);
                
                // The upload is a PUT to the same route RemoveLogo uses; the multipart body is
                // what distinguishes an upload from a removal.
                var result = await SendContentAsync<Group>(postContent, HttpMethod.Put, $"groups/{groupId}/picture");

                // onComplete receives only the success flag, so it gets false on an unsuccessful
                // response; it is not called when the send throws.
                if (onComplete != null)
                    onComplete(result.IsSuccess);

                if (result.IsSuccess)
                    return result.Data;
            }
            catch (HttpRequestException hur)
            {
                throw new PostRequestException($"groups/{groupId}/picture", "An error occurred during post group logo", hur);
            }
            catch (Exception ex)
            {
                throw new BaseException(ex);
            }
            // Reached only for an unsuccessful response; no error code is mapped to an exception
            // on the upload path.
            return null;
        }

        /// <summary>
        /// Passes "application/json" to ServiceBase, where MediaService passes
        /// "application/octet-stream".
        /// </summary>
        public GroupService() : base("application/json")
        {
        }
    }
}
