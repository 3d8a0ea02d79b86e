/*
 * Holds a list of selectable uppers and filters it by the Search text, keeping the first list
 * assigned through Uppers in savedUppers as the unfiltered source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;


namespace WelvaDex.App.ViewModels.Invitations
{
	public class UpperListViewModel : ViewModelBase
	{
		private string search;
		public string Search
		{
			get => search;
			set => SetProperty(ref search, value, () =>
			{
				// Blank search text restores the full saved list and hides the clear action.
				if (string.IsNullOrWhiteSpace(search))
				{
					CanClearSearch = false;
					Uppers = savedUppers;
				}
				else
				{
					CanClearSearch = true;
					// Case-insensitive substring match on DisplayName, so the search "an" keeps
					// "Daniel". The result is a deferred query over savedUppers.
					Uppers = savedUppers.Where(x => x.DisplayName.ToLower().Contains(value.ToLower()));
				}
			});
		}

		private bool canClearSearch;
		public bool CanClearSearch
		{
			get => canClearSearch;
			set => SetProperty(ref canClearSearch, value);
		}

		private ICommand cleanSearchCommand;
		public ICommand CleanSearchCommand => cleanSearchCommand ?? (cleanSearchCommand = new Command(() =>
		{
			Search = string.Empty;
		}));

		private bool duringGroupCreation;
		public bool DuringGroupCreation
		{
			get => duringGroupCreation;
			set => SetProperty(ref duringGroupCreation, value);
		}

		private IEnumerable<SelectableUserViewModel> savedUppers;

		private IEnumerable<SelectableUserViewModel> uppers;
		public IEnumerable<SelectableUserViewModel> Uppers
		{
			get => uppers;
			set => SetProperty(ref uppers, value, () =>
			{
				// Only the first list set through this property becomes the source. The
				// constructor writes the field directly, so its empty list is never saved, and
				// filtered lists set later do not replace the source.
				if(savedUppers == null)
				{
					savedUppers = value;
				}
			});
		}

		public UpperListViewModel()
		{
			uppers = new List<SelectableUserViewModel>();
		}
	}
}
