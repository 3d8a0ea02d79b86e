/*
 * Backs a debug entry for a recorded audio file kept under "tempsaudio", which it can play or,
 * after a confirmation dialog, delete. The player's start and finish callbacks drive IsPlaying.
 * While IsPlaying is true, both CanRead and CanDelete are false, so playing and deleting share one
 * state.
 */
using System.IO;
using System.Windows.Input;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Audio;
using WelvaDex.Core.Utils.IO;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Talkline
{
    public class DebugViewModel : ViewModelBase
    {
        public DebugViewModel()
        {
            IsPlaying = false;
        }

        private string phrase;
        public string Phrase
        {
            get { return phrase; }
            set { SetProperty(ref phrase, value); }
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { SetProperty(ref fileName, value); }
        }


        private bool isPlaying;
        public bool IsPlaying
        {
            get { return isPlaying; }
            // The change callback keeps CanRead and CanDelete the inverse of the new value; for
            // example, IsPlaying set to true makes both false.
            set { SetProperty(ref isPlaying, value, nameof(IsPlaying), () => { CanRead = CanDelete = !value; }); }
        }

        private bool canRead;
        public bool CanRead
        {
            get { return canRead; }
            set { SetProperty(ref canRead, value); }
        }

        private bool canDelete;
        public bool CanDelete
        {
            get { return canDelete; }
            set { SetProperty(ref canDelete, value); }
        }

        private ICommand readCommand;
        public ICommand ReadCommand
        {
            // The command is created on first read and the same instance is returned afterwards.
            get { return readCommand ?? (readCommand = new Command(ReadFile)); }
        }

        private void ReadFile()
        {
            var file = DependencyService.Get<IFileSystem>();
            // FileName is combined with "tempsaudio" and resolved by the file system service; if
            // the file is missing, the command does nothing.
            var path = file.ComputePath(Path.Combine("tempsaudio", FileName));
            if (!file.IsFileExists(path)) return;

            var player = DependencyService.Get<IAudioPlayer>();
            // If no audio player is registered, the command returns without playing.
            if (player is null) return;
            // The callbacks are assigned before Play so the start of playback can set IsPlaying.
            player.OnStartPlaying = () => IsPlaying = true;
            player.OnFinishedPlaying = () => IsPlaying = false;

            player.Play(path, true);
        }

        private ICommand deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                return deleteCommand ?? (deleteCommand = new Command(async () =>
                {
                    // Deletion goes ahead only if the user taps "Yes"; "No" leaves the file in
                    // place.
                    bool delete = await (Xamarin.Forms.Application.Current as App).MainPage.DisplayAlert("Delete debug file", "Are you sure you want to delete this debug file ?", "Yes", "No");
                    if (!delete) return;

                    var file = DependencyService.Get<IFileSystem>();
                    // Like playback, existence and deletion are checked on the combined
                    // "tempsaudio" path.
                    var path = file.ComputePath(Path.Combine("tempsaudio", FileName));
                    if (!file.IsFileExists(path)) return;

                    file.Delete(path);
                }));
            }
        }
    }
}
