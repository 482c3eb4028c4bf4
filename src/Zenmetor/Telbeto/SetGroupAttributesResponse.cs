using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Reply that echoes the group name and type. The outcome is carried by the base-class status.
/// </summary>
public class SetGroupAttributesResponse : AbstractTelbetoResponseMessage
{
    public SetGroupAttributesResponse(){
    }
    /**
    * Name of the group from the request
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The type of group to set the attributes on.
    * @non-null
    */
    public string groupType { get; set; }
    /// <summary>
    /// Null names print as empty text.
    /// </summary>
    override public string ToString(){
        string tempString = "SetGroupAttributesResponse: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
