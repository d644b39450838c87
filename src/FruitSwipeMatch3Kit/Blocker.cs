/*
 * Component that tags a scene object with a BlockerType for the board.
 */
namespace FruitSwipeMatch3Kit
{
    using UnityEngine;

    public class Blocker : MonoBehaviour
    {
        public BlockerType Type;
    }
}
