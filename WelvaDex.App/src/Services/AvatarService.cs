/*
 * Resolves avatar images as byte arrays for a display name with an email, for a KeeperUser and for
 * a GroupUser, trying sources in a fixed order and ending with a generated image. KeeperUser and
 * GroupUser lookups first ask the auth service from the base class for a stored avatar, then try
 * Gravatar by email, then generate an image from the name. A group member with a picture is served
 * by the media service instead. Sizes default to 200 by 200 where none is given.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.UI.Utils;
using WelvaDex.Core.Utils.Gravatar;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;

namespace WelvaDex.App.Services
{
    public class AvatarService : ServiceBase<WelvaDex.Data.Source.IAuthService>, IAvatarService
    {
        /// <summary>
        /// Created in the constructor through the data-source factory and used only for
        /// group-member pictures.
        /// </summary>
        private WelvaDex.Data.Source.IMediaService mediaService;

        public AvatarService() : base()
        {
            this.mediaService = WelvaDex.Data.Source.Factory.Instantiate<WelvaDex.Data.Source.IMediaService>();
        }

        public async Task<byte[]> GetAvatar(string displayName, string email)
            => await this.GetAvatar(displayName, email, 200, 200).ConfigureAwait(false);

        public async Task<byte[]> GetAvatar(string displayName, string email, int height, int width)
        {
            // The Gravatar client is disposed when the lookup ends, whether it found an image or
            // the generator was used.
            using (var gravatarService = new GravatarService())
            {
                var avatar = await gravatarService.AvatarFromEmail(email).ConfigureAwait(false);
                // A null or zero-length Gravatar result counts as a miss. The name then goes to
                // the generator, with null turned into an empty string.
                if (avatar != null && avatar.Length > 0)
                    return avatar;
                return GenericAvatarGenerator.Generate(displayName ?? "", height, width, true);
            }
        }

        public async Task<byte[]> GetAvatar(KeeperUser user) => await this.GetAvatar(user, 200, 200).ConfigureAwait(false);

        public async Task<byte[]> GetAvatar(KeeperUser user, int height, int width)
        {
            // Sub keys the stored avatar. On a miss, the name is built as first name, a space and
            // last name, so a null last name leaves a trailing space.
            var keeperAvatar = await GetKeeperAvatar(user.Sub).ConfigureAwait(false);
            if (keeperAvatar != null && keeperAvatar.Length > 0)
                return keeperAvatar;
            return await this.GetAvatar(user.Firstname + " " + user.Lastname, user.Email, height, width).ConfigureAwait(false);
        }

        public async Task<byte[]> GetAvatar(GroupUser user) => await this.GetAvatar(user, 200, 200).ConfigureAwait(false);

        public async Task<byte[]> GetAvatar(GroupUser user, int height, int width) => await GetAvatar(user, height, width, false).ConfigureAwait(false);

        public async Task<byte[]> GetAvatar(GroupUser user, int height, int width, bool filled)
        {
            // A member whose Upper has a pending creation token gets a "?" placeholder before any
            // picture is fetched.
            if (user.Upper != null && !string.IsNullOrWhiteSpace(user.Upper.PendingCreationToken))
                return GenericAvatarGenerator.Generate("?", height, width);

            if (user.Picture != null)
            {
                // This picks the filled thumbnail when filled is true and the plain one otherwise.
                var resp = filled
                    ? await mediaService.GetFilledMediaThumbnailFromUId(user.Picture.Uid, height, width).ConfigureAwait(false)
                    : await mediaService.GetMediaThumbnailFromUId(user.Picture.Uid, height, width).ConfigureAwait(false);
                // The media result is returned as is, even when empty, so a member with a picture
                // never falls back to another source.
                return resp;
            }
            if (user.Upper != null)
            {
                // Here KeeperToken keys the stored avatar. On a miss the two-argument overload
                // runs, which uses 200 by 200 whatever size was requested.
                var keeperAvatar = await GetKeeperAvatar(user.Upper.KeeperToken).ConfigureAwait(false);
                if (keeperAvatar != null && keeperAvatar.Length > 0)
                    return keeperAvatar;
                return await this.GetAvatar(user.FirstName + " " + user.LastName, user.Upper.Email).ConfigureAwait(false);
            }
            // With no picture and no Upper, the avatar is generated straight from the member's
            // name.
            return GenericAvatarGenerator.Generate(user.FirstName + " " + user.LastName, height, width, true);
        }

        private async Task<byte[]> GetKeeperAvatar(string authUserId)
        {
            return await service.GetAvatarFromAuthId(authUserId).ConfigureAwait(false);
        }

    }
}
