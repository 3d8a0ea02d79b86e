/*
 * Tracks which one-off cache commands have run and finds the commands that may need to run.
 * Applied commands are kept as one list under a single key, read whole, appended to and written
 * back with a 30-day expiry. GetCommandsToApply discovers CommandBase subclasses by reflection and
 * does not filter out those already applied; IsAlreadyAppliedCommand answers that separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelvaDex.App.Caching.Commands;
using WelvaDex.App.Caching.Interfaces;

namespace WelvaDex.App.Caching
{
    public class CachingCommandsService : CacheBaseService, ICachingCommandService
    {
        private const string CACHE_COMMANDS = "cache.appCommands";
        
        public IList<CachingCommandApplication> GetAppliedCommands()
        {
            return Cache.Get<IList<CachingCommandApplication>>(CACHE_COMMANDS) ??
                new List<CachingCommandApplication>();
        }

        public bool IsAlreadyAppliedCommand(string commandName)
        {
            var appliedCommands = GetAppliedCommands();
            if (appliedCommands == null) return false;

            // The match ignores case because both sides are lowered, so "Reset" and "reset" count
            // as the same command.
            return appliedCommands.Any(b => b.CommandName.ToLower() == commandName.ToLower());
        }

        /// <summary>
        /// Read-modify-write of the whole list with no duplicate check, so inserting the same name
        /// twice stores two records. Each save also restarts the 30-day expiry for the entire list.
        /// </summary>
        public void InsertAppliedCommand(string commandName)
        {
            var list = GetAppliedCommands();
            
            list.Add(new CachingCommandApplication
            {
                ApplicationDate = DateTime.UtcNow,
                CommandName = commandName
            });
            
            SaveCommands(list);
        }

        private void SaveCommands(IList<CachingCommandApplication> commands)
        {
            Cache.Add(CACHE_COMMANDS, commands, TimeSpan.FromDays(30));
        }

        /// <summary>
        /// Each concrete CommandBase subclass in that assembly is created through its parameterless
        /// constructor, ordered by Name, then kept only if MustExecute is true. The query is
        /// deferred, so every enumeration creates fresh instances.
        /// </summary>
        public IEnumerable<CommandBase> GetCommandsToApply()
        {
            return Assembly.GetAssembly(typeof(CommandBase)).GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(CommandBase)))
                .Select(t => Activator.CreateInstance(t) as CommandBase)
                .OrderBy(c => c.Name)
                .Where(c => c.MustExecute);
        }

        /// <summary>
        /// Left empty, so Factory.CleanCompleteCache leaves the applied-command record in place.
        /// </summary>
        public override void Clear()
        {
        }
    }

    /// <summary>
    /// One stored entry per applied command, with ApplicationDate taken in UTC.
    /// </summary>
    public class CachingCommandApplication
    {
        public string CommandName { get; set; }
        public DateTime ApplicationDate { get; set; }
    }
}
