// Each test loads the mod as the loader does and plays it through the host stand-in's level,
// player, pause and Mod Options menu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.StrawberryFriend;
using Celeste.Mod.StrawberryFriend.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test gets a new instance, so the constructor clears Everest.Modules and the static records
/// of sounds and drawings and points settings at a fresh folder, and Dispose unloads the loaded
/// modules. Parallel runs are turned off for the assembly because all of this state is static.
/// </summary>
public class ModTests : IDisposable
{
    static readonly string Root = FindRoot(AppContext.BaseDirectory);
    readonly string saves = Directory.CreateTempSubdirectory().FullName;
    Level level;

    /// <summary>
    /// Climbs from the test binaries' folder to the nearest folder holding everest.yaml; if none is
    /// found, GetDirectoryName reaches null and Path.Combine throws.
    /// </summary>
    static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "everest.yaml")) ? dir : FindRoot(Path.GetDirectoryName(dir));
    static StrawberryFriendModuleSettings Settings => StrawberryFriendModule.Settings;
    Player Player => level.Tracker.GetEntity<Player>();
    List<StrawberryFollower> Berries => level.Entities.FindAll<StrawberryFollower>();

    public ModTests()
    {
        Everest.Modules.Clear();
        Everest.PathSettings = saves;
        Audio.Played.Clear();
        MTexture.Drawn.Clear();
    }

    public void Dispose() => Everest.Modules.ForEach(m => m.Unload());

    void Load(bool pack = false)
    {
        // The pack goes first, so it is already in Everest.Modules when the mod's settings load
        // and its Load runs.
        if (pack) Everest.Loader.LoadDir(Path.Combine(Root, "stubs", "Niko_TexturePack"));
        Everest.Loader.LoadDir(Root);
    }

    void Start(bool enable = true)
    {
        Load();
        // Set after the mod loads, which may have read saved settings, and before the first room
        // loads, so that room already sees it.
        Settings.EnableBerry = enable;
        Engine.Scene = level = new Level(new Vector2(160, 90));
        level.LoadLevel(Player.IntroTypes.Respawn);
    }

    void Run(int frames, int moveX = 0)
    {
        level.Paused = false;
        Input.MoveX = moveX;
        for (int i = 0; i < frames; i++) { level.Update(); level.Render(); }
        Input.MoveX = 0;
    }

    static List<TextMenu.Item> Menu()
    {
        var menu = new TextMenu();
        StrawberryFriendModule.Instance.CreateModMenuSection(menu, true);
        // Flattened as in the example, so index 0 is the first top-level item, "Strawberry Friend"
        // in the label test below.
        return menu.Items.SelectMany(i => i is TextMenuExt.SubMenu sub ? sub.Items.Prepend(i) : [i]).ToList();
    }

    [Fact]
    public void LevelStartSpawnsOneCompanionBesideThePlayerOnlyWhenEnabled()
    {
        Start();
        // The player starts facing right, and the companion is expected behind it, on the left.
        Assert.Equal(Player.Center + new Vector2(-8, -7), Assert.Single(Berries).Position);
        Settings.EnableBerry = false;
        level.LoadLevel(Player.IntroTypes.Respawn);
        Assert.Empty(Berries);
    }

    [Fact]
    public void CompanionFollowsAndTurnsWithThePlayer()
    {
        Start();
        // In the player's own update, walking moves one pixel a frame, so 30 frames right end 30
        // pixels on; the 60 still frames let the companion catch up before its position is
        // checked.
        Run(30, 1);
        Run(60);
        var berry = Assert.Single(Berries);
        Assert.Equal(Player.Center + new Vector2(-8, -7), berry.Position);
        Run(60, -1);
        Run(60);
        // After turning left, the companion is expected on the right side and mirrored by a
        // negative horizontal scale.
        Assert.Equal(Player.Center + new Vector2(8, -7), berry.Position);
        Assert.True(berry.sprite.Scale.X < 0);
        Settings.EnableTurning = false;
        Run(1);
        Assert.True(berry.sprite.Scale.X > 0);
        Assert.Single(Berries);
    }

    [Fact]
    public void MenuSwitchAddsAndRemovesTheCompanionMidPlay()
    {
        Start(enable: false);
        Menu()[0].RightPressed();
        Run(5);
        Assert.Single(Berries);
        Assert.Equal(["event:/game/general/strawberry_touch"], Audio.Played);
        Menu()[0].LeftPressed();
        Run(1);
        Assert.Empty(Berries);
        Assert.Contains("event:/game/general/strawberry_get", Audio.Played);
    }

    [Fact]
    public void SwitchOnKeepsToTheCompanionAlreadyThere()
    {
        Start(enable: false);
        level.Add(new StrawberryFollower(Vector2.Zero));
        Menu()[0].RightPressed();
        Run(1);
        Assert.Single(Berries);
    }

    [Fact]
    public void DeathPlaysTheEffectThenRemovesTheCompanion()
    {
        Start();
        Player.Die(Vector2.Zero);
        // One frame after death the companion is still there while its effect draws only hair
        // textures, 32 of them black and 8 red; 60 more frames are expected to be enough for it to
        // go.
        Run(1);
        Assert.Single(Berries);
        Assert.All(MTexture.Drawn, d => Assert.Equal("characters/player/hair00", d.Path));
        Assert.Equal(32, MTexture.Drawn.Count(d => d.Color == Color.Black));
        Assert.Equal(8, MTexture.Drawn.Count(d => d.Color == Color.Red));
        Run(60);
        Assert.Empty(Berries);

        Settings.EnableDeathEffect = false;
        level.LoadLevel(Player.IntroTypes.Respawn);
        Player.Die(Vector2.Zero);
        Assert.Empty(Berries);
    }

    [Fact]
    public void MenuListsEverySettingAndAppliesItToTheCompanionAtOnce()
    {
        Start();
        var menu = Menu();
        // Indices used below: 1 is Berry Type, 4 Berry Size, 9 Glow and 12 Appear On Top.
        Assert.Equal(["Strawberry Friend", "Berry Type", "Berry X Offset", "Berry Y Offset", "Berry Size", "Effects", "Particles", "Pulse Sound",
            "Collection Sound", "Glow", "Death Effect", "Turn With Player", "Appear On Top"], menu.Select(i => i.Label));
        var berry = Berries[0];
        // Each check follows its press without running a frame, so the change must reach the live
        // companion immediately.
        menu[1].RightPressed();
        Assert.Equal("goldberry", berry.sprite.Id);
        menu[4].RightPressed();
        Assert.Equal(new Vector2(8 / 15f), berry.sprite.Scale);
        menu[9].LeftPressed();
        Assert.False(Settings.EnableBloom);
        Assert.False(berry.Components.OfType<BloomPoint>().Single().Visible);
        menu[12].RightPressed();
        Assert.True(berry.Depth < Player.Depth);
    }

    [Fact]
    public void PauseAppliesSettingsChangedOutsideTheMenu()
    {
        Start();
        Settings.BerrySize = 15;
        level.Pause();
        // A size of 15 is expected to mean scale 1, reached through the pause event alone, since
        // no menu item was pressed.
        Assert.Equal(Vector2.One, Berries[0].sprite.Scale);
    }

    [Theory]
    [InlineData(false, 0, 4)]
    [InlineData(true, 5, 12)]
    public void SavedPackLookIsKeptOnlyWithThePack(bool pack, int type, int looks)
    {
        File.WriteAllText(Path.Combine(saves, "modsettings-StrawberryFriend.celeste"), "BerryType: 5\n");
        Load(pack);
        Assert.Equal(type, Settings.BerryType);
        // Without the pack, the type list has 4 looks, the four berry ids GFX registers, and the
        // saved 5 falls back to 0; with the pack there are 12 and 5 is kept.
        Assert.Equal(looks, ((TextMenu.Option<int>)Menu()[1]).Values.Count);
    }

    [Fact]
    public void UnloadedModLeavesLevelsAlone()
    {
        Start();
        StrawberryFriendModule.Instance.Unload();
        Player.Die(Vector2.Zero);
        Assert.Empty(Berries[0].Components.OfType<BerryDeathEffect>());
        level.LoadLevel(Player.IntroTypes.Respawn);
        Assert.Empty(Berries);
    }

    [Fact]
    public void DeathEffectScalesFlashesAndEnds()
    {
        Load();
        Settings.BerrySize = 15;
        var effect = new BerryDeathEffect(Color.Red);
        effect.Draw(Vector2.Zero, Color.Red, 0.25f, null);
        Assert.All(MTexture.Drawn, d => Assert.Equal(new Vector2(0.75f), d.Scale));
        Assert.Equal(8, MTexture.Drawn.Count(d => d.Color == Color.Red));
        MTexture.Drawn.Clear();
        effect.Draw(Vector2.Zero, Color.Red, 0.75f, null);
        Assert.Equal(new Vector2(0.875f), MTexture.Drawn[0].Scale);
        Assert.Equal(8, MTexture.Drawn.Count(d => d.Color == Color.White));

        var ends = 0;
        effect.onEnd = () => ends++;
        new Entity(Vector2.Zero).Add(effect);
        int frames = 0;
        // Updates the bare entity until the effect leaves it; for example, a duration of 0.5
        // seconds at 1/60 per frame would need ceil(30) + 1 = 31 frames, with onEnd run exactly
        // once.
        for (; effect.Entity != null; frames++) effect.Entity.Update();
        Assert.Equal(1, ends);
        Assert.Equal(Math.Ceiling(effect.duration / Engine.DeltaTime) + 1, frames);
    }
}
