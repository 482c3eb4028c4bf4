/*
 * Response that returns the list of groups and their attributes along with the base status. Its
 * text form puts one element per line, then the status line.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
public class SetGroupAttributesForGroupsResponse : AbstractTelbetoResponseMessage
{
    public SetGroupAttributesForGroupsResponse(){
    }
    /**
    * The representation of list of groups and their attributes to be set. 
    * @non-null
    * @see GroupAttributes
    * @no-document
    */
    public List<GroupAttributes> groupsAndAttributes { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // This null guard keeps ToString usable when the list was never filled. The section then
        // shows only its heading and a blank line.
        if (this.groupsAndAttributes != null){
            foreach (GroupAttributes element in this.groupsAndAttributes) {
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "SetGroupAttributesForGroupsResponse: \n" +
            "  groupsAndAttributes:\n" + tempString1 +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
