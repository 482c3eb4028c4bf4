/*
 * Data record naming an asset path and tag within a pack.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class OptionalAssetRef : EntityRef, IPackRef
    {
        public string path;
        public string tag;
        
        public string pack_id { get; set; }
    }
}
