// Stands in for the Android device's audio decoding: reads PCM WAV files (RIFF) for the audio player and the SIP stand-in.
using System;
using System.IO;
using System.Text;

namespace WelvaDex.Stubs.Android.Devices
{
    public static class Wave
    {
        /// <summary>
        /// The length of a WAV file's sound; zero for a file that is no PCM WAV.
        /// </summary>
        public static TimeSpan Duration(string path)
        {
            try
            {
                var (channels, rate, bits, data) = Read(path);
                return TimeSpan.FromSeconds((double)data.Length / (channels * rate * bits / 8));
            }
            catch (Exception)
            {
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// The sound of a 16-bit PCM WAV file as 16 kHz mono 16-bit PCM, the conference audio
        /// format: channels are mixed and the rate converted by nearest sample.
        /// </summary>
        public static byte[] ReadPcm16kMono(string path)
        {
            var (channels, rate, bits, data) = Read(path);
            if (bits != 16)
                throw new InvalidDataException($"{path}: {bits}-bit samples; 16-bit PCM is needed");

            int frames = data.Length / (2 * channels);
            int outFrames = (int)((long)frames * 16000 / rate);
            var output = new byte[outFrames * 2];
            for (int i = 0; i < outFrames; i++)
            {
                int frame = (int)((long)i * rate / 16000);
                int sum = 0;
                for (int c = 0; c < channels; c++)
                    sum += BitConverter.ToInt16(data, (frame * channels + c) * 2);
                BitConverter.GetBytes((short)(sum / channels)).CopyTo(output, i * 2);
            }

            return output;
        }

        private static (int channels, int rate, int bits, byte[] data) Read(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    throw new InvalidDataException($"{path} is no WAV file");
                reader.ReadInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                    throw new InvalidDataException($"{path} is no WAV file");

                int channels = 0, rate = 0, bits = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    var size = reader.ReadInt32();
                    var next = reader.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        if (reader.ReadInt16() != 1)
                            throw new InvalidDataException($"{path} is not PCM");
                        channels = reader.ReadInt16();
                        rate = reader.ReadInt32();
                        reader.ReadInt32();
                        reader.ReadInt16();
                        bits = reader.ReadInt16();
                    }
                    else if (id == "data")
                    {
                        if (channels == 0)
                            throw new InvalidDataException($"{path}: no format before the data");
                        return (channels, rate, bits, reader.ReadBytes(Math.Min(size, (int)(reader.BaseStream.Length - reader.BaseStream.Position))));
                    }

                    reader.BaseStream.Position = next;
                }

                throw new InvalidDataException($"{path} holds no sound");
            }
        }
    }
}
