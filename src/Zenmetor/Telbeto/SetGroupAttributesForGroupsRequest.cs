/*
 * Request message carrying a list of groups, each paired with the attributes to set on it, plus
 * the passthrough string from the base message. ToString prints each list element on its own line,
 * ending with the passthrough.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
public class SetGroupAttributesForGroupsRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Passthrough is set to null explicitly, so callers that skip it get no passthrough value.
    /// </summary>
    public SetGroupAttributesForGroupsRequest(List<GroupAttributes> groupsAndAttributes){
        this.groupsAndAttributes = groupsAndAttributes;
        this.passthrough = null;
    }
    public SetGroupAttributesForGroupsRequest(List<GroupAttributes> groupsAndAttributes, string passthrough){
        this.groupsAndAttributes = groupsAndAttributes;
        this.passthrough = passthrough;
    }
    /**
    * The representation of list of groups and their attributes to be set.  There is one GroupAttributes element per group. 
    * @non-null
    * @see GroupAttributes
    * @no-document
    */
    public List<GroupAttributes> groupsAndAttributes { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // A null list prints as an empty section instead of throwing.
        if (this.groupsAndAttributes != null){
            foreach (GroupAttributes element in this.groupsAndAttributes) {
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "SetGroupAttributesForGroupsRequest: \n" +
            "  groupsAndAttributes:\n" + tempString1 +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
