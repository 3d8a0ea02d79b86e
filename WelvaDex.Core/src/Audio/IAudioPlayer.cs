/*
 * Contract for audio playback: load a file and optionally start it, resume, pause, and signal
 * through assignable callbacks.
 */
using System;

namespace WelvaDex.Core.Audio
{
    public interface IAudioPlayer
    {
        void Play(string pathToAudioFile, bool autoStart = true);
        void Play();
        void Pause();
        Action OnFinishedPlaying { get; set; }
        Action OnStartPlaying { get; set; }
        Action OnPausePlaying { get; set; }
    }
}
