/*
 * Immutable holder for a pack's id, version-file url and the super-pack record it came from, all
 * set once in the constructor.
 */
namespace DLC
{
    public class AssetBundlePackData : IAssetBundlePackData
    {
        private readonly string _id;

        private readonly string _url;

        /// <summary>
        /// May be an empty record, as the offline provider passes.
        /// </summary>
        private readonly SuperPack.Record _record;

        public AssetBundlePackData(string id, string url, SuperPack.Record record)
        {
            _id = id;
            _url = url;
            _record = record;
        }

        public string id
        {
            get
            {
                return _id;
            }
        }

        public string url
        {
            get
            {
                return _url;
            }
        }

        public SuperPack.Record superPackRecord
        {
            get
            {
                return _record;
            }
        }

        public override string ToString()
        {
            // Multi-line form used when ABTestingPacksProvider logs each created pack.
            return string.Format("id = {0}\nurl = {1}\nsuperPackRecord = {2}", id, url, _record);
        }
    }
}
