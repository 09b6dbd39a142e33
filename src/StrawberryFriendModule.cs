using Celeste.Mod.StrawberryFriend.Entities;
using System;

namespace Celeste.Mod.StrawberryFriend
{
    public class StrawberryFriendModule : EverestModule
    {

        public StrawberryFollower berry;
        public static StrawberryFriendModule Instance { get; private set; }
        
        public override Type SettingsType => typeof(StrawberryFriendModuleSettings);
        public static StrawberryFriendModuleSettings Settings => (StrawberryFriendModuleSettings)Instance._Settings;


        FollowerManager followerManager = new FollowerManager();

        public StrawberryFriendModule()
        {
            Instance = this;
#if DEBUG
            // debug builds use verbose logging
            Logger.SetLogLevel(nameof(StrawberryFriendModule), LogLevel.Verbose);
#else
            // release builds use info logging to reduce spam in log files
            Logger.SetLogLevel(nameof(StrawberryFriendModule), LogLevel.Info);
#endif
        }

       public override void Load()
       {
            followerManager.Load();    

            if (!Everest.Loader.DependencyLoaded(new EverestModuleMetadata() { Name = "Niko_TexturePack" }) && Settings.BerryType >= 4)
            {
                Logger.Log(LogLevel.Info, "Berry", "Unsupported BerryType saved, defaulting to strawberry");
                Settings.BerryType = 0; // default to strawberry if someone messes around with everest files
            }
       }

       public override void Unload()
       {
        followerManager.Unload();
       }
    }
}
