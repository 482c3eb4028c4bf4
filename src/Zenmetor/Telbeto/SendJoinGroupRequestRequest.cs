using System;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Asks to join a group, stating the largest member count allowed while the request is active. An
/// expiry can be added.
/// </summary>
public class SendJoinGroupRequestRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// expirationInMillis stays null in every overload that does not take it.
    /// </summary>
    public SendJoinGroupRequestRequest(string groupName, string groupType, int maxGroupSize){
        this.groupName = groupName;
        this.groupType = groupType;
        this.maxGroupSize = maxGroupSize;
        this.passthrough = null;
    }
    /// <summary>
    /// Same as the three-argument form, but also carries passthrough.
    /// </summary>
    public SendJoinGroupRequestRequest(string groupName, string groupType, int maxGroupSize, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.maxGroupSize = maxGroupSize;
        this.passthrough = passthrough;
    }
    /// <summary>
    /// A number as the fourth argument selects this overload, and a string selects the passthrough
    /// one. Any value, 0 included, marks the expiry as set.
    /// </summary>
    public SendJoinGroupRequestRequest(string groupName, string groupType, int maxGroupSize, Int64 expirationInMillis){
        this.groupName = groupName;
        this.groupType = groupType;
        this.maxGroupSize = maxGroupSize;
        this.expirationInMillis = expirationInMillis;
        this.passthrough = null;
    }
    public SendJoinGroupRequestRequest(string groupName, string groupType, int maxGroupSize, Int64 expirationInMillis, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.maxGroupSize = maxGroupSize;
        this.expirationInMillis = expirationInMillis;
        this.passthrough = passthrough;
    }
    /**
    * Name of the group that the JoinRequest is for.
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The type of group that the JoinRequest is for.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * Maximum number of group members allowed in the group while the join request is active.
    * @non-null
    */
    public Int32 maxGroupSize { get; set; }
    /**
    * The invite should be considered invalid or expired after this duration, specified as milliseconds since the epoch (January 1, 1970).
    * @non-null
    */
    public Int64? expirationInMillis { get; set; }
    /// <summary>
    /// A null expiry prints as empty text, not as 0.
    /// </summary>
    override public string ToString(){
        string tempString = "SendJoinGroupRequestRequest: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  maxGroupSize: "+ this.maxGroupSize +"\n" +
            "  expirationInMillis: "+ this.expirationInMillis +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
