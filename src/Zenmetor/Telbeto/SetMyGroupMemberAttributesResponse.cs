using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Reply that echoes the group and returns the updated member's PlayerInfo.
/// </summary>
public class SetMyGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
{
    public SetMyGroupMemberAttributesResponse(){
    }
    /**
    * Group the member's attributes were updated.
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The name of group type from the request 
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * PlayerInfo object corresponding to the updated player attributes.
    * @non-null
    * @see PlayerInfo
    */
    public PlayerInfo memberInfo { get; set; }
    /// <summary>
    /// A null memberInfo prints as an empty line under its label.
    /// </summary>
    override public string ToString(){
        string tempString = "SetMyGroupMemberAttributesResponse: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType + "\n" +
            "  memberInfo: \n" + this.memberInfo +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
