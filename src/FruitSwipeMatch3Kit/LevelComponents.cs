namespace FruitSwipeMatch3Kit
{
    using Unity.Entities;

    /// <summary>
    /// Marks a hole in the board: no tile stands there, and falling tiles pass over it.
    /// </summary>
    public struct HoleSlotData : IComponentData
    {
    }

    public struct MatchHappenedEvent : IComponentData
    {
    }

    /// <summary>
    /// Marks a tile that gravity moved down, until it has been told that it fell.
    /// </summary>
    public struct TileFellData : IComponentData
    {
    }

    public struct ResolveCrusherPowerupEvent : IComponentData
    {
    }

    public struct ResolveBombPowerupEvent : IComponentData
    {
    }

    public struct ResolveSwapPowerupEvent : IComponentData
    {
    }

    public struct ResolveColorBombPowerupEvent : IComponentData
    {
    }
}
