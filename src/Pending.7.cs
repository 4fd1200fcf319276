using System;

namespace JalleLin;

// Placeholder for issue #7 (plague suit item).
internal static partial class Plague
{
    internal static void TryInjectItems() => throw new NotImplementedException("issue #7");
}
