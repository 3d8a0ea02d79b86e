/*
 * Describes where an invitation comes from: the constructor fixes Kind to fromTopicDetails and Id
 * to the topic id, while Role and AfterInvite are set afterwards.
 */
using WelvaDex.Core.UI.Messaging;
using WelvaDex.Data.Models;
using System;

namespace WelvaDex.App.ViewModels.Invitations
{
  public class InvitationContext
  {
    public Context Kind { get; private set; }
    public InviteAs Role { get; internal set; }
    public Action AfterInvite { get; set; }
    public long Id { get; private set; }

    public InvitationContext(long topicId)
    {
      Id = topicId;
      Kind = Context.fromTopicDetails;
    }
  }
}
