/*
 * Plays a short burst animation for a berry follower. Update advances a 0-to-1 progress value over
 * a fixed duration and fires the callbacks. Render works out the particle texture once from the
 * follower's sprite and passes the current progress to Draw, which draws eight spinning copies
 * with a black outline and a flashing colour.
 */
using System;
using Monocle;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.StrawberryFriend.Entities
{
    public class BerryDeathEffect : Component
    {
        public Color color;
        public Vector2 position;
        public float percent;
        /// <summary>
        /// Seconds for percent to go from 0 to 1; each Update adds DeltaTime / duration, which at
        /// 60 fps is about 0.02 per frame.
        /// </summary>
        public float duration = 0.834f;
        public Action<float> onUpdate;
        public Action onEnd;
        public int berrySize = StrawberryFriendModule.Settings.BerrySize;
        public string spritePath;
        public BerryDeathEffect(Color color, Vector2? offset = null)
            : base(true, true)
        {
            this.color = color;
            position = offset.HasValue ? offset.Value : Vector2.Zero;
            percent = 0f;
        }

        public override void Update()
        {
            base.Update();
            // Removal happens on the Update after percent first reaches 1, so the frame at 1 is
            // still drawn; onUpdate also runs once more on that pass.
            if (percent >= 1f)
            {
                RemoveSelf();
                if (onEnd != null)
                {
                    onEnd();
                }
            }
            percent = Calc.Approach(percent, 1f, Engine.DeltaTime / duration);
            if (onUpdate != null)
            {
                onUpdate(percent);
            }
        }

        public override void Render()
        {
            if (Entity != null && spritePath == null && Entity is StrawberryFollower fol)
            {
                var sprite = fol.sprite;

                spritePath = $"{(sprite.Has("idle") ? sprite.GetFrame("idle", 0) : sprite.Texture)}";

                // Keeps the folder part of the texture's string form and swaps its last segment,
                // so "a/b/idle00" becomes "a/b/death_particle".
                spritePath = spritePath.Remove(spritePath.LastIndexOf("/") + 1) + "death_particle";
                Logger.Log(LogLevel.Info, "Berry", "death_particle: " + spritePath);
            }
            if (Entity != null)
            {
                Draw(Entity.Position + position, color, percent, spritePath);
            }
        }

        public void Draw(Vector2 position, Color color, float ease, string spritePath)
        {
            // fallback for everest module player sprite
            // could also be used as an actual  variant of the effect
            spritePath = (spritePath != null && GFX.Game.Has(spritePath)) ? spritePath : "characters/player/hair00";
            // Flash white every other step
            Color drawColor = (Math.Floor(ease * 10f) % 2 == 0) ? color : Color.White;
            MTexture mTexture = GFX.Game[spritePath];

            // Grows, then shrinks: with berrySize 15 the scale rises from 0.5 at ease 0 to 1 at
            // ease 0.5, then falls by CubeOut to 0 at ease 1; size 7 multiplies all of it by 7/15.
            float scale = ease < 0.5f ? (0.5f + ease) * (berrySize/ 15f) : Ease.CubeOut(1f - (ease - 0.5f) * 2f) * (berrySize/ 15f);
            // The outline pass runs first, with four black copies shifted one pixel each way, so
            // the coloured pass drawn after it lands on top.
            for (int i = 0; i < 8; i++)
            {
                Vector2 at = Calc.AngleToVector((i / 8f + ease * 0.25f) * MathHelper.TwoPi, Ease.CubeOut(ease) * 24f) * (berrySize/15f);
                mTexture.DrawCentered(position + at + new Vector2(-1f, 0), Color.Black, new Vector2(scale, scale));
                mTexture.DrawCentered(position + at + new Vector2(1f, 0), Color.Black, new Vector2(scale, scale));
                mTexture.DrawCentered(position + at + new Vector2(0, -1f), Color.Black, new Vector2(scale, scale));
                mTexture.DrawCentered(position + at + new Vector2(0, 1f), Color.Black, new Vector2(scale, scale));
            }
            for (int i = 0; i < 8; i++)
            {
                Vector2 at2 = Calc.AngleToVector((i / 8f + ease * 0.25f) * MathHelper.TwoPi, Ease.CubeOut(ease) * 24f) * (berrySize / 15f);
                mTexture.DrawCentered(position + at2, drawColor, new Vector2(scale, scale));
            }
        }
    }
}
