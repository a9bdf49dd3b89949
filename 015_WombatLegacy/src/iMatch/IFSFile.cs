/*
 * Holds the settings of one IFS file behind IIFSFile: product name, enabled and disabled can
 * sizes, display delimiters, colorants, sorted resin IDs and prefill amounts per resin and can
 * size. All state is set once in the constructor; getters return the stored objects themselves, so
 * a change made through a returned list is seen by every caller. The only lookups with rules are
 * prefill amounts, which log and throw when a key is missing, and colorants by Id.
 */
using System.Collections.Generic;
using System.Linq;
using SoldaTix;
using SoldaTix.Paint;
using log4net;

namespace WombatLegacy.iMatch
{
    public class IFSFile : IIFSFile
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IFSFile));
        private readonly IList<IFSColorant> _colorants;
        private readonly FormulaDisplaySettings _delimiters;
        private readonly EnabledDisabledCanSizes _canSizes;
        private readonly string _productName;
        private readonly bool _useStandardDisplayFormat;
        private readonly string _ifsFilename;
        private readonly IList<int> _sortedResinIDs;
        /// <summary>
        /// Outer key is a resin ID and inner key a can size name, matched with the inner
        /// dictionary's own comparer.
        /// </summary>
        private readonly Dictionary<int, Dictionary<string, double>> _resinIDToCanSizesToPrefillAmount;

        public IFSFile(string productName, EnabledDisabledCanSizes canSizes, FormulaDisplaySettings delimiters, IList<IFSColorant> colorants, bool useStandardDisplayFormat, string filename, IList<int> sortedResinIDs, EResinUnit resinUnit, Dictionary<int, Dictionary<string, double>> resinIDToCanSizesToPrefillAmount, bool fullCombinatorial)
        {
            _canSizes = canSizes;
            _delimiters = delimiters;
            _productName = productName;
            _colorants = colorants;
            _useStandardDisplayFormat = useStandardDisplayFormat;
            _ifsFilename = filename;
            _sortedResinIDs = sortedResinIDs;
            _resinIDToCanSizesToPrefillAmount = resinIDToCanSizesToPrefillAmount;
            ResinUnit = resinUnit;
            FullCombinatorial = fullCombinatorial;
        }

        public string IfsFilename
        {
            get { return _ifsFilename; }
        }

        public EResinUnit ResinUnit { get; private set; }

        public bool FullCombinatorial { get; private set; }

        /// <summary>
        /// Checks the resin first and then the can size, so the error names the first missing
        /// level. Each miss is logged before an ApplicationException is thrown that names the file,
        /// the resin and, for the second level, the can size.
        /// </summary>
        public double GetPrefillAmountFlOz(int resinID, string canSizeName)
        {
            if (!_resinIDToCanSizesToPrefillAmount.ContainsKey(resinID))
            {
                var message = string.Format("The IFS File {0} does not contain a prefill amount for the Resin {1}", IfsFilename, resinID);
                Log.Error(message);
                throw new System.ApplicationException(message);
            }

            if (!_resinIDToCanSizesToPrefillAmount[resinID].ContainsKey(canSizeName))
            {
                var message = string.Format("The IFS File {0} and Resin {1} does not contain a prefill amount for the CanSize {2}", IfsFilename, resinID, canSizeName);
                Log.Error(message);
                throw new System.ApplicationException(message);
            }

            return _resinIDToCanSizesToPrefillAmount[resinID][canSizeName];
        }

        public FormulaDisplaySettings GetDelimiters()
        {
            return _delimiters;
        }

        public IList<string> GetEnabledCanSizes()
        {
            return _canSizes.EnabledCanSizes;
        }

        public IList<string> GetDisabledCanSizes()
        {
            return _canSizes.DisabledCanSizes;
        }

        public string GetProductName()
        {
            return _productName;
        }

        public bool HasColorantForID(string id)
        {
            // Ids are matched with ordinal string equality, so case differences count as different
            // Ids.
            return _colorants.Any(color => color.Id == id);
        }

        public IFSColorant GetColorantForID(string id)
        {
            // Throws InvalidOperationException when no colorant has the Id, so callers check
            // HasColorantForID first; with duplicate Ids the first in list order is returned.
            return _colorants.First(color => color.Id == id);
        }

        public IList<IFSColorant> GetColorants()
        {
            return _colorants;
        }

        public bool UseStandardDisplayFormat()
        {
            return _useStandardDisplayFormat;
        }

        public IList<int> GetSortedResinIDs()
        {
            return _sortedResinIDs;
        }
    }
}
