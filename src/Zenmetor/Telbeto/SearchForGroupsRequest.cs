using System;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Searches group names by prefix or by substring, optionally filtered by groupType, one page at a
/// time.
/// </summary>
public class SearchForGroupsRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// pageIndex is zero-based, so pageSize 20 with pageIndex 2 asks for results 41 to 60. A
    /// pageSize of 0 turns paging off, and pageIndex then has nothing to select.
    /// </summary>
    public SearchForGroupsRequest(SearchType searchType, string searchString, string groupType, int pageSize, int pageIndex){
        this.searchType = searchType;
        this.searchString = searchString;
        this.groupType = groupType;
        this.pageSize = pageSize;
        this.pageIndex = pageIndex;
        this.passthrough = null;
    }
    /// <summary>
    /// Same as the five-argument form, but also carries passthrough.
    /// </summary>
    public SearchForGroupsRequest(SearchType searchType, string searchString, string groupType, int pageSize, int pageIndex, string passthrough){
        this.searchType = searchType;
        this.searchString = searchString;
        this.groupType = groupType;
        this.pageSize = pageSize;
        this.pageIndex = pageIndex;
        this.passthrough = passthrough;
    }
    /**
    * Type of search perform: either STARTS_WITH or CONTAINS
    * @non-null
    */
    public SearchType searchType { get; set; }
    /**
    * Text to search upon.  When searchType = STARTS_WITH the server will filter all group names that start
    * with the value of searchString.  When searchType = CONTAINS the server will filter all group names
    * that contain the value of the searchString.
    * @non-null
    */
    public string searchString { get; set; }
    /**
    * Type of group to search for, if null then all groups match
    */
    public string groupType { get; set; }
    /**
    * The number of results to be returned per page, or 0 for no paging.
    * @non-null
    */
    public Int32 pageSize { get; set; }
    /**
    * The result page to be returned. The first page is 0.
    * @non-null
    */
    public Int32 pageIndex { get; set; }

    /// <summary>
    /// The members take the implicit values 0 and 1 by declaration order, so reordering or
    /// inserting members changes those values.
    /// </summary>
    public enum SearchType {
        /**
        * Search for groups that start with the searchString.
        */
        STARTS_WITH,
        /**
        * Search for groups that contain the searchString.
        */
        CONTAINS
    }
    /// <summary>
    /// A null groupType, meaning every type matches, prints the same as an empty string.
    /// </summary>
    override public string ToString(){
        string tempString = "SearchForGroupsRequest: \n" +
            "  searchType: "+ this.searchType +"\n" +
            "  searchString: "+ this.searchString +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  pageSize: "+ this.pageSize +"\n" +
            "  pageIndex: "+ this.pageIndex +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
