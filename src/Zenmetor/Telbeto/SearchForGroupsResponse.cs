using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// One page of matching groups. totalGroupsFound counts every match, so it can exceed groups.Count
/// when paging is on.
/// </summary>
public class SearchForGroupsResponse : AbstractTelbetoResponseMessage
{
    public SearchForGroupsResponse(){
    }
    /**
    * List of groups (may be empty) that matches the passed in search attributes
    * @non-null
    */
    public List<GroupSummary> groups { get; set; }
    /**
    * Total number of groups that matches the searchType and searchString.
    * @non-null
    */
    public Int64 totalGroupsFound { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // A null groups list gives an empty listing instead of an exception.
        if (this.groups != null){
            foreach (GroupSummary element in this.groups) {
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "SearchForGroupsResponse: \n" +
            "  groups: \n" + tempString1 +"\n" +
            "  totalGroupsFound: "+ this.totalGroupsFound +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
