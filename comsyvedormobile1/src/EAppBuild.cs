// Apps will segment out on this enum

namespace com.syvedor.mobile1
{
    /// <summary>
    /// Build flavour; Unknown comes first so it is the default value.
    /// </summary>
    public enum EAppBuild
    {
        Unknown,
        ZENVOTRO,
        WhiteLabel
    }
}
