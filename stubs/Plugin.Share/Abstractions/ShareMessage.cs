// Stand-in for package Plugin.Share: what is shared.
namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Text { get; set; }
    }
}
