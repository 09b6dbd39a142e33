// Stand-in for the mod loader (Everest), which is not rebuilt: only the members that the mod, the
// example and the tests call. It loads mod folders, their settings, dialog and sprites for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using YamlDotNet.Serialization;

namespace Celeste.Mod;

public enum LogLevel { Verbose, Debug, Info, Warn, Error }

public static class Logger
{
    static readonly Dictionary<string, LogLevel> levels = new();
    public static void SetLogLevel(string tag, LogLevel level) => levels[tag] = level;
    public static void Log(LogLevel level, string tag, string message) { if (level >= levels.GetValueOrDefault(tag)) Console.WriteLine($"[{tag}] {message}"); }
    public static void Log(string tag, string message) => Log(LogLevel.Verbose, tag, message);
}

public class EverestModuleMetadata
{
    public string Name { get; set; }
    public string DLL { get; set; }
}

public class EverestModuleSettings { }
public class SettingNameAttribute : Attribute { public readonly string Name; public SettingNameAttribute(string name) { Name = name; } }
/// <summary>
/// The range is discarded, and CreateModMenuSection builds no slider for int properties, whereas
/// Everest keeps Min and Max and makes a slider from them.
/// </summary>
public class SettingRangeAttribute : Attribute { public SettingRangeAttribute(int min, int max) { } }
public class SettingIgnoreAttribute : Attribute { }

public abstract class EverestModule
{
    public EverestModuleMetadata Metadata;
    public EverestModuleSettings _Settings;
    public virtual Type SettingsType => null;
    public abstract void Load();
    public abstract void Unload();
    string SettingsFile => Path.Combine(Everest.PathSettings, $"modsettings-{Metadata.Name}.celeste");

    public void LoadSettings()
    {
        if (SettingsType == null) return;
        var saved = File.Exists(SettingsFile) ? new DeserializerBuilder().IgnoreUnmatchedProperties().Build().Deserialize(File.ReadAllText(SettingsFile), SettingsType) : null;
        _Settings = (EverestModuleSettings)(saved ?? Activator.CreateInstance(SettingsType));
    }

    public void SaveSettings()
    {
        if (_Settings == null) return;
        Directory.CreateDirectory(Everest.PathSettings);
        File.WriteAllText(SettingsFile, new Serializer().Serialize(_Settings));
    }

    public void CreateModMenuSection(TextMenu menu, bool inGame)
    {
        foreach (var prop in SettingsType?.GetProperties().Where(p => !p.IsDefined(typeof(SettingIgnoreAttribute))) ?? [])
        {
            var create = SettingsType.GetMethod($"Create{prop.Name}Entry", [typeof(TextMenu), typeof(bool)]);
            if (create != null) create.Invoke(_Settings, [menu, inGame]);
            else if (prop.PropertyType == typeof(bool))
                menu.Add(new TextMenu.OnOff(Dialog.Clean(prop.GetCustomAttribute<SettingNameAttribute>()?.Name ?? prop.Name), (bool)prop.GetValue(_Settings)).Change(on => prop.SetValue(_Settings, on)));
        }
    }
}

class NullModule : EverestModule
{
    public override void Load() { }
    public override void Unload() { }
}

public static class Everest
{
    public static string PathSettings = "Saves";
    public static readonly List<EverestModule> Modules = new();

    public static class Events
    {
        public static class Player
        {
            public static event Action<Celeste.Player> OnDie;
            internal static void Die(Celeste.Player player) => OnDie?.Invoke(player);
        }

        public static class Level
        {
            public delegate void PauseHandler(Celeste.Level level, int startIndex, bool minimal, bool quickReset);
            public static event PauseHandler OnPause;
            internal static void Pause(Celeste.Level level, int startIndex, bool minimal, bool quickReset) => OnPause?.Invoke(level, startIndex, minimal, quickReset);
        }
    }

    public static class Loader
    {
        public static bool DependencyLoaded(EverestModuleMetadata metadata) => Modules.Any(m => m.Metadata.Name == metadata.Name);

        public static void LoadDir(string dir)
        {
            // Only the first entry of everest.yaml is used and no dependencies are checked,
            // whereas Everest loads every module listed.
            var metadata = new DeserializerBuilder().IgnoreUnmatchedProperties().Build().Deserialize<List<EverestModuleMetadata>>(File.ReadAllText(Path.Combine(dir, "everest.yaml")))[0];
            var module = metadata.DLL == null ? new NullModule() : (EverestModule)Activator.CreateInstance(
                Assembly.LoadFrom(Path.GetFullPath(Path.Combine(dir, metadata.DLL))).GetTypes().First(t => t.IsSubclassOf(typeof(EverestModule)) && !t.IsAbstract));
            module.Metadata = metadata;
            Modules.Add(module);
            module.LoadSettings();
            module.Load();
            if (File.Exists(Path.Combine(dir, "Dialog", "English.txt"))) Dialog.Load(Path.Combine(dir, "Dialog", "English.txt"));
            if (File.Exists(Path.Combine(dir, "Graphics", "Sprites.xml"))) GFX.SpriteBank.Load(Path.Combine(dir, "Graphics", "Sprites.xml"));
        }
    }
}
