/*
 * Keeps one realtime websocket connection: it sends outgoing MessageBase objects and routes
 * incoming JSON to callbacks registered per caller class and message type. The WebsocketClient
 * property creates the underlying client lazily from WebSocketFactory and attaches the four event
 * handlers; CloseConnection and SendMessageAsync can drop it, so the next read builds a fresh one.
 * SendMessageAsync opens the connection on demand through InitializeClient, while the Opened and
 * Closed handlers start and stop a 15-second ping timer. Incoming text is mapped to an InMessage
 * subclass by its Path, deserialized once and handed to each matching listener on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using WelvaDex.Core.InternalWebsockets.Messages;
using WelvaDex.Core.InternalWebsockets.Messages.In;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Websocket;
using WelvaDex.Core.Websocket.Events;
using Xamarin.Forms;
using ErrorEventArgs = WelvaDex.Core.Websocket.Events.ErrorEventArgs;

namespace WelvaDex.Core.InternalWebsockets
{
    public class InternalWebsocketClient : IDisposable
    {
        /// <summary>
        /// Created once in the constructor; started by the Opened handler and stopped on Closed,
        /// CloseConnection and finalization.
        /// </summary>
        private AppTimer pingTimer;
        private IWebSocketClient _websocketClient;
        private int disposingCount;

        /// <summary>
        /// Reading WebsocketClient here builds a client when none exists, so this check can create
        /// one as a side effect.
        /// </summary>
        public bool IsConnected => WebsocketClient?.State == WebSocketState.open;

        public IWebSocketClient WebsocketClient
        {
            get
            {
                // Created lazily, and again after CloseConnection sets the field to null; every new
                // client gets the handlers.
                if (_websocketClient == null)
                {
                    _websocketClient = WebSocketFactory.GetNew();
                    _websocketClient.Opened += WebsocketClient_Opened;
                    _websocketClient.Closed += WebsocketClient_Closed;
                    _websocketClient.Error += WebsocketClient_Error;
                    _websocketClient.MessageReceived += WebsocketClient_MessageReceived;
                }

                return _websocketClient;
            }
        }

        // Caller sender name, type of message expected
        public Dictionary<WebSocketEventRegistration, Action<InMessage>> listeners = new Dictionary<WebSocketEventRegistration, Action<InMessage>>();

        private InternalWebsocketClient()
        {
            // The constructor is private, so instances come only from CreateInstance. Each tick
            // sends a ping text frame with the synchronous Send, and only while the socket is
            // open, so ticks during connecting or closing do nothing.
            pingTimer = new AppTimer(TimeSpan.FromSeconds(15), () =>
                                     {
                                         if (WebsocketClient.State == WebSocketState.open)
                                         {
                                             Trace.WriteLine($"{DateTime.Now} / Ping ... pong :)");
                                             WebsocketClient.Send("{ path : 'ping' }");
                                         }
                                     }, true);
        }

        /// <summary>
        /// Finalizer: detaches the four handlers from the current client, empties the listener
        /// table and stops pinging.
        /// </summary>
        ~InternalWebsocketClient()
        {
            WebsocketClient.Opened -= WebsocketClient_Opened;
            WebsocketClient.Closed -= WebsocketClient_Closed;
            WebsocketClient.Error -= WebsocketClient_Error;
            WebsocketClient.MessageReceived -= WebsocketClient_MessageReceived;

            if (listeners.Any())
            {
                listeners.Clear();
            }

            pingTimer?.Stop();
        }





        /// <summary>
        /// Each call builds an independent instance with its own listener table, ping timer and
        /// lazily created client.
        /// </summary>
        public static InternalWebsocketClient CreateInstance()
        {
            return new InternalWebsocketClient();
        }


        private void WebsocketClient_Opened(object sender, OpenedEventArgs e)
        {
            Trace.WriteLine($"[WS] Connected");
            pingTimer?.Start();
        }

        private void WebsocketClient_Closed(object sender, ClosedEventArgs e)
        {
            pingTimer?.Stop();
            Trace.WriteLine("[WS] Closed : " + e.Reason);
        }

        /// <summary>
        /// In development or preprod mode errors are only traced. Elsewhere they are reported
        /// through PropagateException with one message entry and one stack entry per exception that
        /// GetOrderedException returns; for example, two exceptions give Stack_0_Message,
        /// Stack_0_Stack, Stack_1_Message and Stack_1_Stack.
        /// </summary>
        private void WebsocketClient_Error(object sender, ErrorEventArgs e)
        {
            if (Application.Current.IsDevelopmentMode || Application.Current.IsPreprodMode)
            {
                Trace.WriteLine($"[WS] Error : " + e.Exception.Message);
            }
            else
            {
                var customProperties = new Dictionary<string, string>()
                {
                    ["WebsocketMethod"] = "Error",
                    ["sender"] = sender.ToString(),
                    ["ExMessage"] = e.Exception.Message
                };

                var exList = e.Exception.GetOrderedException()?.ToList();

                for (int i = 0; i < (exList?.Count() ?? 0); i++)
                {
                    var ex = exList[i];
                    customProperties.Add($"Stack_{i}_Message", ex.Message);
                    customProperties.Add($"Stack_{i}_Stack", ex.StackTrace);
                }

                Application.Current.PropagateException(e.Exception, customProperties);
            }

        }


        #region Listen to websocket messages

        /// <summary>
        /// Registers a callback keyed by the lowercased type name of sender plus TInMessage. All
        /// instances of one class therefore share a single slot per message type, and a second On
        /// from any of them is ignored until Off removes the first.
        /// </summary>
        public void On<TInMessage>(object sender, Action<TInMessage> action)
        where TInMessage : InMessage
        {
            var chatName = sender.GetType().Name.ToLower();
            var reg = new WebSocketEventRegistration
            {
                CallerName = chatName,
                MessageType = typeof(TInMessage)
            };

            if (listeners.ContainsKey(reg))
            {
                // already register
                return;
            }

            Trace.WriteLine($"Add listener from '{chatName}' for message kind '{typeof(TInMessage).Name}'");

            // The stored delegate casts back to TInMessage. Dispatch calls it only with messages
            // deserialized as that type, or with null when FromPayload found no Payload or Data.
            listeners.Add(reg, msg => action((msg as TInMessage)));
        }

        /// <summary>
        /// Removes the slot for the sender's class and TInMessage, whichever instance of that class
        /// registered it; unknown pairs are ignored.
        /// </summary>
        public void Off<TInMessage>(object sender)
        where TInMessage : InMessage
        {
            var callerName = sender.GetType().Name.ToLower();
            var registration = new WebSocketEventRegistration
            {
                CallerName = callerName,
                MessageType = typeof(TInMessage)
            };

            if (!listeners.ContainsKey(registration))
            {
                // not registered
                return;
            }

            Trace.WriteLine($"Remove listener from '{callerName}' for message kind '{typeof(TInMessage).Name}'");

            var listener = listeners.FirstOrDefault(reg => reg.Key.CallerName.ToLower() == callerName.ToLower() &&
                                                           reg.Key.MessageType == typeof(TInMessage));
            listeners.Remove(listener.Key);
        }


        /// <summary>
        /// Connects on demand before sending. A socket stuck closing is polled every 750 ms; after
        /// five polls (3.75 s) it is disposed and dropped, so the next read of WebsocketClient
        /// builds a fresh client.
        /// </summary>
        public async Task SendMessageAsync(MessageBase payload)
        {
            var timeout = 0;
            while (WebsocketClient.State == WebSocketState.closing)
            {
                await Task.Delay(750);
                if (++timeout >= 5)
                {
                    timeout = 0;
                    WebsocketClient.Dispose();
                    _websocketClient = null;
                    break;
                }
            }

            // A client in the none or closed state is opened. InitializeClient reports failures
            // instead of throwing, so the state check below decides whether to send.
            if (WebsocketClient != null &&
                new[] { WebSocketState.none, WebSocketState.closed }.Contains(WebsocketClient.State))
            {
                await InitializeClient();
            }

            // Waits for a pending connection in 750 ms steps. The timeout counter is shared, so
            // closing polls that did not reach five also count toward this limit.
            while (WebsocketClient?.State == WebSocketState.connecting)
            {
                await Task.Delay(750);
                if (++timeout >= 5)
                {
                    break;
                }
            }

            // When the socket is not open the message is dropped without error or retry, and the
            // awaiting caller cannot tell.
            if (WebsocketClient?.State != WebSocketState.open)
            {
                return;
            }

            var msgContent = payload.ToPayload();
            Trace.WriteLine($"[WS] Send : \r\n{msgContent}");

            // Send failures are traced and reported together with the serialized text, but not
            // rethrown.
            try
            {
                await WebsocketClient.SendAsync(msgContent);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error sending WS message : " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
                Application.Current.PropagateException(ex,
                                                       new Dictionary<string, string>
                                                       {
                                                           ["WebsocketMethod"] = "Send",
                                                           ["WebsocketMessageToSend"] = msgContent
                                                       });
            }
        }

        /// <summary>
        /// Every frame is first parsed for its Path. Frames whose path maps to no InMessage
        /// subclass, or that no listener wants, stop here before full deserialization. Text that is
        /// not JSON makes the parser throw, and the outer catch reports it.
        /// </summary>
        private void WebsocketClient_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Trace.WriteLine($"[WS] Receive :{e.Message}");

            try
            {
                var msgType = InMessage.GetTypeFromEventName(e.Message);
                if (msgType == null)
                {
                    // event not managed
                    Trace.WriteLine("Websocket message path not managed ...");
                    Trace.WriteLine(e.Message);
                    return;
                }

                var registrations = listeners.Where(reg => reg.Key.MessageType == msgType);
                if (!registrations.Any())
                {
                    return;
                }

                // Deserialized once; the same instance is shared by every matching listener.
                var inMessage = InMessage.FromPayload(e.Message);
                foreach (var registration in registrations)
                {
                    try
                    {
                        // Handlers run inline on the UI thread; otherwise they are queued to the
                        // main thread, where this inner catch no longer covers their exceptions.
                        if (ThreadManagerFactory.Get().IsUIThread)
                        {
                            registration.Value?.Invoke(inMessage);
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() => registration.Value?.Invoke(inMessage));
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Unable to launch method for event '{registration.Key.MessageType.ToString()}' from caller endpoint '{registration.Key.CallerName}'");
                        Application.Current.PropagateException(ex,
                                                               new Dictionary<string, string>
                                                               {
                                                                   ["WebsocketMethod"] = "Received",
                                                                   ["WebsocketMessageKind"] = registration.Key.MessageType.ToString(),
                                                                   ["WebsocketMessageReceived"] = e.Message,
                                                                   ["CallerEndpoint"] = registration.Key.CallerName
                                                               });
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Unable to unserialize websocket message. ({ex.Message})");
                Trace.WriteLine($"Message : {e.Message}");
                Application.Current.PropagateException(ex,
                                                       new Dictionary<string, string>
                                                       {
                                                           ["WebsocketMethod"] = "Received",
                                                           ["WebsocketMessageReceived"] = e.Message
                                                       });
            }
        }

        #endregion

        #region Websocket Behavior

        /// <summary>
        /// Closes and always discards the client. The finally block runs even when Close throws: it
        /// stops the ping timer and clears the field, so the next access creates a client with
        /// fresh handlers.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                WebsocketClient.Close();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Unable to close websocket." + ex.Message);
                Application.Current.PropagateException(ex, new Dictionary<string, string>() { ["WebsocketMethod"] = "Close" });
            }
            finally
            {
                pingTimer.Stop();
                WebsocketClient.Dispose();
                _websocketClient = null;
            }
        }

        /// <summary>
        /// Returns at once when already open. The session token is sent twice, as an access_token
        /// query parameter and as a Bearer Authorization header. Failures are traced and reported,
        /// never thrown to the caller.
        /// </summary>
        public async Task InitializeClient()
        {
            try
            {
                if (IsConnected)
                {
                    return;
                }

                await WebsocketClient.Open(Settings.WSSServiceEndpoint + "?access_token=" + Session.Current.AuthorizationToken, null,
                                           new KeyValuePair<string, string>("Authorization", "Bearer " + Session.Current.AuthorizationToken));
            }
            catch (Exception e)
            {
                Trace.WriteLine("Unable to connect websocket. " + e.Message);
                Trace.WriteLine(e.StackTrace);
                Application.Current.PropagateException(e, new Dictionary<string, string>() { ["WebsocketMethod"] = "Connect" });
            }
        }

        /// <summary>
        /// Closes the socket unless its state is already none. It then blocks the calling thread,
        /// polling every 250 ms until the state becomes none, for at most seven polls (about 1.75
        /// s), before disposing the client.
        /// </summary>
        public void Dispose()
        {

            if (WebsocketClient == null)
            {
                return;
            }

            if (WebsocketClient.State != WebSocketState.none)
            {
                WebsocketClient.Close();
            }

            while (WebsocketClient.State != WebSocketState.none)
            {
                Task.Delay(250).Wait();
                disposingCount++;
                if (disposingCount > 6)
                {
                    break;
                }
            }

            WebsocketClient.Dispose();
        }
        #endregion
    }
}
