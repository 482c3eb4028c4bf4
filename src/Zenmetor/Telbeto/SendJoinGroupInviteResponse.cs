using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Reply carrying the id of the new invitation, which is used when notifying the invitee.
/// </summary>
public class SendJoinGroupInviteResponse : AbstractTelbetoResponseMessage
{
    public SendJoinGroupInviteResponse(){
    }
    /**
    * Unique invitation ID that identifies the newly created invitation.  This will be used when notifying the invitee of the invite.
    * @non-null
    */
    public string invitationId { get; set; }
    /// <summary>
    /// A null invitationId prints as empty text before the status.
    /// </summary>
    override public string ToString(){
        string tempString = "SendJoinGroupInviteResponse: \n" +
            "  invitationId: "+ this.invitationId +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
