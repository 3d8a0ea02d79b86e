/*
 * Uploads a chosen image as the picture of the session's current topic, not of an id passed in.
 * SendFile sends the file with its image rotated for external storage. It writes each progress
 * value to Progression and passes the final bool to the onComplete callback given at construction.
 */
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.Core;
using WelvaDex.Core.Translate;
using WelvaDex.Data.Models;
using Plugin.Media.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Topic
{
    public class TopicSelectorPopupViewModel : WelvaDex.App.ViewModels.Popups.ImageSelectorPopupViewModel
    {
        public TopicSelectorPopupViewModel(Action<bool> onComplete) : base(onComplete)
        {
        }

        public override string Title => "ATTACHMENT_SOURCE".InternationalizeString(Area.user);

        protected override async Task SendFile(MediaFile file)
        {
            await WelvaDex.App.Services.Factory.Instantiate<WelvaDex.App.Services.Interfaces.ITopicService>().PutImage(
                Core.Application.Current.Session.Topic.Id, file.GetStreamWithImageRotatedForExternalStorage(), file.Path, (p) =>
                {
                    Progression = p;
                }, (b) =>
                {
                    OnComplete?.Invoke(b);
                });
        }
    }
}
