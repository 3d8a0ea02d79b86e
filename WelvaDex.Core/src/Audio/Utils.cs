using System.IO;

namespace WelvaDex.Core.Audio
{
    /// <summary>
    /// Wraps raw PCM bytes in a 44-byte RIFF/WAVE header.
    /// </summary>
    public sealed class Utils
    {
        /// <summary>
        /// https://stackoverflow.com/a/1544446
        /// Add a header for the audio stream to set it as a valid
        /// wav file for speech recognition.
        /// </summary>
        /// <param name="bytes">The audio that will be send for recognition</param>
        /// <param name="channelCount">Number of audio channel</param>
        /// <param name="sampleRate">Sample rate of audio (ex: 16000, 44100)</param>
        /// <returns>The audio stream with a wav header</returns>
        public static byte[] SetHeaders(byte[] bytes, int channelCount, int sampleRate)
        {
            using (var mStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(mStream))
                {
                    // RIFF header
                    writer.Seek(44, SeekOrigin.Begin);
                    writer.Write(bytes);

                    writer.Seek(0, SeekOrigin.Begin);
                    string riffHeader = "RIFF";
                    // BinaryWriter writes ASCII characters as one byte each, so each tag takes 4
                    // bytes.
                    for (int i = 0; i < riffHeader.Length; i++)
                        writer.Write(riffHeader[i]);

                    // RIFF chunk size is the payload plus 36 header bytes; 32000 bytes of audio
                    // gives 32036.
                    writer.Write(bytes.Length + 36);
                    string wav = "WAVEfmt ";
                    for (int i = 0; i < wav.Length; i++)
                        writer.Write(wav[i]);
                    writer.Write(16); // 16 bytes format
                    writer.Write((short)1); // wFormatTag
                    writer.Write((short)channelCount); // channels
                    writer.Write(sampleRate); // sample rate
                    // Byte rate assumes 2 bytes per frame, which is only correct for mono 16-bit
                    // audio: 16000 Hz gives 32000 bytes per second.
                    writer.Write(sampleRate * 2); // for buffer estimation
                    // The block size and bits per sample are fixed, so channelCount greater than 1
                    // gives a header that does not match the data.
                    writer.Write((short)2); // block size
                    writer.Write((short)16); // bits per sample
                    string data = "data";
                    for (int i = 0; i < data.Length; i++)
                        writer.Write(data[i]);

                    writer.Write(bytes.Length);

                    writer.Flush();
                    return mStream.ToArray();
                }
            }
        }
    }
}
