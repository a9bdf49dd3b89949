using ColorLibWrapper.ColorSpace;
using log4net;
using SoldaTix.Formulation;

namespace Formulation.Formulation703
{
    /*
    * This reads a given FORMXX.INI file and returns the parsed results.
    */
    public interface IForm32ResultsParser
    {
        /// <summary>
        /// Parses the given results Ini file
        /// </summary>
        IForm32Result ParseResults(string iniPath);
    }
}
