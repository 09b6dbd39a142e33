using System;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.StrawberryFriend.Entities
{
    /// <summary>
    /// The companion. It eases to the settings' offset beside the player and applies the settings
    /// at once through UpdateSettings.
    /// </summary>
    [Tracked]
    public class StrawberryFollower : Entity
    {
        /// <summary>
        /// Sprite ids in the order of the settings' BerryTypeStrings; 4-11 are Niko_TexturePack's.
        /// </summary>
        static readonly string[] SpriteIds = { "strawberry", "goldberry", "moonberry", "ghostberry", "niko_pancake", "niko_bulb_a", "niko_bulb_b", "niko_bulb_c", "niko_bulb_d", "niko_bulb_e", "niko_bulb_f", "niko_niko" };
        /// <summary>
        /// The death effect's colour for each entry of SpriteIds.
        /// </summary>
        static readonly Color[] DeathColors = { Color.Red, Color.Gold, Color.DeepSkyBlue, Color.LightSteelBlue, Color.SandyBrown, Color.Yellow, Color.Orange, Color.LightGreen, Color.Violet, Color.Cyan, Color.Pink, Color.Gold };
        /// <summary>
        /// Seconds between pulses of sound and glow.
        /// </summary>
        const float PulseInterval = 2f;

        public Sprite sprite;
        BloomPoint bloom;
        int berryType = -1;
        bool dead;
        float pulseTimer;

        static StrawberryFriendModuleSettings Settings => StrawberryFriendModule.Settings;

        public StrawberryFollower(Vector2 position)
            : base(position)
        {
            Add(bloom = new BloomPoint(0.5f, 12f));
            UpdateSettings();
        }

        public void UpdateSettings()
        {
            // The sign of X is the facing, kept across a change of look.
            float flip = sprite != null && sprite.Scale.X < 0 ? -1f : 1f;
            // The sprite is only replaced when the look changed, so the running animation is kept.
            if (berryType != Settings.BerryType)
            {
                if (sprite != null)
                {
                    Remove(sprite);
                }
                berryType = Settings.BerryType;
                Add(sprite = GFX.SpriteBank.Create(SpriteIds[berryType]));
                sprite.Play("idle");
            }
            // 15 is full size, as in BerryDeathEffect.
            float scale = Settings.BerrySize / 15f;
            sprite.Scale = new Vector2(flip * scale, scale);
            sprite.Visible = !dead;
            bloom.Visible = Settings.EnableBloom && !dead;
            // The player is at depth 0: a lower depth draws in front of it.
            Depth = Settings.AppearOnTop ? -20000 : 1;
        }

        public override void Update()
        {
            base.Update();
            var player = Scene?.Tracker.GetEntity<Player>();
            if (dead || player == null)
            {
                return;
            }
            // The same point FollowerManager spawns the berry at.
            Vector2 target = player.Center + new Vector2(Settings.BerryX * (int)player.Facing, -Settings.BerryY - 5);
            Position += (target - Position) * 0.2f;
            if (Vector2.Distance(Position, target) < 0.5f)
            {
                Position = target;
            }
            sprite.Scale.X = Math.Abs(sprite.Scale.X) * (Settings.EnableTurning ? (int)player.Facing : 1);

            pulseTimer += Engine.DeltaTime;
            if (pulseTimer >= PulseInterval)
            {
                pulseTimer -= PulseInterval;
                if (Settings.EnableNoise)
                {
                    Audio.Play("event:/game/general/strawberry_pulse", Position);
                }
                if (Settings.EnableEffects)
                {
                    (Scene as Level)?.ParticlesFG.Emit(Strawberry.P_Glow, 1, Position, Vector2.One * 6f);
                }
            }
        }

        public void Appear(Level level)
        {
            Burst(level);
            if (Settings.EnableNoise)
            {
                Audio.Play("event:/game/general/strawberry_touch", Position);
            }
        }

        public void Disable()
        {
            if (Settings.EnableCollectionSound)
            {
                Audio.Play("event:/game/general/strawberry_get", Position);
            }
            Burst(Scene as Level);
            RemoveSelf();
        }

        public void Kill()
        {
            if (!Settings.EnableDeathEffect)
            {
                RemoveSelf();
                return;
            }
            dead = true;
            sprite.Visible = false;
            bloom.Visible = false;
            Add(new BerryDeathEffect(DeathColors[berryType]) { onEnd = RemoveSelf });
        }

        void Burst(Level level)
        {
            if (Settings.EnableEffects && level != null)
            {
                level.ParticlesFG.Emit(Strawberry.P_Glow, 10, Position, Vector2.One * 4f);
            }
        }
    }
}
