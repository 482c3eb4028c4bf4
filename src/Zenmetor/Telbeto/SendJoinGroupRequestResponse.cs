using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Echoes the group name and type, together with the join request's updated status.
/// </summary>
public class SendJoinGroupRequestResponse : AbstractTelbetoResponseMessage
{
    public SendJoinGroupRequestResponse(){
    }
    /**
    * Group name from the request
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * Group type from the request
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * Updated JoinRequestStatus of the join request
    * @non-null
    * @see JoinGroupRequestStatus
    */
    public JoinGroupRequestStatus requestStatus { get; set; }
    /// <summary>
    /// requestStatus prints through its own ToString.
    /// </summary>
    override public string ToString(){
        string tempString = "SendJoinGroupRequestResponse: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  requestStatus: "+ this.requestStatus +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
