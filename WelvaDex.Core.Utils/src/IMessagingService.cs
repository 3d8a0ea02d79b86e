/*
 * Contract for sending named messages, with or without a typed argument, and for subscribing to
 * them; the assembly attribute registers MessagingService as the implementation DependencyService
 * returns.
 */
using System;
using System.Collections.Generic;

[assembly: Xamarin.Forms.Dependency(typeof(WelvaDex.Core.Utils.MessagingService))]

namespace WelvaDex.Core.Utils
{
	public interface IMessagingService
	{
		void SendMessages(params string[] messages);
		void SendMessages(params KeyValuePair<string, object>[] messages);
		void SendMessage(string message);
		void SendMessage<TArgs>(string message, TArgs args);
		void Subscribe(string message, Action<IMessagingService> callback);
		void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback);
		void Unsubscribe(string message);
		void Unsubscribe(params string[] messages);
		void Unsubscribe<TArgs>(string message);
		void Unsubscribe<TArgs>(params string[] messages);
	}
}
