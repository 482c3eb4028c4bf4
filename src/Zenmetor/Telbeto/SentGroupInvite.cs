using System;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Record of an invitation already sent. It has no message base class, so there is no passthrough
/// or status.
/// </summary>
public class SentGroupInvite
{
    /// <summary>
    /// expirationInMillis stays null with this constructor.
    /// </summary>
    public SentGroupInvite(string invitationId, PlayerInfo recipientPlayerInfo, string groupName, string groupType, DateTime createDate){
        this.invitationId = invitationId;
        this.recipientPlayerInfo = recipientPlayerInfo;
        this.groupName = groupName;
        this.groupType = groupType;
        this.createDate = createDate;
    }
    /// <summary>
    /// Any expiry passed here, 0 included, marks expirationInMillis as set.
    /// </summary>
    public SentGroupInvite(string invitationId, PlayerInfo recipientPlayerInfo, string groupName, string groupType, DateTime createDate, Int64 expirationInMillis){
        this.invitationId = invitationId;
        this.recipientPlayerInfo = recipientPlayerInfo;
        this.groupName = groupName;
        this.groupType = groupType;
        this.createDate = createDate;
        this.expirationInMillis = expirationInMillis;
    }

    /// <summary>
    /// Leaves every property at its default: references and the expiry are null, and createDate is
    /// DateTime.MinValue. XmlSerializer needs a public parameterless constructor like this one.
    /// </summary>
    public SentGroupInvite(){
    }


    /**
    * Unique invitation ID that identifies the newly created invitation.  This will be used when notifying the invitee of the invite.
    * @non-null
    */
    public string invitationId { get; set; }
    /**
    * PlayerInfo of the recipient.
    * @non-null
    * @see PlayerInfo
    */
    public PlayerInfo recipientPlayerInfo { get; set; }
    /**
    * Name of the Group that the invitation is for.
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * Type of the Group that the invitation is for.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * Date that this SentGroupInvite was created.  If the SentGroupInvite has expired (as defined by the expirationInMillis property),
    * this date should match the expiration date.  Otherwise, this date specifies the insert time of the SentGroupInvite object.
    * @non-null
    */
    public DateTime createDate { get; set; }
    /**
    * Time at which this SentGroupInvite will be considered invalid or expired, specified as milliseconds since the epoch (January 1, 1970).
    */
    public Int64? expirationInMillis { get; set; }
    /// <summary>
    /// Has no type header and uses a four-space indent, unlike the message classes.
    /// recipientPlayerInfo starts on its own line, and createDate follows the current culture's
    /// format.
    /// </summary>
    override public string ToString(){
        string tempString = "    invitationId: "+ this.invitationId +"\n" +
            "    recipientPlayerInfo: \n" + this.recipientPlayerInfo +"\n" +
            "    groupName: "+ this.groupName +"\n" +
            "    groupType: "+ this.groupType +"\n" +
            "    createDate: "+ this.createDate +"\n" +
            "    expirationInMillis: "+ this.expirationInMillis ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
