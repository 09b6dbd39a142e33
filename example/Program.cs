// The host's part, which the game and its loader do for a real mod: load the mod folders given
// as arguments, start a level, then play it from commands on standard input (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using Celeste;
using Celeste.Mod;
using Microsoft.Xna.Framework;
using Monocle;

// Loads each mod folder given as an argument through Everest.Loader, starts a level with spawn
// (160, 90), then runs one command per standard-input line until input ends, printing the scene
// after each recognized command. Pause rebuilds the flat menu list that press indexes, so press
// reaches only items listed by the latest pause. At end of input every module is unloaded and its
// settings saved.
Everest.PathSettings = "Saves";
foreach (var dir in args)
    Everest.Loader.LoadDir(dir);
var level = new Level(new Vector2(160, 90));
Engine.Scene = level;
// Comes after the mods load, so any LoadLevel hooks their Load added already wrap this first room
// load.
level.LoadLevel(Player.IntroTypes.Respawn);
var menu = new List<TextMenu.Item>();
PrintState();

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words)
    {
        case ["pause"]:
            level.Pause();
            var section = new TextMenu();
            foreach (var module in Everest.Modules)
                module.CreateModMenuSection(section, true);
            // A submenu becomes its own entry followed by its items, so a top-level switch
            // followed by a submenu holding two items is numbered 1, 2, 3, 4.
            menu = section.Items.SelectMany(i => i is TextMenuExt.SubMenu sub ? sub.Items.Prepend(i) : new[] { i }).ToList();
            for (int i = 0; i < menu.Count; i++)
                Console.WriteLine($"{i + 1}. {menu[i].Label}{Shown(menu[i])}");
            break;
        case ["press", var n, "left" or "right"] when int.TryParse(n, out int item) && item >= 1 && item <= menu.Count:
            if (words[2] == "left") menu[item - 1].LeftPressed(); else menu[item - 1].RightPressed();
            Console.WriteLine($"{menu[item - 1].Label}{Shown(menu[item - 1])}");
            break;
        // The direction part must be empty or a single left or right; "run 0" only unpauses and
        // prints, while "run 10 right" sets MoveX to 1 for ten update and render pairs.
        case ["run", var f, .. var way] when int.TryParse(f, out int frames) && frames >= 0 && way is [] or ["left"] or ["right"]:
            level.Paused = false;
            Input.MoveX = way is ["left"] ? -1 : way is ["right"] ? 1 : 0;
            for (int i = 0; i < frames; i++)
            {
                level.Update();
                level.Render();
            }
            Input.MoveX = 0;
            break;
        case ["die"]:
            level.Tracker.GetEntity<Player>()?.Die(Vector2.Zero);
            break;
        case ["respawn"]:
            level.LoadLevel(Player.IntroTypes.Respawn);
            break;
        default:
            Console.WriteLine($"unknown command '{line}': pause, press N left|right, run FRAMES [left|right], die, respawn");
            // Skips PrintState, so what was heard, emitted and drawn keeps adding up until the
            // next recognized command prints it.
            continue;
    }
    PrintState();
}
foreach (var module in Everest.Modules)
{
    module.Unload();
    module.SaveSettings();
}

static string Shown(TextMenu.Item item) => item is TextMenu.Option<int> slider ? ": " + slider.Values[slider.Index].Item1
    : item is TextMenu.Option<bool> onOff ? ": " + onOff.Values[onOff.Index].Item1 : "";

// Reading and then clearing Audio.Played, MTexture.Drawn and the particle count makes each report
// cover only the time since the previous one.
void PrintState()
{
    var player = level.Tracker.GetEntity<Player>();
    Console.WriteLine(player == null ? "  player: none" : $"  player {player.Position} facing {player.Facing}");
    foreach (var e in level.Entities.Where(e => e is not Player))
    {
        var sprite = e.Components.OfType<Sprite>().FirstOrDefault();
        var bloom = e.Components.OfType<BloomPoint>().FirstOrDefault();
        dynamic death = e.Components.FirstOrDefault(c => c.GetType().Name == "BerryDeathEffect");
        Console.WriteLine($"  {e.GetType().Name} {e.Position} look {sprite?.Id} ({sprite?.GetFrame("idle", 0)}) scale {sprite?.Scale} depth {e.Depth}"
            + $" bloom {(bloom?.Visible == true ? "shown" : "hidden")}{(death == null ? "" : $" death effect {(float)death.percent:P0}")}");
    }
    Console.WriteLine($"  sounds: [{string.Join(", ", Audio.Played)}] particles: {level.ParticlesFG.Emitted}"
        + $" drawn: [{string.Join(", ", MTexture.Drawn.GroupBy(d => d.Path).Select(g => $"{g.Key} x{g.Count()}"))}]");
    Audio.Played.Clear();
    MTexture.Drawn.Clear();
    level.ParticlesFG.Emitted = 0;
}
