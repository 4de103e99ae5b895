/*
 * Builds the Pango font descriptions used by the popups. CreateFont picks a platform-dependent
 * weight from the bold flag and multiplies the size by the factor Scaler derives from the platform
 * and the shared static CurrentDPI, so every font created after CurrentDPI changes uses the new
 * factor.
 */
using Pango;
using System;

namespace Tallarix
{
    public static class FontCreator
    {
        public static double CurrentDPI = 0;

        public static double Scaler()
        {
            // Only Windows DPI values above 99 and up to 144 get an extra factor. For example, 120
            // uses Medium on major version 10 and Small on other major versions, while 96 or the
            // default 0 returns plain PangoScale.
            if (Utils.IsItWindows() == true && CurrentDPI > 99 && CurrentDPI <= 144)
            {
                if (Environment.OSVersion.Version.Major == 10)
                {
                    return Scale.PangoScale * Scale.Medium;
                }
                else
                {
                    return Scale.PangoScale * Scale.Small;
                }
            }
            else
            {
                return Scale.PangoScale;
            }
        }

        public static FontDescription GetHeaderFont(int value)
        {
            return CreateFont(value, true);
        }

        public static FontDescription GetBoldFont()
        {
            return CreateFont(Utils.IsItWindows() ? 9 : 10, true);
        }

        public static FontDescription GetNormalFont()
        {
            return CreateFont(Utils.IsItWindows() ? 9 : 10, false);
        }

        public static FontDescription CreateFont(int value, bool isBold, string fontFamily = "Arial")
        {
            Weight weight = Weight.Normal;
            // Off Windows each weight drops one step: bold becomes Normal and normal becomes
            // Light.
            if (isBold == true)
            {
                if (Utils.IsItWindows() == true)
                {
                    weight = Weight.Bold;
                }
                else
                {
                    weight = Weight.Normal;
                }
            }
            else
            {
                if (Utils.IsItWindows() == true)
                {
                    weight = Weight.Normal;
                }
                else
                {
                    weight = Weight.Light;
                }
            }
            
            // Non-Win32NT platforms add 2 before scaling, so value 10 becomes (int)(12 * Scaler())
            // there and (int)(10 * Scaler()) on Win32NT. The cast truncates any fraction.
            int fontSize = Environment.OSVersion.Platform != PlatformID.Win32NT ? (int)((value + 2) * Scaler()) : (int)(value * Scaler());

            var font = new FontDescription
            {
                Size = fontSize,
                Family = fontFamily,
                Weight = weight
            };

            return font;
        }
    }
}
