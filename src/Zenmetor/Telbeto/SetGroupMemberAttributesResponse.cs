using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Reply listing every member of the group with their attributes, not only the players named in the
/// request.
/// </summary>
public class SetGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
{
    public SetGroupMemberAttributesResponse(){
    }
    /**
    * Name of the group from the request
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The type of group for this group name.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * List of all group members and their attributes
    * @non-null
    * @see PlayerInfo
    */
    public List<PlayerInfo> members { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // A null members list prints as an empty listing instead of throwing.
        if (this.members != null){
            foreach (PlayerInfo element in this.members) {
                // Prints one member per line, each through its own PlayerInfo ToString.
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "SetGroupMemberAttributesResponse: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  members: \n" + tempString1 +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
