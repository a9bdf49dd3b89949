using System;

namespace WombatLegacy.Crf
{
    /// <summary>
    /// Interface for logging conversion messages
    /// </summary>
    public interface IConversionLogger
    {
        /// <summary>
        /// Log informational messages
        /// </summary>
        /// <param name="msg">Information</param>
        void LogInfo(String msg);
        
        /// <summary>
        /// Log error messages
        /// </summary>
        /// <param name="msg">Error</param>
        /// <param name="lineNumber">Line number in CRF file</param>
        /// <param name="lineText">Line of CRF text</param>
        void LogError(String msg, int lineNumber, String lineText);
        
        /// <summary>
        /// Log warning messages
        /// </summary>
        /// <param name="msg">Warning</param>
        /// <param name="lineNumber">Line number in CRF file</param>
        /// <param name="lineText">Line of CRF text</param>
        void LogWarning(String msg, int lineNumber, String lineText);

        /// <summary>
        /// Log warning messages
        /// </summary>
        /// <param name="msg">Warning</param>
        void LogWarning(String msg);

        /// <summary>
        /// Log error messages
        /// </summary>
        /// <param name="msg">Error</param>
        void LogError(String msg);
    }
}
