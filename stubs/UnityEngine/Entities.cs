// Stand-in for the engine's entity-component-system packages (Unity.Entities, Unity.Collections,
// Unity.Jobs, Unity.Transforms): a world that creates every system and updates each enabled one per
// frame when its queries match (or it always updates), entities with struct components, queries,
// command buffers played back at the end-of-simulation barrier, and jobs that run when scheduled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] items;
        public NativeArray(int length, Allocator allocator) { items = new T[length]; }
        /// <summary>
        /// The array is wrapped, not copied, so writes through this NativeArray reach the caller's
        /// array, unlike Unity.Collections, which copies into new native memory, and Dispose frees
        /// nothing.
        /// </summary>
        public NativeArray(T[] array, Allocator allocator) { items = array; }
        public int Length => items.Length;
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public void Dispose() { }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
        public void Complete() { }
    }

    public interface IJob
    {
        void Execute();
    }

    public static class IJobExtensions
    {
        /// Runs the job at once.
        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn = default) where T : struct, IJob
        {
            // The job runs on the calling thread before Schedule returns, so Complete has nothing
            // to wait for, unlike Unity's job system, which runs scheduled jobs on worker threads.
            job.Execute();
            return dependsOn;
        }
    }
}

namespace Unity.Transforms
{
    public struct Translation : Entities.IComponentData
    {
        public UnityEngine.Vector3 Value;
    }
}

namespace Unity.Entities
{
    public interface IComponentData { }

    public struct Entity : IEquatable<Entity>
    {
        public int Index, Version;
        public static Entity Null => default;
        public bool Equals(Entity o) => Index == o.Index && Version == o.Version;
        public override bool Equals(object o) => o is Entity e && Equals(e);
        public override int GetHashCode() => Index;
        public static bool operator ==(Entity a, Entity b) => a.Equals(b);
        public static bool operator !=(Entity a, Entity b) => !a.Equals(b);
        public override string ToString() => "Entity(" + Index + ")";
    }

    public struct ComponentType
    {
        public Type Type;
        public static ComponentType ReadOnly<T>() => new ComponentType { Type = typeof(T) };
        public static implicit operator ComponentType(Type t) => new ComponentType { Type = t };
    }

    public struct EntityArchetype
    {
        internal ComponentType[] types;
    }

    public class EntityManager
    {
        readonly Dictionary<Entity, Dictionary<Type, object>> entities = new Dictionary<Entity, Dictionary<Type, object>>();
        int next = 1;

        internal IEnumerable<Entity> With(Type[] types) =>
            entities.Where(e => types.All(e.Value.ContainsKey)).Select(e => e.Key).OrderBy(e => e.Index).ToList();

        public EntityArchetype CreateArchetype(params ComponentType[] types) => new EntityArchetype { types = types };

        public Entity CreateEntity(params ComponentType[] types)
        {
            // Indices count up from 1, are never reused, and every version is 1, unlike Unity,
            // which recycles a destroyed entity's index with a higher version.
            var e = new Entity { Index = next++, Version = 1 };
            entities[e] = types.ToDictionary(t => t.Type, t => Activator.CreateInstance(t.Type));
            return e;
        }

        public Entity CreateEntity(EntityArchetype archetype) => CreateEntity(archetype.types);

        public bool Exists(Entity e) => entities.ContainsKey(e);

        public bool HasComponent<T>(Entity e) => entities.TryGetValue(e, out var c) && c.ContainsKey(typeof(T));

        public T GetComponentData<T>(Entity e) where T : struct, IComponentData =>
            entities.TryGetValue(e, out var c) && c.TryGetValue(typeof(T), out var v) ? (T)v
                : throw new ArgumentException(e + " has no " + typeof(T).Name);

        public void SetComponentData<T>(Entity e, T data) where T : struct, IComponentData
        {
            if (!HasComponent<T>(e)) throw new ArgumentException(e + " has no " + typeof(T).Name);
            entities[e][typeof(T)] = data;
        }

