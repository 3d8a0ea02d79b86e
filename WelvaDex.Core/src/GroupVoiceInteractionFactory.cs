/*
 * Resolves the platform's IGroupVoiceInteraction through DependencyService on each access to
 * Instance. Session uses it to check the connection before it restarts transcription.
 */
using Xamarin.Forms;

namespace WelvaDex.Core
{
    public static class GroupVoiceInteractionFactory
    {
        public static IGroupVoiceInteraction Instance => Get();

        private static IGroupVoiceInteraction Get()
            => DependencyService.Get<IGroupVoiceInteraction>();
    }
}
