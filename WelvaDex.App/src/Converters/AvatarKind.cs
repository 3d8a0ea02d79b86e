/*
 * Two avatar kinds; normal is first, so it is the enum's default value of zero.
 */
namespace WelvaDex.App.Converters
{
    public enum AvatarKind { normal, thumbnail };
}
