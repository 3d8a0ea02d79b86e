/*
 * Synthesizes a spoken phrase, feeds it to the device program as microphone audio, and checks that
 * the recognized text was posted in a new topic and the conference then left.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace WelvaDex.Tests.Jobs
{
    public class TalklineJobsTests
    {
        [Fact]
        public void SpeechHeardInTheTopicsConferenceIsCapturedAsAMessage()
        {
            var wav = Path.Combine(Path.GetTempPath(), "welvadex-talk");
            // espeak-ng writes the phrase as WAV; sox resamples it to 16000 Hz for --audio.
            Process.Start("espeak-ng", new[] { "-w", wav + "-22k.wav", "hello world, this is a test of the talkline" }).WaitForExit();
            Process.Start("sox", new[] { wav + "-22k.wav", "-r", "16000", wav + ".wav" }).WaitForExit();

            var shown = new Phone().Run(Phone.Walkthrough
                + "tap \"Google\"\ntalk@example.org\nwait \"GROUP_KIND_FAMILY\"\ntap \"GROUP_KIND_FAMILY\"\ntype 1 Home\ntap \"NEXT\"\ntype 1 Talk\ntap \"CREATE\"\n"
                + "wait \"TOPIC_INVITE_HEADER\"\ntap \"CLOSE\"\nwait \"TOPIC_MEMBERS\"\ntap \"CLOSE\"\nwait \"(icon Mic)\"\ntap \"(icon Mic)\"\nwait \"Capture\"\ntap \"Alternatives\"\nwait \"CAPTURE_ALTERNATIVES\"\ntap \"Grid:\"\ntap \"(icon Mic)\"", "--audio", wav + ".wav");

            // The recognized text comes from the server's output, then is matched on the device
            // and in the posted message.
            var said = Regex.Match(Env.Printed, "\\[speech\\] \\w+: Success \"(.+)\"").Groups[1].Value;
            Assert.NotEqual("", said);
            Assert.Contains($"[tap] Grid: {said} ", shown);
            Assert.Matches($@"\[api\] talk@example\.org in topic #\d+: {Regex.Escape(said)}\r?\n", Env.Printed);
            Assert.Contains("{\"MicrophoneIsActive\":true}", Env.Printed);
            Assert.Contains("> tap \"(icon Mic)\"\n[sip] left the room", shown);
        }
    }
}
