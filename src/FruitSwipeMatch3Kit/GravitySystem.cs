/*
 * Runs while disabled by default and, once enabled, consumes an ApplyGravityData request. It reads
 * the first request's match size, index and direction, then runs ApplyGravityJob over the level's
 * tile data and waits for it to finish. After that it tags the tile now at the match index with
 * AddBoosterData when allowed and creates a FillEmptySlotsData entity carrying the same match
 * values. Finally it destroys every ApplyGravityData entity, so each batch of requests is handled
 * in a single update.
 */
namespace FruitSwipeMatch3Kit
{
    using Unity.Collections;
    using Unity.Entities;
    using Unity.Jobs;
    using Unity.Transforms;

    [UpdateInGroup(typeof(SimulationSystemGroup))]
    public class GravitySystem : JobComponentSystem
    {
        private EntityQuery query;

        private EntityArchetype fillEmptySlotsArchetype;
        private EndSimulationEntityCommandBufferSystem barrier;

        protected override void OnCreate()
        {
            // Starts disabled, so OnUpdate runs only after Enabled is set to true.
            this.Enabled = false;
            this.query = this.GetEntityQuery(ComponentType.ReadOnly<ApplyGravityData>());
            // Archetype for the one-component entity that carries the refill request created after
            // gravity is applied.
            this.fillEmptySlotsArchetype = this.EntityManager.CreateArchetype(typeof(FillEmptySlotsData));
            this.barrier = this.World.GetOrCreateSystem<EndSimulationEntityCommandBufferSystem>();
        }

        protected override JobHandle OnUpdate(JobHandle inputDeps)
        {
            // Index 0 below requires at least one ApplyGravityData entity. Only the first one's
            // values are used, but every request entity is destroyed afterwards.
            var applyGravityData = this.query.ToComponentDataArray<ApplyGravityData>(Allocator.TempJob);
            int matchSize = applyGravityData[0].MatchSize;
            int matchIndex = applyGravityData[0].MatchIndex;
            MoveDirection matchDir = applyGravityData[0].MatchDirection;
            // The TempJob copy is disposed as soon as the three values are copied out.
            applyGravityData.Dispose();
            return this.ApplyGravity(inputDeps, matchSize, matchIndex, matchDir);
        }

        /// <summary>
        /// Destroy cleared tiles and reorder remaining in slot
        /// </summary>
        /// <param name="inputDeps">An action to perform before the job execution</param>
        /// <param name="matchSize">The size value of the Match</param>
        /// <param name="matchIndex">The index of the Match in the grid</param>
        /// <param name="matchDir">The direction of the Match</param>
        /// <returns>Job Handle</returns>
        private JobHandle ApplyGravity(JobHandle inputDeps, int matchSize, int matchIndex, MoveDirection matchDir)
        {
            // Get the native data
            LevelCreationSystem levelCreationSystem = this.World.GetExistingSystem<LevelCreationSystem>();
            var tileEntities = levelCreationSystem.TileEntities;
            var width = levelCreationSystem.Width;
            int height = levelCreationSystem.Height;
            float spriteHeight = levelCreationSystem.GetSpriteHeight();

            // Create a job that hide match asset and reorder columns data
            var applyGravityJob = new ApplyGravityJob
            {
                Ecb = this.barrier.CreateCommandBuffer(),
                Tiles = tileEntities,
                TilePosition = this.GetComponentDataFromEntity<TilePosition>(),
                TranslationData = this.GetComponentDataFromEntity<Translation>(),
                Width = width,
                Height = height,
                HoleSlotData = this.GetComponentDataFromEntity<HoleSlotData>(),
                BlockerData = this.GetComponentDataFromEntity<BlockerData>(),
                SpriteHeight = spriteHeight
            };

            inputDeps = applyGravityJob.Schedule(inputDeps);
            // Makes the barrier wait for this job before playing back its command buffer.
            this.barrier.AddJobHandleForProducer(inputDeps);
            // Blocks until the job finishes, so the reads of tileEntities and the EntityManager
            // calls below see the job's results.
            inputDeps.Complete();

            // Add booster data to match
            Entity tileToTransformIntoBooster = tileEntities[matchIndex];

            // The booster is skipped while PlayerInputSystem reports a booster exploding, when the
            // entity no longer exists, or when it already has AddBoosterData. The last check keeps
            // AddComponentData from adding the same component twice.
            if (!this.World.GetExistingSystem<PlayerInputSystem>().IsBoosterExploding() && this.EntityManager.Exists(tileToTransformIntoBooster) && !this.EntityManager.HasComponent<AddBoosterData>(tileToTransformIntoBooster))
            {
                var addBoosterData = new AddBoosterData
                {
                    MatchSize = matchSize,
                    MatchDirection = matchDir
                };

                this.EntityManager.AddComponentData(tileToTransformIntoBooster, addBoosterData);
            }

            // Fill the empty slots with new tiles
            var fillEmptySlotsEntity = this.EntityManager.CreateEntity(this.fillEmptySlotsArchetype);

            var fillEmptySlotsData = new FillEmptySlotsData
            {
                MatchIndex = matchIndex,
                MatchSize = matchSize,
                MatchDirection = matchDir
            };

            // SetComponentData is used because the archetype already gave the entity its
            // FillEmptySlotsData component.
            this.EntityManager.SetComponentData(fillEmptySlotsEntity, fillEmptySlotsData);

            // Destroys every request entity matched by the query, including any whose values were
            // ignored above.
            var applyGravityEntities = this.query.ToEntityArray(Allocator.TempJob);
            for (int i = 0; i < applyGravityEntities.Length; i++)
            {
                this.EntityManager.DestroyEntity(applyGravityEntities[i]);
            }
            applyGravityEntities.Dispose();

            // The handle is already complete because of the Complete call earlier.
            return inputDeps;
        }
    }
}
