/*
 * Holds one recognized phrase alternative and its weight, both set once in the constructor.
 */
namespace WelvaDex.Core.Transcription.Models
{
    public class PhraseAlternative
    {
        public decimal Weight { get; private set; }
        public string Phrase { get; private set; }

        public PhraseAlternative(decimal weight, string phrase)
        {
            Weight = weight;
            Phrase = phrase;
        }
    }
}
