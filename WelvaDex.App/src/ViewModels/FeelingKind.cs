/*
 * Lists feeling kinds, with none as the default zero value.
 */
namespace WelvaDex.App.ViewModels
{
    public enum FeelingKind
    {
        none,
        rage,
        confused,
        smile,
        hearts
    }
}
