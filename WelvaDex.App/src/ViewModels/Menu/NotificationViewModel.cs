/*
 * Wraps one notification for binding and offers commands to read it, delete it and open it.
 * FromModel copies the model's fields and keeps its serialized payload, which readAction and
 * clickAction each parse for the ids and the action to run. Reading tells the remote service,
 * marks the item read on the main thread and broadcasts a message. The listener for that message
 * updates the cache and reloads the list.
 */
using System;
using WelvaDex.App.Caching.Objects;
using Xamarin.Forms;
using WelvaDex.Core;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.UI;
using System.Threading.Tasks;
using WelvaDex.Core.Utils.Device;
using WelvaDex.App.Messaging.Notifications;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Notifications;
using WelvaDex.Core.Utils.Notifications.Data;
using System.Windows.Input;

namespace WelvaDex.App.ViewModels.Menu
{
    public class NotificationViewModel : ViewModelBase
    {
        /// <summary>
        /// Embedded resource name of the default icon. The constructor loads it from the assembly
        /// that defines ISnapshot, so the image must be embedded there.
        /// </summary>
        const string BASE_NOTIFICATION = @"WelvaDex.Core.UI.Assets.Icons.notif.png";

        #region Properties

        internal long Id {get;set;}

        /// <summary>
        /// Serialized payload kept exactly as received from the model. It is parsed again on every
        /// read and every click.
        /// </summary>
        string data;

        string _title;
        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                SetProperty(ref _title, value);
            }
        }

        string _content;
        public string Content
        {
            get
            {
                return this._content;
            }
            set
            {
                SetProperty(ref _content, value);
            }
        }

        DateTime _date;
        public DateTime Date
        {
            get
            {
                return this._date;
            }
            set
            {
                SetProperty(ref _date, value);
            }
        }

        bool _read;
        public bool Read
        {
            get
            {
                return this._read;
            }
            set
            {
                SetProperty(ref _read, value);
            }
        }

        ImageSource _icon;
        public ImageSource Icon
        {
            get
            {
                return this._icon;
            }
            set
            {
                SetProperty(ref _icon, value);
            }
        }

        bool clearing;
        ICommand clearCommand;
        /// <summary>
        /// Each command's can-execute check reads a flag that its action sets on entry and clears
        /// in a finally block, so the flag is reset even when the service call throws.
        /// </summary>
        public ICommand ClearCommand => ReturnCommand(ref clearCommand, async () => await clearAction(), () => !this.clearing);

        bool reading;
        ICommand readCommand;
        public ICommand ReadCommand => ReturnCommand(ref readCommand, async () => await readAction(), () => !this.reading);

        bool clicking;
        ICommand cmd;
        public ICommand ClickCommand => ReturnCommand(ref cmd, async () => await clickAction(), () => !this.clicking);

        #endregion

        public NotificationViewModel()
        {
            // SetDefaultIcon
            this.Icon = ImageSource.FromResource(BASE_NOTIFICATION, typeof(ISnapshot).Assembly);
        }

        /// <summary>
        /// Title and Icon are not taken from the model, so Icon keeps the default set by the
        /// constructor.
        /// </summary>
        public static NotificationViewModel FromModel(Data.Models.Notification notification)
        {
            return new NotificationViewModel()
            {
                Id = notification.Id,
                Date = notification.CreationDate,
                Content = notification.Message,
                Read = notification.Read,
                data = notification.Data,
            };
        }

        private async Task readAction()
        {
            // The payload is parsed before the remote call, so a payload that fails to parse
            // throws before the server is contacted. The finally block still clears the flag.
            this.reading = true;
            try
            {
                // Parse the notification data
                TalsaVexData data = TalsaVexData.FromSerializedValue(this.data);

                // Set read at remote side
                await Services.Factory.Instantiate<INotificationService>().SetNotificationReadAsync(Id);
                // Read is a bound property, so it is changed on the main thread. The message
                // carries the ids from the parsed payload rather than Id. Its
                // NotificationsViewModel listener marks the cache entry read and triggers a forced
                // list reload.
                ThreadManagerFactory.ExecuteOnMainThread(() =>
                {
                    // Read this item
                    Read = true;
                    // Send notification for itmes count to listeners
                    MessagingServiceFactory.Current.SendMessage(
                        "notification.setReadAndSaveCache",
                        new NotificationReadArgs()
                        {
                            NotificationId = data.NotificationId, 
                            TopicId = data.TopicId, 
                            GroupId = data.GroupId,
                        });
                });
            }
            finally
            {
                this.reading = false;
            }
        }

        private async Task clearAction()
        {
            this.clearing = true;

            try
            {
                // Only the remote record is deleted. The item stays in the bound collection until
                // the list is reloaded.
                await Services.Factory.Instantiate<INotificationService>().DeleteNotificationAsync(Id);
            }
            finally
            {
                this.clearing = false;
            }
        }

        private async Task clickAction()
        {
            this.clicking = true;

            // Both the reading and clicking flags are set while the nested readAction runs. An
            // item that is already read skips the remote read and goes straight to the action.
            try
            {
                // Read the current notification
                if (!Read) await readAction();

                // Navigate to data 
                TalsaVexData eupdata = TalsaVexData.FromSerializedValue(this.data);
                // The service decides what opening the parsed payload does.
                await Services.Factory.Instantiate<INotificationService>().ExecuteActionAsync(eupdata);
            }
            finally
            {
                this.clicking = false;
            }
        }
    }
}
