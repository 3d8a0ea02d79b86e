using System.Collections.Generic;
using WelvaDex.App.Caching.Commands;

namespace WelvaDex.App.Caching.Interfaces
{
    /// <summary>
    /// Tracks applied caching commands by name: list or check the applied ones, record a new one,
    /// and get those still to apply. CommandBase uses the check and the record.
    /// </summary>
    public interface ICachingCommandService : ICacheService
    {
        IList<CachingCommandApplication> GetAppliedCommands();

        bool IsAlreadyAppliedCommand(string commandName);

        void InsertAppliedCommand(string commandName);

        IEnumerable<CommandBase> GetCommandsToApply();

    }
}
