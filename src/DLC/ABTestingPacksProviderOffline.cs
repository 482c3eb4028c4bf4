/*
 * Ignores the given super pack and creates one pack per PackRef in the play reference data, each
 * with a relative "<id>.version" url and an empty record.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace DLC
{
    public class ABTestingPacksProviderOffline : IAssetBundlePacksProvider
    {
        public List<IAssetBundlePack> GetAssetBundlePacks(SuperPack superPack)
        {
            return Env.play.reference.GetAll<PackRef>()
                          .Select(p => new AssetBundlePackData(p.id, p.id + ".version", new SuperPack.Record()))
                          .ToList().ConvertAll<IAssetBundlePack>(data => new AssetBundlePack(data))
            ;
        }
    }
}
