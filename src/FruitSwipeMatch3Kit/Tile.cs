namespace FruitSwipeMatch3Kit
{
    using UnityEngine;

    /// <summary>
    /// A colour tile on the board; its data lives in its entity's TileData.
    /// </summary>
    public class Tile : MonoBehaviour
    {
    }
}
