/*
 * Attaches a readable description to event kinds and reads it back. GetDescription looks for this
 * attribute on an ApplicationInsightsEvents value through GetAttribute. If none is found, it falls
 * back to the value's ToString.
 */
using System;
using WelvaDex.Core.Utils;

namespace WelvaDex.Core.Insights
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    public sealed class ApplicationInsightEventDescriptionAttribute : System.Attribute
    {
        public string Description { get; private set; }

        public ApplicationInsightEventDescriptionAttribute(string description)
        {
            Description = description;
        }

        public static string GetDescription(ApplicationInsightsEvents eventKind)
        {
            var att = eventKind.GetAttribute<ApplicationInsightEventDescriptionAttribute>();
            return att?.Description ?? eventKind.ToString();
        }
    }
}