        public void AddComponentData<T>(Entity e, T data) where T : struct, IComponentData
        {
            if (!Exists(e)) throw new ArgumentException(e + " does not exist");
            entities[e][typeof(T)] = data;
        }

        public bool RemoveComponent<T>(Entity e) => entities.TryGetValue(e, out var c) && c.Remove(typeof(T));

        public void DestroyEntity(Entity e) => entities.Remove(e);

        public void DestroyEntity(EntityQuery q)
        {
            foreach (var e in q.Entities()) entities.Remove(e);
        }
    }

    public class EntityQuery
    {
        readonly EntityManager manager;
        internal readonly Type[] types;

        internal EntityQuery(EntityManager manager, ComponentType[] types)
        {
            this.manager = manager;
            this.types = types.Select(t => t.Type).ToArray();
        }

        internal IEnumerable<Entity> Entities() => manager.With(types);
        public bool IsEmptyIgnoreFilter => !Entities().Any();
        public NativeArray<Entity> ToEntityArray(Allocator allocator) => new NativeArray<Entity>(Entities().ToArray(), allocator);

        public NativeArray<T> ToComponentDataArray<T>(Allocator allocator) where T : struct, IComponentData =>
            new NativeArray<T>(Entities().Select(manager.GetComponentData<T>).ToArray(), allocator);
    }

    public struct ComponentDataFromEntity<T> where T : struct, IComponentData
    {
        internal EntityManager manager;
        public bool HasComponent(Entity e) => manager.HasComponent<T>(e);
        public T this[Entity e] { get => manager.GetComponentData<T>(e); set => manager.SetComponentData(e, value); }
    }

    /// Records changes and makes them at playback.
    public class EntityCommandBuffer
    {
        readonly List<Action<EntityManager>> commands = new List<Action<EntityManager>>();
        public void DestroyEntity(Entity e) => commands.Add(m => m.DestroyEntity(e));
        public void AddComponent<T>(Entity e, T data) where T : struct, IComponentData => commands.Add(m => m.AddComponentData(e, data));

        public void Playback(EntityManager manager)
        {
            foreach (var c in commands) c(manager);
            commands.Clear();
        }
    }

    [AttributeUsage(AttributeTargets.Class)] public class AlwaysUpdateSystemAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisableAutoCreationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class UpdateInGroupAttribute : Attribute { public UpdateInGroupAttribute(Type group) { } }

    public abstract class ComponentSystemBase
    {
        readonly List<EntityQuery> queries = new List<EntityQuery>();
        public bool Enabled = true;
        public World World { get; internal set; }
        public EntityManager EntityManager => World.EntityManager;

        protected virtual void OnCreate() { }
        internal void Create() => OnCreate();
        internal abstract void Update();

        internal bool ShouldRun() => Enabled &&
            (GetType().IsDefined(typeof(AlwaysUpdateSystemAttribute), true) || queries.Count == 0 || queries.Any(q => !q.IsEmptyIgnoreFilter));

        protected EntityQuery GetEntityQuery(params ComponentType[] types)
        {
            var q = new EntityQuery(EntityManager, types);
            queries.Add(q);
            return q;
        }

        public ComponentDataFromEntity<T> GetComponentDataFromEntity<T>(bool isReadOnly = false) where T : struct, IComponentData =>
            new ComponentDataFromEntity<T> { manager = EntityManager };
    }

    public abstract class ComponentSystem : ComponentSystemBase
    {
        protected EntityCommandBuffer PostUpdateCommands { get; private set; }
        protected EntityQueryBuilder Entities => new EntityQueryBuilder(EntityManager);
        protected abstract void OnUpdate();

        internal override void Update()
        {
            PostUpdateCommands = new EntityCommandBuffer();
            OnUpdate();
            PostUpdateCommands.Playback(EntityManager);
        }
    }

