/*
 * Copies stored credentials from the storedCredentials cache key into the last-run record, then
 * empties that key. It applies to app version 1.10.0 only and never on a first launch.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.Core;
using WelvaDex.Core.History;

namespace WelvaDex.App.Caching.Commands
{
    public class MoveCredentialsCommand : CommandBase
    {

        public override string Name => "000001_MoveCredentials"; 

        public override bool IsSuccess { get; protected set; }

        public override string ErrorMessage { get; protected set; }

        protected override Version ApplyOnAppVersion => Version.Parse("1.10.0");

        public override bool MustExecute => !Core.Application.Current.IsFirstLaunch && base.MustExecute;

        public override Task<bool> ApplyAsync()
        {
            // When there is nothing to move, the command still reports true.
            if (!Core.Caching.Exists("storedCredentials"))
                return Task.FromResult(true);

            var credentials = Core.Caching.Get<StoredCredentials>("storedCredentials");

            Core.Application.Current.LastRun.PersistCurrentUserCredentials(credentials.Email, credentials.Password);
    
            // The key is emptied only after the credentials are persisted, so an exception while
            // persisting leaves the key in place.
            Core.Caching.Empty("storedCredentials");

            return Task.FromResult(true);
        }

    }
}
