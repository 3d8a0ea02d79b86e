// Stands in for the Android device's audio player (WelvaDex.Droid AudioPlayer): "plays" a sound file for its duration, with the callbacks.
using System;
using System.IO;
using System.Threading;
using WelvaDex.Core.Audio;
using WelvaDex.Stubs.Android.Platform;

namespace WelvaDex.Stubs.Android.Devices
{
    public class AudioPlayer : IAudioPlayer
    {
        private Timer finish;
        private string path;
        private TimeSpan remaining;
        private DateTime startedAt;

        public Action OnFinishedPlaying { get; set; }

        public Action OnStartPlaying { get; set; }

        public Action OnPausePlaying { get; set; }

        /// <summary>
        /// A blank path stops playback; a missing file is ignored and no callback fires, as with a
        /// missing asset on Android.
        /// </summary>
        public void Play(string pathToAudioFile, bool autoStart = true)
        {
            if (string.IsNullOrWhiteSpace(pathToAudioFile))
            {
                Stop();
                return;
            }

            if (!File.Exists(pathToAudioFile))
                return;

            Stop();
            path = pathToAudioFile;
            remaining = Wave.Duration(pathToAudioFile);
            OnStartPlaying?.Invoke();
            if (autoStart)
                Play();
        }

        public void Play()
        {
            if (path == null)
                return;

            Console.WriteLine($"[audio] playing {Path.GetFileName(path)} ({remaining.TotalSeconds:0.0} s)");
            startedAt = DateTime.UtcNow;
            finish?.Dispose();
            finish = new Timer(_ => MainThread.Post(() =>
            {
                Stop();
                OnFinishedPlaying?.Invoke();
            }), null, remaining, Timeout.InfiniteTimeSpan);
        }

        public void Pause()
        {
            OnPausePlaying?.Invoke();
            if (finish == null)
                return;

            finish.Dispose();
            finish = null;
            remaining -= DateTime.UtcNow - startedAt;
            Console.WriteLine("[audio] paused");
        }

        private void Stop()
        {
            finish?.Dispose();
            finish = null;
        }
    }
}