    public abstract class JobComponentSystem : ComponentSystemBase
    {
        protected abstract JobHandle OnUpdate(JobHandle inputDeps);
        internal override void Update() => OnUpdate(default).Complete();
    }

    public struct EntityQueryBuilder
    {
        readonly EntityManager manager;
        readonly Type[] all;

        internal EntityQueryBuilder(EntityManager manager, Type[] all = null) { this.manager = manager; this.all = all ?? new Type[0]; }

        public EntityQueryBuilder WithAll<T>() => new EntityQueryBuilder(manager, all.Append(typeof(T)).ToArray());

        public void ForEach(Action<Entity> action)
        {
            foreach (var e in manager.With(all)) action(e);
        }
    }

    public class SimulationSystemGroup { }

    public abstract class EntityCommandBufferSystem : ComponentSystemBase
    {
        readonly List<EntityCommandBuffer> buffers = new List<EntityCommandBuffer>();

        public EntityCommandBuffer CreateCommandBuffer()
        {
            var b = new EntityCommandBuffer();
            buffers.Add(b);
            return b;
        }

        public void AddJobHandleForProducer(JobHandle producer) { }

        internal override void Update()
        {
            foreach (var b in buffers) b.Playback(EntityManager);
            buffers.Clear();
        }
    }

    public class EndSimulationEntityCommandBufferSystem : EntityCommandBufferSystem { }

    public class World
    {
        static World defaultWorld;
        readonly List<ComponentSystemBase> systems = new List<ComponentSystemBase>();
        public EntityManager EntityManager { get; } = new EntityManager();

        /// Made on first use with every system of the loaded assemblies, as the engine's default world is.
        public static World DefaultGameObjectInjectionWorld
        {
            get
            {
                if (defaultWorld == null)
                {
                    defaultWorld = new World();
                    foreach (var t in UnityEngine.Engine.AllTypes()
                                 .Where(t => typeof(ComponentSystemBase).IsAssignableFrom(t) && !t.IsAbstract && !t.IsDefined(typeof(DisableAutoCreationAttribute), false))
                                 .OrderBy(t => t == typeof(EndSimulationEntityCommandBufferSystem)).ThenBy(t => t.Name))
                        defaultWorld.GetOrCreateSystem(t);
                }
                return defaultWorld;
            }
            set => defaultWorld = value;
        }

        public T GetExistingSystem<T>() where T : ComponentSystemBase => systems.OfType<T>().FirstOrDefault();

        public T GetOrCreateSystem<T>() where T : ComponentSystemBase => (T)GetOrCreateSystem(typeof(T));

        ComponentSystemBase GetOrCreateSystem(Type t)
        {
            var s = systems.FirstOrDefault(t.IsInstanceOfType);
            if (s != null) return s;
            s = (ComponentSystemBase)Activator.CreateInstance(t, true);
            s.World = this;
            systems.Add(s);
            s.Create();
            return s;
        }

        /// One frame of the default world: each system that should run, the barrier last.
        internal static void UpdateAll()
        {
            if (defaultWorld == null) return;
            foreach (var s in defaultWorld.systems.OrderBy(s => s is EntityCommandBufferSystem).ToList())
                if (s.ShouldRun()) UnityEngine.Engine.Guard(s.Update);
        }
    }

    /// Joins a GameObject to an entity of the default world; the object follows the entity's Translation.
    public class GameObjectEntity : UnityEngine.MonoBehaviour
    {
        public Entity Entity { get; private set; }
        public EntityManager EntityManager => World.DefaultGameObjectInjectionWorld.EntityManager;

        void Awake() { Entity = EntityManager.CreateEntity(); }

        void Update()
        {
            if (EntityManager.HasComponent<Transforms.Translation>(Entity))
                transform.position = EntityManager.GetComponentData<Transforms.Translation>(Entity).Value;
        }

        void OnDestroy() { EntityManager.DestroyEntity(Entity); }
    }
}
