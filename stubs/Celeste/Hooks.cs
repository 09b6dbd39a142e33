// Stand-in for the loader's generated hooks (On.*), which are not rebuilt: an added hook wraps the
// original, the last added outermost.
using System;
using System.Collections.Generic;

namespace MonoMod.RuntimeDetour
{
    public static class HookChain
    {
        public static TOrig Wrap<THook, TOrig>(List<THook> hooks, TOrig orig, Func<THook, TOrig, TOrig> bind)
        {
            // Hooks take effect only where the code calls Wrap, read afresh on each call;
            // MonoMod's detours patch the method itself for every caller.
            foreach (var hook in hooks.ToArray()) orig = bind(hook, orig);
            return orig;
        }
    }
}

namespace On.Celeste
{
    public static class Level
    {
        public delegate void orig_LoadLevel(global::Celeste.Level self, global::Celeste.Player.IntroTypes playerIntro, bool isFromLoader);
        public delegate void hook_LoadLevel(orig_LoadLevel orig, global::Celeste.Level self, global::Celeste.Player.IntroTypes playerIntro, bool isFromLoader);
        internal static readonly List<hook_LoadLevel> LoadLevelHooks = new();
        public static event hook_LoadLevel LoadLevel { add => LoadLevelHooks.Add(value); remove => LoadLevelHooks.Remove(value); }
    }

    public static class Player
    {
        public delegate void orig_Update(global::Celeste.Player self);
        public delegate void hook_Update(orig_Update orig, global::Celeste.Player self);
        internal static readonly List<hook_Update> UpdateHooks = new();
        public static event hook_Update Update { add => UpdateHooks.Add(value); remove => UpdateHooks.Remove(value); }
    }
}
