namespace SoldaTix
{
    /// <summary>
    /// Provides access to constants used in WOMBAT.
    /// </summary>
    public static class WombatConstants
    {
        /// <summary>
        /// These are mutable public static fields rather than constants, so a change anywhere is
        /// seen by every caller in the process.
        /// </summary>
        public static double TextureDEThreshold = 0.33;
        public static float FormulationDECuttoff = 5.0f; // for single constant
        public static float FormulaDEWarning = 1.0f; // for single constant

        public static string LogFileArchiveName = "ColorDesignerPLUSLogFiles.zip";

        /// <summary>
        /// Maximum number of tinters per formula.
        /// </summary>
        public static int MaximumNumberTinters = 4;
        public static float LitersInOunce = 33.814022f;
        public static double OuncesInLiter = 0.02957352953125;
        public static double MillilitersInOunce = 29.5735;
        public static string LocalHostString = "localhost";

        /// <summary>
        /// Process-wide flags. XAdminUtils.XAdmin sets IsXAdminStarted.
        /// </summary>
        public static bool IsGarroviaBusy { get; set; }
        public static bool IsXAdminStarted { get; set; }
		public static bool IsMainWindowClosing { get; set; }
        public static string CommandLineProject { get; set; }
    }
}
