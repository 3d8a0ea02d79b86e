/*
 * One candidate transcription: its confidence plus lexical, ITN, masked ITN and display text
 * forms.
 */
namespace WelvaDex.Core.Transcription.Responses
{
    public class SpeechPhraseAlternativeResponse
    {
        public decimal Confidence { get; set; }
        public string Lexical { get; set; }
        public string ITN { get; set; }
        public string MaskedITN { get; set; }
        public string Display { get; set; }
    }
}
