using WelvaDex.App.ViewModels.Timeline;
using Xamarin.Forms;

namespace WelvaDex.App.Views.Timeline
{
	/// <summary>
	/// Timeline template selector.
	/// </summary>
	public class TimelineTemplateSelector : DataTemplateSelector
	{
		/// <summary>
		/// Gets or sets the message template.
		/// </summary>
		/// <value>The message template.</value>
		public DataTemplate MessageTemplate { get; set;}

		/// <summary>
		/// Gets or sets the media template.
		/// </summary>
		/// <value>The media template.</value>
		public DataTemplate MediaTemplate { get; set; }

		/// <summary>
		/// Gets or sets the group header template.
		/// </summary>
		/// <value>The group header template.</value>
		public DataTemplate GroupHeaderTemplate { get; set; }

		/// <summary>
		/// Gets or sets the log template.
		/// </summary>
		/// <value>The log template.</value>
		public DataTemplate LogTemplate { get; set; }

		/// <summary>
		/// Gets or sets the Next page template.
		/// </summary>
		/// <value>The next page template.</value>
		public DataTemplate NextPageTemplate { get; set; }

		/// <summary>
		/// Gets the template for the item.
		/// </summary>
		/// <returns>The template.</returns>
		/// <param name="item">Item.</param>
		/// <param name="container">Container.</param>
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Exact type comparison, so subclasses of these view models are not matched and fall
			// through to LogTemplate.
			if (item.GetType() == typeof(MessageViewModel))
			{
				// Image messages get the media template; every other message uses the text
				// template.
				if ((item as MessageViewModel).IsMediaImage)
				{
					return MediaTemplate;
				}
				else
				{
					return MessageTemplate;
				}
			}
			if (item.GetType() == typeof(GroupHeaderViewModel))
			{
				return GroupHeaderTemplate;
			}
			// Every unrecognised item, including any new entry type, is shown with LogTemplate. A
			// null item throws at the first GetType call.
			if (item.GetType() == typeof(NextPageTimelineEntryViewModel))
			{
				return NextPageTemplate;
			}
			else
				return LogTemplate;
		}

	}
}
