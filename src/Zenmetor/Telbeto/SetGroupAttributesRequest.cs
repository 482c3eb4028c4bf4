using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Writes the listed attributes onto one group, which must already exist and is identified by name
/// and type.
/// </summary>
public class SetGroupAttributesRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public SetGroupAttributesRequest(string groupName, string groupType, List<GroupAttribute> attributes){
        this.groupName = groupName;
        this.groupType = groupType;
        this.attributes = attributes;
        this.passthrough = null;
    }
    /// <summary>
    /// Same as the three-argument form, but also carries passthrough.
    /// </summary>
    public SetGroupAttributesRequest(string groupName, string groupType, List<GroupAttribute> attributes, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.attributes = attributes;
        this.passthrough = passthrough;
    }
    /**
    * Name of the group to set the attributes on (must already exist).
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The type of group to set the attributes on.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * List of attributes of a group that have changed and need to be written or updated. Not a subset of all attributes.
    * @non-null
    * @see GroupAttribute
    */
    public List<GroupAttribute> attributes { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // A null attribute list prints as an empty listing instead of throwing.
        if (this.attributes != null){
            foreach (GroupAttribute element in this.attributes) {
                // Prints one attribute per line, each through its own ToString.
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "SetGroupAttributesRequest: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  attributes: \n" + tempString1 +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
