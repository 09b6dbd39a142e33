// Stand-in for the host's engine (Monocle), which is not rebuilt: only the members that the mod,
// the example and the tests call. Entities update and render for real; the renderer only notes
// what it was asked to draw.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Monocle;

public static class Engine
{
    public static Scene Scene { get; set; }
    /// <summary>
    /// Fixed at a sixtieth of a second, while Monocle's DeltaTime follows the real frame time and
    /// time rate.
    /// </summary>
    public static float DeltaTime => 1f / 60f;
}

public class TrackedAttribute : Attribute { }

public class EntityList : List<Entity>
{
    public List<T> FindAll<T>() where T : Entity => this.OfType<T>().ToList();
}

public class Scene
{
    public readonly EntityList Entities = new EntityList();
    public Tracker Tracker { get; }
    public Scene() { Tracker = new Tracker(this); }
    /// <summary>
    /// Adds at once; Monocle queues added and removed entities until the list next updates.
    /// </summary>
    public void Add(Entity entity) { Entities.Add(entity); entity.Scene = this; }
    public void Remove(Entity entity) { Entities.Remove(entity); entity.Scene = null; }
    public virtual void Update() { foreach (var e in Entities.ToArray()) if (e.Active && e.Scene == this) e.Update(); }
    public void Render() { foreach (var e in Entities.OrderByDescending(e => e.Depth).ToArray()) if (e.Visible) e.Render(); }
}

public class Tracker
{
    readonly Scene scene;
    public Tracker(Scene scene) { this.scene = scene; }
    IEnumerable<T> Tracked<T>() where T : Entity => Attribute.IsDefined(typeof(T), typeof(TrackedAttribute)) ? scene.Entities.OfType<T>() : throw new Exception($"{typeof(T).Name} is not [Tracked]");
    public T GetEntity<T>() where T : Entity => Tracked<T>().FirstOrDefault();
    public int CountEntities<T>() where T : Entity => Tracked<T>().Count();
}

public class Entity
{
    public Vector2 Position;
    public int Depth;
    public bool Visible = true, Active = true;
    public readonly List<Component> Components = new List<Component>();
    public Scene Scene { get; internal set; }
    public Vector2 Center => Position;
    public Entity(Vector2 position) { Position = position; }
    public void Add(Component component) { Components.Add(component); component.Entity = this; }
    public void Remove(Component component) { Components.Remove(component); component.Entity = null; }
    public virtual void Update() { foreach (var c in Components.ToArray()) if (c.Active && c.Entity == this) c.Update(); }
    public virtual void Render() { foreach (var c in Components.ToArray()) if (c.Visible && c.Entity == this) c.Render(); }
    public void RemoveSelf() => Scene?.Remove(this);
}

public class Component
{
    public Entity Entity { get; internal set; }
    public bool Active, Visible;
    public Component(bool active, bool visible) { Active = active; Visible = visible; }
    public virtual void Update() { }
    public virtual void Render() { }
    public void RemoveSelf() => Entity?.Remove(this);
}

public static class Calc
{
    public static float Approach(float val, float target, float maxMove) => val > target ? Math.Max(val - maxMove, target) : Math.Min(val + maxMove, target);
    public static Vector2 AngleToVector(float angle, float length) => new Vector2(MathF.Cos(angle) * length, MathF.Sin(angle) * length);
}

public static class Ease
{
    public static float CubeOut(float t) => 1f - (1f - t) * (1f - t) * (1f - t);
}

public class MTexture
{
    public static readonly List<(string Path, Vector2 Position, Color Color, Vector2 Scale)> Drawn = new();
    public readonly string AtlasPath;
    public MTexture(string atlasPath) { AtlasPath = atlasPath; }
    public override string ToString() => AtlasPath;
    public void DrawCentered(Vector2 position, Color color, Vector2 scale) => Drawn.Add((AtlasPath, position, color, scale));
}

public class Atlas
{
    readonly Dictionary<string, MTexture> textures = new();
    public bool Has(string path) => textures.ContainsKey(path);
    public MTexture this[string path] { get => textures[path]; set => textures[path] = value; }
}

public class Sprite : Component
{
    readonly Dictionary<string, MTexture[]> animations;
    public readonly string Id;
    public Vector2 Scale = Vector2.One;
    public Color Color = Color.White;
    public MTexture Texture { get; private set; }
    public Sprite(string id, Dictionary<string, MTexture[]> animations) : base(false, true) { Id = id; this.animations = animations; }
    public bool Has(string id) => animations.ContainsKey(id);
    public MTexture GetFrame(string id, int index) => animations[id][index];
    /// <summary>
    /// Shows only the first frame and never advances, unlike Monocle's Sprite, which animates over
    /// time.
    /// </summary>
    public void Play(string id) => Texture = animations[id][0];
    public override void Render() => Texture?.DrawCentered(Entity.Position, Color, Scale);
}

public class ParticleType { }

public class ParticleSystem
{
    public int Emitted;
    /// <summary>
    /// Only counts; the real system creates, moves and draws particles.
    /// </summary>
    public void Emit(ParticleType type, int amount, Vector2 position, Vector2 positionRange) => Emitted += amount;
}
