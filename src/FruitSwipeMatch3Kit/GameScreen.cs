/*
 * Starts a level from the scene: it queues a CreateLevelEvent for LevelCreationSystem, sets the
 * moves counter from the level asset, and hands the same asset to the powerup purchase widget.
 */
using Unity.Entities;
using UnityEngine;

namespace FruitSwipeMatch3Kit
{
    /// <summary>
    /// The game screen: starts the level, its moves counter and the powerup buttons.
    /// </summary>
    public class GameScreen : MonoBehaviour
    {
        [SerializeField] private BuyPowerupsWidget buyPowerupsWidget;
        [SerializeField] private int levelNumber = 1;

        void Start()
        {
            var world = World.DefaultGameObjectInjectionWorld;
            // Resources/Levels/{levelNumber} must exist; LevelCreationSystem loads the same path
            // when it handles the event.
            var levelData = Resources.Load<LevelData>("Levels/" + levelNumber);

            var levelEvent = world.EntityManager.CreateEntity(typeof(CreateLevelEvent));
            world.EntityManager.SetComponentData(levelEvent, new CreateLevelEvent { Number = levelNumber });

            var movesSystem = world.GetExistingSystem<UpdateRemainingMovesUiSystem>();
            movesSystem.Initialize(levelData.Moves);
            movesSystem.Enabled = true;

            buyPowerupsWidget.Initialize(levelData);
        }
    }
}
