/*
 * Shared string constants; it holds the layer name used for node colliders.
 */
namespace Zenmetor.ContractKiller3
{
    public static class Params
    {
        public static class TagsAndLayers
        {
            public const string NODE_COLLIDER_LAYER = "Nodes";
        }
    }
}
