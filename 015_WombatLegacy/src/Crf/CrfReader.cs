/*
 * Converts a fixed-format CRF formula file into color records in an
 * IMatchriteDatabaseConverterData. ReadAllRecords loads every record through the CRF engine and
 * checks each one in turn: field lengths, menu options, can size index, base name and popup
 * message id. It then parses the colorant amounts and, where they fail, retries at larger can
 * sizes. Next it rescales the record's available-can bitmask and drops duplicates before adding
 * the record. Counters, the logger, the legacy flag and the message-id mode are instance state
 * that ReadAllRecords resets, so helpers that read them must only run inside that call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FileHelpers;
using log4net;
using SoldaTix;
using SoldaTix.Formulation;
using WombatDao.MatchRite;
using SoldaTix.Utility;

namespace WombatLegacy.Crf
{
    public class CrfReader
    {
        /// <summary>
        /// Upper limits on each field's text length; a longer value makes ValidateLengthOfField
        /// reject the whole record.
        /// </summary>
        private const int MaximumColorNameLength = 40;
        private const int MaximumColorNumberLength = 20;
        private const int MaximumOption1Length = 40;
        private const int MaximumOption2Length = 40;
        private const int MaximumOption3Length = 40;
        private const int MaximumOption4Length = 40;
        private const int MaximumBaseLength = 20;
        private const int MaximumLegacyCdColorantNameLength = 4;
        private const int MaximumColorantNameLength = 5;
        /// <summary>
        /// Message-id mode is NotSet until the first non-empty popup message fixes it as Numeric or
        /// Message for the rest of the file.
        /// </summary>
        private enum MessageIDType { NotSet, Numeric, Message }

        /// <summary>
        /// Loads the records from disk and turns a record back into text for log messages.
        /// </summary>
        private readonly CRFFileHelperEngine _crfEngine;
        private MessageIDType _messageIdType = MessageIDType.NotSet;
        /// <summary>
        /// Set at the start of each ReadAllRecords call so helpers without a logger parameter
        /// (ValidateOptions, GetFirstValidPigmentQuantities, LoadPigmentQuantitiesForRecord) can
        /// log.
        /// </summary>
        private IConversionLogger _logger;
        private int _totalRecordsConverted;
        private int _totalRecordsDiscarded;
        /// <summary>
        /// Chosen per call; with it set, colorant codes are limited to 4 characters instead of 5.
        /// </summary>
        private bool _isLegacyCd;

        private int MaxColorantNameLength
        {
            get { return _isLegacyCd ? MaximumLegacyCdColorantNameLength : MaximumColorantNameLength; }
        }

        public CrfReader()
        {
            _crfEngine = new CRFFileHelperEngine();
        }

        public void ReadAllRecords(string crfFileName,
                                   IMatchriteDatabaseConverterData matchriteDatabaseConverterData,
                                   bool isDistinctCans,
                                   IConversionLogger logger,
                                   IFormulaScaler formulaScaler,
                                   bool enforceFormulaScalingAndRounding,
                                   bool isLegacyCd,
                                   out int discardedRecords)
        {
            // lineNum is incremented first in the loop, so it is 1-based and still counts records
            // that throw.
            int lineNum = 0;
            // All per-file state is reset here, so one reader can convert several files one after
            // another.
            _isLegacyCd = isLegacyCd;
            _totalRecordsConverted = 0;
            _totalRecordsDiscarded = 0;
            _messageIdType = MessageIDType.NotSet;
            _logger = logger;

            // Keys seen so far in this file only; the values are unused and the dictionary serves
            // as a set.
            var uniqueKeys = new Dictionary<string, string>();

            logger.LogInfo(string.Format("Converting CRF file [{0}]", crfFileName));

            CRFRecord[] records = _crfEngine.LoadRecords(crfFileName);

            logger.LogInfo(string.Format("There are {0} records to convert", records.Length));

            foreach (var crfRecord in records)
            {
                try
                {
                    // Rejection helpers such as ValidateLengthOfField and GetCanSizeIndex raise
                    // the discard count themselves, so their callers just continue, while the
                    // other checks here raise it inline.
                    lineNum++;

                    string colorName = crfRecord.ColorName;
                    string record = _crfEngine.GetRecordAsString(crfRecord);

                    if (!ValidateLengthOfField(crfRecord.ColorName, MaximumColorNameLength, "Color name", lineNum, record, logger))
                    { continue; }

                    string colorNumber = crfRecord.ColorNumber;

                    if (!ValidateLengthOfField(colorNumber, MaximumColorNumberLength, "Color number", lineNum, record, logger))
                    { continue; }

                    var options = new List<string>
                        {
                            StringUtils.EmptyStringIfNull(crfRecord.Option1),
                            StringUtils.EmptyStringIfNull(crfRecord.Option2).Trim(),
                            StringUtils.EmptyStringIfNull(crfRecord.Option3),
                            StringUtils.EmptyStringIfNull(crfRecord.Option4),
                        };

                    // The joined length is checked as well as each part. For example, Option1
                    // "Gloss" and Option2 " Interior " give "Gloss Interior", 14 characters; the
                    // space is added only when both parts are non-empty.
                    if (!ValidateLengthOfField(StringUtils.EmptyStringIfNull(crfRecord.Option1)
                                                   + (string.IsNullOrEmpty(crfRecord.Option1) || string.IsNullOrEmpty(crfRecord.Option2) ? "" : " ")
                                                   + StringUtils.EmptyStringIfNull(crfRecord.Option2).Trim(),
                                               MaximumOption1Length, "Option 1 + Option 2", lineNum, record, logger))
                    { continue; }

                    var option1 = MenuOptionUtils.GetOption1(options);

                    if (!ValidateLengthOfField(option1, MaximumOption1Length, "Option 1", lineNum, record, logger))
                    { continue; }

                    // A later option is blanked when every earlier slot is empty. For example,
                    // Option1 "" and Option2 "Satin" yields option2 "".
                    var option2 = StringUtils.IsEmpty(options[0]) ? "" : options[1];

                    if (!ValidateLengthOfField(option2, MaximumOption2Length, "Option 2", lineNum, record, logger))
                    { continue; }

                    var option3 = (StringUtils.IsEmpty(options[0]) && StringUtils.IsEmpty(options[1])) ? "" : options[2];

                    if (!ValidateLengthOfField(option3, MaximumOption3Length, "Option 3", lineNum, record, logger))
                    { continue; }

                    var option4 = (StringUtils.IsEmpty(options[0]) && StringUtils.IsEmpty(options[1]) && StringUtils.IsEmpty(options[2])) ? "" : options[3];

                    if (!ValidateLengthOfField(option4, MaximumOption4Length, "Option 4", lineNum, record, logger))
                    { continue; }

                    // Runs after the blanking above, so a record whose only option sat in a later
                    // slot is rejected here as having no menu items.
                    if (!ValidateOptions(option1, option2, option3, option4, lineNum, record))
                    { continue; }

                    var optionList = MenuOptionUtils.GetCondensedOptionListCrf(option1, option2, option3, option4);

                    // After condensing, at most three values are kept: option4 is always null,
                    // option2 and option3 are null when absent, and option1 falls back to "".
                    option4 = null;
                    option3 = optionList.Count > 2 ? optionList[2] : null;
                    option2 = optionList.Count > 1 ? optionList[1] : null;
                    option1 = optionList.Count > 0 ? optionList[0] : "";

                    // GetCanSizeIndex returns -1 after it has already logged and counted a
                    // non-numeric or too-large code.
                    int canSizeIndex = GetCanSizeIndex(lineNum, record, logger, crfRecord.CanSizeIndex, matchriteDatabaseConverterData);

                    if (canSizeIndex < 0)
                    {
                        logger.LogError("Can size index was less than 0.  Ignoring this formula", lineNum, record);
                        continue;
                    }

                    string baseName = crfRecord.BaseName;

                    if (!ValidateBaseName(baseName, lineNum, record, logger))
                    { continue; }

                    // The bitmask is only read when isDistinctCans is set; otherwise it is 0.
                    var canSizeBitMask = GetCanSizeBitMask(crfRecord.AvailableCanBitMask, isDistinctCans);

                    // A blank popup field maps to "0", so the empty check below only fires when
                    // GetPopupMessageId returned null for a numeric/text mix, which it has already
                    // counted.
                    string popupMessage = GetPopupMessageId(crfRecord.PopupMessage,
                                                            matchriteDatabaseConverterData.CustomMessages,
                                                            lineNum, record, logger);

                    if (string.IsNullOrEmpty(popupMessage))
                    {
                        logger.LogError("Popup MessageId missing.  Ignoring this formula", lineNum, record);
                        continue;
                    }

                    // This checks the raw text of every colorant before any parsing, so a
                    // malformed entry such as a trailing dash never reaches the amount parser.
                    if (!ArePigmentQuantitiesValid(crfRecord))
                    {
                        logger.LogError("The pigment quantities for this formula are invalid.  Ignoring this formula",
                                        lineNum, record);
                        _totalRecordsDiscarded++;
                        continue;
                    }

                    var pigmentQuantityList = new List<IPigmentQuantity>();

                    //do this to get pigment amounts for the can size at or greater than the specified size
                    //by the end of this loop we will have the pigment quantities for the smallest can size just
                    //larger than the current one that has valid pigment quantities
                    canSizeIndex = GetFirstValidPigmentQuantities(matchriteDatabaseConverterData,
                                                                 lineNum,
                                                                 pigmentQuantityList,
                                                                 record,
                                                                 crfRecord,
                                                                 canSizeIndex);

                    // -1 comes back only when a colorant code is longer than
                    // MaxColorantNameLength.
                    if (canSizeIndex == -1)
                    {
                        logger.LogError("The pigment quantities for this formula are invalid.  Ignoring this formula",
                                        lineNum, record);
                        _totalRecordsDiscarded++;
                        continue;
                    }

                    // Uses the index GetFirstValidPigmentQuantities settled on, which may be
                    // larger than the record's own can size.
                    double nativeCanVolume = GetVolumeForCanSizeIndex(matchriteDatabaseConverterData.CanNameVolumeList, canSizeIndex);

                    if (nativeCanVolume <= 0)
                    {
                        logger.LogError(string.Format("The native can size [{0}] for this formula is not a known can size.  Ignoring this formula", canSizeIndex),
                                        lineNum, record);
                        _totalRecordsDiscarded++;
                        continue;
                    }

                    // The original mask is kept so the next check can tell "scaling removed every
                    // can" apart from "the record never had any cans".
                    var originalCanSizeBitMask = canSizeBitMask;

                    //calc new bitmask
                    canSizeBitMask = UpdateCanSizeBitMask(formulaScaler,
                                                          isDistinctCans,
                                                          canSizeBitMask,
                                                          pigmentQuantityList,
                                                          matchriteDatabaseConverterData.CanNameVolumeList,
                                                          nativeCanVolume,
                                                          enforceFormulaScalingAndRounding,
                                                          logger,
                                                          lineNum,
                                                          record);

                    if (DidAllCanSizesGetDropped(originalCanSizeBitMask, canSizeBitMask))
                    {
                        logger.LogError("All can sizes for this formula failed to scale.  Ignoring this formula",
                                        lineNum, record);
                        _totalRecordsDiscarded++;
                        continue;
                    }

                    // Both the color item and the formula item carry the chosen can's name and
                    // volume, matching the pigment amounts that were scaled to that can.
                    var formulaColorItem = new FormulaColorItem
                                               {
                                                   ColorCollectionItem =
                                                       new ColorCollectionItem
                                                           {
                                                               CanSize = matchriteDatabaseConverterData.CanNameVolumeList[canSizeIndex].Name,
                                                               CanVolume = nativeCanVolume,
                                                               Name = colorName,
                                                               Number = colorNumber,
                                                               Base = baseName
                                                           },
                                                   PigmentQuantityList = pigmentQuantityList,
                                                   CanSize = matchriteDatabaseConverterData.CanNameVolumeList[canSizeIndex].Name,
                                                   CanVolume = (float) nativeCanVolume,
                                                   BaseDisplayName = baseName,
                                                   BaseIdentifierName = baseName,
                                                   PopupMessage = popupMessage,
                                                   Option1Value = option1,
                                                   Option2Value = option2,
                                                   Option3Value = option3,
                                                   Option4Value = option4
                                               };

                    // Base and can size are not part of the key, so the same name, number and
                    // options under another base counts as a duplicate; null option values add
                    // nothing to the key.
                    var key = GetKey(formulaColorItem);

                    if (uniqueKeys.ContainsKey(key))
                    {
                        logger.LogError("Duplicate record detected.  This record will be ignored.", lineNum, record);
                        _totalRecordsDiscarded++;
                        continue;
                    }

                    uniqueKeys.Add(key, "");

                    // The record is stored with the rescaled bitmask, not the one read from the
                    // file.
                    matchriteDatabaseConverterData.MatchriteDatabaseColors.Add(new MatchriteDatabaseConverterDataItem
                                                                                   {
                                                                                       FormulaColorItem =
                                                                                           formulaColorItem,
                                                                                       CanSizeBitMask
                                                                                           =
                                                                                           canSizeBitMask,
                                                                                       DateStored
                                                                                           =
                                                                                           DateTime.Now
                                                                                   });
                    _totalRecordsConverted++;
                }
                catch (Exception exception)
                {
                    // Any exception skips only this record; it is logged with its line number and
                    // stack trace and counts as neither converted nor discarded.
                    logger.LogError(string.Format("Error loading CRF record [{0}]", lineNum));
                    logger.LogError(exception.StackTrace);
                }
            }

            // Every colorant code seen during loading has been appended to the shared list;
            // sorting here makes its order independent of record order.
            matchriteDatabaseConverterData.ColorantList.Sort();

            discardedRecords = _totalRecordsDiscarded;

            logger.LogInfo(string.Format("CRF file [{0}] successfully converted", crfFileName));
            logger.LogInfo(string.Format("There were {0} records discarded", _totalRecordsDiscarded));
            logger.LogInfo(string.Format("There were {0} records successfully converted", _totalRecordsConverted));
        }

        private static bool DidAllCanSizesGetDropped(int originalCanSizeBitMask, int canSizeBitMask)
        {
            // When isDistinctCans is off both masks are 0, so records are never dropped by this
            // check.
            return canSizeBitMask == 0 && originalCanSizeBitMask != 0;
        }

        /// <summary>
        /// Steps from the record's can size to the end of the can list. Each step reloads the
        /// colorants scaled by volume[i] / volume[start] and returns the first index whose every
        /// quantity has a positive part. For example, with volumes [1, 4] starting at 0, the ratio
        /// is 1 and then 4. It returns -1 on an over-long colorant code. If no size works, the
        /// starting index comes back and the list keeps the last attempt's quantities.
        /// </summary>
        private int GetFirstValidPigmentQuantities(IMatchriteDatabaseConverterData matchriteDatabaseConverterData,
                                                    int recordNumber,
                                                    IList<IPigmentQuantity> pigmentQuantityList,
                                                    string recordAsString,
                                                    CRFRecord crfRecord,
                                                    int canSizeIndex)
        {
            var nativeCanVolume = GetVolumeForCanSizeIndex(matchriteDatabaseConverterData.CanNameVolumeList, canSizeIndex);

            for(int i = canSizeIndex; i < matchriteDatabaseConverterData.CanNameVolumeList.Count; i++)
            {
                var canVolume = GetVolumeForCanSizeIndex(matchriteDatabaseConverterData.CanNameVolumeList, i) / nativeCanVolume;
                
                // Cleared on every attempt because LoadPigmentQuantitiesForRecord appends.
                pigmentQuantityList.Clear();

                EPigmentLoadResult result = LoadPigmentQuantitiesForRecord(crfRecord,
                                                        matchriteDatabaseConverterData,
                                                        pigmentQuantityList,
                                                        (float)canVolume);

                // InvalidQuantity means a fractional sub-minor amount with no sub-sub-minor unit
                // to hold it; a larger can may scale that fraction to a whole number.
                if(result == EPigmentLoadResult.InvalidQuantity)
                {
                    _logger.LogError("Sub-minor value contains a fractional value and sub-sub-minor unit is 0. Will try next larger can size.", recordNumber, recordAsString);
                    continue;
                }

                if (result == EPigmentLoadResult.InvalidName)
                {
                    string isLegacyMessage = string.Empty;

                    if (_isLegacyCd)
                    { isLegacyMessage = string.Format(" (max length is {0} if ColorDesigner 10.5 support is disabled)", MaximumColorantNameLength); }

                    _logger.LogError(string.Format("A colorant name exceeds maximum length of {0}{1}.  This formula will be ignored.",
                                               MaxColorantNameLength,
                                               isLegacyMessage),
                                   recordNumber, recordAsString);
                    return -1;
                }

                // An empty list passes, because All is true on an empty sequence, so a record with
                // no colorants is accepted at its own can size.
                if (IsPigmentQuantityListValid(pigmentQuantityList))
                {
                    canSizeIndex = i;
                    break;
                }
            }

            return canSizeIndex;
        }

        private static bool IsPigmentQuantityListValid(IEnumerable<IPigmentQuantity> pigmentQuantityList)
        {
            return pigmentQuantityList.All(IsPigmentQuantityValid);
        }

        private static bool IsPigmentQuantityValid(IPigmentQuantity pigmentQuantity)
        {
            // A quantity counts as valid when at least one of its four unit amounts is positive.
            return pigmentQuantity.MajorAmount > 0
                    || pigmentQuantity.MinorAmount > 0
                    || pigmentQuantity.SubMinorAmount > 0
                    || pigmentQuantity.SubSubMinorAmount > 0;
        }

        private static string GetKey(IFormulaColorItem formulaColorItem)
        {
            return formulaColorItem.ColorCollectionItem.Name
                    + formulaColorItem.ColorCollectionItem.Number
                    + formulaColorItem.Option1Value
                    + formulaColorItem.Option2Value
                    + formulaColorItem.Option3Value
                    + formulaColorItem.Option4Value;
        }

        /// <summary>
        /// The format is chosen per colorant here. A dash-style code is rejected when its last dash
        /// is the final character (as in "BK-"); otherwise the entry is rejected when all four
        /// amount fields are empty. Entries with no colorant name are skipped.
        /// </summary>
        private static bool ArePigmentQuantitiesValid(CRFRecord crfRecord)
        {
            foreach (CRFColorantRecord colorantRecord in crfRecord.GetColorantRecords())
            {
                if (string.IsNullOrEmpty(colorantRecord.ColorantName))
                { continue; }

                if (IsColorantRecordAlternateMethod1(colorantRecord))
                {
                    var indexOfDash = colorantRecord.ColorantName.LastIndexOf("-", StringComparison.Ordinal);

                    if (indexOfDash == colorantRecord.ColorantName.Length - 1)
                    { return false; }
                }
                else
                {
                    if (StringUtils.IsEmpty(colorantRecord.MajorAmount)
                        && StringUtils.IsEmpty(colorantRecord.MinorAmount)
                        && StringUtils.IsEmpty(colorantRecord.SubMinorAmount)
                        && StringUtils.IsEmpty(colorantRecord.SubSubMinorAmount))
                    { return false; }
                }
            }

            return true;
        }

        /// <summary>
        /// Appends one PigmentQuantity per named colorant, scaled by scaleFormulaAmount. Overflow
        /// into each larger unit is carried using the unit sizes in matchriteConverterData, and any
        /// new code is added to its ColorantList. Zero-amount standard entries are skipped with a
        /// warning. The method can stop part-way with InvalidQuantity or InvalidName, leaving the
        /// list partly filled.
        /// </summary>
        private EPigmentLoadResult LoadPigmentQuantitiesForRecord(CRFRecord crfRecord,
                                                             IMatchriteDatabaseConverterData matchriteConverterData,
                                                             IList<IPigmentQuantity> pigmentQuantityList,
                                                             float scaleFormulaAmount)
        {
            bool isFirst = true;
            bool isAlternateMethod1 = false;

            foreach (CRFColorantRecord colorantRecord in crfRecord.GetColorantRecords())
            {
                if (string.IsNullOrEmpty(colorantRecord.ColorantName))
                { continue; }

                float majorAmount;
                float minorAmount;
                float subMinorAmount;
                float subSubMinorAmount;

                var colorantCode = colorantRecord.ColorantName;

                // The first named colorant decides the format, and that choice applies to every
                // later colorant in the record.
                if (isFirst)
                {
                    isAlternateMethod1 = IsColorantRecordAlternateMethod1(colorantRecord);
                }

                if (isAlternateMethod1)
                {
                    //name-000.000 where major = 000, 
                    //minor = 000, 
                    //subMinor = 000
                    //subSubMinor = 000 if it exists, but it does not in this case
                    //if there is no subMinor and no subSubMinor for the colorant
                    // name-000Y000 where minor= 000, minor = 000, subMinor = 000
                    //if there is no minor or subMinor name-000Y
                    var majorAmountIndex = colorantRecord.ColorantName.LastIndexOf("-", StringComparison.Ordinal);

                    var minorAmountIndex = colorantRecord.ColorantName.LastIndexOf("Y", StringComparison.Ordinal);

                    //the y must precede the minor amount, if it is 
                    //after the minor amount, ignore it
                    if(minorAmountIndex < majorAmountIndex)
                    { minorAmountIndex = -1; }

                    var decimalIndex = colorantRecord.ColorantName.LastIndexOf(".", StringComparison.Ordinal);

                    colorantCode = colorantRecord.ColorantName.Substring(0, majorAmountIndex);
                    
                    var major =
                            minorAmountIndex > 0 ?
                                                   colorantRecord.ColorantName
                                                                 .Substring(majorAmountIndex + 1,
                                                                            minorAmountIndex - majorAmountIndex - 1)
                                                   : "0";

                    majorAmount = StringUtils.ToFloat(major);
                    majorAmount = majorAmount * scaleFormulaAmount;

                    var minor = minorAmountIndex > 0
                                    ? decimalIndex > 0
                                          ? colorantRecord.ColorantName.Substring(minorAmountIndex + 1,
                                                                                  decimalIndex - minorAmountIndex - 1)
                                          : colorantRecord.ColorantName.Substring(minorAmountIndex + 1)
                                    : decimalIndex > 0
                                          ? colorantRecord.ColorantName.Substring(majorAmountIndex + 1,
                                                                                  decimalIndex - majorAmountIndex - 1)
                                          : colorantRecord.ColorantName.Substring(majorAmountIndex + 1);

                    minorAmount = StringUtils.ToFloat(minor);
                    minorAmount = minorAmount*scaleFormulaAmount;

                    subMinorAmount = 0;
                    subSubMinorAmount = 0;

                    if(decimalIndex > 0)
                    {
                        // The substring keeps the decimal point, so only the fractional part (".5"
                        // in the example) is parsed.
                        var subMinor = colorantRecord.ColorantName.Substring(decimalIndex);

                        var subMinorDecimals = StringUtils.ToFloat(subMinor);
                        subMinorDecimals = subMinorDecimals*scaleFormulaAmount;

                        // The fraction is split into whole sub-minor units first. With
                        // SubMinorUnit 2, the factor is 0.5, so .5 / .5 = 1 sub-minor and nothing
                        // is left over.
                        if (matchriteConverterData.SubMinorUnit > 0)
                        {
                            var conversionFactor = 1f/matchriteConverterData.SubMinorUnit;

                            var totalDecimals = subMinorDecimals/conversionFactor;

                            subMinorAmount = (int) totalDecimals;

                            if (subMinorAmount > 0)
                            {
                                subMinorDecimals -= subMinorAmount*conversionFactor;
                            }
                        }

                        // The remainder becomes sub-sub-minor units. With SubMinorUnit 2 and
                        // SubSubMinorUnit 4, a fraction of .3 gives 0 sub-minor, then .3 / (1/8) =
                        // 2.4, which truncates to 2 sub-sub-minor.
                        if (matchriteConverterData.SubSubMinorUnit > 0)
                        {
                            float conversionFactor;

                            if (matchriteConverterData.SubMinorUnit > 0)
                            {
                                conversionFactor = 1f/
                                                   (matchriteConverterData.SubMinorUnit*
                                                    matchriteConverterData.SubSubMinorUnit);
                            }
                            else
                            {
                                conversionFactor = 1f/matchriteConverterData.SubSubMinorUnit;
                            }

                            var totalDecimals = subMinorDecimals/conversionFactor;

                            subSubMinorAmount = (int)totalDecimals;
                        }
                    }

                    //apply sub-sub-minor amounts first
                    if (matchriteConverterData.SubSubMinorUnit > 0
                        && subSubMinorAmount >= matchriteConverterData.SubSubMinorUnit)
                    {
                        var newSubMinorAmount = (int)(subSubMinorAmount/matchriteConverterData.SubSubMinorUnit);

                        subMinorAmount += newSubMinorAmount;

                        subSubMinorAmount %= matchriteConverterData.SubSubMinorUnit;
                    }

                    //apply sub-minor amounts
                    if (matchriteConverterData.SubMinorUnit > 0 && subMinorAmount >= matchriteConverterData.SubMinorUnit)
                    {
                        var newMinorAmount = (int)(subMinorAmount / matchriteConverterData.SubMinorUnit);

                        minorAmount += newMinorAmount;

                        subMinorAmount %= matchriteConverterData.SubMinorUnit;
                    }

                    //apply minor amounts
                    if (matchriteConverterData.MinorUnit > 0 && minorAmount >= matchriteConverterData.MinorUnit)
                    {
                        var newMajorAmount = (int)(minorAmount / matchriteConverterData.MinorUnit);

                        majorAmount += newMajorAmount;

                        minorAmount %= matchriteConverterData.MinorUnit;
                    }
                }
                else
                {
                    majorAmount = StringUtils.ToFloat(colorantRecord.MajorAmount);
                    minorAmount = StringUtils.ToFloat(colorantRecord.MinorAmount);
                    subMinorAmount = StringUtils.ToFloat(colorantRecord.SubMinorAmount);
                    subSubMinorAmount = StringUtils.ToFloat(colorantRecord.SubSubMinorAmount);

                    // An all-zero colorant is left out of the list but does not fail the record.
                    if(IsFloatZero(majorAmount) && IsFloatZero(minorAmount) && IsFloatZero(subMinorAmount) && IsFloatZero(subSubMinorAmount))
                    {
                        _logger.LogWarning(string.Format("Color [{0}] has zero amount for colorant [{1}]. - Formula: [{2}]", crfRecord.ColorName, colorantRecord.ColorantName, _crfEngine.GetRecordAsString(crfRecord)));
                        continue;
                    }

                    majorAmount = majorAmount*scaleFormulaAmount;
                    minorAmount = minorAmount*scaleFormulaAmount;
                    subMinorAmount = subMinorAmount*scaleFormulaAmount;
                    subSubMinorAmount = subSubMinorAmount*scaleFormulaAmount;

                    // This is one sub-sub-minor step expressed in minor units. With SubMinorUnit 2
                    // and SubSubMinorUnit 4 it is 0.125.
                    var equivalentUnit = 1f/
                                         (matchriteConverterData.SubMinorUnit*
                                          matchriteConverterData.SubSubMinorUnit);

                    //minor fraction support
                    if (!IsWhole(majorAmount))
                    {
                        var newMajorAmount = (int)majorAmount;

                        var newMinorAmount = (majorAmount - newMajorAmount)/equivalentUnit;

                        majorAmount = newMajorAmount;

                        subSubMinorAmount += newMinorAmount*matchriteConverterData.MinorUnit;

                        var newSubMinorAmount = (int) subSubMinorAmount;

                        var subDigit = subSubMinorAmount - newSubMinorAmount;

                        // Float error can leave a value such as 191.9999; rounding it up keeps the
                        // carries below from losing a unit.
                        if (subDigit > 0.99)
                        {
                            subSubMinorAmount = (float) Math.Round(subSubMinorAmount, 0);
                        }
                    }

                    //sub-minor fraction support
                    if (!IsWhole(minorAmount))
                    {
                        var newMinorAmount = (int)minorAmount;

                        var newSubMinorAmount = (minorAmount - newMinorAmount)/equivalentUnit;

                        minorAmount = newMinorAmount;

                        subSubMinorAmount += newSubMinorAmount;
                    }

                    //sub-sub-minor fraction support
                    if (!IsWhole(subMinorAmount))
                    {
                        // A fractional sub-minor needs a sub-sub-minor unit to hold the fraction;
                        // without one, the caller tries a larger can.
                        if(Math.Abs(matchriteConverterData.SubSubMinorUnit - 0) < .00001)
                        {
                            return EPigmentLoadResult.InvalidQuantity;
                        }

                        var newSubMinorAmount = (int)subMinorAmount;

                        // For example, sub-minor 1.5 with SubSubMinorUnit 4 becomes 1 sub-minor
                        // plus 2 sub-sub-minor.
                        var newSubSubMinorAmount = (subMinorAmount - newSubMinorAmount)*
                                                   matchriteConverterData.SubSubMinorUnit;

                        subMinorAmount = newSubMinorAmount;

                        subSubMinorAmount += newSubSubMinorAmount;
                    }

                    //apply sub-sub-minor values first
                    if (matchriteConverterData.SubSubMinorUnit > 0
                        && subSubMinorAmount >= matchriteConverterData.SubSubMinorUnit)
                    {
                        float newSubMinorAmount = (int) (subSubMinorAmount/matchriteConverterData.SubSubMinorUnit);

                        subMinorAmount += newSubMinorAmount;

                        subSubMinorAmount %= matchriteConverterData.SubSubMinorUnit;
                    }

                    //apply sub-minor values
                    if (matchriteConverterData.SubMinorUnit > 0 && subMinorAmount >= matchriteConverterData.SubMinorUnit)
                    {
                        var newMinorAmount = (int) (subMinorAmount/matchriteConverterData.SubMinorUnit);

                        minorAmount += newMinorAmount;

                        subMinorAmount %= matchriteConverterData.SubMinorUnit;
                    }

                    //apply minor values
                    if (matchriteConverterData.MinorUnit > 0 && minorAmount >= matchriteConverterData.MinorUnit)
                    {
                        var newMajorAmount = (int) (minorAmount/matchriteConverterData.MinorUnit);

                        majorAmount += newMajorAmount;

                        minorAmount %= matchriteConverterData.MinorUnit;
                    }
                }

                // The limit depends on _isLegacyCd (4 or 5 characters). An over-long code ends the
                // load at once, and the caller gives up on the record.
                if (colorantCode.Length <= MaxColorantNameLength)
                {
                    pigmentQuantityList.Add(new PigmentQuantity
                                                    {
                                                        PigmentName = colorantCode,
                                                        MajorAmount = majorAmount,
                                                        MinorAmount = minorAmount,
                                                        SubMinorAmount = subMinorAmount,
                                                        SubSubMinorAmount = subSubMinorAmount
                                                    });
                }
                else
                {
                    return EPigmentLoadResult.InvalidName;
                }

                // Codes are added even during attempts that GetFirstValidPigmentQuantities later
                // rejects.
                if (!matchriteConverterData.ColorantList.Contains(colorantCode))
                {
                    matchriteConverterData.ColorantList.Add(colorantCode);
                }

                isFirst = false;
            }

            return EPigmentLoadResult.Ok;
        }

        private static bool IsFloatZero(float val)
        {
            // Single.Epsilon is the smallest positive float, so only an exact zero passes.
            return Math.Abs(val - 0) < Single.Epsilon;
        }

        private static bool IsColorantRecordAlternateMethod1(CRFColorantRecord colorantRecord)
        {
            // A code with a dash counts as the packed "name-amount" form only when all four amount
            // columns are blank, "0" or a single space.
            return colorantRecord.ColorantName.Contains("-") &&
                   IsAltMeth1Fld(colorantRecord.MajorAmount) &&
                   IsAltMeth1Fld(colorantRecord.MinorAmount) &&
                   IsAltMeth1Fld(colorantRecord.SubMinorAmount) &&
                   IsAltMeth1Fld(colorantRecord.SubSubMinorAmount);
        }

        private static bool IsWhole(float num)
        {
            // Compares the value with its truncation toward zero, allowing 1e-6 of float error.
            return (Math.Abs(num - (int)num) - 0) < .000001;
        }

        /// <summary>
        /// Maps a popup field to the id that is stored. Blank gives "0". Numeric text is returned
        /// as-is and locks Numeric mode. Other text locks Message mode and is replaced by its
        /// 1-based position in the shared custom message list. Mixing the two modes in one file
        /// logs the record, counts it as discarded and returns null.
        /// </summary>
        private string GetPopupMessageId(string popupMessage,
                               IList<string> customMessagesAndIDs,
                               int recordNumber,
                               string recordAsString,
                               IConversionLogger logger)
        {
            if(String.IsNullOrEmpty(popupMessage))
            {
                return "0";
            }

            int messageId;

            if(Int32.TryParse(popupMessage, out messageId))
            {
                if(_messageIdType == MessageIDType.Message)
                {
                    logger.LogError("The Message ID field for this record is invalid.  The previous records in this file have message descriptions, but this record does not.  Ignoring this record.",
                                    recordNumber, recordAsString);
                    _totalRecordsDiscarded++;
                    return null;
                }

                _messageIdType = MessageIDType.Numeric;

                return popupMessage;
            }

            if (_messageIdType == MessageIDType.Numeric)
            {
                logger.LogError("The Message ID field for this record is invalid.  The previous records in this file have numeric message ids, but this record does not.  Ignoring this record.",
                                    recordNumber, recordAsString);
                _totalRecordsDiscarded++;
                return null;
            }

            _messageIdType = MessageIDType.Message;

            // Each distinct text is added once, so the first new message gets "1", the second "2",
            // and repeats reuse their earlier id.
            if(!customMessagesAndIDs.Contains(popupMessage))
            {
                customMessagesAndIDs.Add(popupMessage);
            }
            
            //start at 1, not 0 ------------------------v
            return (customMessagesAndIDs.IndexOf(popupMessage) + 1).ToString(CultureInfo.InvariantCulture);
        }

        private static int GetCanSizeBitMask(string availCanField, bool isDistinctCans)
        {
            int canSizeBitMask = 0;

            // Only the text after the last "=" is parsed; for example, "X=13" yields 13, binary
            // 1101, meaning cans 0, 2 and 3. A failed parse leaves 0.
            if (isDistinctCans && availCanField.Contains("="))
            {
                var canSizeBitMaskStr = availCanField.Substring(availCanField.LastIndexOf("=", StringComparison.Ordinal) + 1);

                Int32.TryParse(canSizeBitMaskStr, out canSizeBitMask);
            }
            return canSizeBitMask;
        }

        private static bool IsAltMeth1Fld(string fld)
        {
            return StringUtils.IsEmpty(fld) || fld.Equals("0") || fld.Equals(" ");
        }

        /// <summary>
        /// Returns the parsed index, or -1 after logging and counting a discard when the code is
        /// not an integer or is not below the number of configured can sizes.
        /// </summary>
        private int GetCanSizeIndex(int lineNum, string line, IConversionLogger logger, string canSizeField, IMatchriteDatabaseConverterData matchriteConverterData)
        {
            int canSizeIndex;

            if (!Int32.TryParse(canSizeField, out canSizeIndex))
            {
                logger.LogError(
                        string.Format(
                            "The Can Size Code [{0}] is invalid.  This must be a numeric value.  Ignoring this Formula",
                            canSizeField), lineNum, line);
                _totalRecordsDiscarded += 1;
                return -1;
            }

            if (canSizeIndex >= matchriteConverterData.CanNameVolumeList.Count)
            {
                logger.LogError(
                        string.Format(
                            "The Can Size Code [{0}] is invalid.  There are [{1}] can sizes, so index must be 0-{2}.  Ignoring this Formula",
                            canSizeIndex, matchriteConverterData.CanNameVolumeList.Count, matchriteConverterData.CanNameVolumeList.Count - 1), lineNum, line);
                _totalRecordsDiscarded += 1;
                return -1;
            }

            return canSizeIndex;
        }

        private double GetVolumeForCanSizeIndex(IList<CanNameVolume> canNameVolumeList, int canSizeIndex)
        {
            // The index is used without a range check.
            return canNameVolumeList[canSizeIndex].Volume;
        }

        /// <summary>
        /// For each set bit, starting at bit 0 = can 0, this scales every pigment from the native
        /// can to that can and keeps the bit unless some colorant scales to zero with enforcement
        /// on. Bits beyond the can list end the loop and are lost. For example, mask 5 (binary 101)
        /// checks cans 0 and 2. With isDistinctCans off it returns 0.
        /// </summary>
        private int UpdateCanSizeBitMask(IFormulaScaler formulaScaler, bool isDistinctCans, int canSizeBitMask, IEnumerable<IPigmentQuantity> pigmentQuantityList, IList<CanNameVolume> canNameVolumeList, double nativeCanVolume, bool enforceFormulaScalingAndRounding, IConversionLogger logger, int lineNumber, string record)
        {
            if (!isDistinctCans)
            {
                return 0;
            }

            var newCanSizeBitMask = 0;

            var tCanSizeBitMask = canSizeBitMask;

            var tCanSizeIndex = 0;

            while (tCanSizeBitMask > 0)
            {
                if (tCanSizeIndex >= canNameVolumeList.Count)
                {
                    break;
                }

                if ((tCanSizeBitMask & 1) != 0)
                {
                    var scaledCanVolume = canNameVolumeList[tCanSizeIndex].Volume;

                    double ratio = scaledCanVolume/nativeCanVolume;

                    bool isCanSizeValid = true;

                    if(pigmentQuantityList != null)
                    {
                        // A single scratch object is refilled for each pigment, so the stored
                        // quantities are never changed by ScaleBy.
                        var scaledPigmentQuantity = new PigmentQuantity();

                        foreach (IPigmentQuantity pigmentQuantity in pigmentQuantityList)
                        {
                            scaledPigmentQuantity.MajorAmount = pigmentQuantity.MajorAmount;
                            scaledPigmentQuantity.MinorAmount = pigmentQuantity.MinorAmount;
                            scaledPigmentQuantity.SubMinorAmount = pigmentQuantity.SubMinorAmount;
                            scaledPigmentQuantity.SubSubMinorAmount = pigmentQuantity.SubSubMinorAmount;
                            scaledPigmentQuantity.Amount = pigmentQuantity.Amount;

                            formulaScaler.ScaleBy(ratio, scaledPigmentQuantity);

                            if(ColorantScaledToZeroAmount(scaledPigmentQuantity))
                            {
                                isCanSizeValid = false;

                                //have to set this message inside the loop because the value of pigment name changes each time through
                                //and the string.Format call will grab the value when it is called
                                var message = string.Format("The colorant \"{0}\" does not scale properly for the \"{1}\" cansize. ", pigmentQuantity.PigmentName, canNameVolumeList[tCanSizeIndex].Name);

                                if (enforceFormulaScalingAndRounding)
                                {
                                    logger.LogError(message + "This can size will be removed (Scaling and rounding enforcement is on).", lineNumber, record);
                                    // One failing colorant is enough to decide this can, so the
                                    // remaining colorants are not checked.
                                    break;
                                }

                                logger.LogError(message + "This can size will be used anyway (Scaling and rounding enforcement is off).", lineNumber, record);
                                break;
                            }
                        }
                    }

                    // With enforcement off, a failing can is still kept; only the error message
                    // differs.
                    if (isCanSizeValid || !enforceFormulaScalingAndRounding)
                    {
                        newCanSizeBitMask |= (1 << tCanSizeIndex);
                    }
                }

                // Shifting the mask and advancing the index together keeps bit n matched to can n.
                tCanSizeBitMask >>= 1;

                tCanSizeIndex += 1;
            }

            return newCanSizeBitMask;
        }

        private static bool ColorantScaledToZeroAmount(PigmentQuantity scaledPigmentQuantity)
        {
            // Only the scaled total Amount is tested, not the separate unit fields.
            return Math.Abs(scaledPigmentQuantity.Amount - 0) < .0000001;
        }

        /// <summary>
        /// A missing base name is rejected and counted here; ValidateLengthOfField counts an
        /// over-long one.
        /// </summary>
        private bool ValidateBaseName(string field, int lineNum, string line, IConversionLogger logger)
        {
            if(string.IsNullOrEmpty(field))
            {
                logger.LogError("Base name is missing.  This record will be ignored.", lineNum, line);
                _totalRecordsDiscarded++;
                return false;
            }

            if (!ValidateLengthOfField(field, MaximumBaseLength, "Base name", lineNum, line, logger))
            { return false; }

            return true;
        }

        private bool ValidateLengthOfField(string field,
                                           int maximumLength,
                                           string fieldDescription,
                                           int lineNum,
                                           string line,
                                           IConversionLogger logger)
        {
            // A null field throws here, and the record then ends up in ReadAllRecords' catch
            // block.
            if (field.Length > maximumLength)
            {
                logger.LogError(string.Format("{0} field exceeds maximum length of {1}.  This record will be ignored.",
                                              fieldDescription,
                                              maximumLength),
                                lineNum,
                                line);
                _totalRecordsDiscarded++;
                return false;
            }

            return true;
        }

        private bool ValidateOptions(string option1, string option2, string option3, string option4, int lineNum, string line)
        {
            // Uses the _logger field, so this only works after ReadAllRecords has set it.
            if (StringUtils.IsEmpty(option1) && StringUtils.IsEmpty(option2) && StringUtils.IsEmpty(option3) && StringUtils.IsEmpty(option4))
            {
                _logger.LogError("Formula record is invalid because it does not contain any valid menu items", lineNum, line);
                _totalRecordsDiscarded++;
                return false;
            }
            return true;
        }
    }
}
