/*
 * Derives the formulation working directory as a Form32 subfolder of the data directory that the
 * injected file utilities supply.
 */
using System.IO;
using SoldaTix.Utility;

namespace Formulation.Formulation703
{
    public class FormulationSettings : IFormulationSettings
    {
        private readonly IFileUtils _fileUtils;

        public FormulationSettings(IFileUtils fileUtils)
        {
            _fileUtils = fileUtils;
        }

        public string FormulationDirectory
        {
            // Combined afresh on every read rather than cached.
            get { return Path.Combine(_fileUtils.ColorDesignerDataDirectory, "Form32"); }
        }
    }
}
