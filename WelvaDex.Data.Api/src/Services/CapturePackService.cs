/*
 * Manages the current user's capture packs through the API: consuming a capture, fetching one
 * pack, creating a pack, and listing active or all packs. Every method treats server error code 1
 * as "pack not found" and throws CapturePackNotFoundException. Any other unsuccessful result
 * becomes null, so callers must handle both an exception and a null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Data.Api.Exceptions.CapturePack;
using WelvaDex.Data.Api.Requests.Capture;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;

namespace WelvaDex.Data.Api.Services
{
    public class CapturePackService : ServiceBase, ICapturePackService
    {
        /// <summary>
        /// Error code the server returns in a failed result when the pack does not exist.
        /// </summary>
        private const int CAPTUREPACK_NOT_FOUND_ERROR_CODE = 1;

        /// <summary>
        /// A PUT on the user's captures route, which returns the pack the consumed capture came
        /// from.
        /// </summary>
        public async Task<CapturePack> ConsumeCapture()
        {
            var res = await PutAsync<CapturePack>("captures/user")
                .ConfigureAwait(false);

            if (res.IsSuccess)
                return res.Data;
            else
                switch (res.ErrorCode)
                {
                    case CAPTUREPACK_NOT_FOUND_ERROR_CODE:
                        throw new CapturePackNotFoundException();
                    default:
                        return null;
                }
        }

        public async Task<CapturePack> GetCapturePack(long packId)
        {
            var res = await GetAsync<CapturePack>($"captures/{packId}")
                .ConfigureAwait(false);

            if (res.IsSuccess)
                return res.Data;
            else
                switch (res.ErrorCode)
                {
                    case CAPTUREPACK_NOT_FOUND_ERROR_CODE:
                        throw new CapturePackNotFoundException();
                    default:
                        return null;
                }
        }

        /// <summary>
        /// POSTs to the same "captures/user" route that ConsumeCapture PUTs to; the HTTP verb
        /// selects creation.
        /// </summary>
        public async Task<CapturePack> CreatePack(int nbCaptures, CapturePackKind kind, DateTime expirationDate)
        {
            var res = await PostAsync<CreateCapturePackRequest, CapturePack>("captures/user", new CreateCapturePackRequest
            {
                CaptureNumber = nbCaptures,
                Kind = kind,
                ExpirationDate = expirationDate
            }).ConfigureAwait(false);

            if (res.IsSuccess)
                return res.Data;
            else
                switch (res.ErrorCode)
                {
                    case CAPTUREPACK_NOT_FOUND_ERROR_CODE:
                        throw new CapturePackNotFoundException();
                    default:
                        return null;
                }
        }

        /// <summary>
        /// The server returns a CapturePackCollection, which is handed back as the enumerable of
        /// packs.
        /// </summary>
        public async Task<IEnumerable<CapturePack>> GetActiveUserPacks()
        {
            var res = await GetAsync<CapturePackCollection>("captures/user")
                .ConfigureAwait(false);
            if (res.IsSuccess)
                return res.Data;
            else
                switch (res.ErrorCode)
                {
                    case CAPTUREPACK_NOT_FOUND_ERROR_CODE:
                        throw new CapturePackNotFoundException();
                    default:
                        return null;
                }
        }

        /// <summary>
        /// Differs from GetActiveUserPacks only by the "/all" route suffix.
        /// </summary>
        public async Task<IEnumerable<CapturePack>> GetAllUserPacks()
        {
            var res = await GetAsync<CapturePackCollection>("captures/user/all")
                .ConfigureAwait(false);
            if (res.IsSuccess)
                return res.Data;
            else
                switch (res.ErrorCode)
                {
                    case CAPTUREPACK_NOT_FOUND_ERROR_CODE:
                        throw new CapturePackNotFoundException();
                    default:
                        return null;
                }
        }
    }
}
