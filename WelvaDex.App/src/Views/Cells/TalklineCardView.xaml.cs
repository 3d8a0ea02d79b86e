/*
 * A list cell that shows a proposition card and reacts to its view model: it re-lays out the card
 * when the phrase's measure changes, nudges the card sideways when capturing turns on, and resizes
 * the cell shortly after completion. The handler is attached in AfterInitialize and detached in
 * the finalizer.
 */
using WelvaDex.Core.UI.Controls;
using WelvaDex.App.ViewModels.Talkline;
using WelvaDex.Core.Utils.Device;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalklineCardView : BaseViewCell<PropositionViewModel>
	{
        public TalklineCardView ()
		{
			InitializeComponent ();

            phrase.MeasureInvalidated += Phrase_MeasureInvalidated;
        }

        ~TalklineCardView()
        {
            // With no view model there is nothing to detach.
            if (ViewModel == null)
                return;

            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        protected override void AfterInitialize()
        {
            if (ViewModel == null)
                return;

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void Phrase_MeasureInvalidated(object sender, EventArgs e)
        {
            card.ForceLayout();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to true animates; Capturing turning false does nothing.
            if (e.PropertyName == nameof(PropositionViewModel.Capturing) && ViewModel.Capturing)
            {
                ThreadManagerFactory.ExecuteOnMainThread(async () => 
                {
                    // Shifts the card 25 units left over 125 ms, then back to its origin over 100
                    // ms, a 225 ms shake.
                    await card.TranslateTo(-25, 0, 125, Easing.BounceOut);
                    await card.TranslateTo(0, 0, 100, Easing.BounceIn);
                });
            }

            if (e.PropertyName == nameof(PropositionViewModel.Completed) && ViewModel.Completed)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The cell size is recalculated only after a 150 ms pause.
                    await Task.Delay(150);
                    ForceUpdateSize();
                });
            }
        }
    }
}
