// Stand-in for the host game, which is not rebuilt: only the members that the mod, the example
// and the tests call. Sounds and particles are only noted; the art is blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Monocle;
using MonoMod.RuntimeDetour;

namespace Celeste;

public static class GFX
{
    public static readonly Atlas Game = new Atlas();
    public static readonly SpriteBank SpriteBank = new SpriteBank();
    static GFX()
    {
        Game["characters/player/hair00"] = new MTexture("characters/player/hair00");
        foreach (var id in new[] { "strawberry", "goldberry", "moonberry", "ghostberry" })
            SpriteBank.Add(id, "idle", $"collectables/{id}/normal00");
    }
}

public class SpriteBank
{
    readonly Dictionary<string, Dictionary<string, MTexture[]>> looks = new();
    public void Add(string id, string animation, params string[] frames)
    {
        foreach (var f in frames) GFX.Game[f] = new MTexture(f);
        looks[id] = new() { [animation] = frames.Select(f => GFX.Game[f]).ToArray() };
    }
    public Sprite Create(string id) => looks.TryGetValue(id, out var animations) ? new Sprite(id, animations) : throw new KeyNotFoundException($"no sprite '{id}' in the sprite bank");
    public void Load(string file)
    {
        foreach (var sprite in XElement.Load(file).Elements())
            foreach (var anim in sprite.Elements().Where(a => (string)a.Attribute("id") == "idle"))
                Add(sprite.Name.LocalName, "idle", ((string)anim.Attribute("frames") ?? "0").Split(',').Select(i => $"{sprite.Attribute("path")?.Value}{anim.Attribute("path")?.Value}{int.Parse(i):00}").ToArray());
    }
}

public enum Facings { Left = -1, Right = 1 }

public static class Input
{
    public static int MoveX;
}

public class Level : Scene
{
    public bool Paused;
    public readonly Vector2 Spawn;
    public readonly ParticleSystem ParticlesFG = new ParticleSystem();
    public Level(Vector2 spawn) { Spawn = spawn; }
    public override void Update() { if (!Paused) base.Update(); }
    /// <summary>
    /// Only sets Paused and raises the pause event; the game's Pause also opens the pause menu.
    /// </summary>
    public void Pause(int startIndex = 0, bool minimal = false, bool quickReset = false) { Paused = true; Mod.Everest.Events.Level.Pause(this, startIndex, minimal, quickReset); }
    public void LoadLevel(Player.IntroTypes playerIntro, bool isFromLoader = false) =>
        HookChain.Wrap(On.Celeste.Level.LoadLevelHooks, new On.Celeste.Level.orig_LoadLevel(LoadRoom), (hook, orig) => (s, p, f) => hook(orig, s, p, f))(this, playerIntro, isFromLoader);
    static void LoadRoom(Level self, Player.IntroTypes playerIntro, bool isFromLoader)
    {
        foreach (var e in self.Entities.ToArray()) self.Remove(e);
        self.Add(new Player(self.Spawn));
    }
}

[Tracked]
public class Player : Entity
{
    public enum IntroTypes { Transition, Respawn, None }
    public Facings Facing = Facings.Right;
    public Player(Vector2 position) : base(position) { }
    public override void Update() => HookChain.Wrap(On.Celeste.Player.UpdateHooks, new On.Celeste.Player.orig_Update(self => self.Walk()), (hook, orig) => s => hook(orig, s))(this);
    void Walk()
    {
        base.Update();
        if (Input.MoveX != 0) { Position.X += Input.MoveX; Facing = (Facings)Math.Sign(Input.MoveX); }
    }
    /// <summary>
    /// Removes the player at once and returns nothing, unlike the game, where dying plays an
    /// animation and returns the dead body.
    /// </summary>
    public void Die(Vector2 direction) { Mod.Everest.Events.Player.Die(this); RemoveSelf(); }
}

public static class Audio
{
    public static readonly List<string> Played = new();
    /// <summary>
    /// Only records the event path; the game's Audio.Play plays the sound event.
    /// </summary>
    public static void Play(string path, Vector2 position) => Played.Add(path);
}

public class BloomPoint : Component
{
    /// <summary>
    /// Alpha and radius are dropped here, unlike the game's BloomPoint, which keeps them.
    /// </summary>
    public BloomPoint(float alpha, float radius) : base(false, true) { }
}

public class Strawberry
{
    public static readonly ParticleType P_Glow = new ParticleType();
}

public static class Dialog
{
    static readonly Dictionary<string, string> lines = new();
    public static void Load(string file)
    {
        foreach (var line in File.ReadLines(file).Select(l => l.Trim()).Where(l => !l.StartsWith('#') && l.Contains('=')))
            lines[line[..line.IndexOf('=')].Trim()] = line[(line.IndexOf('=') + 1)..].Trim();
    }
    public static string Clean(string key) => lines.TryGetValue(key, out var text) ? text : $"[{key}]";
}

public static class DialogExt
{
    public static string DialogClean(this string key) => Dialog.Clean(key);
}

public class TextMenu
{
    public readonly List<Item> Items = new();
    public TextMenu Add(Item item) { Items.Add(item); return this; }

    public class Item
    {
        public string Label;
        public virtual void LeftPressed() { }
        public virtual void RightPressed() { }
    }

    public class Option<T> : Item
    {
        public readonly List<Tuple<string, T>> Values = new();
        public int Index;
        Action<T> onChange;
        public Option(string label) { Label = label; }
        public Option<T> Change(Action<T> action) { onChange = action; return this; }
        public override void LeftPressed() { if (Index > 0) onChange?.Invoke(Values[--Index].Item2); }
        public override void RightPressed() { if (Index < Values.Count - 1) onChange?.Invoke(Values[++Index].Item2); }
    }

    public class Slider : Option<int>
    {
        public Slider(string label, Func<int, string> values, int min, int max, int value) : base(label)
        {
            for (int i = min; i <= max; i++) Values.Add(Tuple.Create(values(i), i));
            Index = Math.Clamp(value - min, 0, max - min);
        }
    }

    public class OnOff : Option<bool>
    {
        public OnOff(string label, bool on) : base(label) { Values.Add(Tuple.Create("OFF", false)); Values.Add(Tuple.Create("ON", true)); Index = on ? 1 : 0; }
    }
}

public static class TextMenuExt
{
    public class SubMenu : TextMenu.Item
    {
        public readonly List<TextMenu.Item> Items = new();
        public SubMenu(string label, bool enterOnSelect) { Label = label; }
        public SubMenu Add(TextMenu.Item item) { Items.Add(item); return this; }
    }
}
