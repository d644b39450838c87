namespace FruitSwipeMatch3Kit
{
    using UnityEngine;

    /// <summary>
    /// The scene's particle pools. There is no particle art here, so it holds nothing.
    /// </summary>
    public class ParticlePools : MonoBehaviour
    {
    }
}
