/*
 * Outgoing message sent to 'UserService.SetMicrophoneState', with only MicrophoneIsActive as its
 * payload.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.Out.Users
{
	[MessageDefinition("UserService.SetMicrophoneState")]
	public class ChangeMicrophoneState : MessageBase
	{
		public bool MicrophoneIsActive { get; set; }
	}
}
