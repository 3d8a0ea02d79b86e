/*
 * Gesture recognizer type implementing IGestureRecognizer and INotifyPropertyChanged; its only
 * member is the PropertyChanged event.
 */
using System.ComponentModel;

using Xamarin.Forms;

namespace WelvaDex.Core.UI.TouchEvents
{
    public class LongTapGestureRecognizer : IGestureRecognizer, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
