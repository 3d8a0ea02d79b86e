/*
 * Contract for capturing a screenshot and returning it as a byte array.
 */
namespace WelvaDex.Core.UI
{
    public interface ISnapshot
    {
        byte[] TakeScreenshot();
    }
}
