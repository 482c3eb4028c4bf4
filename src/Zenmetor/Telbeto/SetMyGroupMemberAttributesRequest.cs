using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Writes attribute changes onto the caller's own membership. Unlike
/// SetGroupMemberAttributesRequest, it carries no player ids.
/// </summary>
public class SetMyGroupMemberAttributesRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public SetMyGroupMemberAttributesRequest(string groupName, string groupType, List<PlayerAttribute> attributes){
        this.groupName = groupName;
        this.groupType = groupType;
        this.attributes = attributes;
        this.passthrough = null;
    }
    public SetMyGroupMemberAttributesRequest(string groupName, string groupType, List<PlayerAttribute> attributes, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.attributes = attributes;
        this.passthrough = passthrough;
    }

    /// <summary>
    /// Leaves every property null. XmlSerializer needs a public parameterless constructor.
    /// </summary>
    public SetMyGroupMemberAttributesRequest(){
    }


    /**
    * Name of the group to set the attributes on (must already exist).
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The type of group to set attributes for this group name.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * List of player attributes that have changed and need to be written or updated. Not a subset of all attributes.
    * @non-null
    * @see PlayerAttribute
    */
    public List<PlayerAttribute> attributes { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // A null attribute list prints as an empty listing instead of throwing.
        if (this.attributes != null){
            foreach (PlayerAttribute element in this.attributes) {
                // Prints one attribute per line.
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "SetMyGroupMemberAttributesRequest: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  attributes: \n" + tempString1 +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
