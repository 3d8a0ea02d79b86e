namespace WelvaDex.App.ViewModels.Group
{
    /// <summary>
    /// Group creation step view model.
    /// </summary>
    public class GroupCreationStepViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupCreationStepViewModelBase"/> class.
        /// </summary>
        public GroupCreationStepViewModelBase()
        {
        }
    }
}
