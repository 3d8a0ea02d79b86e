/*
 * Tracks one recognition turn: its connection and request ids, the timestamps of received service
 * messages, and timing metrics, and sends them together as one telemetry message. CreateSession
 * records a connection metric from the requested and effective connection dates; later calls add
 * listening-trigger and microphone metrics, and TreatMetrics copies each message's timestamp into
 * TelemetryData by path. SendTelemetry posts everything over an open websocket and then drops the
 * connection metric, so later sends from the same session leave it out.
 */
using WelvaDex.Core.Transcription.Messages;
using static WelvaDex.Core.Transcription.Messages.Headers;
using WelvaDex.Core.Transcription.Messages.Payloads;
using WelvaDex.Core.Transcription.Models;
using WelvaDex.Core.Websocket;
using System;
using System.Collections.Generic;

namespace WelvaDex.Core.Transcription
{
    public class TranscriptionSession
    {
        DateTime startDate;
        public string ConnectionId { get; private set; }
        public string RequestId { get; private set; }
        public TelemetryData Telemetry { get; private set; }
        public List<TelemetryMetricObject> Metrics { get; private set; }

        public static TranscriptionSession CreateSession(ISpeechServiceMetadataProvider metadataProvider, string requestId, DateTime requestedStartDate, DateTime effectiveStartDate)
        {
            // startDate begins as the effective connection date, so SetEndMicrophoneMetric without
            // a prior SetStartMicrophoneMetric measures from connection time.
            var instance = new TranscriptionSession(metadataProvider.ConnectionId, requestId) { startDate = effectiveStartDate };
            instance.InitConnectionMetrics(requestedStartDate, effectiveStartDate);

            return instance;
        }

        public void RenewRequestId()
        {
            // The new id is a GUID with its dashes stripped, leaving 32 hex characters.
            RequestId = Guid.NewGuid().ToString().Replace("-", "");
        }

        private TranscriptionSession(string connectionId, string requestId)
        {
            ConnectionId = connectionId;
            RequestId = requestId;
            Telemetry = new TelemetryData();
            Metrics = new List<TelemetryMetricObject>();
        }

        void InitConnectionMetrics(DateTime start, DateTime end)
        {
            Metrics.Add(new ConnectionTelemetryMetric()
            {
                Id = ConnectionId,
                Start = start,
                End = end
            });
        }

        public void AddListeninTriggerMetric(DateTime start, DateTime end)
        {
            Metrics.Add(new ListeningTriggerTelemetryMetric()
            {
                Start = start,
                End = end
            });
        }

        public void SetStartMicrophoneMetric(DateTime start)
        {
            // Only stores the start; no metric exists until SetEndMicrophoneMetric pairs it with
            // an end, and two end calls add two metrics sharing this start.
            startDate = start;
        }

        public void SetEndMicrophoneMetric(DateTime end)
        {
            Metrics.Add(new MicrophoneTelemetryMetric()
            {
                Start = startDate,
                End = end
            });
        }

        // response treatment
        public void TreatMetrics(MessageReader reader)
        {
            // Hypothesis timestamps accumulate in a list, the other three paths overwrite a single
            // value, and any other path is ignored.
            if (reader.Path == PathKind.SpeechHypothesis)
                Telemetry.Hypothesis.Add(reader.XTimeStamp);
            else if (reader.Path == PathKind.SpeechEndDetected)
                Telemetry.EndDetected = reader.XTimeStamp;
            else if (reader.Path == PathKind.SpeechPhrase)
                Telemetry.Phrase = reader.XTimeStamp;
            else if (reader.Path == PathKind.TurnEnd)
                Telemetry.End = reader.XTimeStamp;
        }

        // TurnEnd post treatment action
        public void SendTelemetry(WelvaDex.Core.Websocket.IWebSocketClient client)
        {
            // The failure is reported rather than thrown, recording "NULL" when there is no
            // client.
            if (client == null || client.State != WebSocketState.open)
            {
                Application.Current.PropagateException(
                        new System.Exception("Unable to send telematry data, websocket client is not ready"),
                        new Dictionary<string, string>(){
                            { "WebsocketClient state", client == null ? "NULL" : client.State.ToString() }
                        });
                return;
            }

            var metricsToSend = new TelemetryPayload() { ReceivedMessages = Telemetry, Metrics = Metrics };

            new TextMessage<TelemetryPayload>(metricsToSend, RequestId).SendDatas(client);

            // Only connection metrics are removed; listening-trigger and microphone metrics and
            // the received timestamps stay and are sent again on a later call.
            Metrics.RemoveAll(x => x.GetType() == typeof(ConnectionTelemetryMetric));
        }
    }
}
