using System;

namespace wyDay.TurboActivate {
    #region IsGenuine Methods
    // The result of an isGenuine validation
    public enum IsGenuineResult {
        /// <summary>
        /// Members take the values 0 to 4 in declaration order, so reordering changes their numeric
        /// values.
        /// </summary>
        Genuine, // the software is properly activated. All good!
        GenuineFeaturesChanged, // the software is properly activated, but now has fewer features
        NotGenuine, // the software is not properly activated
        NotGenuineInVM, // not genuinly activated, and in a VM
        InternetError // There is no Internet access. Try again later (once there is Internet access)
    }
    #endregion

    #region TA_Flags
    [Flags]
    public enum TA_DateCheckFlags : uint
    {
        TA_HAS_NOT_EXPIRED = 0x00000001
    }

    /// <summary>
    /// Flags combine with bitwise OR, for example TA_USER | TA_DISALLOW_VM = 0x6.
    /// </summary>
    [Flags]
    public enum TA_Flags : uint
    {
        // system or user data
        TA_SYSTEM = 0x00000001,
        TA_USER = 0x00000002,

        // disallow Virtual Machine activations
        TA_DISALLOW_VM = 0x00000004,

        // only activate with unverified trials
        TA_UNVERIFIED_TRIAL = 0x00000010,

        // activate with verified trials
        TA_VERIFIED_TRIAL = 0x00000020
    }
    #endregion

    #region Trial
    /// <summary>
    /// These are plain values, not flags, so compare them with ==.
    /// </summary>
    public enum TA_TrialStatus : uint
    {
        TA_CB_EXPIRED = 0,
        TA_CB_EXPIRED_FRAUD = 1
    }

    public class StatusArgs : EventArgs
    {
    }

    public delegate void TrialCallbackHandler(object sender, StatusArgs e);
    #endregion
}
