/*
 * Static typed wrapper over the platform key-value settings store; each property reads with a
 * default and writes through at once, so values survive restarts and every view model sees the
 * same state.
 */
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace MercenaryFinderMobile.Core
{
    public class SettingsService
    {
        static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// These strings are the stored key names; changing one orphans the saved value, and the
        /// property falls back to its default.
        /// </summary>
        static readonly string
            IS_VIBRATION_ENABLED = "af542311c47a",
            IS_SOUND_ENABLED = "d2a298118aaa",
            IS_MOVING_ENABLED = "fb5d8f1e2e0d",
            FREQUENCY = "9e1a470e8d00",
            USER_SESSION = "401d6a641e42",
            RESOLUTION_TYPE = "1382ed46e108",
            TOKENS = "7910fdd18d0e";

        /// <summary>
        /// Defaults to true, as sound does, so a fresh install passes the start check that needs
        /// one of the two.
        /// </summary>
        public static bool IsVibrationEnabled
        {
            get => AppSettings.GetValueOrDefault(IS_VIBRATION_ENABLED, true);
            set => AppSettings.AddOrUpdateValue(IS_VIBRATION_ENABLED, value);
        }

        public static bool IsSoundEnabled
        {
            get => AppSettings.GetValueOrDefault(IS_SOUND_ENABLED, true);
            set => AppSettings.AddOrUpdateValue(IS_SOUND_ENABLED, value);
        }

        public static bool IsMovingEnabled
        {
            get => AppSettings.GetValueOrDefault(IS_MOVING_ENABLED, false);
            set => AppSettings.AddOrUpdateValue(IS_MOVING_ENABLED, value);
        }

        /// <summary>
        /// Defaults to 500 ms, which is one of the listed frequency items.
        /// </summary>
        public static int Frequency
        {
            get => AppSettings.GetValueOrDefault(FREQUENCY, 500);
            set => AppSettings.AddOrUpdateValue(FREQUENCY, value);
        }

        public static int Tokens
        {
            get => AppSettings.GetValueOrDefault(TOKENS, 0);
            set => AppSettings.AddOrUpdateValue(TOKENS, value);
        }

        public static string UserSession
        {
            get => AppSettings.GetValueOrDefault(USER_SESSION, string.Empty);
            set => AppSettings.AddOrUpdateValue(USER_SESSION, value);
        }

        /// <summary>
        /// Stored as the enum's int, so reordering ResolutionType changes what saved values mean;
        /// the default is r720x1280.
        /// </summary>
        public static ResolutionType ResolutionType
        {
            get => (ResolutionType)AppSettings.GetValueOrDefault(RESOLUTION_TYPE, (int)ResolutionType.r720x1280);
            set => AppSettings.AddOrUpdateValue(RESOLUTION_TYPE, (int)value);
        }
    }
}
