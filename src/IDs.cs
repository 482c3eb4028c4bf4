/*
 * Holds per-build identifiers and picks the zone id that matches the configured endpoint.
 */
using System.Collections.Generic;
using System.Linq;

public class IDs
{
    public zenmetor.Telbeto.Endpoint telbeToEndPoint;
    public string gameCode;
    public string cgsCode;
    public string cgsBuildTag;
    public string kontagentId = "YOUR_KONTAGENT_PROD_KEY";
    public string leaderboardReferenceName = "pvp_win_points";
    public string abTestingReferenceURL = "Unresolved";
    public string abTestingReferenceOverrideURL = "Unresolved";
    public string abTestingReferenceID = "Unresolved";
    public string abTestingVariantID = "Unresolved";
    public string adColonyMoreGamesZoneID = string.Empty;
    public string SecretInfoText = "LID_SECRET_TEXT";

    /// <summary>
    /// Matches the endpoint's lowercased enum name as a substring and returns the first hit, or
    /// null when the list is null or nothing matches. The comparison against the zone ids is
    /// case-sensitive.
    /// </summary>
    public string FindEndPointZoneId(List<string> zoneIds)
    {
        string endPoint = telbeToEndPoint.ToString().ToLower();
        return zoneIds == null ? null : zoneIds.FirstOrDefault(z => z.Contains(endPoint));
    }
}
