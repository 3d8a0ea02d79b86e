/*
 * Run modes for the application; development is 0, preprod is 1, and production is set explicitly
 * to 3.
 */
namespace WelvaDex.Core
{
    public enum ApplicationMode
    {
        development,
        preprod,
        production = 3
    }
}
