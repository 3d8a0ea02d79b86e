/*
 * Captures mono 16-bit PCM from the microphone and hands it out in fixed-size byte chunks through
 * the Broadcast event. Start begins recording and a background loop of reads that repeats while
 * the recorder is still recording. Stop ends recording and drops the recorder, which ends that
 * loop after its current read.
 */
using Android.App;
using Android.Media;
using WelvaDex.Core.Audio;
using WelvaDex.Core.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.Droid.Audio {
  public class AudioStream : IStream {
    private AudioRecord _audioSource;
    private readonly int bufferSize;

    public AudioStream(int sampleRate, int bufferSize) {
      this.bufferSize = bufferSize;
      this._audioSource = new AudioRecord(
         AudioSource.Mic,
         sampleRate,
         ChannelIn.Mono,
         Encoding.Pcm16bit, this.bufferSize);
    }

    /// <summary>
    /// With these defaults, a chunk of 8192 bytes holds 4096 samples, which is about 256 ms of
    /// audio at 16000 Hz.
    /// </summary>
    public AudioStream() : this(16000, 8192) {}

    #region IStream implementation

    public bool Active => _audioSource != null && _audioSource.RecordingState == RecordState.Recording;
    /// <summary>
    /// A value of -1 means no recorder exists, as after Stop.
    /// </summary>
    public int SampleRate => _audioSource?.SampleRate ?? -1;
    public int ChannelCount => _audioSource?.ChannelCount ?? -1;
    public int BitsPerSample => 16;
    
    #endregion

    public event EventHandler<BroadcastEventArgs> Broadcast;
    public event EventHandler<StateEventArgs> StateChanged;
    public event EventHandler<Core.Audio.ErrorEventArgs> Error;
    public event EventHandler<EventArgs> StartStream;
    public event EventHandler<EventArgs> StopStream;

    public bool Start() {
      try {
        _audioSource.StartRecording();

        Task.Factory.StartNew(async () => {
          do {
            await Record();

          } while (Active);
        });

        return true;
      } catch {
        return false;
      }
    }

    private async Task Record() {
      var buffer = new byte[bufferSize];
      // Each read gets a new buffer, so a listener can keep the array it receives.
      var read = await _audioSource.ReadAsync(buffer, 0, bufferSize);
      Broadcast?.Invoke(this, new BroadcastEventArgs(buffer));
    }

    public void Stop(bool immediate = false) {
      if(_audioSource == null) return;
      _audioSource.Stop();
      _audioSource = null;
    }
  }
}
