/*
 * Wraps the Xamarin.Forms MessagingCenter so messages are sent from, and subscribed on, this
 * service instance, with or without a payload. Batch sends go one message at a time, in array
 * order. Subscribe and Unsubscribe catch every exception, so failures there pass silently.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelvaDex.Core.Utils
{
	public class MessagingService : IMessagingService
	{
		public void SendMessages(params string[] messages)
		{
			foreach (var message in messages)
				SendMessage(message);
		}

		public void SendMessages(params KeyValuePair<string, object>[] messages)
		{
			foreach (var message in messages)
				this.SendWithRuntimeType(message.Key, message.Value);
		}

		private void SendWithRuntimeType(string message, object args)
		{
			// The first send types the payload as object. Unless the payload is null or a bare
			// object, it is sent again below through the generic SendMessage closed over its
			// runtime type. For example, "hi" goes out as SendMessage<object> and then
			// SendMessage<string>, so subscribers for either type receive it once.
			this.SendMessage(message, args);
			if (args == null || args.GetType() == typeof(object))
				return;
			// Only the one generic SendMessage matches the name and generic-definition test.
			foreach (var method in typeof(MessagingService).GetMethods())
				if (method.Name == nameof(SendMessage) && method.IsGenericMethodDefinition)
					method.MakeGenericMethod(args.GetType()).Invoke(this, new object[] { message, args });
		}

		public void SendMessage(string message)
		{
			MessagingCenter.Send(this, message);
		}

		public void SendMessage<TArgs>(string message, TArgs args)
		{
			MessagingCenter.Send(this, message, args);
		}

		public void Subscribe(string message, Action<IMessagingService> callback)
		{
			try
			{
				// The subscriber is this instance, so Unsubscribe with the same message on the
				// same instance removes it.
				MessagingCenter.Subscribe<MessagingService>(this, message, callback);
            }
            catch (Exception){ }
		}

		public void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback)
		{
            try{
				MessagingCenter.Subscribe<MessagingService, TArgs>(this, message, callback);
            }catch (Exception){ }
		}

		public void Unsubscribe(string message)
		{
			Unsubscribe(new[] { message });
		}

		public void Unsubscribe(params string[] messages)
		{
			foreach (var message in messages)
				try
				{
					MessagingCenter.Unsubscribe<MessagingService>(this, message);
				}
				catch (Exception) { }
		}

		public void Unsubscribe<TArgs>(string message)
		{
			try
			{
				// TArgs must match the one used at Subscribe, since MessagingCenter keys payload
				// subscriptions by type.
				MessagingCenter.Unsubscribe<MessagingService, TArgs>(this, message);
			}
			catch (Exception) { }
		}

		public void Unsubscribe<TArgs>(params string[] messages)
		{
			foreach (var message in messages)
				this.Unsubscribe<TArgs>(message);
		}
	}
}
