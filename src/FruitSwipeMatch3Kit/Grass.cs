/*
 * Blocker subclass with no members of its own beyond Type.
 */
namespace FruitSwipeMatch3Kit
{
    using UnityEngine;

    public class Grass : Blocker
    {
    }
}
