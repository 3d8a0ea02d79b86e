/*
 * Uploads a picked media file to the current session topic's timeline and reports the created
 * message id to the caller. SendFile overrides the base selector's send step. It passes the file's
 * rotated stream to the timeline service and streams upload progress into Progression. On a
 * successful upload it logs an insights event, and the constructor-supplied callback then receives
 * the new message's id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ServiceFactory = WelvaDex.App.Services.Factory;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Insights;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Application = Xamarin.Forms.Application;

namespace WelvaDex.App.ViewModels.Timeline
{
    public class AttachmentSelectorPopupViewModel : ImageSelectorPopupViewModel
    {
        /// <summary>
        /// Set once by the constructor and invoked only after a message is returned; a null
        /// callback is tolerated through the null-conditional call.
        /// </summary>
        private readonly Action<long> afterPostAttachment;
        public AttachmentSelectorPopupViewModel(Action<long> onComplete) : base(null)
        {
            this.afterPostAttachment = onComplete;
        }


        public override string Title => "ATTACHMENT_SOURCE".InternationalizeString(Area.timeline);

        protected override async Task SendFile(MediaFile file)
        {   
            // The two lambdas run during the upload: the first mirrors progress into Progression,
            // the second receives the success flag.
            var message = await ServiceFactory.Instantiate<ITimelineService>().PostFile(Core.Application.Current.Session.Topic.Id, file.GetStreamWithImageRotatedForExternalStorage(), file.Path, progression => this.Progression = progression, success =>
            {   
                if(success == false)
                    return;

                // Only reached on success; a failed upload logs no event.
                var attachmentsInsights = ApplicationInsightsEvents.postAttachment;  

                // A missing session group or topic is recorded as "Unknown" instead of throwing.
                var insightsData = new Dictionary<string, string>()  { {"groupId", Core.Application.Current.Session.Group?.Id.ToString() ?? "Unknown"}, {"topicId", Core.Application.Current.Session.Topic?.Id.ToString() ?? "Unknown"} };


                this.InsightsEvents(attachmentsInsights, insightsData);

            });

            // A null result skips the callback, so the caller learns of a message only when the
            // service actually returned one.
            if(message != null)
                this.afterPostAttachment?.Invoke(message.Id);


        }

    }
}
