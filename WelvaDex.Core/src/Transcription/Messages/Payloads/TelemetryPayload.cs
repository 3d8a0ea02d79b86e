/*
 * Defines telemetry metric kinds and the telemetry body, which carries received-message data and a
 * list of metrics.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Core.Transcription.Models;
using Newtonsoft.Json;
using static WelvaDex.Core.Transcription.Messages.Headers;

namespace WelvaDex.Core.Transcription.Messages.Payloads
{
    public class ConnectionTelemetryMetric : TelemetryMetricObject
    {
        public string Id { get; set; }

        public override string Name
        {
            get { return "Connection"; }
            // The setter creates a finished task and discards it, so assigning Name has no effect
            // and the getter always returns the fixed text.
            set { Task.FromResult(false); }
        }
    }

    public class ListeningTriggerTelemetryMetric : TelemetryMetricObject
    {
        public override string Name
        {
            get { return "ListeningTrigger"; }
            set { Task.FromResult(false); }
        }
    }

    public class MicrophoneTelemetryMetric : TelemetryMetricObject
    {
        public override string Name
        {
            get { return "Microphone"; }
            set { Task.FromResult(false); }
        }
    }

    public class TelemetryPayload : PayloadBase
    {
        /// <summary>
        /// Routes the body to the telemetry path; the base marks Path as JsonIgnore, so it is not
        /// serialized.
        /// </summary>
        public override PathKind Path => PathKind.Telemetry;
        public TelemetryData ReceivedMessages { get; set; }
        public IEnumerable<TelemetryMetricObject> Metrics { get; set; }
    }
}
