namespace Lorletor.Panels.Common
{
    /// <summary>
    /// A class that associates lorletor commands supported on a network
    /// with names that are compatible with user interfaces.  Depending
    /// on your user interface, you might change the internal
    /// strings that are used, and revert to using the Lorletor command strings.
    /// </summary>
    public class NetworkCommand
    {
        /// <summary>
        /// These are const, so their values are compiled into every calling assembly; after
        /// changing one, rebuild all callers or they keep the old text.
        /// </summary>
        public const string CmdName_GlobalEvac = "GlobalEvac";
        public const string CmdName_GlobalSilence = "GlobalSilence";
        public const string CmdName_GlobalReset = "GlobalReset";
        public const string CmdName_GlobalMute = "GlobalMute";
        public const string CmdName_DisableIo = "DisableIo";
        public const string CmdName_EnableIo = "EnableIo";
        public const string CmdName_DisableSounders = "DisableSounders";
        public const string CmdName_EnableSounders = "EnableSounders";
        public const string CmdName_DisableZone = "DisableZone";
        public const string CmdName_EnableZone = "EnableZone";
        public const string CmdName_DisableAddress = "DisableAddress";
        public const string CmdName_EnableAddress = "EnableAddress";
        public const string CmdName_DisableOutputs = "DisableOutputs";
        public const string CmdName_EnableOutputs = "EnableOutputs";
        public const string CmdName_DisableAll = "DisableAll";
        public const string CmdName_EnableAll = "EnableAll";
        public const string CmdName_StartTest = "StartTest";
        public const string CmdName_EndTest = "EndTest";


        /// <summary>
        /// Holds no state; the instance constructor adds nothing beyond the constants.
        /// </summary>
        public NetworkCommand() { }
    }
}
