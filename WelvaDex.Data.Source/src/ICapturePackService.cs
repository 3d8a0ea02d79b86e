/*
 * Async capture-pack calls: create a pack from a capture count, kind and expiration date, fetch
 * one or the user's packs, consume a capture.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Source
{
    public interface ICapturePackService : ISource
    {
        Task<CapturePack> ConsumeCapture();

        Task<CapturePack> GetCapturePack(long packId);

        Task<CapturePack> CreatePack(int nbCaptures, CapturePackKind kind, DateTime expirationDate);

        Task<IEnumerable<CapturePack>> GetActiveUserPacks();

        Task<IEnumerable<CapturePack>> GetAllUserPacks();
    }
}
