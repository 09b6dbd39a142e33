/*
 * Keeps one strawberry follower with the player by hooking level loading, player updates, death
 * and pausing. The berry field holds the follower this manager last spawned. A level load creates
 * it when enabled, and each player update compares the enable setting with its value on the
 * previous frame, spawning or disabling it when the option is toggled mid-level. Death kills that
 * follower, and pausing pushes the current settings to it.
 */
using Microsoft.Xna.Framework;
using Celeste.Mod.StrawberryFriend.Entities;
using Monocle;

namespace Celeste.Mod.StrawberryFriend
{
    class FollowerManager
    {
        StrawberryFollower berry;
        bool wasActiveOnLastFrame;

        public void Load()
        {
            Logger.Log(LogLevel.Info, "Berry", "Loaded StrawberryFollower.");
            Everest.Events.Player.OnDie += onPlayerDie;
            Everest.Events.Level.OnPause += onPause;
            On.Celeste.Level.LoadLevel += onLoadLevel;
            On.Celeste.Player.Update += onPlayerUpdate;

        }

        public void Unload()
        {
            Logger.Log(LogLevel.Info, "Berry", "Unloaded StrawberryFollower.");
            Everest.Events.Player.OnDie -= onPlayerDie;
            Everest.Events.Level.OnPause -= onPause;
            On.Celeste.Level.LoadLevel -= onLoadLevel;
            On.Celeste.Player.Update -= onPlayerUpdate;
        }

        private void onLoadLevel(On.Celeste.Level.orig_LoadLevel orig, Level self, Player.IntroTypes playerIntro, bool isFromLoader)
        {
            // The original load runs first so the player is already in the tracker when the berry
            // is placed.
            orig(self, playerIntro, isFromLoader);
            var player = self.Tracker.GetEntity<Player>();
            if (StrawberryFriendModule.Settings.EnableBerry && player != null)
            {
                // Spawns at the player's centre, with BerryX mirrored by facing and the berry
                // raised by BerryY plus 5; the default BerryY of 2 gives a vertical offset of -7.
                berry = new StrawberryFollower(player.Center + new Vector2(StrawberryFriendModule.Settings.BerryX * (int)player.Facing, -StrawberryFriendModule.Settings.BerryY - 5));
                self.Add(berry);
            }
            // Seeding this from the setting stops the update hook from spawning a second berry on
            // the first frame after a load.
            wasActiveOnLastFrame = StrawberryFriendModule.Settings.EnableBerry;
        }

        public void onPlayerUpdate(On.Celeste.Player.orig_Update orig, Player self)
        {
            orig(self);
            var level = Engine.Scene as Level;

            // Spawns only when the setting changes from off to on, and only if the level holds no
            // follower yet.
            if (!wasActiveOnLastFrame && StrawberryFriendModule.Settings.EnableBerry && level.Tracker.CountEntities<StrawberryFollower>() == 0)
            {
                berry = new StrawberryFollower(self.Center + new Vector2(StrawberryFriendModule.Settings.BerryX * (int)self.Facing, -StrawberryFriendModule.Settings.BerryY - 5));

                level.Add(berry);

                berry.Position = self.Center + new Vector2(StrawberryFriendModule.Settings.BerryX * (int)self.Facing, -StrawberryFriendModule.Settings.BerryY - 5);

                berry.Appear(level);
            }
            if (wasActiveOnLastFrame && !StrawberryFriendModule.Settings.EnableBerry && level.Tracker.CountEntities<StrawberryFollower>() > 0)
            {
                berry.Disable();
            }

            wasActiveOnLastFrame = StrawberryFriendModule.Settings.EnableBerry;

        }
        public void onPlayerDie(Player self)
        {
            if (berry != null)
            {
                berry.Kill();
            }
        }
        public static void RefreshSettings()
        {
            if (!(Engine.Scene is Level level))
                return;

            // Updates every follower in the scene, not just the stored one; outside a Level the
            // method does nothing.
            var followers = level.Entities.FindAll<StrawberryFollower>();
            foreach (StrawberryFollower follower in followers)
            {
                follower.UpdateSettings();
            }

        }
        public void onPause(Level level, int startIndex, bool minimal, bool quickReset)
        {
            if(berry != null)
            {
                berry.UpdateSettings();
            }
        }

    }
}
