/*
 * Event data carrying only a group's Guid, supplied through the constructor.
 */
using System;

namespace SympholightCore.DaliSL
{
  public class GroupMemberEventArgs : EventArgs
  {
    public Guid GroupId;

    public GroupMemberEventArgs(Guid groupId)
    {
      this.GroupId = groupId;
    }
  }
}
