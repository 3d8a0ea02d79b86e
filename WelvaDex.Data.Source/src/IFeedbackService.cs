/*
 * Sends a titled feedback message, optionally flagged as anonymous.
 */
using System.Threading.Tasks;

namespace WelvaDex.Data.Source
{
    public interface IFeedbackService : ISource
    {
        Task SendFeedback(string title, string message, bool anonymous);
    }
}
