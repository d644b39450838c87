/*
 * Component that tags a scene object with a SlotType for the board.
 */
namespace FruitSwipeMatch3Kit
{
    using UnityEngine;

    public class Slot : MonoBehaviour
    {
        public SlotType Type;
    }
}
