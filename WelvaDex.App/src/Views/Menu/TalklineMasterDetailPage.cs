/*
 * Right-hand master-detail page for the talkline pane, split on portrait, whose pane opens and
 * closes on the "talkline.open" and "talkline.close" messages.
 */
using System;
using Xamarin.Forms;
using WelvaDex.Core.UI.Controls;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;

namespace WelvaDex.App.Views.Menu
{
    public class TalklineMasterDetailPage : RightMasterDetailPage
    {
        internal TalklineMasterDetailPage()
        {
            this.MasterBehavior = MasterBehavior.SplitOnPortrait;

            // IsPresented is changed on the main thread.
            MessagingServiceFactory.Current.Subscribe("talkline.close", svc => { ThreadManagerFactory.ExecuteOnMainThread(() => { this.IsPresented = false; }); });
            MessagingServiceFactory.Current.Subscribe("talkline.open", svc => { ThreadManagerFactory.ExecuteOnMainThread(() => { this.IsPresented = true; }); });
        }
    }
}
