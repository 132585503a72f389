// Stand-in for the Asimov user settings: the user's update options, kept in the registry.
using Torritix.Asimov.Configuration;

namespace Torritix.Asimov.UserSettings.Configuration
{
    /// <summary>
    /// Types of the user settings.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// How a component applies to the system.
        /// </summary>
        public enum FilterApplicableModes
        {
        }

        /// <summary>
        /// How far scheduled updates run by themselves.
        /// </summary>
        public enum AutomationModes
        {
            Manual,
            Full
        }

        /// <summary>
        /// Minutes to wait before an automatic restart.
        /// </summary>
        public enum RebootWaitOption
        {
            FiveMinutes = 5
        }
    }

    /// <summary>
    /// Reminder intervals of prescribed updates, in minutes; a restart is due one minute after the last.
    /// </summary>
    public enum PrescribedRemindMeLaterInterval
    {
        OneHour = 59
    }

    /// <summary>
    /// The user's update options.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// General options.
        /// </summary>
        public static class General
        {
            /// <summary>
            /// Whether BitLocker is suspended by itself before a BIOS update.
            /// </summary>
            public static bool SuspendBitLocker
            {
                get { return ConfigManager.Read(typeof(Settings), nameof(SuspendBitLocker), false); }
                set { ConfigManager.Write(typeof(Settings), nameof(SuspendBitLocker), value); }
            }
        }

        /// <summary>
        /// Schedule options.
        /// </summary>
        public static class Schedule
        {
            /// <summary>
            /// How far scheduled updates run by themselves.
            /// </summary>
            public static Constants.AutomationModes AutomationMode
            {
                get { return ConfigManager.Read(typeof(Settings), nameof(AutomationMode), Constants.AutomationModes.Manual); }
            }

            /// <summary>
            /// Minutes to wait before an automatic restart.
            /// </summary>
            public static Constants.RebootWaitOption RebootWait
            {
                get { return ConfigManager.Read(typeof(Settings), nameof(RebootWait), Constants.RebootWaitOption.FiveMinutes); }
            }
        }

        /// <summary>
        /// Which updates are shown.
        /// </summary>
        public static class UpdateFilter
        {
            /// <summary>
            /// The urgencies shown.
            /// </summary>
            public static class RecommendedLevel
            {
                /// <summary>Whether critical updates are shown.</summary>
                public static bool IsCriticalUpdatesSelected
                {
                    get { return ConfigManager.Read(typeof(Settings), nameof(IsCriticalUpdatesSelected), true); }
                }

                /// <summary>Whether security updates are shown.</summary>
                public static bool IsSecurityUpdatesSelected
                {
                    get { return ConfigManager.Read(typeof(Settings), nameof(IsSecurityUpdatesSelected), true); }
                }

                /// <summary>Whether recommended updates are shown.</summary>
                public static bool IsRecommendedUpdatesSelected
                {
                    get { return ConfigManager.Read(typeof(Settings), nameof(IsRecommendedUpdatesSelected), true); }
                }

                /// <summary>Whether optional updates are shown.</summary>
                public static bool IsOptionalUpdatesSelected
                {
                    get { return ConfigManager.Read(typeof(Settings), nameof(IsOptionalUpdatesSelected), true); }
                }
            }
        }
    }
}
