/*
 * Describes one glass variant: its item identity, display name and suffix, skin ids, guide link,
 * three colours and limb mode. Values are set through init-only properties, either in an object
 * initializer or through the five-argument constructor.
 */
using UnityEngine;

namespace JalleLin
{
    internal sealed class GlassVariant
    {
        internal string Shortname { get; init; }

        internal int ItemId { get; init; }

        internal string DisplayName { get; init; }

        /// <summary>
        /// Suffix defaults to empty, unlike the other strings, which stay null when they are not
        /// set.
        /// </summary>
        internal string Suffix { get; init; } = string.Empty;

        internal ulong MarkerSkin { get; init; }

        internal ulong SkinId { get; init; }

        internal string GuideUrl { get; init; }

        internal Color Base { get; init; }

        internal Color Secondary { get; init; }

        internal Color Accent { get; init; }

        internal LimbMode Mode { get; init; }

        internal GlassVariant()
        {
        }

        /// <summary>
        /// SkinId, GuideUrl, the colours and Mode keep their defaults here unless an initializer
        /// sets them. Mode then stays Off.
        /// </summary>
        internal GlassVariant(string shortname, int itemId, string displayName, string suffix, ulong markerSkin)
        {
            Shortname = shortname;
            ItemId = itemId;
            DisplayName = displayName;
            Suffix = suffix;
            MarkerSkin = markerSkin;
        }
    }

    /// <summary>How the static glass model's limbs move: not at all, or through its animator.</summary>
    internal enum LimbMode
    {
        Off,
        Advanced
    }
}
