/*
 * Plays audio assets from the app package through one reused Android MediaPlayer and reports
 * start, pause and completion through optional callbacks. Play(path) must run first, because Pause
 * and Play() use the player it creates.
 */
using Android.Media;
using WelvaDex.Core.Audio;
using Plugin.CurrentActivity;
using System;
using static Android.Media.MediaPlayer;

namespace WelvaDex.Droid.Audio {
  public class AudioPlayer : IAudioPlayer {

    /// <summary>
    /// Play(path) creates this the first time it opens an asset. Later calls Reset it and reuse it.
    /// </summary>
    private MediaPlayer _mediaPlayer;

    #region IAudio implementation

    public Action OnFinishedPlaying { get; set; }

    public Action OnStartPlaying { get; set; }

    public Action OnPausePlaying { get; set; }

    #endregion

    public void Pause() {
      this.OnPausePlaying?.Invoke();
      _mediaPlayer.Pause();
    }

    public void Play(string pathToAudioFile, bool autoStart = true) {
      if (string.IsNullOrWhiteSpace(pathToAudioFile) && _mediaPlayer != null) {
        _mediaPlayer.Completion -= _mediaPlayer_Completion;
        _mediaPlayer.Stop();
      }


      global::Android.Content.Res.AssetFileDescriptor afd = null;

      try {
        afd = CrossCurrentActivity.Current.AppContext.Assets.OpenFd(pathToAudioFile);
      } catch {
        // If the path cannot be opened as an asset, the player is left as it was and no callback
        // is raised.
        return;
      }

      if (afd != null) {
        if (_mediaPlayer == null) {
          _mediaPlayer = new MediaPlayer();
          _mediaPlayer.Prepared += (sender, args) => {
            _mediaPlayer.Start();
            // Removing the handler before adding it keeps a single Completion subscription,
            // however often Prepared fires.
            _mediaPlayer.Completion -= _mediaPlayer_Completion;
            _mediaPlayer.Completion += _mediaPlayer_Completion;
          };
        }

        _mediaPlayer.Reset();
        _mediaPlayer.SetVolume(1.0f, 1.0f);
        _mediaPlayer.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
        // OnStartPlaying fires before Prepare, even when autoStart is false.
        this.OnStartPlaying?.Invoke();
        _mediaPlayer.Prepare();
        if (autoStart) {
          _mediaPlayer.Start();
        }
      }
    }

    private void _mediaPlayer_Completion(object sender, EventArgs e) {
      this.OnFinishedPlaying?.Invoke();
    }

    public void Play() {
      _mediaPlayer.Start();
    }
  }
}
