/*
 * Turns a color-matching request into an XML string, runs it through a COM formulation engine, and
 * turns the engine's XML reply into FormulationResult objects with can sizes, bases and pigment
 * amounts. The public Formulate and Correct entry points build the request with ToFormulaXmlString
 * or ToCorrectionFormulaXmlString, then call the private Formulate, which calls the engine and
 * parses its reply. Bases and can sizes named in the reply are looked up again through one of two
 * DAOs, depending on whether the database is an IDatabase803. The parser also fills a per-database
 * delimiter cache the first time the engine returns a Delimiters element.
 * GetDelimitersForPaintDatabase only works after at least one formulation has filled that cache
 * for the same database.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using ColorLibWrapper.ColorSpace;
using FORMULATIONLib;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.Paint;
using SoldaTix.Utility;
using WombatLegacy.Formulation;
using WombatLegacy.Properties;
using log4net;

namespace WombatLegacy.Formulation
{
	public class Formulator : IFormulator
	{
		/// <summary>
		/// Used for base and can-size lookups when the database is not an IDatabase803.
		/// </summary>
		private readonly IPaintDatabaseDao _paintDatabaseDao;
		/// <summary>
		/// Used instead of _paintDatabaseDao whenever the database is an IDatabase803.
		/// </summary>
		private readonly IPaintDatabaseDao803 _paintDatabaseDao803;
		private readonly ColorCombinationsSorter _colorCombinationsSorter;
		/// <summary>
		/// Its BaseSelectionMethod, together with the caller's AutoBaseSelect flag, decides whether
		/// Formulate runs one engine call per available base.
		/// </summary>
		private readonly IBaseSelectionMethod _baseSelectionMethod;
		private readonly FullAutoBaseFormulationSelector _formulationResultsSelector;
		private readonly IFormulatorHelper803 _formulatorHelper803;
		/// <summary>
		/// Caches delimiters by database, using IDatabase's own equality as the key. The first
		/// Delimiters element parsed for a database is kept, and later replies for it are ignored.
		/// </summary>
		private readonly Dictionary<IDatabase, IDelimiters> _delimitersForPaintDatabases;
		/// <summary>
		/// The message fields are read from the localized Strings resources once, at construction.
		/// GetLocalizedErrorMessage uses them in place of the engine's English text.
		/// </summary>
		private readonly string _errorMsgNoAvailableBases;
		private readonly string _errorMsgFormulaCannotBeGenerated;
		private readonly string _errorMsgFormulaWillNotFitInCan;
		private readonly string _errorMsgCheckColorantsOutofStock;
		private readonly string _errorMsgColorsTooCloseForCorrection;
		private readonly string _errorMsgDatabaseCouldntBeOpened;
		private readonly string _errorMsgPaintDatabaseAndInstrumentDontMatch;

		/// <summary>
		/// Convenience constructor that supplies a default sorter, full-auto result selector and
		/// 803 helper.
		/// </summary>
		public Formulator(IPaintDatabaseDao paintDatabaseDao, IPaintDatabaseDao803 paintDatabaseDao803, IBaseSelectionMethod baseSelectionMethod) : this(paintDatabaseDao, paintDatabaseDao803, new ColorCombinationsSorter(), baseSelectionMethod, new FullAutoBaseFormulationSelector(), new FormulatorHelper803()) {}

		public Formulator(IPaintDatabaseDao paintDatabaseDao, IPaintDatabaseDao803 paintDatabaseDao803, ColorCombinationsSorter colorCombinationsSorter, IBaseSelectionMethod baseSelectionMethod, FullAutoBaseFormulationSelector formulationResultsSelector, IFormulatorHelper803 formulatorHelper803) {
			_paintDatabaseDao = paintDatabaseDao;
			_paintDatabaseDao803 = paintDatabaseDao803;
			_colorCombinationsSorter = colorCombinationsSorter;
			_baseSelectionMethod = baseSelectionMethod;
			_formulationResultsSelector = formulationResultsSelector;
			_formulatorHelper803 = formulatorHelper803;

			// Starts empty and is filled only by UpdateDelimiters during a formulation.
			_delimitersForPaintDatabases = new Dictionary<IDatabase, IDelimiters> {};

			_errorMsgNoAvailableBases = Strings.FormulationFailedNoValidBases;
			_errorMsgFormulaCannotBeGenerated = Strings.FormulaCannotBeGenerated;
			_errorMsgFormulaWillNotFitInCan = Strings.FormulaWillNotFitInCan;
			_errorMsgCheckColorantsOutofStock = Strings.FormulaCannotBeGeneratedCheckOutOfStock;
			_errorMsgColorsTooCloseForCorrection = Strings.CorrectionFailedColorsTooClose;
			_errorMsgDatabaseCouldntBeOpened = Strings.DatabaseCouldntBeOpened;
			_errorMsgPaintDatabaseAndInstrumentDontMatch = Strings.PaintDatabaseAndInstrumentDontMatch;
		}

		/// <summary>
		/// Leaves every field null, including the delimiter cache and the DAOs, so any inherited
		/// method that reaches them will throw.
		/// </summary>
		protected Formulator() {}

		/// <summary>
		/// Full auto base selection runs only when the caller asks for auto base and the configured
		/// method is Full. Every other combination, including auto base with another method, goes
		/// through a single engine call, where the request XML carries the auto or specified base.
		/// </summary>
		public virtual List<FormulationResult> Formulate(IDatabase paintDatabase, IReflectanceSet reflectances, IList<string> productOptionSelections, string productLine, string colorantFile, ICanSize canSize, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, IList<IBase> availableBases) {
			List<FormulationResult> results;
			if(baseSelection.AutoBaseSelect && _baseSelectionMethod.BaseSelectionMethod == EBaseSelectionMethod.Full) {
				results = FormulateFullAutoBaseSelection(paintDatabase, reflectances, productOptionSelections, productLine, colorantFile, canSize, illuminantSelection, availableBases);
			} else {
				results = FormulateTraditionalBaseSelect(paintDatabase, reflectances, productOptionSelections, productLine, colorantFile, canSize, baseSelection, illuminantSelection, availableBases);
			}
			//Map each formulation result to its new, updated base
			foreach(FormulaCanResult result in results.Select(formulationResult => formulationResult.GetDefaultCanResult())) {
				// Results whose base cannot be matched against availableBases get a null
				// FormulaBase here, and the filter below drops them.
				result.FormulaBase = UpdateFormulationResultWithCorrectBase(paintDatabase, result.FormulaBase, availableBases);
			}
			// Returns an empty list unchanged, but throws if the engine produced results and none
			// survived the base remapping.
			return FilterResultsForValidBases(results);
		}

		private List<FormulationResult> FilterResultsForValidBases(List<FormulationResult> results) {
			// Only the default can result's base is tested, so other can results on the same
			// formula are not checked.
			var validResults = results.Where(result => result.GetDefaultCanResult().FormulaBase != null).ToList();
			// The Count > 0 test keeps an empty engine reply from being reported as "no valid
			// bases".
			if(validResults.Count == 0 && results.Count > 0) {
				throw new ApplicationException(_errorMsgNoAvailableBases);
			}
			return validResults;
		}

		/// <summary>
		/// Only databases of part "703" are remapped. The first available base with the same
		/// BaseNumber wins, then the first with the same Name, and otherwise null. Other databases
		/// keep the base unchanged.
		/// </summary>
		private static Base UpdateFormulationResultWithCorrectBase(IDatabase paintDatabase, Base formulaBase, IEnumerable<IBase> availableBases) {
			if(paintDatabase.IsDatabaseTypeOfPart("703")) {
				//We need this because the 'formulaBase' on the Formulation does not necessarily have the correct name and alternate base name because the Base Manager combines two bases of differing names into the same display name, it is possible that no match will be found because each separate base name can exist as its own base as well.
				foreach(Base baseResult in availableBases.Where(availableBase => availableBase.BaseNumber == formulaBase.BaseNumber)) {
					return baseResult;
				}
				// Cast<Base> throws if a matching IBase is not a Base instance.
				return availableBases.Where(availableBase => availableBase.Name == formulaBase.Name).Cast<Base>().FirstOrDefault();
			}
			return formulaBase;
		}

		/// <summary>
		/// Delegates straight to Correct with the same arguments; recipe is not passed on.
		/// </summary>
		public List<FormulationResult> CorrectFromFormula(IDatabase paintDatabase, IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances, IList<string> productOptionSelections, string productLine, string colorantFile, ICanSize canSize, BaseSelection baseSelection, IlluminantSelection illuminantSelection, IList<IPigmentQuantity> recipe) {
			return Correct(paintDatabase, mistintReflectances, targetReflectances, productOptionSelections, productLine, colorantFile, canSize, baseSelection, illuminantSelection);
		}

		/// <summary>
		/// A correction sends the mistint and target spectra together, filters the results down to
		/// formulas that add at least one pigment, and throws the localized "cannot be generated"
		/// message when none remain.
		/// </summary>
		public virtual List<FormulationResult> Correct(IDatabase paintDatabase, IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances, IList<string> productOptionSelections, string productLine, string colorantFile, ICanSize canSize, BaseSelection baseSelection, IlluminantSelection illuminantSelection) {
			// An empty base list is passed because a correction always uses the base in
			// baseSelection rather than choosing among bases.
			string xmlInput = ToCorrectionFormulaXmlString(mistintReflectances, targetReflectances, paintDatabase, colorantFile, baseSelection, illuminantSelection, canSize, productLine, productOptionSelections, new List<IBase>());
			List<FormulationResult> results = Formulate(xmlInput, paintDatabase, colorantFile);
			List<FormulationResult> readyMixFormulas = FilterReadyMixFormulas(results);
			if(readyMixFormulas.Count < 1) {
				throw new ApplicationException(_errorMsgFormulaCannotBeGenerated);
			}
			//We need to update the formulations with the proper names
			foreach(FormulaCanResult result in readyMixFormulas.Select(formulationResult => formulationResult.GetDefaultCanResult())) {
				// Only the selected base is offered for remapping, so for a "703" database a
				// result whose base matches it by neither number nor name ends up with a null
				// FormulaBase. Nothing after this point filters those out.
				result.FormulaBase = UpdateFormulationResultWithCorrectBase(paintDatabase, result.FormulaBase, new List<IBase> { baseSelection.Base });
			}
			return readyMixFormulas;
		}

		private List<FormulationResult> FormulateTraditionalBaseSelect(IDatabase paintDatabase, IReflectanceSet reflectances, IList<string> productOptionSelections, string productLine, string colorantFile, ICanSize canSize, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, IEnumerable<IBase> availableBases) {
			// Sends baseSelection as given, so with auto base the engine picks the base itself
			// inside this one call.
			string xmlInput = ToFormulaXmlString(reflectances, productOptionSelections, paintDatabase, colorantFile, baseSelection, illuminantSelection, canSize, productLine, availableBases);
			return Formulate(xmlInput, paintDatabase, colorantFile);
		}

		/// <summary>
		/// Runs one engine call per available base, each with that base forced as the selection,
		/// and lets the FullAutoBaseFormulationSelector pick the best across the per-base lists.
		/// </summary>
		private List<FormulationResult> FormulateFullAutoBaseSelection(IDatabase paintDatabase, IReflectanceSet reflectances, IList<string> productOptionSelections, string productLine, string colorantFile, ICanSize canSize, IIlluminantSelection illuminantSelection, IEnumerable<IBase> availableBases) {
			Log.Info(string.Format("Performing Full Auto Base Formulation for {0} bases", availableBases.Count()));
			List<List<FormulationResult>> results = new List<List<FormulationResult>>();
			foreach (var base1 in availableBases) {
				IBase thisBase = base1;
				// The full availableBases list is still passed so the 803 helper can build its
				// base element from it alongside the forced base.
				string xmlInput = ToFormulaXmlString(reflectances, productOptionSelections, paintDatabase, colorantFile, new BaseSelection(thisBase), illuminantSelection, canSize, productLine, availableBases);
				try {
					Log.Info(string.Format("Performing Full Auto Base Formulation with Base '{0}'", thisBase.DisplayName));
					List<FormulationResult> result = Formulate(xmlInput, paintDatabase, colorantFile);
					if(result != null && result.Count > 0) {
						Log.Info(string.Format("Best Result from Formulation has Match Rating: [{0}] and Sort Category [{1}]", result[0].MatchRating, result[0].SortCategory));
					}
					results.Add(result);
				} catch(Exception ex) {
					Log.Warn(string.Format("Exception '{0}' while Formulating using Full Auto Base Select for Base {1}", ex.Message, thisBase.DisplayName));
				}
			}
			return _formulationResultsSelector.SelectBestFormulationResults(results);
		}

		private static List<FormulationResult> FilterReadyMixFormulas(IEnumerable<FormulationResult> results) {
			// Keeps formulas whose default can has at least one pigment entry. A formula that adds
			// no colorant is dropped.
			return results.Where(formulationResult => formulationResult.GetDefaultCanResult().PigmentQuantityList.Count > 0).ToList();
		}

		private static bool IsPaintDatabase803(IDatabase paintDatabase) {
			return (paintDatabase as IDatabase803) != null;
		}

		/// <summary>
		/// Creates a fresh COM formulation object for each call, sends the XML, and parses every
		/// Formula element that has an ID attribute. Formula-level values are read from child
		/// elements, and BaseNumber and PrimaryIlluminate are read once from the root and shared by
		/// every formula.
		/// </summary>
		private List<FormulationResult> Formulate(string xmlInput, IDatabase paintDatabase, string colorantFile) {
			List<FormulationResult> results = new List<FormulationResult>();
			IMR_Formulation formulation = (MR_Formulation)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("DD3C3A4D-ED52-11D4-8787-00C04F394BAD")));
			// Can throw with a localized message; see FormulaUsingStrings.
			string outputAsXML = FormulaUsingStrings(xmlInput, formulation, IsPaintDatabase803(paintDatabase));
			// XDocument.Parse throws if the engine's reply is not well-formed XML.
			var doc = XDocument.Parse(outputAsXML);
			// Must run before the lookup two lines down. That indexer throws KeyNotFoundException
			// unless this reply or an earlier one for the same database carried a Delimiters
			// element.
			UpdateDelimiters(paintDatabase, doc.Root);
			if(doc.Root != null) {
				var formulasList = doc.Root.Elements("Formula");
				IDelimiters delimiters = _delimitersForPaintDatabases[paintDatabase];
				EMatchriteIlluminant illuminant = GetPrimaryIlluminant(doc.Root);
				int baseNumber = GetBaseNumberResult(doc.Root);
				foreach(var itemElement in formulasList) {
					var attribute = itemElement.Attribute("ID");
					if(attribute != null) {
						var formulaId = attribute.Value;
						var matchRating = XElementUtils.DoubleValue(itemElement.Element("MatchRating"));
						var de1 = XElementUtils.DoubleValue(itemElement.Element("DE1"));
						var de2 = XElementUtils.DoubleValue(itemElement.Element("DE2"));
						var de3 = XElementUtils.DoubleValue(itemElement.Element("DE3"));
						var lab = LabFromFormulaElement(itemElement);
						var formulaCategoryElement = itemElement.Element("FormulaCategory");
						// Defaults to 0 when the reply has no FormulaCategory element.
						var formulaCategoryValue = 0;
						if(formulaCategoryElement != null) {
							formulaCategoryValue = XElementUtils.IntValue(itemElement.Element("FormulaCategory"));
						}
						double originalMatchRating = GetOriginalMatchRating(itemElement, matchRating);
						var result = new FormulationResult(formulaId, matchRating, de1, de2, de3, lab, formulaCategoryValue, originalMatchRating, illuminant);
						// Throws if none of the formula's CanSize elements resolves to a base.
						CreateCanResultsForFormula(itemElement, delimiters, paintDatabase, baseNumber).ForEach(result.AddFormulaCanResult);
						// Relies on FormulationResult's own equality to skip a formula already
						// added.
						if(!results.Contains(result)) {
							results.Add(result);
						}
					}
				}
			}

			//we need to handle the logic for this separately for 803 because 803 databases are named using the part number
			if(paintDatabase.IsDatabaseTypeOfPart("703")) {
				// Part "703" results are sorted by the colorant-combination sorter, using the
				// database path and colorant file, before duplicates are removed. Other databases
				// keep the engine's order.
				return FormulaResultUtility.RemoveDuplicatePigmentLists(_colorCombinationsSorter.SortFormulationResults(paintDatabase.Path, colorantFile, results));
			}
			return FormulaResultUtility.RemoveDuplicatePigmentLists(results);
		}

		/// <summary>
		/// Turns any engine exception with a non-empty message into a plain Exception with the
		/// localized text from GetLocalizedErrorMessage. An exception with an empty message is
		/// rethrown unchanged.
		/// </summary>
		private string FormulaUsingStrings(string xmlInput, IMR_Formulation formulation, bool is803Formulation) {
			try {
				// The flag is set before the engine call and is never cleared here, so it stays
				// true after any 803 formulation.
				Update803FormulationEngineStatus(is803Formulation);
				return formulation.FormulateUsingStrings(xmlInput);
			} catch (Exception ex) {
				if (!StringUtils.IsEmpty(ex.Message)) {
					throw new Exception(GetLocalizedErrorMessage(ex));
				}
				throw;
			}
		}

		/// <summary>
		/// Sets the global WombatConstants.IsXAdminStarted flag to true for 803 formulations, and
		/// leaves it alone for every other database.
		/// </summary>
		private static void Update803FormulationEngineStatus(bool is803Formulation)
		{
			if (is803Formulation)
			{
				WombatConstants.IsXAdminStarted = true;
			}
		}

		/// <summary>
		/// Matches the engine's English messages exactly, except the database/instrument mismatch.
		/// That one is matched by prefix, including its two leading spaces, because the engine may
		/// append more text after it. Unknown messages pass through untranslated.
		/// </summary>
		private string GetLocalizedErrorMessage(Exception exception) {
			switch (exception.Message) {
				case "Formula cannot be generated.":
					return _errorMsgFormulaCannotBeGenerated;
				case "Formula cannot be generated that will fit in the can.":
					return _errorMsgFormulaWillNotFitInCan;
				case "Formula cannot be generated.  Check colorants that are out of stock.":
					return _errorMsgCheckColorantsOutofStock;
				case "Colors are too close to make correction.":
					return _errorMsgColorsTooCloseForCorrection;
				case "Requested Database couldn't be opened.":
					return _errorMsgDatabaseCouldntBeOpened;
			}
			if (exception.Message.StartsWith("  Paint Database and Instrument don't match.")) {
				return _errorMsgPaintDatabaseAndInstrumentDontMatch;
			}
			return exception.Message;
		}

		private static int GetBaseNumberResult(XContainer root) {
			var baseNumberElement = root.Element("BaseNumber");
			// Returns -1 when the reply has no BaseNumber. For non-803 databases that -1 is then
			// matched against each base's BaseNumber.
			return baseNumberElement != null ? StringUtils.ToInt(baseNumberElement.Value) : -1;
		}

		private static EMatchriteIlluminant GetPrimaryIlluminant(XContainer root) {
			// The element name is spelled "PrimaryIlluminate" in the engine reply, so the lookup
			// must use that spelling.
			var primaryIlluminantElement = root.Element("PrimaryIlluminate");
			if(primaryIlluminantElement == null) {
				throw new ApplicationException("Formula result does not contain a 'PrimaryIlluminate' element");
			}
			return MatchriteIlluminant.ToIlluminant(primaryIlluminantElement.Value);
		}

		private static double GetOriginalMatchRating(XContainer formulaElement, double matchRating) {
			var originalMatchRatingElement = formulaElement.Element("OriginalMatchRating");
			// Falls back to the current match rating when the engine does not report an original
			// one.
			return originalMatchRatingElement != null ? XElementUtils.DoubleValue(originalMatchRatingElement) : matchRating;
		}

		/// <summary>
		/// Does nothing once the database has an entry, and also does nothing if this reply lacks a
		/// Delimiters element. In that case the cache stays empty for the database.
		/// </summary>
		private void UpdateDelimiters(IDatabase database, XContainer formulaInfoElement) {
			if(_delimitersForPaintDatabases.ContainsKey(database)) {
				return;
			}
			var delimiterElement = formulaInfoElement.Element("Delimiters");
			if(delimiterElement != null) {
				DelimiterUnit major = CreateDelimiterUnit(delimiterElement.Element("Major"));
				DelimiterUnit minor = CreateDelimiterUnit(delimiterElement.Element("Minor"));
				DelimiterUnit submior = CreateDelimiterUnit(delimiterElement.Element("SubMinor"));
				DelimiterUnit subSubminor = CreateDelimiterUnit(delimiterElement.Element("SubSubMinor"));
				string terminationString = XElementUtils.GetChildValue(delimiterElement, "TerminationString");
				// Besides the four units and termination string, the entry records the database
				// path, part and version.
				_delimitersForPaintDatabases[database] = new Delimiters(major, minor, submior, subSubminor, database.Path, terminationString, database.Part, database.Version);
			}
		}

		/// <summary>
		/// Reads Title, unit, prefix and suffix from one delimiter level. The unit is parsed with
		/// English number formatting, so a decimal point is expected whatever the machine culture.
		/// </summary>
		private static DelimiterUnit CreateDelimiterUnit(XElement delimitersElement) {
			string title = XElementUtils.GetChildValue(delimitersElement, "Title");
			float unit = XElementUtils.ChildFloatEnglish(delimitersElement, "unit");
			string prefix = XElementUtils.GetChildValue(delimitersElement, "prefix");
			string suffix = XElementUtils.GetChildValue(delimitersElement, "suffix");
			return new DelimiterUnit(title, unit, prefix, suffix);
		}
		
		/// <summary>
		/// Builds one FormulaCanResult per CanSize element and keeps only those whose base
		/// resolves. If none do, it logs the formula XML and throws the "no valid bases" message.
		/// </summary>
		private List<FormulaCanResult> CreateCanResultsForFormula(XContainer formulaElement, IDelimiters delimiters, IDatabase paintDatabase, int baseNumber) {
			var results = from canElement in formulaElement.Elements("CanSize")
			              let isDefaultCan = IsDefaultCan(canElement)
			              let volume = XElementUtils.ChildFloatEnglish(canElement, "Volume")
			              let canName = XElementUtils.GetChildValue(canElement, "Name")
			              let canSize = GetCanSizeFor(paintDatabase, canName)
			              let canBase = GetBaseFor(paintDatabase, canElement, baseNumber)
			              let barCode = XElementUtils.GetChildValue(canElement, "Barcode")
			              let cost = XElementUtils.ChildDoubleEnglish(canElement, "FormulaCost")
			              let vol = XElementUtils.ChildDouble(canElement, "FormulaVolume")
			              let pigmentQuanityList = GetPigmentQuanity(canElement, delimiters)
			              where canBase != null
			              select
				              new FormulaCanResult(isDefaultCan, canSize, canBase, barCode, cost, vol, pigmentQuanityList);
			// The query is deferred, so Any and ToList each evaluate it, and the DAO lookups above
			// run once for each.
			if(results.Any()) {
				return results.ToList();
			}
			Log.Error("Formulation returned results, but application failed to create any valid FormulaCanResults");
			Log.Info(formulaElement.ToString());
			throw new ApplicationException(_errorMsgNoAvailableBases);
		}

		/// <summary>
		/// Matches the can name exactly and case-sensitively against the database's can sizes, and
		/// throws when no can size matches.
		/// </summary>
		ICanSize GetCanSizeFor(IDatabase database, string name) {
			foreach(ICanSize canSize in GetCanSizesForDatabase(database).Where(canSize => canSize.Name.Equals(name))) {
				return canSize;
			}
			throw new ApplicationException("Can size in formulation result does not match any known can sizes in paint database");
		}

		private IEnumerable<ICanSize> GetCanSizesForDatabase(IDatabase database) {
			// The type test on IDatabase803 chooses between the two DAOs. GetBasesForDatabase
			// below uses the same test.
			if(database is IDatabase803) {
				return _paintDatabaseDao803.GetCanSizesFor(database);
			}
			return _paintDatabaseDao.GetCanSizesFor(database);
		}

		/// <summary>
		/// Both database kinds read the Base and AlternateBaseName children. Only the non-803 path
		/// also requires the formula's base number to match.
		/// </summary>
		private Base GetBaseFor(IDatabase database, XElement canResultElement, int baseNumber) {
			if(!(database is IDatabase803)) {
				string baseString = XElementUtils.GetChildValue(canResultElement, "Base");
				string altBaseName703 = XElementUtils.GetChildValue(canResultElement, "AlternateBaseName");

				return GetBaseResultFor703(database, baseString, altBaseName703, baseNumber);
			}
			string baseName803 = XElementUtils.GetChildValue(canResultElement, "Base");
			string altBaseName803 = XElementUtils.GetChildValue(canResultElement, "AlternateBaseName");
			return GetBaseResultFor803(database as IDatabase803, baseName803, altBaseName803);
		}

		private Base GetBaseResultFor803(IDatabase database, string baseName, string baseDisplayName) {
			// For 803 both the name and the display name must match exactly and case-sensitively.
			// The first match is returned, or null if there is none.
			return GetBasesForDatabase(database).Where(@base => @base.Name.Equals(baseName) && @base.DisplayName.Equals(baseDisplayName)).Cast<Base>().FirstOrDefault();
		}

		private Base GetBaseResultFor703(IDatabase database, string baseName, string baseDisplayName, int baseNumber) {
			IEnumerable<IBase> bases = GetBasesForDatabase(database);
			// Name and display name are compared case-insensitively, and an empty
			// AlternateBaseName matches any display name. For example, Base "Deep",
			// AlternateBaseName "" and baseNumber 3 match any base named "deep" with BaseNumber 3.
			foreach(Base base2 in bases.Where(@base => StringUtils.EqualsIgnoreCase(@base.Name, baseName) && (StringUtils.IsEmpty(baseDisplayName) || StringUtils.EqualsIgnoreCase(@base.DisplayName, baseDisplayName)) && @base.BaseNumber == baseNumber)) {
				return base2;
			}
			return null;
		}
		
		private IEnumerable<IBase> GetBasesForDatabase(IDatabase database) {
			if(database is IDatabase803) {
				return _paintDatabaseDao803.GetBasesForDatabase(database);
			}
			return _paintDatabaseDao.GetBasesForDatabase(database);
		}

		/// <summary>
		/// Pigment elements without an ID attribute are skipped. The list is then sorted by ordinal
		/// name comparison, so the order in the reply does not decide the final order.
		/// </summary>
		private static List<IPigmentQuantity> GetPigmentQuanity(XContainer canElement, IDelimiters delimiters) {
			List<IPigmentQuantity> results = new List<IPigmentQuantity>();
			foreach(var pigmentElement in canElement.Elements("Pigment").Reverse()) {
				// Amount uses English number formatting, and the delimiters are shared across
				// every pigment of the database.
				var pigmentQuantity = new PigmentQuantity {Amount = XElementUtils.ChildDoubleEnglish(pigmentElement, "Amount")};
				var rgb = XElementUtils.GetChildValue(pigmentElement, "RGB");
				pigmentQuantity.Delimiters = delimiters;
				var pigmentIDAttribute = pigmentElement.Attribute("ID");
				if(pigmentIDAttribute != null) {
					pigmentQuantity.PigmentName = pigmentIDAttribute.Value;
					pigmentQuantity.ARGB = rgb;
					pigmentQuantity.DispenserAmount = XElementUtils.GetChildValue(pigmentElement, "AmountString");
					pigmentQuantity.DispenserVolume = XElementUtils.GetChildValue(pigmentElement, "VolumeString");

					pigmentQuantity.MajorAmount = StringUtils.ToIntDefaultZero(XElementUtils.GetChildValue(pigmentElement, "MajorAmount"));
					pigmentQuantity.MinorAmount = StringUtils.ToIntDefaultZero(XElementUtils.GetChildValue(pigmentElement, "MinorAmount"));
					pigmentQuantity.SubMinorAmount = StringUtils.ToIntDefaultZero(XElementUtils.GetChildValue(pigmentElement, "SubMinorAmount"));
					pigmentQuantity.SubSubMinorAmount = StringUtils.ToIntDefaultZero(XElementUtils.GetChildValue(pigmentElement, "SubSubMinorAmount"));

					// ColorTranslator.FromHtml returns Color.Empty for an empty string, and the
					// visibility flag on the next line hides the swatch in that case.
					pigmentQuantity.RGB = ColorTranslator.FromHtml(rgb);
					pigmentQuantity.IsColorSquareVisible = !string.IsNullOrEmpty(rgb);

					results.Add(pigmentQuantity);
				}
			}
			results.Sort((pigment1, pigment2) => string.CompareOrdinal(pigment1.PigmentName, pigment2.PigmentName));
			return results;
		}

		private static bool IsDefaultCan(XElement canElement) {
			var attribute = canElement.Attribute("default");
			// Only the exact, case-sensitive value "TRUE" marks the default can.
			return attribute != null && attribute.Value.Equals("TRUE");
		}

		/// <summary>
		/// Reads the formula's L, a and b child elements.
		/// </summary>
		private static Lab LabFromFormulaElement(XContainer element) {
			double L = XElementUtils.DoubleValue(element.Element("L"));
			double a = XElementUtils.DoubleValue(element.Element("a"));
			double b = XElementUtils.DoubleValue(element.Element("b"));
			return new Lab(L, a, b);
		}

		/// <summary>
		/// Produces PaintOptions, containing a Formulation element with CorrectionMistint and
		/// CorrectionTarget spectra, followed by the PaintDatabase element. Unlike
		/// ToFormulaXmlString, it adds no Option3 element.
		/// </summary>
		private string ToCorrectionFormulaXmlString(IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances, IDatabase paintDatabase, string colorantFile, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, ICanSize canSize, string productLine, IList<string> productOptionSelections, IEnumerable<IBase> availableBases) {
			XDocument doc = new XDocument();
			XElement options = new XElement("PaintOptions");
			XElement formulation = new XElement("Formulation");
			options.Add(formulation);
			XElement mistint = CreateMistintReflectancesElement(mistintReflectances);
			XElement target = CreateTargetReflectancesElement(targetReflectances);
			formulation.Add(mistint);
			formulation.Add(target);

			XElement paintdatabase = CreatePaintDatabaseElement(paintDatabase,
				colorantFile,
				baseSelection,
				illuminantSelection,
				canSize,
				productLine,
				productOptionSelections,
				availableBases);
			options.Add(paintdatabase);
			doc.Add(options);
			return doc.ToString();
		}

		/// <summary>
		/// Scans from the end and returns the last non-empty entry. For example, ["Interior",
		/// "Satin", ""] yields "Satin". If the list is empty or every entry is empty, it throws.
		/// </summary>
		private static string GetLastSelectedProduct(IList<string> selections) {
			for(int i = selections.Count - 1; i >= 0; i--) {
				if(!StringUtils.IsEmpty(selections[i])) {
					return selections[i];
				}
			}
			throw new ApplicationException("The product option selections are empty.  You are required to select at least one product option to formulate");
		}

		/// <summary>
		/// The 803 layout nests its elements. The product line MenuOption's Option holds the
		/// can-size MenuOption, whose Option holds the base element built by the 803 helper. An
		/// illuminant element is added only when the illuminant is not auto-selected.
		/// </summary>
		private XElement Create803PaintDatabaseElement(XElement paintDatabaseElement, IDatabase803 paintDatabase, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, ICanSize canSize, IList<string> productOptionSelections, IEnumerable<IBase> availableBases) {
			paintDatabaseElement.SetElementValue("VelocisName", paintDatabase.VelocisName);
			paintDatabaseElement.SetElementValue("ShotSize", paintDatabase.ShotSize);
			paintDatabaseElement.SetElementValue("SortCriteria", paintDatabase.SortCriteria);
			// Only the last non-empty product option is sent, so earlier selections do not reach
			// the engine.
			XElement productLineXml = CreateProductLine803(GetLastSelectedProduct(productOptionSelections));
			XElement canSizeXml = CreateCanSize(canSize, true);
			XElement baseXml = _formulatorHelper803.CreateBaseElement(baseSelection, availableBases);
			XElement canSizeOption = canSizeXml.Element("Option");
			if(canSizeOption == null) {
				throw new ApplicationException("Error building Formulation xml");
			}
			canSizeOption.Add(baseXml);
			XElement productLineOption = productLineXml.Element("Option");
			if(productLineOption == null) {
				throw new ApplicationException("Error building Formulation xml");
			}
			productLineOption.Add(canSizeXml);
			paintDatabaseElement.Add(productLineXml);
			if(!illuminantSelection.AutoIlluminantSelect) {
				var illuminantElement = CreateIlluminant(illuminantSelection, true);
				paintDatabaseElement.Add(illuminantElement);
			}
			return paintDatabaseElement;
		}

		/// <summary>
		/// The 703 layout adds its elements flat under PaintDatabase in a fixed order: product
		/// line, base (specified or auto), the optional illuminant, then can size.
		/// </summary>
		private static XElement Create703PaintDatabaseElement(XElement paintDatabaseElement, string colorantFile, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, ICanSize canSize, string productLine) {
			paintDatabaseElement.Add(CreateProductLine(productLine, colorantFile));
			if(!baseSelection.AutoBaseSelect) {
				paintDatabaseElement.Add(CreateSpecifiedBaseElement703(baseSelection));
			} else {
				paintDatabaseElement.Add(CreateAutoBaseElement703());
			}
			if(!illuminantSelection.AutoIlluminantSelect) {
				var illuminantElement = CreateIlluminant(illuminantSelection, false);
				paintDatabaseElement.Add(illuminantElement);
			}
			paintDatabaseElement.Add(CreateCanSize(canSize, false));
			return paintDatabaseElement;
		}

		/// <summary>
		/// Both kinds write Name and PartNumber. An 803 database uses its plain name, while a 703
		/// database appends the part, so Name "Alpha" with part "P1" becomes "Alpha (P1)".
		/// </summary>
		private XElement CreatePaintDatabaseElement(IDatabase paintDatabase, string colorantFile, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, ICanSize canSize, string productLine, IList<string> productOptionSelections, IEnumerable<IBase> availableBases) {
			XElement paintDatabaseElement = new XElement("PaintDatabase");
			var database803 = paintDatabase as IDatabase803;
			if(database803 != null) {
				paintDatabaseElement.SetElementValue("Name", paintDatabase.Name);
				paintDatabaseElement.SetElementValue("PartNumber", paintDatabase.Part);
				return Create803PaintDatabaseElement(paintDatabaseElement, database803, baseSelection, illuminantSelection, canSize, productOptionSelections, availableBases);
			}
			var part = paintDatabase.Part;
			paintDatabaseElement.SetElementValue("Name", string.Format("{0} ({1})", paintDatabase.Name, part));
			paintDatabaseElement.SetElementValue("PartNumber", part);
			return Create703PaintDatabaseElement(paintDatabaseElement, colorantFile, baseSelection, illuminantSelection, canSize, productLine);
		}

		private static XElement CreateMistintReflectancesElement(IReflectanceSet mistintReflectances) {
			XElement mistint = new XElement("CorrectionMistint");
			// Only geometries the reflectance set supports are written. Distinct keeps an enum
			// value shared by two names from being written twice.
			foreach(EGeometry eGeometry in Enum.GetValues(typeof(EGeometry)).Cast<EGeometry>().Distinct().Where(mistintReflectances.IsGeometrySupported)) {
				mistint.Add(GetReflectanceElement(eGeometry, mistintReflectances.GetReflectances16(eGeometry)));
			}
			return mistint;
		}

		private static XElement CreateTargetReflectancesElement(IReflectanceSet targetReflectances) {
			// The local is named mistint but holds the CorrectionTarget element.
			XElement mistint = new XElement("CorrectionTarget");
			foreach (var eGeometry in Enum.GetValues(typeof(EGeometry)).Cast<EGeometry>().Distinct().Where(targetReflectances.IsGeometrySupported)) {
				mistint.Add(GetReflectanceElement(eGeometry, targetReflectances.GetReflectances16(eGeometry)));
			}
			return mistint;
		}

		/// <summary>
		/// Produces PaintOptions containing Formulation/ColorMatch with one Spectral element per
		/// supported geometry, an Option3 element, and the PaintDatabase element.
		/// </summary>
		private string ToFormulaXmlString(IReflectanceSet reflectances, IList<string> productOptionSelections, IDatabase paintDatabase, string colorantFile, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, ICanSize canSize, string productLine, IEnumerable<IBase> availableBases) {
			XDocument doc = new XDocument();
			XElement options = new XElement("PaintOptions");
			XElement formulation = new XElement("Formulation");

			XElement option3 = new XElement("Option3");
			// Indexes the first selection directly, so an empty list throws
			// ArgumentOutOfRangeException before any XML is built.
			option3.SetValue(productOptionSelections[0]);

			options.Add(formulation);
			options.Add(option3);
			XElement colorMatch = new XElement("ColorMatch");
			formulation.Add(colorMatch);
			foreach(EGeometry eGeometry in Enum.GetValues(typeof(EGeometry)).Cast<EGeometry>().Distinct().Where(reflectances.IsGeometrySupported)) {
				colorMatch.Add(GetReflectanceElement(eGeometry, reflectances.GetReflectances16(eGeometry)));
			}
			XElement paintdatabase = CreatePaintDatabaseElement(paintDatabase,
				colorantFile,
				baseSelection,
				illuminantSelection,
				canSize,
				productLine,
				productOptionSelections,
				availableBases);
			options.Add(paintdatabase);
			doc.Add(options);
			return doc.ToString();
		}

		/// <summary>
		/// The same can-size element serves both layouts, and only its Name text differs ("Can
		/// Size" for 803, "Can" otherwise). Name, Volume and number come from the ICanSize.
		/// </summary>
		private static XElement CreateCanSize(ICanSize canSize, bool is803) {
			XElement sizeElement = new XElement("MenuOption");
			sizeElement.SetAttributeValue("ID", "5");
			sizeElement.SetElementValue("Name", is803 ? "Can Size" : "Can");

			XElement option = new XElement("Option");
			option.SetElementValue("value", canSize.Name);
			option.SetElementValue("Volume", canSize.Volume);
			option.SetElementValue("number", canSize.Number);

			sizeElement.Add(option);
			return sizeElement;
		}

		/// <summary>
		/// The 803 product line puts its label under Name and carries only the product value.
		/// </summary>
		private static XElement CreateProductLine803(string productLine) {
			XElement lineElement = new XElement("MenuOption");
			lineElement.SetAttributeValue("ID", "4");
			lineElement.SetElementValue("Name", "Product Line");

			XElement option = new XElement("Option");
			option.SetElementValue("value", productLine);
			lineElement.Add(option);
			return lineElement;
		}

		/// <summary>
		/// The 703 product line puts its label under a "value" child and adds the colorant File to
		/// the Option.
		/// </summary>
		private static XElement CreateProductLine(string productLine, string colorantFile) {
			XElement lineElement = new XElement("MenuOption");
			lineElement.SetAttributeValue("ID", "4");
			lineElement.SetElementValue("value", "Product Line");

			XElement option = new XElement("Option");
			option.SetElementValue("File", colorantFile);
			option.SetElementValue("value", productLine);
			lineElement.Add(option);
			return lineElement;
		}

		/// <summary>
		/// For 803 the number comes from MatchriteIlluminant.To803String. Otherwise it is the
		/// enum's integer value. Both value and AlternateValue receive the enum's name.
		/// </summary>
		private static XElement CreateIlluminant(IIlluminantSelection illuminantSelection, bool is803) {
			XElement illuminantElement = new XElement("MenuOption");
			illuminantElement.SetAttributeValue("ID", "7");
			illuminantElement.SetElementValue("Name", "Illuminant");
			XElement option = new XElement("Option");
			if(is803) {
				option.SetElementValue("number", MatchriteIlluminant.To803String(illuminantSelection.Illuminant));
			} else {
				option.SetElementValue("number", (int)illuminantSelection.Illuminant);
			}
			option.SetElementValue("value", illuminantSelection.Illuminant);
			option.SetElementValue("AlternateValue", illuminantSelection.Illuminant);

			illuminantElement.Add(option);
			return illuminantElement;
		}

		private static XElement CreateSpecifiedBaseElement703(IBaseSelection baseSelection) {
			// Guards against being called with auto selection, which Create703PaintDatabaseElement
			// routes to CreateAutoBaseElement703 instead.
			if(baseSelection.AutoBaseSelect) {
				throw new ArgumentException("AutoBase select not supported");
			}
			XElement baseElement = new XElement("MenuOption");
			baseElement.SetAttributeValue("ID", "6");
			var baseOption = Create703BaseOptionElement(baseSelection);
			baseElement.Add(baseOption);
			return baseElement;
		}

		private static XElement Create703BaseOptionElement(IBaseSelection baseSelection) {
			XElement baseOption = new XElement("Option");
			baseOption.SetElementValue("number", baseSelection.Base.BaseNumber);
			// value gets assigned to the Formulation->MenuOption->Option->value custom property
			//   when 703 formulation is run, value gets assigned into 703 Base element of resulting formulation xml
			baseOption.SetElementValue("value", baseSelection.Base.Name);
			// DisplayName is what the engine echoes back as AlternateBaseName, which
			// GetBaseResultFor703 then matches.
			baseOption.SetElementValue("AlternateValue", baseSelection.Base.DisplayName);

			return baseOption;
		}

		/// <summary>
		/// Builds the 703 auto-base menu option, with a Name of "Base" and the same "Auto Base
		/// Select" text in value and AlternateValue.
		/// </summary>
		private static XElement CreateAutoBaseElement703() {
			XElement baseElement = new XElement("MenuOption");
			baseElement.SetAttributeValue("ID", "6");
			XElement baseElementValue = new XElement("Name") {Value = "Base"};
			baseElement.Add(baseElementValue);

			XElement baseOption = new XElement("Option");
			baseOption.SetElementValue("value", "Auto Base Select");
			baseOption.SetElementValue("AlternateValue", "Auto Base Select");
			baseElement.Add(baseOption);
			return baseElement;
		}

		/// <summary>
		/// Requires exactly 16 values and names each node from its index. For example, i = 0 gives
		/// R400, i = 1 gives R420, and i = 15 gives 400 + 15 × 20 = R700.
		/// </summary>
		private static XElement GetReflectanceElement(EGeometry eGeometry, IList<double> reflectanceData) {
			if(reflectanceData == null) {
				throw new ArgumentNullException("reflectanceData");
			}
			if(reflectanceData.Count != 16) {
				throw new ArgumentException("Expected 16 reflectance");
			}
			XElement reflectancesElement = new XElement("Spectral");
			reflectancesElement.SetAttributeValue("Type", GetReflectanceTypeFor(eGeometry));
			// Only the included CFS58 geometry carries the InstrumentType attribute; the excluded
			// CFS58 geometry does not.
			if(eGeometry == EGeometry.Specular_included_CFS58) {
				reflectancesElement.SetAttributeValue("InstrumentType", "CFS58");
			}
			for(int i = 0; i < reflectanceData.Count; i++) {
				string nodeName = string.Format("R{0}", 400 + i * 20);
				XElement wavelengthElement = new XElement(nodeName, reflectanceData[i]);
				reflectancesElement.Add(wavelengthElement);
			}
			return reflectancesElement;
		}

		/// <summary>
		/// Gives the engine's spectral Type label for each of the five geometries, and throws
		/// NotImplementedException for any other geometry.
		/// </summary>
		private static string GetReflectanceTypeFor(EGeometry geometry) {
			switch(geometry) {
			case EGeometry.Diffuse:
				return "Reflectance";
			case EGeometry.Specular_included:
				return "Colorgen Included";
			case EGeometry.Specular_excluded_PORTABLE:
				return "Colorgen Excluded";
			case EGeometry.Specular_included_CFS58:
				return "AlraLio Included";
			case EGeometry.Specular_excluded_CFS58:
				return "AlraLio Excluded";
			default:
				throw new NotImplementedException("Unknown EGeometry");
			}
		}

		/// <summary>
		/// Throws until a formulation for this same database has stored delimiters in the cache.
		/// </summary>
		public virtual IDelimiters GetDelimitersForPaintDatabase(IDatabase paintDatabase) {
			if(_delimitersForPaintDatabases.ContainsKey(paintDatabase)) {
				return _delimitersForPaintDatabases[paintDatabase];
			}
			throw new ApplicationException(string.Format("Delimiters are not available for the database [{0}].  You must first formulate using this database in order to access the delimiters.", paintDatabase));
		}

		public static void CleanupFMEngine() {
		}

		/// <summary>
		/// One logger shared by every Formulator instance.
		/// </summary>
		readonly static ILog Log = LogManager.GetLogger(typeof (Formulator));
	}
}
