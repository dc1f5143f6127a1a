/*
 * Color extensions: one copies a color while replacing chosen channels, and one blends linearly
 * toward another color.
 */
using Android.Graphics;
using Android.Widget;
using Android.Media;

namespace Peltadex.Mobile.Droid
{
    public static class GfxTools
    {
        /// <summary>
        /// Null channels keep col's value, so col.Dup(A: 128) changes only alpha.
        /// </summary>
        public static Color Dup( this Color col, byte? R = null, byte? G = null, byte? B = null, byte? A = null ) { return new Color( R ?? col.R, G ?? col.G, B ?? col.B, A ?? col.A ); }
        public static Color Blend( this Color col, Color target, float frac )
        {
            // Per-channel linear mix clamped to 0–255; R 200 toward 100 at frac 0.25 gives
            // 200·0.75 + 100·0.25 = 175.
            var R = (byte)(col.R * (1 - frac) + target.R * frac).Clamp( 0, 255 );
            var G = (byte)(col.G * (1 - frac) + target.G * frac).Clamp( 0, 255 );
            var B = (byte)(col.B * (1 - frac) + target.B * frac).Clamp( 0, 255 );
            var A = (byte)(col.A * (1 - frac) + target.A * frac).Clamp( 0, 255 );
            return new Color( R, G, B, A ); 
        }
    }
}
