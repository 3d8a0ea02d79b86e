/*
 * Abstract timed metric: subclasses fix the Name, while Start and End bound the measured interval.
 */
using System;
using Newtonsoft.Json;

namespace WelvaDex.Core.Transcription.Messages.Payloads
{
    public abstract class TelemetryMetricObject
    {
        public abstract string Name { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
