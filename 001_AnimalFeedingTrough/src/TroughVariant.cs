/*
 * Names the ten trough shapes, from Standard to ChickenBowl.
 */
namespace AnimalFeedingTrough
{
    internal enum TroughVariant
    {
        Standard,
        Compact,
        Small,
        Curved,
        CurvedCompact,
        CurvedTiny,
        Corner,
        CornerCompact,
        CornerTiny,
        ChickenBowl
    }
}
