/*
 * Slot subclass that adds nothing beyond the inherited Type field.
 */
namespace FruitSwipeMatch3Kit
{
    using UnityEngine;

    public class Ice : Slot
    {
    }
}
