/*
 * Body of a forum post created for user feedback. Only the API credentials, Title, Category and
 * the computed Raw are serialized. Raw is rebuilt from Message, Anonymous, the session user and
 * device details each time it is read, including during serialization.
 */
using Newtonsoft.Json;
using System;

namespace WelvaDex.Data.Api.Services
{
    public class DiscoursePostRequest
    {
        public string API_Key { get; set; } = "YOUR_FORUM_API_KEY";
        public string API_User { get; set; } = "system";

        public string Title { get; set; }
        public int Category { get; set; } = 5;

        /// <summary>
        /// Excluded from JSON; Message and Anonymous only feed Raw.
        /// </summary>
        [JsonIgnore]
        public string Message { get; set; }
        [JsonIgnore]
        public bool Anonymous { get; set; }

        /// <summary>
        /// Produces a Markdown body: the message as a block quote, then either the user's email
        /// ("Unknown" when there is no session user) or a bold anonymous marker, then the app
        /// version and phone details. Lines end with "\r\n", except the "Phone details" header,
        /// which uses Environment.NewLine.
        /// </summary>
        public string Raw
        {
            get
            {
                var deviceInfo = Core.Utils.Device.DeviceInfosFactory.Get();

                System.Text.StringBuilder rawBuilder = new System.Text.StringBuilder($">{Message}\r\n\r\n");
                if (!Anonymous)
                    rawBuilder.Append($"Upper mail : **{(Core.Application.Current.Session.User?.Email ?? "Unknown")}**\r\n");
                else
                    rawBuilder.Append($"**Anonymous feedback**\r\n");

                rawBuilder.Append($"WelvaDex app version : **{Core.Application.Current.AppVersion}**\r\n");
                rawBuilder.Append($"Phone details: {Environment.NewLine}" +
                    $"\t- Manufacturer : **{deviceInfo.GetManufacturer()}**\r\n" +
                    $"\t- OS : **{deviceInfo.GetSystemName()}**\r\n" +
                    $"\t- OS version : **{deviceInfo.GetSystemVersion()}**\r\n" +
                    $"\t- Phone type : **{deviceInfo.GetModel()}**");

                return rawBuilder.ToString();
            }
        }
    }
}
