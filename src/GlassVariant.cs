namespace JalleLin
{
    /// <summary>
    /// Immutable description of one glass item variant, with every value fixed at construction.
    /// </summary>
    internal sealed class GlassVariant
    {
        internal readonly string Shortname;

        internal readonly int ItemId;

        internal readonly string DisplayName;

        internal readonly string Suffix;

        internal readonly ulong MarkerSkin;

        internal GlassVariant(string shortname, int itemId, string displayName, string suffix, ulong markerSkin)
        {
            Shortname = shortname;
            ItemId = itemId;
            DisplayName = displayName;
            Suffix = suffix;
            MarkerSkin = markerSkin;
        }
    }
}
