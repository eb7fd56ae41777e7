/*
 * Plain data holder pairing a region with an entitlement key and a content id.
 */
namespace LoG
{
    public class PS4Entitlement
    {
        public PS4SKURegion Region;
        public string EntitlementKey;
        public string ContentId;
    }
}
