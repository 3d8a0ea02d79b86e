/*
 * Carries a version string and a speech API token.
 */
using System;

namespace WelvaDex.Data.Models
{
    public class ConfigurationInfos
    {
        public string Version { get; set; }
        public string BingSpeechAPIToken { get; set; }
    }
}
