namespace FruitSwipeMatch3Kit
{
    using Unity.Entities;

    /// <summary>
    /// Holds the input state that the powerups and gravity read. Swipe input itself is not part of this layer.
    /// </summary>
    public class PlayerInputSystem : ComponentSystem
    {
        public bool isLinkToClean;
        private bool inputLocked;
        private bool boosterExploding;

        public void LockInput()
        {
            inputLocked = true;
        }

        public bool IsBoosterExploding()
        {
            return boosterExploding;
        }

        protected override void OnUpdate()
        {
        }
    }
}
