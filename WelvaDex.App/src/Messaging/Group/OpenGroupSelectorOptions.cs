namespace WelvaDex.App.Messaging.Group
{
    /// <summary>
    /// How the group selector page opens.
    /// </summary>
    public class OpenGroupSelectorOptions
    {
        public bool CanGoBack { get; set; }
        public bool OpenTopicDetailsAfterChangeGroup { get; set; } = true;
        public bool ShowAddDialogOnStartup { get; set; }
    }
}
