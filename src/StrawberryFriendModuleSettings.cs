/*
 * Holds the mod's saved options and builds their menu items. The numeric options get custom
 * sliders whose ranges mirror their SettingRange attributes. The boolean options marked
 * SettingIgnore appear instead as on/off items inside one collapsible submenu. Every menu change
 * writes the property and then calls FollowerManager.RefreshSettings, so followers already in the
 * level pick up the new value at once.
 */
using System.Collections.Generic;

namespace Celeste.Mod.StrawberryFriend
{
    public class StrawberryFriendModuleSettings : EverestModuleSettings
    {

        [SettingName("SETTING_ENABLE_BERRY")]
        public bool EnableBerry { get; set; } = false;

        
        [SettingName("SETTING_BERRYTYPE")]
        public int BerryType { get; set; } = 0;

        [SettingName("SETTING_BERRY_X")]
        [SettingRange(-32, 32)]
        public int BerryX { get; set; } = -8;

        [SettingName("SETTING_BERRY_Y")]
        [SettingRange(-32, 32)]
        public int BerryY { get; set; } = 2;

        /// <summary>
        /// The death effect divides this by 15, so 15 gives it full scale and the default 7 draws
        /// at about 0.47 of that.
        /// </summary>
        [SettingName("SETTING_BERRY_SIZE")]
        [SettingRange(3, 15)]
        public int BerrySize { get; set; } = 7;

        /// <summary>
        /// SettingIgnore keeps these booleans out of the automatic menu; each is offered by its own
        /// toggle method in CreateSubMenuEntry instead.
        /// </summary>
        [SettingName("SETTING_ENABLE_EFFECTS")]
        [SettingIgnore]
        public bool EnableEffects { get; set; } = true;
        [SettingName("SETTING_ENABLE_BLOOM")]
        [SettingIgnore]
        public bool EnableBloom { get; set; } = true;
        [SettingName("SETTING_ENABLE_TURNING")]
        [SettingIgnore]
        public bool EnableTurning { get; set; } = true;
        [SettingName("SETTING_ENABLE_NOISE")]
        [SettingIgnore]
        public bool EnableNoise { get; set; } = true;
        [SettingName("SETTING_ENABLE_DEATH_PARTICLE")]
        [SettingIgnore]
        public bool EnableDeathEffect { get; set; } = true;
        [SettingName("SETTING_BERRY_Z")]
        [SettingIgnore]
        public bool AppearOnTop { get; set; } = false;
        [SettingName("SETTING_ENABLE_COLLECTION")]
        [SettingIgnore]
        public bool EnableCollectionSound { get; set; } = true;

        /// <summary>
        /// Matches CreateSubMenuEntry by name, following Everest's Create...Entry convention; its
        /// stored value is never read in this class.
        /// </summary>
        public int SubMenu {
            get;
            set;
        } = 0;

        /// <summary>
        /// Dialog keys for the slider labels, indexed by BerryType; the list needs one entry for
        /// each selectable index, 12 for the top maximum of 11, or the label lookup goes out of
        /// range.
        /// </summary>
        private List<string> BerryTypeStrings = new List<string> { "BERRY_NORMAL", "BERRY_GOLDEN", "BERRY_MOON", "BERRY_GHOST", "NIKO_PANCAKE", "NIKO_BULB_A", "NIKO_BULB_B", "NIKO_BULB_C", "NIKO_BULB_D", "NIKO_BULB_E", "NIKO_BULB_F", "NIKO_NIKO"};
        public void CreateBerrySizeEntry(TextMenu menu, bool inGame)
        {
            // The range of 3 to 15 matches the SettingRange on BerrySize; the new value is stored
            // before the refresh so followers read it.
            menu.Add(new TextMenu.Slider(Dialog.Clean("SETTING_BERRY_SIZE"), i => i.ToString(), 3, 15, BerrySize).Change(newsize => {
                BerrySize = newsize;
                FollowerManager.RefreshSettings();
                
               }));
        }
        public void CreateBerryXEntry(TextMenu menu, bool inGame)
        {
            // Both offset sliders span -32 to 32, matching their SettingRange; FollowerManager
            // multiplies BerryX by the player's facing, so one value works for both directions.
            menu.Add(new TextMenu.Slider(Dialog.Clean("SETTING_BERRY_X"), i => i.ToString(), -32, 32, BerryX).Change(newX => {
                BerryX = newX;
                FollowerManager.RefreshSettings(); 
            }));
        }
        public void CreateBerryYEntry(TextMenu menu, bool inGame) {
            menu.Add(new TextMenu.Slider(Dialog.Clean("SETTING_BERRY_Y"), i => i.ToString(), -32, 32, BerryY).Change(newY => { 
                BerryY = newY; 
                FollowerManager.RefreshSettings();
            }));
        }
        public void CreateBerryTypeEntry(TextMenu menu, bool inGame)
        {
            int MaxBerryType = 3; // berry type list: 0 = base Berry, 1 = Golden Berry, 2 = Moon Berry, 3 = Ghost Berry, 4-11 are Niko Berries
            // The limit depends on whether Niko_TexturePack is loaded when the menu is built, so
            // the slider offers 0-3 without it and 0-11 with it.
            if (Everest.Loader.DependencyLoaded(new EverestModuleMetadata() { Name = "Niko_TexturePack"}))
            {
                MaxBerryType = 11;
            }
            else
            {
                MaxBerryType = 3;
            }
            menu.Add(new TextMenu.Slider(
            Dialog.Clean("SETTING_BERRYTYPE"), i => BerryTypeStrings[i].DialogClean(), 0, MaxBerryType, BerryType).Change(i => {
             BerryType = i;
             FollowerManager.RefreshSettings();
             }));
        }
        
