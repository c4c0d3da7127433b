// Stand-in of the game's TaleWorlds.Engine: the scene, its entities, cameras, sound and particle ids.
// Nothing is rendered or heard: particles and sounds are ids only.
using System;
using System.Collections.Generic;
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    [Flags]
    public enum BodyFlags
    {
        None = 0,
        AILimiter = 1,
        Barrier = 2,
        MissileOnly = 4
    }

    public class Scene
    {
        public List<GameEntity> Entities { get; } = new List<GameEntity>();

        /// <summary>
        /// This stub spawns nothing, while the game creates a burst of the given particle system at
        /// the frame.
        /// </summary>
        public void CreateBurstParticle(int particleId, MatrixFrame frame)
        {
        }
    }

    public class GameEntity
    {
        private MatrixFrame _frame = MatrixFrame.Identity;

        public string Name { get; private set; }
        public Scene Scene { get; private set; }
        public BodyFlags BodyFlag { get; private set; }
        public Vec3 GlobalPosition => _frame.origin;

        /// <summary>
        /// No prefab is loaded here and callScriptCallbacks is ignored. The entity only gets the
        /// prefab name and joins the scene's list, whereas the game builds the entity from the
        /// prefab.
        /// </summary>
        public static GameEntity Instantiate(Scene scene, string prefabName, bool callScriptCallbacks)
        {
            GameEntity entity = new GameEntity { Name = prefabName, Scene = scene };
            scene.Entities.Add(entity);
            return entity;
        }

        public MatrixFrame GetFrame() => _frame;
        public void SetFrame(ref MatrixFrame frame) => _frame = frame;
        public void SetLocalPosition(Vec3 position) => _frame.origin = position;
        public void RemoveBodyFlags(BodyFlags flags) => BodyFlag &= ~flags;
        public void Remove(int removeReason) => Scene.Entities.Remove(this);

        public void RemoveAllChildren()
        {
        }

        public void SetPhysicsState(bool isEnabled, bool setChildren)
        {
        }
    }

    public class Camera
    {
        public MatrixFrame Frame { get; set; } = MatrixFrame.Identity;
        public Vec3 Position => Frame.origin;

        public static Camera CreateCamera() => new Camera();

        public void FillParametersFrom(Camera camera) => Frame = camera.Frame;

        public void LookAt(Vec3 position, Vec3 target, Vec3 upVector)
        {
            Vec3 forward = (target - position).NormalizedCopy();
            Vec3 side = Vec3.CrossProduct(forward, upVector).NormalizedCopy();
            Frame = new MatrixFrame { origin = position, rotation = new Mat3 { s = side, f = forward, u = Vec3.CrossProduct(side, forward) } };
        }

        /// <summary>
        /// Neither field-of-view setter stores anything in this stub, unlike the engine camera,
        /// which changes its projection.
        /// </summary>
        public void SetFovVertical(float verticalFov, float aspectRatio, float near, float far)
        {
        }

        public void SetFovHorizontal(float horizontalFov, float aspectRatio, float near, float far)
        {
        }

        public void ReleaseCamera()
        {
        }
    }

    // Gives each name the engine is asked for an id of its own.
    internal class NameIds
    {
        private readonly List<string> _names = new List<string>();

        public int Get(string name)
        {
            if (!_names.Contains(name))
                _names.Add(name);
            return _names.IndexOf(name);
        }
    }

    public class SoundEvent
    {
        private static readonly NameIds EventIds = new NameIds();

        public int EventId { get; private set; }

        public static int GetEventIdFromString(string eventName) => EventIds.Get(eventName);

        public static SoundEvent CreateEvent(int soundEventId, Scene scene) => new SoundEvent { EventId = soundEventId };
    }

    public static class ParticleSystemManager
    {
        private static readonly NameIds ParticleSystemIds = new NameIds();

        public static int GetRuntimeIdByName(string particleSystemName) => ParticleSystemIds.Get(particleSystemName);
    }
}
