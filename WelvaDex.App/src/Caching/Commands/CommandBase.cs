/*
 * Defines a named command tied to one app version and meant to run once. MustExecute holds only
 * when the running app version parses, equals ApplyOnAppVersion, and the command name is not yet
 * recorded as applied. Subclasses supply the name, the version and the work in ApplyAsync, and
 * Persist records the name through the caching command service. BeforeApplyAsync must run before
 * AfterApplyAsync, because it creates the stopwatch that AfterApplyAsync stops to set
 * ExecutionTime.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.Core;
using MonkeyCache;
using MonkeyCache.LiteDB;

namespace WelvaDex.App.Caching.Commands
{
    public abstract class CommandBase
    {
        protected IBarrel CacheRepository => Barrel.Current;

        protected abstract Version ApplyOnAppVersion { get; }

        public abstract string Name { get; }

        public abstract bool IsSuccess { get; protected set; }

        public abstract string ErrorMessage { get; protected set; }

        public virtual bool MustExecute {
            get
            {
                if (
                    !Version.TryParse(
                        Core.Application.Current.AppVersion, 
                        out Version currentVersion
                    )
                )
                {
                    return false;
                }

                // Version equality compares every part. For example, an app version string of 1.10
                // parses with no build part, so it does not equal 1.10.0 and the command does not
                // run.
                return ApplyOnAppVersion.Equals(currentVersion) && !IsAlreadyApplied;
            }
        }

        public bool IsAlreadyApplied => Factory.Instantiate<ICachingCommandService>().IsAlreadyAppliedCommand(Name);

        public abstract Task<bool> ApplyAsync();

        protected Stopwatch Watch { get; private set; }

        protected TimeSpan ExecutionTime { get; private set; }

        public virtual async Task BeforeApplyAsync()
        {
            Watch = Stopwatch.StartNew();
            await Task.FromResult(true);
        }

        public virtual async Task AfterApplyAsync()
        {
            Watch.Stop();
            ExecutionTime = Watch.Elapsed;
            await Task.FromResult(true);
        }

        public virtual void Persist()
        {
            Factory.CachingCommandService.InsertAppliedCommand(Name);
        }

    }
}