        /*********************
         * Toggle Functions *
         ********************/

        public void CreateToggle(TextMenuExt.SubMenu submenu, string name, bool setting)
        {
            // Unlike the specific toggles below, this one stores nothing; it logs the starting
            // value it was given and refreshes the followers.
            submenu.Add(new TextMenu.OnOff(Dialog.Clean(name), setting).Change(newValue =>
            {
                Logger.Log(LogLevel.Info, "StrawBerryFriend", $"Changed {setting} value to {newValue}");
                FollowerManager.RefreshSettings();
            })
            );

        }
        public void EffectToggle(TextMenuExt.SubMenu submenu, string name)
        {
            // The handler flips the property instead of copying newValue, which matches only while
            // the on/off item starts from the property's current value; the same holds for each
            // toggle method below.
            submenu.Add(new TextMenu.OnOff(Dialog.Clean(name), EnableEffects).Change(newValue =>
            {
                EnableEffects = !EnableEffects;
                Logger.Log(LogLevel.Info, "StrawBerryFriend", $"Changed EnableEffects to {newValue}");
                FollowerManager.RefreshSettings();
            })
            );

        }
        public void NoiseToggle(TextMenuExt.SubMenu submenu, string name)
        {
            submenu.Add(new TextMenu.OnOff(Dialog.Clean(name), EnableNoise).Change(newValue =>
            {
                EnableNoise = !EnableNoise;
                Logger.Log(LogLevel.Info, "StrawBerryFriend", $"Changed EnableNoise to {newValue}");
                FollowerManager.RefreshSettings();
            })
            );

        }
        public void CollectionSoundToggle(TextMenuExt.SubMenu submenu, string name)
        {
            submenu.Add(new TextMenu.OnOff(Dialog.Clean(name), EnableCollectionSound).Change(newValue =>
            {
                EnableCollectionSound = !EnableCollectionSound;
                Logger.Log(LogLevel.Info, "StrawBerryFriend", $"Changed EnableCollectionSound to {newValue}");
                FollowerManager.RefreshSettings();
            })
            );

        }
        public void BloomToggle(TextMenuExt.SubMenu submenu, string name)
        {
            submenu.Add(new TextMenu.OnOff(Dialog.Clean(name), EnableBloom).Change(newValue =>
            {
                EnableBloom = !EnableBloom;
                Logger.Log(LogLevel.Info, "StrawBerryFriend", $"Changed EnableBloom to {newValue}");
                FollowerManager.RefreshSettings();
            })
            );

        }
        public void DeathEffectToggle(TextMenuExt.SubMenu submenu, string name)
        {
            submenu.Add(new TextMenu.OnOff(Dialog.Clean(name), EnableDeathEffect).Change(newValue =>
            {
                EnableDeathEffect = !EnableDeathEffect;
                Logger.Log(LogLevel.Info, "StrawBerryFriend", $"Changed EnableDeathEffect to {newValue}");
                FollowerManager.RefreshSettings();
            })
            );

        }
        public void TurnToggle(TextMenuExt.SubMenu submenu, string name)
        {
            submenu.Add(new TextMenu.OnOff(Dialog.Clean(name), EnableTurning).Change(newValue =>
            {
                EnableTurning = !EnableTurning;
                Logger.Log(LogLevel.Info, "StrawBerryFriend", $"Changed EnableTurning to {newValue}");
                FollowerManager.RefreshSettings();
            })
            );

        }
        public void AppearOnTopToggle(TextMenuExt.SubMenu submenu, string name)
        {
            submenu.Add(new TextMenu.OnOff(Dialog.Clean(name), AppearOnTop).Change(newValue =>
            {
                AppearOnTop = !AppearOnTop;
                Logger.Log(LogLevel.Info, "StrawBerryFriend", $"Changed AppearOnTop to {newValue}");
                FollowerManager.RefreshSettings();
            })
            );

        }








        public void CreateSubMenuEntry(TextMenu menu, bool inGame)
        {
            // Passing false creates the submenu collapsed; the seven toggles are then added in the
            // order listed.
            var submenu = new TextMenuExt.SubMenu(Dialog.Clean("SETTING_SUBMENU"), false);
            menu.Add(submenu);

            EffectToggle(submenu, "SETTING_ENABLE_EFFECTS");
            NoiseToggle(submenu, "SETTING_ENABLE_NOISE");
            CollectionSoundToggle(submenu, "SETTING_ENABLE_COLLECTION");
            BloomToggle(submenu, "SETTING_ENABLE_BLOOM");
            DeathEffectToggle(submenu, "SETTING_ENABLE_DEATH_EFFECT");
            TurnToggle(submenu, "SETTING_ENABLE_TURNING");
            // SETTING_BERRY_Z is the label key for AppearOnTop, matching its SettingName.
            AppearOnTopToggle(submenu, "SETTING_BERRY_Z");
            
        }

        protected void addOptionsToMenu(TextMenu menu)
        {
            // Adds a toggle labelled with a literal string rather than a dialog key; its handler
            // only logs and changes no setting.
            menu.Add(
        new TextMenu.OnOff("Some toggle", false).Change(
            newValue => Logger.Log("OuiExampleSubmenu", $"The value changed to {newValue}")
        )
    );
        }
    }
}
