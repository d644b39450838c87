/*
 * Component system whose update does nothing; it only carries the public
 * IsPlayerComingFromLevelScreen flag, false by default.
 */
namespace FruitSwipeMatch3Kit
{
    using Unity.Entities;

    public class GameProgressionSystem : ComponentSystem
    {
        public bool IsPlayerComingFromLevelScreen = false;

        private EntityQuery query;

        protected override void OnUpdate()
        {
        }
    }
}
