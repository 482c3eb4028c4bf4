using System;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Invites one player into a group, identified by name and type, optionally with an expiry.
/// </summary>
public class SendJoinGroupInviteRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// The nullable expirationInMillis stays null here, as in every overload without that argument.
    /// </summary>
    public SendJoinGroupInviteRequest(string groupName, string groupType, string playerId){
        this.groupName = groupName;
        this.groupType = groupType;
        this.playerId = playerId;
        this.passthrough = null;
    }
    /// <summary>
    /// The type of the fourth argument picks the overload: a string is passthrough and a number is
    /// the expiry.
    /// </summary>
    public SendJoinGroupInviteRequest(string groupName, string groupType, string playerId, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.playerId = playerId;
        this.passthrough = passthrough;
    }
    /// <summary>
    /// The Int64 argument is stored into the nullable property, so any value, 0 included, counts as
    /// set.
    /// </summary>
    public SendJoinGroupInviteRequest(string groupName, string groupType, string playerId, Int64 expirationInMillis){
        this.groupName = groupName;
        this.groupType = groupType;
        this.playerId = playerId;
        this.expirationInMillis = expirationInMillis;
        this.passthrough = null;
    }
    public SendJoinGroupInviteRequest(string groupName, string groupType, string playerId, Int64 expirationInMillis, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.playerId = playerId;
        this.expirationInMillis = expirationInMillis;
        this.passthrough = passthrough;
    }
    /**
    * Name of the group that the invite is for.
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The type of group that the invite is for.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * ID of the player to send the invite to.
    * @non-null
    */
    public string playerId { get; set; }
    /**
    * The invite should be considered invalid or expired after this duration, specified as milliseconds since the epoch (January 1, 1970).
    * @non-null
    */
    public Int64? expirationInMillis { get; set; }
    /// <summary>
    /// A null expirationInMillis prints as empty text, not as 0.
    /// </summary>
    override public string ToString(){
        string tempString = "SendJoinGroupInviteRequest: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  playerId: "+ this.playerId +"\n" +
            "  expirationInMillis: "+ this.expirationInMillis +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
