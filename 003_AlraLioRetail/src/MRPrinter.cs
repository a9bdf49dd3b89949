/*
 * Fills label templates with paint-formula data taken from an XML request and prints them through
 * the label library's static Printer class. Printer keeps one loaded label: every Printer call
 * after ReadLabelFile reads or edits whichever file was read last, so call order decides which
 * label is changed. BuildTemplateFilePath resolves template names under a fixed common-data
 * directory. PrintTemplate runs PrintTemplatePrivate twice. The first pass builds the label and
 * sends a zero-copy job, or only sets orientation; it then calls itself to rebuild and print for
 * real. If the printer lacks the label's paper size, a PrintDocument is used instead, and its
 * PrintPage handler draws the loaded label onto each page.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using Dymo;
using Microsoft.Win32;


namespace AlraLio.Retail
{
    /// <summary>
    /// The fixed Guid gives the class a stable COM class identifier, so COM clients can create it
    /// by that id; the class exposes IMRPrinter and IObjectSafety.
    /// </summary>
    [Guid("2DC21D2D-56BA-4e66-913C-73EC451A9F23")]
    public class MRPrinter : IMRPrinter, IObjectSafety
    {
        //***
        //  Label template main directory: %commonapp%\AlraLio\ColorDesigner\LabelDesigner\lblTemplates, optional language subdirectory lblTemplates\<language>
        //***
        public static readonly string TMPLATE_DIR = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"AlraLio\ColorDesigner\LabelDesigner\lblTemplates");
        //***
        //  Program Files AlraLio\ColorDesignerPLUS
        //***
        public static readonly string COLORDESIGNER_DIR = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"AlraLio\ColorDesignerPLUS");
        //***
        //  Program Data AlraLio\ColorDesigner
        //***
        public static readonly string COLORDESIGNER_COMMONAPP_DIR = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"AlraLio\ColorDesigner");

        [DllImport("user32.Dll")]
        private static extern IntPtr LoadImage(int hinst, string lpszName, int iType, int width, int height, int load);
        [DllImport("gdi32.dll")]
        private static extern int DeleteObject(IntPtr hObject);

        /// <summary>
        /// Satisfies IObjectSafety; the empty body leaves both ref values exactly as the caller
        /// passed them.
        /// </summary>
        public void GetInterfaceSafetyOptions(int riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
        }

        /// <summary>
        /// Satisfies IObjectSafety; the empty body ignores the mask and the enabled options.
        /// </summary>
        public void SetInterfaceSafetyOptions(int riid, int dwOptionsSetMask, int dwEnabledOptions)
        {
        }

        //-------------
        // PixelsToTwips
        // A twip is 1/1440 of an inch.
        // We need to calculate positions in TWIPS.
        static int PixelsToTwips(int numPixels, float resolution)
        {
            // The pixel count is multiplied by 1440 in int arithmetic, divided by the float
            // resolution, and truncated: 96 pixels at 96 dpi gives 1440 twips, and 50 pixels at 96
            // dpi gives 72000 / 96 = 750 twips.
            return (int)((numPixels * 1440) / resolution);
        }


        /// <summary>
        /// Returns the first of three candidates that exists and resolves inside TMPLATE_DIR. The
        /// order is the current thread culture's two-letter language folder, then the root folder,
        /// then the "en" folder; if none qualifies it throws.
        /// </summary>
        static string BuildTemplateFilePath(string templateFile)
        {
            // The root must exist before any candidate is tried, so a missing install reports the
            // directory itself rather than a missing template.
            if (!Directory.Exists(TMPLATE_DIR))
            {
                throw new Exception("Label Template Directory: [" + TMPLATE_DIR + "] does not exist");
            }
            
            //***
            //  First check the thread's culture for a Templates folder
            //***
            var path = Path.Combine(TMPLATE_DIR, Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName, templateFile);
            // A candidate counts only if its full path stays under the template root. A name such
            // as "..\..\x.lbl" resolves outside the root and is skipped even if that file exists.
            if (IsInsideTemplateDir(path) && File.Exists(path))
            {
                return path;
            }

            //***
            //  If there's nothing matching the thread culture, use the main folder
            //***
            var oldPath = Path.Combine(TMPLATE_DIR, templateFile);
            // Fallback for templates stored directly in the root folder, with no language
            // subfolder.
            if (IsInsideTemplateDir(oldPath) && File.Exists(oldPath))
            {
                return oldPath;
            }

            
            // Last fallback is the English folder; when the thread culture is already English,
            // this repeats the first candidate.
            var enPath = Path.Combine(TMPLATE_DIR, "en", templateFile);
            if (IsInsideTemplateDir(enPath) && File.Exists(enPath))
            {
                return enPath;
            }
            
            // The message reports the culture-folder path tried first, not the root or English
            // candidates.
            throw new Exception(string.Format("The label template [{0}] could not be found.  The expected location was [{1}]" , templateFile, path));
        }

        /// <summary>
        /// Tests whether a path, once made absolute, lies under the template root, ignoring case.
        /// </summary>
        private static bool IsInsideTemplateDir(string path)
        {
            // The root is normalised to end in exactly one separator, so a sibling folder such as
            // "lblTemplatesOld" does not pass the prefix test; only real descendants of
            // "lblTemplates\" do.
            var baseDir = Path.GetFullPath(TMPLATE_DIR).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looks in the language folder named by strNewLanguage for the first file that contains an
        /// object named LABELID_6 (wide) or LABELID_2 (narrow), and returns that file's path
        /// relative to the template root, or "" when none matches.
        /// </summary>
        public string GetLanguageTemplateNameEx(string strOldTemplate, string strNewLanguage, string sLabelSize)
        {
            var sNewTemplate = "";

            // Throws the same exception as BuildTemplateFilePath when strOldTemplate cannot be
            // resolved, before any folder is scanned.
            BuildTemplateFilePath(strOldTemplate);
            string strNewLanguageSubDir = "";

            //Create label file list in sub directory language
            strNewLanguageSubDir = GetLanguageSubDir(strNewLanguage);
            // GetFiles lists only files directly in that folder, not its subfolders, in whatever
            // order the file system returns them.
            var directoryLabelFiles = new DirectoryInfo(Path.Combine(TMPLATE_DIR, strNewLanguageSubDir));
            var arrLabelFile = directoryLabelFiles.GetFiles();

            string strSearchLabeIDString;
            // Size matching ignores case through ToUpper; any unlisted size, including "ROUNDED",
            // falls to the wide id.
            switch (sLabelSize.ToUpper())
            {
                case "HK_WIDE":
                case "WIDE":
                    strSearchLabeIDString = @"LABELID_6";
                    break;
                case "HK_NARROW":
                case "NARROW":
                    strSearchLabeIDString = @"LABELID_2";
                    break;
                default:
                    strSearchLabeIDString = @"LABELID_6";
                    break;
            }

            //Find the File that has LABELID_
            foreach (FileInfo file in arrLabelFile)
            {
                // Each ReadLabelFile replaces the loaded label, so after the loop Printer holds
                // the matching file, or the last file scanned when nothing matched.
                Printer.ReadLabelFile(file.FullName);
                // A positive object id from FindObject is treated as a hit.
                if (Printer.FindObject(strSearchLabeIDString) > 0)
                {
                    // The subfolder name already ends in a backslash, so "fr\" and "Paint.lbl"
                    // give "fr\Paint.lbl"; with an empty subfolder only the bare file name is
                    // returned.
                    sNewTemplate = strNewLanguageSubDir + file.Name;
                    break;
                }
            }

            // No file in the folder held the label id, so an empty name tells the caller nothing
            // matched.
            if (sNewTemplate == "")
            {
                return "";
            }
            return sNewTemplate;
        }

        /// <summary>
        /// Finds the first object in the old template whose name contains LABELID_ followed by
        /// digits. It then returns the first file in the new language folder that has an object
        /// with that id, as "xx\file", or "" when none is found.
        /// </summary>
        public string GetLanguageTemplateName(string strOldTemplate, string strNewLanguage)
        {
            Printer.ObjectInfo[] sLabelObjectArray;
            var templatePath = "";
            var strLabelID = "";
            Printer.BOOL nReadLabelFile;
            string strNewLanguageSubDir = "";
            string sNewTemplate = "";

            // Every failure in this block, including an unresolved or unreadable template, is
            // rethrown as one generic exception, and the original message is dropped.
            try
            {
                //Checks to see that the entry template can be read
                templatePath = BuildTemplateFilePath(strOldTemplate);
                // Loads the old template into Printer so its objects can be enumerated.
                nReadLabelFile = Printer.ReadLabelFile(templatePath);
                if (nReadLabelFile != Printer.BOOL.BOOL_TRUE)
                {
                    throw new Exception("Could not Read Template File");
                }

                //Checks to see that this label template has LABELID in it
                sLabelObjectArray = Printer.EnumLabelObjects();
                // A template with no objects cannot carry a label id, so it is rejected.
                if (sLabelObjectArray.Length <= 0)
                {
                    throw new Exception("No Objects found in Template File");
                }

                foreach (Printer.ObjectInfo sOBelem in sLabelObjectArray)
                {
                    Printer.GetAttributes(sOBelem.ObjID);
                    // Group 0 is the whole match, so an object named "Text_LABELID_12_A" yields
                    // "LABELID_12"; \d+ takes every consecutive digit, and the loop stops at the
                    // first object that matches.
                    var match = Regex.Match(sOBelem.ObjName, @"(LABELID_(\d+))");
                    if (match.Success)
                    {
                        strLabelID = match.Groups[0].Captures[0].Value;
                        break;
                    }
                }

                BuildTemplateFilePath(strOldTemplate);

                // With no label id in the old template, the folder is not scanned and "" is
                // returned.
                if (strLabelID != "")
                {
                    //Create label file list in sub directory language
                    strNewLanguageSubDir = GetLanguageSubDir(strNewLanguage);
                    var directoryLabelFiles = new DirectoryInfo(Path.Combine(TMPLATE_DIR, strNewLanguageSubDir));
                    var aFiles = directoryLabelFiles.GetFiles();

                    //Find the File that has LABELID_
                    foreach (FileInfo file in aFiles)
                    {
                        // Reading each candidate replaces the loaded label, as in
                        // GetLanguageTemplateNameEx.
                        Printer.ReadLabelFile(file.FullName);
                        if (Printer.FindObject(strLabelID) > 0)
                        {
                            sNewTemplate = strNewLanguageSubDir + file.Name;
                            break;
                        }
                    }
                }
            }
            catch
            {
                throw new Exception("Could not get new Template name from changed Language");
            }

            return sNewTemplate;
        }

        /// <summary>
        /// Loads the template into Printer and returns its paper size as the x value's digits
        /// followed directly by the y value's digits; x = 100 and y = 200 give "100200". Any label
        /// already loaded is replaced.
        /// </summary>
        public string TemplateSize(string templateName)
        {
            Printer.BOOL nReadLabelFile = Printer.ReadLabelFile(templateName);
            if (nReadLabelFile != Printer.BOOL.BOOL_TRUE)
            {
                throw new Exception("Could not Read Template File");
            }
            var labelInfo = new Printer.LabelInfo();
            try
            {
                Printer.GetLabelInfo(ref labelInfo);
                // Concatenation, not addition: the + after a string turns y into text as well.
                var strTemplateSize = labelInfo.PaperSize.x.ToString() + labelInfo.PaperSize.y;
                return strTemplateSize;
            }
            catch
            {
                // A failure from GetLabelInfo becomes a fixed message; a read failure has already
                // thrown above.
                throw new Exception("Could not get Label info");
            }
        }

        /// <summary>
        /// Loads the template and asks the definition reader for the orientation stored under the
        /// label's name. A failed read throws, but any failure while getting label info or looking
        /// up the name yields landscape.
        /// </summary>
        public Orientation GetTemplateOrientation(string templateName, IDefinitionFileReader definitionFileReader)
        {
            Printer.BOOL nReadLabelFile = Printer.ReadLabelFile(templateName);
            if (nReadLabelFile != Printer.BOOL.BOOL_TRUE)
            {
                throw new Exception("Could not Read Template File:  " + templateName);
            }
            try
            {
                var labelInfo = new Printer.LabelInfo();
                Printer.GetLabelInfo(ref labelInfo);

                // The lookup key is LabelName from the loaded label's info, not the file name.
                return definitionFileReader.GetOrientation(labelInfo.LabelName);
            }
            catch
            {
                // Landscape is the default orientation whenever the definition lookup fails.
                return Orientation.OrientationLandscape;
            }
        }

        /// <summary>
        /// Builds one finished label from strXml and prints it. It reads the delimiter columns,
        /// checks the printer, loads the template and fills variable text. It then rebuilds formula
        /// objects as columns, sets z-order, swaps logos, adds a custom title and prints. With
        /// doDummyPrint set, it prints zero copies (or only sets orientation) and repeats itself
        /// once with doDummyPrint false.
        /// </summary>
        private void PrintTemplatePrivate(string strXml, bool doDummyPrint)
        {
            Printer.BOOL nReadLabelFile = Printer.BOOL.BOOL_FALSE;
            Printer.ObjectInfo[] OBArray;

            // Unit values and quantities are parsed with en-US rules, so "2.5" reads the same
            // whatever the machine's regional settings.
            var cultureInfo = new CultureInfo("en-US");
            Formula sFormula;
            object sOBAttribs = null;
            var printDoc = new PrintDocument();
            bool nPrinterInstalled = false;
            bool isMajorExist = false;
            bool isMinorExist = false;
            bool isSubMinorExist = false;
            bool isSubSubMinorExist = false;
            int subminorPigmentAmount = 0;
            string sprinter = "";
            string mTitle = "";
            string minorTitle = "";
            string subMinorTitle = "";
            string subSubMinorTitle = "";
            string delimiterStr = "      ";
            string unitString = "";
            // Counts the delimiter groups present; at least one must be found, or the request is
            // rejected.
            int expectedNumDelimiters = 0;
			string quantity = "1";
			string customTitle = "";
            // Holds an index into the object enumeration, not a Printer object id; -1 means the
            // template has no Formula object.
            int iFormulaObjID = -1;
            short quantityToPrint;
            var templatePath = "";
			var sLabelSize = "";

            // Every GetInfo, GetAttribute and GetFormula call below reads from this one parsed
            // request.
            var sPrintXML = new PrintInfoXmlParser(strXml);

            try
            {
                //Checking Delimiters
                mTitle = sPrintXML.GetInfo("Delimiters/Major/Title");
                unitString = sPrintXML.GetInfo("Delimiters/Major/unit");
                // Major counts as present if it has a title or its unit parses above zero as a
                // float. The later groups truncate to int first, so a unit of "0.5" enables Major
                // but not Minor, SubMinor or SubSubMinor.
                if (mTitle.Length > 0 || (unitString.Length > 0 && float.Parse(unitString, cultureInfo) > 0))
                {
                    isMajorExist = true;
                    expectedNumDelimiters++;
                    delimiterStr += mTitle + @"      ";
                }

                minorTitle = sPrintXML.GetInfo("Delimiters/Minor/Title");
                unitString = sPrintXML.GetInfo("Delimiters/Minor/unit");
                if (minorTitle.Length > 0 || (unitString.Length > 0 && (int)float.Parse(unitString, cultureInfo) > 0))
                {
                    isMinorExist = true;
                    expectedNumDelimiters++;
                    delimiterStr += minorTitle + @"      ";
                }

                subMinorTitle = sPrintXML.GetInfo("Delimiters/SubMinor/Title");
                unitString = sPrintXML.GetInfo("Delimiters/SubMinor/unit");
                if (subMinorTitle.Length > 0 || (unitString.Length > 0 && (int)float.Parse(unitString, cultureInfo) > 0))
                {
                    // The SubMinor unit, truncated, is the divisor later used to show SubMinor
                    // amounts as a fraction in the Minor column; an empty unit leaves it 0, which
                    // turns that fraction off.
                    subminorPigmentAmount = unitString.Length > 0 ? (int)float.Parse(unitString, cultureInfo) : 0;
                    isSubMinorExist = true;
                    expectedNumDelimiters++;
                    delimiterStr += subMinorTitle + @"   ";
                }

                subSubMinorTitle = sPrintXML.GetInfo("Delimiters/SubSubMinor/Title");
                unitString = sPrintXML.GetInfo("Delimiters/SubSubMinor/unit");
                if (subSubMinorTitle.Length > 0 || (unitString.Length > 0 && (int)float.Parse(unitString, cultureInfo) > 0))
                {
                    isSubSubMinorExist = true;
                    expectedNumDelimiters++;
                    delimiterStr += subSubMinorTitle + @"  ";
                }

                // Without any delimiter group no amount column can be titled, so the request fails
                // here.
                if (expectedNumDelimiters < 1)
                {
                    throw new Exception("Can not find any Delimiters information.");
                }

                //Checking if printer is installed
                sprinter = sPrintXML.GetInfo("Printer").Trim();
                quantity = sPrintXML.GetInfo("Quantity");
                // The loop stops at the first installed printer whose name matches.
                for (int i = 0; i < PrinterSettings.InstalledPrinters.Count && !nPrinterInstalled; i++)
                {
                    string sTrimPrinter;
                    int index;

                    string sCompPrinter = PrinterSettings.InstalledPrinters[i];
                    // Anything up to the last backslash is dropped before comparing, so an
                    // installed "\\host\Label1" matches a request for "label1" (case is ignored).
                    if ((index = sCompPrinter.LastIndexOf("\\")) > -1)
                        sTrimPrinter = PrinterSettings.InstalledPrinters[i].Substring(index + 1, sCompPrinter.Length - index - 1);
                    else
                    {
                        sTrimPrinter = sCompPrinter;
                    }

                    if (String.Compare(sprinter, sTrimPrinter, true) == 0)
                    {
                        nPrinterInstalled = true;
                        // On a match the full installed name replaces the requested one, because
                        // that full name is what PrintDocument and PrintLabel need.
                        sprinter = PrinterSettings.InstalledPrinters[i];
                    }
                }

                if (nPrinterInstalled == false)
                {
                    throw new Exception("Printer is not Installed");
                }

                //Checking Formula value
                sFormula = sPrintXML.GetFormula();

                //Change template
                templatePath = BuildTemplateFilePath(sPrintXML.GetInfo("LabelTemplate"));
                // TemplateSize and GetTemplateOrientation each reload the template file, so it is
                // read once more below before any edits start; edits made before that read would
                // be lost.
                var strTemplateSize = TemplateSize(templatePath);
                // Orientation is looked up by the label's name in this definition file and is used
                // only for the PrintDocument route.
                var definitionFileReader = new DefinitionFileReader("Labels.def");
                var orienation = GetTemplateOrientation(templatePath, definitionFileReader);

                //Get Custom Title
				customTitle = sPrintXML.GetInfo("CustomTitle");
                
                //Get label info
                nReadLabelFile = Printer.ReadLabelFile(templatePath);
                if (nReadLabelFile != Printer.BOOL.BOOL_TRUE)
                {
                    throw new Exception("Could not Read Template File");
                }
                
                //Get the formula name object to use in definining object z-ordering
                //This is so that the template creators can easily rid themselves
                //of the old colorant objects.  They can possibly add some sort of custom
                //object like images.
                OBArray = null;
                // No break: the index of the last object whose name contains "Formula" wins. For
                // objects [Logo, Text_FormulaC_1, Line] the result is 1.
                OBArray = Printer.EnumLabelObjects();
                for (int j = 0; j < OBArray.Length; j++)
                {
                    if (OBArray[j].ObjName.IndexOf("Formula") != -1)
                    {
                        iFormulaObjID = j;
                    }
                }
                OBArray = null;

                //Checking each Objects find the variables
                OBArray = Printer.EnumVariableObjects();
                if (OBArray.Length > 0)
                {
                    string sString2Replace;
                    string sNewString;
                    string sOldString;
                    foreach (Printer.ObjectInfo sOBelem in OBArray)
                    {
                        Printer.ObjectInfo sOBInfo = sOBelem;
                        // Changes to these attributes reach the label only when SetAttributes is
                        // called with them in each case below.
                        sOBAttribs = Printer.GetAttributes(sOBInfo.ObjID);
                        sNewString = sOBInfo.ObjName.Substring(sOBInfo.ObjName.IndexOf("_"), (sOBInfo.ObjName.LastIndexOf("_") - sOBInfo.ObjName.IndexOf("_") + 1));
                        sOldString = ((Printer.TextAttributes)sOBAttribs).TBA.Text;
                        // Finds the first angle-bracket placeholder that starts or ends the text,
                        // such as "<Color>" in "Name: <Color>". Only that part is replaced, and
                        // the rest of the template text is kept.
                        sString2Replace = Regex.Match(sOldString, @"^<[. \w\n]+>|<[. \w\n]+>$").ToString();
                        // Names with no case here are left untouched.
                        switch (sNewString)
                        {
                            // The value is read from the request by element name and replaces only
                            // the placeholder.
                            case "_ColorName_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = sOldString.Replace(sString2Replace, sPrintXML.GetInfo("ColorName"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            case "_ColorNumber_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sPrintXML.GetInfo("ColorNumber"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            // The purchase code is preferred; when it is empty, the Code attribute
                            // of the Formula element is used instead.
                            case "_Code_":
                                sNewString = sPrintXML.GetInfo("PurchaseCode");
                                if (sNewString == "")
                                {
                                    sNewString = sPrintXML.GetAttribute("Formula", "Code");
                                }
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sNewString);
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            case "_ColorSource_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sPrintXML.GetInfo("ColorSource"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            case "_Illuminant_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sPrintXML.GetInfo("Illuminant"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            // The formula's base and can-size name come from the parsed Formula,
                            // not from a plain request element.
                            case "_BaseName_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sFormula.Base);
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            case "_CanSize_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sFormula.Name);
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            case "_ColorID_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sPrintXML.GetInfo("ColorID"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            case "_JobID_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sPrintXML.GetInfo("JobID"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            case "_CustomerName_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sPrintXML.GetInfo("CustomerName"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            // Cost comes from the CanSize element whose default attribute is TRUE.
                            case "_FormCost_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sPrintXML.GetInfo("CanSize[@default='TRUE']/FormulaCost"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            // The date and time cases replace the object's whole text rather than
                            // a placeholder. They use the machine's current-culture short date and
                            // long time patterns, with date first and a space between.
                            case "_DateTime_":
                                var currentDateTimeIsNlsIgnorant = DateTime.Now;
                                sNewString = currentDateTimeIsNlsIgnorant.ToShortDateString() + " " + currentDateTimeIsNlsIgnorant.ToLongTimeString();
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = sNewString;
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            // Same parts as _DateTime_ but with the time first.
                            case "_TimeDate_":
                                var now = DateTime.Now;
                                sNewString = now.ToLongTimeString() + " " + now.ToShortDateString();
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = sNewString;
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            // _Date2_ and _Time2_ below produce exactly the same text as _Date_
                            // and _Time_.
                            case "_Date_":
                                {
                                    var dateTime = DateTime.Now;
                                    sNewString = dateTime.ToShortDateString();
                                    ((Printer.TextAttributes)sOBAttribs).TBA.Text = sNewString;
                                    Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                    break;
                                }
                            case "_Time_":
                                {
                                    var dateTime = DateTime.Now;
                                    sNewString = dateTime.ToLongTimeString();
                                    ((Printer.TextAttributes)sOBAttribs).TBA.Text = sNewString;
                                    Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                    break;
                                }
                            case "_Date2_":
                                {
                                    var dateTime = DateTime.Now;
                                    sNewString = dateTime.ToShortDateString();
                                    ((Printer.TextAttributes)sOBAttribs).TBA.Text = sNewString;
                                    Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                    break;
                                }
                            case "_Time2_":
                                {
                                    var dateTime = DateTime.Now;
                                    sNewString = dateTime.ToLongTimeString();
                                    ((Printer.TextAttributes)sOBAttribs).TBA.Text = sNewString;
                                    Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                    break;
                                }
                            // Date and time on separate lines; _TimeDate2_ below uses the reverse
                            // order.
                            case "_DateTime2_":
                                {
                                    var dateTime = DateTime.Now;
                                    sNewString = dateTime.ToShortDateString() + "\n" + dateTime.ToLongTimeString();
                                    ((Printer.TextAttributes)sOBAttribs).TBA.Text = sNewString;
                                    Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                    break;
                                }
                            case "_TimeDate2_":
                                {
                                    var dateTime = DateTime.Now;
                                    sNewString = dateTime.ToLongTimeString() + "\n" + dateTime.ToShortDateString();
                                    ((Printer.TextAttributes)sOBAttribs).TBA.Text = sNewString;
                                    Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                    break;
                                }
                            case "_PaintSource_":
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sPrintXML.GetInfo("PaintSource"));
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            // Three product lines, with IDs 0, 1 and 2 in that order, joined by
                            // newlines.
                            case "_Product_":
                                sNewString = "";
                                sNewString = sPrintXML.GetInfo("DisplayData/Product[@ID=\"0\"]") + "\n" + sPrintXML.GetInfo("DisplayData/Product[@ID=\"1\"]") + "\n" + sPrintXML.GetInfo("DisplayData/Product[@ID=\"2\"]");
                                ((Printer.TextAttributes)sOBAttribs).TBA.Text = ((Printer.TextAttributes)sOBAttribs).TBA.Text.Replace(sString2Replace, sNewString);
                                Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
                                break;
                            // Replaces the formula object with five text objects laid out left to
                            // right from its left edge: pigment names, then Major, Minor, SubMinor
                            // and SubSubMinor amounts. Each column carries a title header followed
                            // by one line per colorant, so rows line up across the columns.
                            case "_FormulaC_":
                                {
                                    string strNewPigmentList = "";
                                    int nLeft = 0;
                                    int nMajor = 0;
                                    int nMinor = 0;
                                    int nSubMinor = 0;
                                    int nSubSubMinor = 0;
                                    Graphics g = null;
                                    Font fnt = null;
                                    Bitmap bmp = null;

                                    Colorant[] arrColorants = sFormula.GetColorants();

                                    //Calculate width for the colorant block
                                    var arrfontstr = ((Printer.TextAttributes)sOBAttribs).TBA.Font1.Split(",".ToCharArray());
                                    if (arrfontstr.Length > 1)
                                    {
                                        fnt = new Font(arrfontstr[0], Convert.ToSingle(arrfontstr[1]));
                                        bmp = new Bitmap(1, 1);
                                        g = Graphics.FromImage(bmp);
                                        // strokeLen is in pixels
                                        var strokeSize = g.MeasureString("AAAA", fnt);
                                        nLeft = PixelsToTwips((int)strokeSize.Width, g.DpiX);
                                    }

                                    //Colorant Pigment
                                    Printer.TextAttributes txtAttribsC1 = new Printer.TextAttributes();
                                    // Three blank lines reserve the three title lines that the
                                    // amount columns use, so pigment names start on the same row
                                    // as the first amount.
                                    txtAttribsC1.TBA.Text = "\n\n\n"; 	//Title Lines Padding
                                    // Every generated column is right-justified, top-aligned, not
                                    // shrunk, and uses the template object's two fonts.
                                    txtAttribsC1.TBA.Justify = Printer.TextBlockAttributes.JUSTIFY.RIGHT;
                                    txtAttribsC1.TBA.VertJustify = Printer.TextBlockAttributes.VERTICAL_JUSTIFY.TOP;
                                    txtAttribsC1.TBA.Font1 = ((Printer.TextAttributes)sOBAttribs).TBA.Font1;
                                    txtAttribsC1.TBA.Font2 = ((Printer.TextAttributes)sOBAttribs).TBA.Font2;
                                    txtAttribsC1.TBA.ShrinkToFit = false;

                                    //Major Amount
                                    Printer.TextAttributes txtAttribsC2 = new Printer.TextAttributes();
                                    strNewPigmentList = "";
                                    if (isMajorExist)
                                    {
                                        // With two or more words, the first two go on separate
                                        // lines and any later words are dropped; the column is as
                                        // wide as the longer of the two. "Total Ounces" gives
                                        // "Total\nOunces\n\n" with the width of "Ounces".
                                        string[] arrBigestWord = mTitle.Split(" ".ToCharArray());
                                        if (arrBigestWord.Length > 1)
                                        {
                                            txtAttribsC2.TBA.Text = arrBigestWord[0] + "\n" + arrBigestWord[1] + "\n\n";    //Title Lines Padding
                                            if (arrBigestWord[0].Length > strNewPigmentList.Length) strNewPigmentList = arrBigestWord[0];
                                            if (arrBigestWord[1].Length > strNewPigmentList.Length) strNewPigmentList = arrBigestWord[1];
                                        }
                                        else
                                        {
                                            // A one-word title takes one line plus two blank
                                            // lines, so it still fills the three title rows.
                                            txtAttribsC2.TBA.Text = mTitle + "\n\n\n";
                                            if (mTitle.Length > strNewPigmentList.Length) strNewPigmentList = mTitle;
                                        }
                                        // Width is measured in the same font and converted to
                                        // twips, as the pigment column is.
                                        var strokeSize = g.MeasureString(strNewPigmentList, fnt);
                                        nMajor = PixelsToTwips((int)strokeSize.Width, g.DpiX);
                                    }
                                    //end of if(isMajorExist)

                                    txtAttribsC2.TBA.Justify = Printer.TextBlockAttributes.JUSTIFY.RIGHT;
                                    txtAttribsC2.TBA.VertJustify = Printer.TextBlockAttributes.VERTICAL_JUSTIFY.TOP;
                                    txtAttribsC2.TBA.Font1 = ((Printer.TextAttributes)sOBAttribs).TBA.Font1;
                                    txtAttribsC2.TBA.Font2 = ((Printer.TextAttributes)sOBAttribs).TBA.Font2;
                                    txtAttribsC2.TBA.ShrinkToFit = false;

                                    //Minor Amount
                                    Printer.TextAttributes txtAttribsC3 = new Printer.TextAttributes();
                                    strNewPigmentList = "";
                                    // Same title and width rules as Major, for the Minor column.
                                    if (isMinorExist)
                                    {
                                        string[] arrBigestWord = minorTitle.Split(" ".ToCharArray());
                                        if (arrBigestWord.Length > 1)
                                        {
                                            txtAttribsC3.TBA.Text = arrBigestWord[0] + "\n" + arrBigestWord[1] + "\n\n";    //Title Lines Padding
                                            if (arrBigestWord[0].Length > strNewPigmentList.Length) strNewPigmentList = arrBigestWord[0];
                                            if (arrBigestWord[1].Length > strNewPigmentList.Length) strNewPigmentList = arrBigestWord[1];
                                        }
                                        else
                                        {
                                            txtAttribsC3.TBA.Text = minorTitle + "\n\n\n";
                                            if (minorTitle.Length > strNewPigmentList.Length) strNewPigmentList = minorTitle;
                                        }

                                        var strokeSize = g.MeasureString(strNewPigmentList, fnt);
                                        nMinor = PixelsToTwips((int)strokeSize.Width, g.DpiX);
                                    }
                                    //end of if(isMinorExist)
                                    txtAttribsC3.TBA.Justify = Printer.TextBlockAttributes.JUSTIFY.RIGHT;
                                    txtAttribsC3.TBA.VertJustify = Printer.TextBlockAttributes.VERTICAL_JUSTIFY.TOP;
                                    txtAttribsC3.TBA.Font1 = ((Printer.TextAttributes)sOBAttribs).TBA.Font1;
                                    txtAttribsC3.TBA.Font2 = ((Printer.TextAttributes)sOBAttribs).TBA.Font2;
                                    txtAttribsC3.TBA.ShrinkToFit = false;


                                    //SubMinor Amount
                                    Printer.TextAttributes txtAttribsC4 = new Printer.TextAttributes();
                                    strNewPigmentList = "";
                                    // Same title and width rules, for the SubMinor column.
                                    if (isSubMinorExist)
                                    {
                                        string[] arrBigestWord = subMinorTitle.Split(" ".ToCharArray());
                                        if (arrBigestWord.Length > 1)
                                        {
                                            txtAttribsC4.TBA.Text = arrBigestWord[0] + "\n" + arrBigestWord[1] + "\n\n";    //Title Lines Padding
                                            if (arrBigestWord[0].Length > strNewPigmentList.Length) strNewPigmentList = arrBigestWord[0];
                                            if (arrBigestWord[1].Length > strNewPigmentList.Length) strNewPigmentList = arrBigestWord[1];
                                        }
                                        else
                                        {
                                            txtAttribsC4.TBA.Text = subMinorTitle + "\n\n\n";
                                            if (subMinorTitle.Length > strNewPigmentList.Length) strNewPigmentList = subMinorTitle;
                                        }

                                        var strokeSize = g.MeasureString(strNewPigmentList, fnt);
                                        nSubMinor = PixelsToTwips((int)strokeSize.Width, g.DpiX);
                                    }
                                    //end of if(isSubMinorExist)
                                    txtAttribsC4.TBA.Justify = Printer.TextBlockAttributes.JUSTIFY.RIGHT;
                                    txtAttribsC4.TBA.VertJustify = Printer.TextBlockAttributes.VERTICAL_JUSTIFY.TOP;
                                    txtAttribsC4.TBA.Font1 = ((Printer.TextAttributes)sOBAttribs).TBA.Font1;
                                    txtAttribsC4.TBA.Font2 = ((Printer.TextAttributes)sOBAttribs).TBA.Font2;
                                    txtAttribsC4.TBA.ShrinkToFit = false;

                                    //Another Amounts
                                    Printer.TextAttributes txtAttribsC5 = new Printer.TextAttributes();
                                    strNewPigmentList = "";
                                    // Same title and width rules, for the SubSubMinor column.
                                    if (isSubSubMinorExist)
                                    {
                                        string[] arrBigestWord = subSubMinorTitle.Split(" ".ToCharArray());
                                        if (arrBigestWord.Length > 1)
                                        {
                                            txtAttribsC5.TBA.Text = arrBigestWord[0] + "\n" + arrBigestWord[1] + "\n\n";    //Title Lines Padding
                                            if (arrBigestWord[0].Length > strNewPigmentList.Length) strNewPigmentList = arrBigestWord[0];
                                            if (arrBigestWord[1].Length > strNewPigmentList.Length) strNewPigmentList = arrBigestWord[1];
                                        }
                                        else
                                        {
                                            txtAttribsC5.TBA.Text = subSubMinorTitle + "\n\n\n";
                                            if (subSubMinorTitle.Length > strNewPigmentList.Length) strNewPigmentList = subSubMinorTitle;
                                        }

                                        var strokeSize = g.MeasureString(strNewPigmentList, fnt);
                                        nSubSubMinor = PixelsToTwips((int)strokeSize.Width, g.DpiX);
                                    }
                                    //end of if(isSubSubMinorExist)
                                    txtAttribsC5.TBA.Justify = Printer.TextBlockAttributes.JUSTIFY.RIGHT;
                                    txtAttribsC5.TBA.VertJustify = Printer.TextBlockAttributes.VERTICAL_JUSTIFY.TOP;
                                    txtAttribsC5.TBA.Font1 = ((Printer.TextAttributes)sOBAttribs).TBA.Font1;
                                    txtAttribsC5.TBA.Font2 = ((Printer.TextAttributes)sOBAttribs).TBA.Font2;
                                    txtAttribsC5.TBA.ShrinkToFit = false;

                                    // For the old formula colorant, we clear out the text.  The
                                    // label template may have little icons or other information
                                    // that pertains to the colorants that we need to ignore 
                                    ((Printer.TextAttributes)sOBAttribs).TBA.Text = "";
                                    // The old object's text is cleared and saved, then the object
                                    // is deleted, so its placeholder text cannot show behind the
                                    // new columns.
                                    Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);

									// start by deleting the old formula text.  We will then create it new, along with the
                                    // extra objects to take advantage of DCOS
                                    Printer.DeleteLabelObject(sOBInfo.ObjID);

                                    // The measuring graphics and bitmap are released only after
                                    // all five widths are measured, since every column uses them.
                                    if (g != null)
                                    {
                                        g.Dispose();
                                    }
                                    if (bmp != null)
                                    {
                                        bmp.Dispose();
                                    }

                                    // New columns keep the template object's left, top and bottom.
                                    int nLeftTemplOBJ = sOBInfo.Size.left;
                                    int nTopTemplOBJ = sOBInfo.Size.top;
                                    // Gap in twips between neighbouring columns.
                                    int nTwipsOffset = 15;

                                    // Each column's left is the previous left plus the previous
                                    // width plus the gap. With left 100, pigment width 600 and
                                    // Major width 500, Major starts at 715 and Minor at 1230.
                                    var pigmentListObjectID = Printer.AddObject(@"ColorantC", new Printer.RECT(nLeftTemplOBJ, nLeft, nTopTemplOBJ, sOBInfo.Size.bottom),
                                                        Printer.ROTATION.ROTATION_0, txtAttribsC1);
                                    //Left must be set as new left + new width + new offset
                                    nLeftTemplOBJ = nLeftTemplOBJ + nLeft + nTwipsOffset;
                                    Printer.AddObject(@"Major", new Printer.RECT(nLeftTemplOBJ, nMajor, nTopTemplOBJ, sOBInfo.Size.bottom),
                                        Printer.ROTATION.ROTATION_0, txtAttribsC2);
                                    //Left must be set as new left + new width + new offset
                                    nLeftTemplOBJ = nLeftTemplOBJ + nMajor + nTwipsOffset;
                                    Printer.AddObject(@"Minor", new Printer.RECT(nLeftTemplOBJ, nMinor, nTopTemplOBJ, sOBInfo.Size.bottom),
                                        Printer.ROTATION.ROTATION_0, txtAttribsC3);
                                    //Left must be set as new left + new width + new offset
                                    nLeftTemplOBJ = nLeftTemplOBJ + nMinor + nTwipsOffset;
                                    Printer.AddObject(@"SubMinor", new Printer.RECT(nLeftTemplOBJ, nSubMinor, nTopTemplOBJ, sOBInfo.Size.bottom),
                                        Printer.ROTATION.ROTATION_0, txtAttribsC4);
                                    //Left must be set as new left + new width + new offset
                                    nLeftTemplOBJ = nLeftTemplOBJ + nSubMinor + nTwipsOffset;
                                    Printer.AddObject(@"SubSubMinor", new Printer.RECT(nLeftTemplOBJ, nSubSubMinor, nTopTemplOBJ, sOBInfo.Size.bottom),
                                        Printer.ROTATION.ROTATION_0, txtAttribsC5);
                                    nLeftTemplOBJ = nLeftTemplOBJ + nSubSubMinor + nTwipsOffset;

                                    // Each colorant appends exactly one line to every column. An
                                    // amount is written only when it is non-empty and parses as an
                                    // int above zero; otherwise the line stays blank, so rows stay
                                    // aligned. Text that is not a whole number makes
                                    // Convert.ToInt32 throw, which ends as the method's generic
                                    // exception.
                                    for (int i = 0; i < arrColorants.Length; i++)
                                    {
                                        txtAttribsC1.TBA.Text += arrColorants[i].Pigment + "\n";
                                        if (arrColorants[i].MajorAmount.Trim() != string.Empty && Convert.ToInt32(arrColorants[i].MajorAmount) > 0)
                                            txtAttribsC2.TBA.Text += arrColorants[i].MajorAmount;
                                        txtAttribsC2.TBA.Text += "\n";

                                        // The Minor column also gets a value when there is no
                                        // SubMinor title and the colorant has a SubMinor amount
                                        // above zero; that amount is then shown as a fraction
                                        // appended to Minor.
                                        if ((arrColorants[i].MinorAmount.Trim() != string.Empty && Convert.ToInt32(arrColorants[i].MinorAmount) > 0)
                                            || (subMinorTitle == string.Empty && arrColorants[i].SubMinorAmount.Trim() != string.Empty && Convert.ToInt32(arrColorants[i].SubMinorAmount) > 0)
                                            )
                                        {
                                            string decimalNightStratch = "";
                                            //10-06-2017, CDPST-78: Total Dye Amount Does not appear in the printed labels
                                            if (subMinorTitle == string.Empty && arrColorants[i].SubMinorAmount.Trim() != string.Empty && Convert.ToInt32(arrColorants[i].SubMinorAmount) > 0)
                                            {
                                                double gradIncrement;
                                                int traceAmount;
                                                int usAmountTemp;
                                                int subminorPigment = subminorPigmentAmount;

                                                // The SubMinor amount is divided by the SubMinor
                                                // unit and shown as three digits. With unit 32,
                                                // amount 8 gives .250, so Minor "3" prints "3.250";
                                                // amount 1 gives 31 and prints ".031". A zero unit
                                                // appends nothing.
                                                if (subminorPigment > 0)
                                                {
                                                    gradIncrement = 1d / subminorPigment;
                                                    traceAmount = Convert.ToInt32(arrColorants[i].SubMinorAmount);
                                                    usAmountTemp = (int)(gradIncrement * traceAmount * 1000d);
                                                    decimalNightStratch = "." + usAmountTemp.ToString("D3");
                                                }
                                            }
                                            // When MinorAmount is empty but the fraction applies,
                                            // the line shows only the fraction, such as ".250".
                                            txtAttribsC3.TBA.Text += arrColorants[i].MinorAmount + decimalNightStratch;
                                        }

                                        txtAttribsC3.TBA.Text += "\n";

                                        if (arrColorants[i].SubMinorAmount.Trim() != string.Empty && Convert.ToInt32(arrColorants[i].SubMinorAmount) > 0)
                                            txtAttribsC4.TBA.Text += arrColorants[i].SubMinorAmount;
                                        txtAttribsC4.TBA.Text += "\n";

                                        if (arrColorants[i].SubSubMinorAmount.Trim() != string.Empty && Convert.ToInt32(arrColorants[i].SubSubMinorAmount) > 0)
                                            txtAttribsC5.TBA.Text += arrColorants[i].SubSubMinorAmount;
                                        txtAttribsC5.TBA.Text += "\n";
                                    }

                                    // The columns were added with only their title text, so each
                                    // is found again by name and rewritten with the full text
                                    // built in the loop.
                                    Printer.SetAttributes(Printer.FindObject("ColorantC"), txtAttribsC1);
                                    Printer.SetAttributes(Printer.FindObject("Major"), txtAttribsC2);
                                    Printer.SetAttributes(Printer.FindObject("Minor"), txtAttribsC3);
                                    Printer.SetAttributes(Printer.FindObject("SubMinor"), txtAttribsC4);
                                    Printer.SetAttributes(Printer.FindObject("SubSubMinor"), txtAttribsC5);

                                    // For the old formula colorant amount, we have cleared the text.  The
                                    // label template may have little icons or other information
                                    // that pertains to the colorant amounts that we need to ignore
                                    break;
                                }

                            // Replaces the formula object with two text objects: pigment names,
                            // and amounts under a CH_Amount heading. No delimiter titles are used.
                            case "_FormulaS_":
                                {
                                    int nLeft = 0;
                                    Graphics gs = null;
                                    Font fnts = null;
                                    Bitmap bmps = null;

                                    Colorant[] arrColorants = sFormula.GetColorants();

                                    //Calculate width for the colorant block
                                    var arrfontstr = ((Printer.TextAttributes)sOBAttribs).TBA.Font1.Split(",".ToCharArray());
                                    if (arrfontstr.Length > 1)
                                    {
                                        // Font size is parsed with en-US rules here; if Font1 has
                                        // no comma, the pigment column width stays 0.
                                        fnts = new Font(arrfontstr[0], Convert.ToSingle(arrfontstr[1], new CultureInfo("en-US")));
                                        bmps = new Bitmap(1, 1);
                                        gs = Graphics.FromImage(bmps);
                                        var strokeSize = gs.MeasureString(@"AAAA", fnts);
                                        nLeft = PixelsToTwips((int)strokeSize.Width, gs.DpiX);
                                        // Released right after the single measurement, since only
                                        // one width is needed in this layout.
                                        gs.Dispose();
                                        bmps.Dispose();
                                    }

                                    //Colorant Pigment
                                    Printer.TextAttributes txtAttribsC1 = new Printer.TextAttributes();
                                    // Two blank lines match the amount column's heading line and
                                    // the blank line after it, so names line up with amounts.
                                    txtAttribsC1.TBA.Text = "\n\n";
                                    txtAttribsC1.TBA.Justify = Printer.TextBlockAttributes.JUSTIFY.RIGHT;
                                    txtAttribsC1.TBA.VertJustify = Printer.TextBlockAttributes.VERTICAL_JUSTIFY.TOP;
                                    txtAttribsC1.TBA.Font1 = ((Printer.TextAttributes)sOBAttribs).TBA.Font1;
                                    txtAttribsC1.TBA.Font2 = ((Printer.TextAttributes)sOBAttribs).TBA.Font2;
                                    txtAttribsC1.TBA.ShrinkToFit = false;

                                    //Amount of Concentrate (CH)
                                    Printer.TextAttributes txtAttribsC2 = new Printer.TextAttributes();
                                    txtAttribsC2.TBA.Justify = Printer.TextBlockAttributes.JUSTIFY.RIGHT;
                                    txtAttribsC2.TBA.VertJustify = Printer.TextBlockAttributes.VERTICAL_JUSTIFY.TOP;
                                    txtAttribsC2.TBA.Font1 = ((Printer.TextAttributes)sOBAttribs).TBA.Font1;
                                    txtAttribsC2.TBA.Font2 = ((Printer.TextAttributes)sOBAttribs).TBA.Font2;
                                    txtAttribsC2.TBA.ShrinkToFit = false;

                                    //End to define templete
                                    Printer.AddObject(@"ColorantS", new Printer.RECT(sOBInfo.Size.left, nLeft, sOBInfo.Size.top, sOBInfo.Size.bottom),
                                        Printer.ROTATION.ROTATION_0, txtAttribsC1);
                                    // The amount column starts one 15-twip gap to the right of the
                                    // pigment column.
                                    Printer.AddObject(@"FormulaAmountS", new Printer.RECT(sOBInfo.Size.left + nLeft + 15, (sOBInfo.Size.right - nLeft - 15), sOBInfo.Size.top, sOBInfo.Size.bottom),
                                        Printer.ROTATION.ROTATION_0, txtAttribsC2);

                                    //For all colorants add Amount, CH
                                    txtAttribsC2.TBA.Text = (sPrintXML.GetInfo("CH_Amount") + "\n\n");
                                    for (int i = 0; i < arrColorants.Length; i++)
                                    {
                                        txtAttribsC1.TBA.Text += arrColorants[i].Pigment + "\n";
                                        // AmountString is written as given, with no above-zero
                                        // filter as in _FormulaC_.
                                        txtAttribsC2.TBA.Text += (arrColorants[i].AmountString) + "\n";
                                    }
                                    // The text was filled after AddObject, so the new objects are
                                    // found by name and updated.
                                    Printer.SetAttributes(Printer.FindObject("ColorantS"), txtAttribsC1);
                                    Printer.SetAttributes(Printer.FindObject("FormulaAmountS"), txtAttribsC2);


                                    //Clear the text of the old formula object
                                    ((Printer.TextAttributes)sOBAttribs).TBA.Text = "";
                                    Printer.SetAttributes(sOBInfo.ObjID, sOBAttribs);
									// start by deleting the old formula text.  We will then create it new, along with the
                                    // extra objects to take advantage of DCOS
                                    Printer.DeleteLabelObject(sOBInfo.ObjID);
                                    break;
                                }
                        }
                    }
                }

                // 
                // Time to accomplish the Z-ordering
                // 
                var objID = 0;
                OBArray = null;
                OBArray = Printer.EnumLabelObjects();
                // Without a Formula object in the template, the existing z-order is kept.
                if (iFormulaObjID > -1)
                {
                    //Put in front objects added by Color Designer, and objects in back first
                    for (int i = 0; i < OBArray.Length; i++)
                    {
                        
                        if (i == iFormulaObjID)
                        {
                            objID = Printer.FindObject(@"ColorantC");
                            // Only objects that exist are moved: _FormulaC_ creates the first five
                            // names and _FormulaS_ the last two.
                            if (objID > 0) Printer.BringObjectToFront(objID);

                            objID = Printer.FindObject(@"Major");
                            if (objID > 0) Printer.BringObjectToFront(objID);

                            objID = Printer.FindObject(@"Minor");
                            if (objID > 0) Printer.BringObjectToFront(objID);

                            objID = Printer.FindObject(@"SubMinor");
                            if (objID > 0) Printer.BringObjectToFront(objID);

                            objID = Printer.FindObject(@"SubSubMinor");
                            if (objID > 0) Printer.BringObjectToFront(objID);

                            objID = Printer.FindObject(@"ColorantS");
                            if (objID > 0) Printer.BringObjectToFront(objID);

                            objID = Printer.FindObject(@"FormulaAmountS");
                            if (objID > 0) Printer.BringObjectToFront(objID);
                        }
                        else if (
                            OBArray[i].ObjName.IndexOf(@"ColorantC") < 0 &&
                            OBArray[i].ObjName.IndexOf(@"Major") < 0 &&
                            OBArray[i].ObjName.IndexOf(@"Minor") < 0 &&
                            OBArray[i].ObjName.IndexOf(@"SubMinor") < 0 &&
                            OBArray[i].ObjName.IndexOf(@"SubSubMinor") < 0 &&
                            OBArray[i].ObjName.IndexOf(@"ColorantS") < 0 &&
                            OBArray[i].ObjName.IndexOf(@"FormulaAmountS") < 0 )
                        {
                            Printer.BringObjectToFront(OBArray[i].ObjID);
                        }
                    }
                }

                OBArray = null;
                // Enumerated again, after the reordering above, for the line and logo pass.
                OBArray = Printer.EnumLabelObjects();
                if (OBArray.Length <= 0)
                {
                    throw new Exception("No Objects found in Template File");
                }

                //Checking each Objects find the Files
                foreach (Printer.ObjectInfo sOBelem in OBArray)
                {
                    sOBAttribs = Printer.GetAttributes(sOBelem.ObjID);

                    // If Line found, graphics also is now used this way.
                    if (sOBelem.ObjName.IndexOf("Line") != -1)
                    {
                        Printer.BringObjectToFront(sOBelem.ObjID);
                    }

                    // A LOGO_ object gets the default image only when the template file is marked
                    // read-only and the image file exists.
                    if (sOBelem.ObjName.IndexOf("LOGO_") != -1)
                    {
                        var nFileInfo = File.GetAttributes(templatePath);
                        // Bitwise test for the ReadOnly flag among the file's attributes.
                        if ((nFileInfo & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            var sDefaultImage = "";
                            if (GetDefaultImage(ref sDefaultImage))
                            {
                                var oImg = new Bitmap(sDefaultImage);
                                // GetHbitmap creates a GDI bitmap handle from the loaded image,
                                // which is set as the graphic object's picture.
                                var hBMP = oImg.GetHbitmap();
                                int ObjId = sOBelem.ObjID;
                                Printer.GraphicAttributes graAtrib = (Printer.GraphicAttributes)Printer.GetAttributes(ObjId);

                                // Check the type of attribute which it returns.
                                // Assumption is it should be the same. Currently values are hard coded. Can take values from GetAttributes
                                graAtrib.GraphicSource = 1;
                                graAtrib.hPicture = hBMP;
                                graAtrib.Palette = IntPtr.Zero;
                                graAtrib.Border = 0;
                                graAtrib.BorderColor = 0;

                                // Set the Attributes for that Object
                                Printer.SetAttributes(ObjId, graAtrib);
                            }
                        }
                    }
                }

                // Create a new title
                if (customTitle.Length > 0)
                {
					sLabelSize = sPrintXML.GetInfo("LabelSize");
                    // Checking the label size
                    if (sLabelSize == "HK_Wide" || sLabelSize == "Wide" || sLabelSize == "HK_Rounded" || sLabelSize == "Rounded")
                    {
                        //If checking the label size easy, just add the custom title            
                        //New instance to text attributes
                        Printer.TextAttributes txtAttribs = new Printer.TextAttributes();
                        txtAttribs.TBA.Text = customTitle;
                        txtAttribs.TBA.Justify = Printer.TextBlockAttributes.JUSTIFY.RIGHT;
                        txtAttribs.TBA.VertJustify = Printer.TextBlockAttributes.VERTICAL_JUSTIFY.TOP;
                        txtAttribs.TBA.Font1 = "Verdana, 6, Bold";
                        txtAttribs.TBA.Font2 = "Verdana, 6, Bold";
                        txtAttribs.TBA.ShrinkToFit = false;
                        // If the template size matches none of the four strings, the title is
                        // placed with an all-zero rectangle.
                        Printer.RECT pos = new Printer.RECT(0, 0, 0, 0);

						// The compared strings are in TemplateSize's format: the paper x digits
						// directly followed by the y digits.
						if (strTemplateSize == "39603060")
						{
							pos = new Printer.RECT(0, 3900, 30, 200);
						}
						else if (strTemplateSize == "47503350")
						{
							pos = new Printer.RECT(0, 4700, 3000, 200);
						}
						else if (strTemplateSize == "30603960")
						{
							pos = new Printer.RECT(0, 3000, 3600, 200);
						}
						else if (strTemplateSize == "33504750")
						{
							pos = new Printer.RECT(0, 3300, 4200, 200);
						}
                        //
                        // 09-09-2016, CDPST-72: In label template English, Custom title is replaced on printed label.
                        //
                        // Bring the custom title to the front for better z-ordering
                        Printer.AddObject("CustomTitle", pos, Printer.ROTATION.ROTATION_0, txtAttribs);
                        Printer.SetAttributes(Printer.FindObject("CustomTitle"), txtAttribs);
                        Printer.BringObjectToFront(Printer.FindObject("CustomTitle"));
					}
                }

                // Event to print
                var printController = new StandardPrintController();
                var printDocument = new PrintDocument
                {
                    PrinterSettings =
                    {
                        PrinterName=sprinter
                    },
                    PrintController = printController
                };
                // PrintEvent draws the loaded label on each page; it is detached after printing.
                printDocument.PrintPage += PrintEvent;

                //Print,
                //Check if the output paper exists in the document paper sizes list
                Printer.LabelInfo sLInfo = new Printer.LabelInfo();
                Printer.GetLabelInfo(ref sLInfo);
                bool labelSupportedonPrinter = false;
                foreach (PaperSize ps in printDocument.PrinterSettings.PaperSizes)
                {
                    if (ps.PaperName.Equals(sLInfo.PaperName))
                    {
                        labelSupportedonPrinter = true;
                        break;
                    }
                }

                try
                {
                    // Quantity is parsed with en-US rules; text that cannot be parsed, such as
                    // "abc", falls back to 1, while "0" stays 0.
                    quantityToPrint = short.Parse(quantity, new CultureInfo("en-US"));
                }
                catch
                {
                    quantityToPrint = 1;
                }

                // The dummy pass ends here. It prints zero copies, or only sets orientation, and
                // then runs the whole build again from a fresh read of the template. The return
                // keeps this pass from printing real copies as well, and errors from the recursive
                // call are rewrapped by this method's catch.
                if (doDummyPrint)
                {
                    //
                    // 08-09-2016, CDPST-61: Splash – Print results are different as they are changed in Template Editor
                    //
                    // Make a dummy print job to force the font replacement code
                    // to kick in and do the auto shirk to fit -- to get around
                    // what is most likely a bug in Dymo SDK
                    if (labelSupportedonPrinter)
                    {
                        // We print to nowhere.  This takes advantage of the fact that the Dymo print engine is tied to
                        // the PrintDocument object (and friends), and the only way to access the new label name
                        // is to do the printing with the schem shown below
                        Printer.PrintLabel(sprinter, null, 0, Printer.BOOL.BOOL_FALSE);                       
                    }
                    else
                    {
                        // We want to set the orientation based off the definition file.
                        printDocument.DefaultPageSettings.Landscape = orienation == Orientation.OrientationLandscape ? true : false;
                    }

                    //recurse for the real print job
                    PrintTemplatePrivate(strXml, false);
                    return;
                }

                // Real pass: the printer supports the label's paper, so PrintLabel prints
                // quantityToPrint copies.
                if (labelSupportedonPrinter)
                {
                    Printer.PrintLabel(sprinter, null, quantityToPrint, Printer.BOOL.BOOL_FALSE);
                }
                else
                {
                    // A quantity of 0 or less prints nothing on this route.
                    if (quantityToPrint > 0)
                    {
                        printDocument.DefaultPageSettings.Landscape = orienation == Orientation.OrientationLandscape ? true : false;
                        // If the driver accepts that many copies, one job carries them all;
                        // otherwise one job is sent per copy.
                        if (printDocument.PrinterSettings.MaximumCopies >= quantityToPrint)
                        {
                            printDocument.PrinterSettings.Copies = quantityToPrint;
                            printDocument.Print();
                        }
                        else
                        {
                            for (short j = 0; j < quantityToPrint; j++)
                            {
                                printDocument.Print();
                            }
                        }
                    }
                }
                
                // Detaches the page handler from this PrintDocument once printing is done.
                printDocument.PrintPage -= PrintEvent;
            }
            catch (Exception ex)
            {
                // Every failure above, including those from the recursive pass, surfaces as one
                // exception with this fixed message, and the original exception is not attached.
                throw new Exception("InvalidLabelTemplateException");
            }
        }

        /// <summary>
        /// The public entry always starts with the dummy pass, so a template is always built twice
        /// and printed once.
        /// </summary>
        public void PrintTemplate(string strXml)
        {
            PrintTemplatePrivate(strXml, true);
        }

        /// <summary>
        /// Prints the label already loaded in Printer, without loading or filling any template; the
        /// caller must have loaded and edited it first. Orientation comes from the definition file,
        /// keyed by the loaded label's name.
        /// </summary>
        public void PrintCOM(string strPrinterName, short sQuantity, int iLandscape, string strPaperName)
        {
            var printController = new StandardPrintController();
            var printDocument = new PrintDocument
            {
                PrinterSettings =
                {
                    PrinterName = strPrinterName
                },
                PrintController = printController
            };
            printDocument.PrintPage += PrintEvent;

            //Check if the output paper exists in the document paper sizes list
            var sLInfo = new Printer.LabelInfo();
            Printer.GetLabelInfo(ref sLInfo);
            bool labelSupportedonPrinter = false;
            foreach (PaperSize ps in printDocument.PrinterSettings.PaperSizes)
            {
                if (ps.PaperName.Equals(sLInfo.PaperName))
                {
                    labelSupportedonPrinter = true;
                    break;
                }
            }

            // As in PrintTemplatePrivate, a zero-copy job goes out first and the requested copies
            // follow as a second job.
            if (labelSupportedonPrinter)
            {
                // We print to nowhere.  This takes advantage of the fact that the Dymo print engine is tied to
                // the PrintDocument object (and friends), and the only way to access the new label name
                // is to do the printing with the schem shown below
                Printer.PrintLabel(strPrinterName, null, 0, Printer.BOOL.BOOL_FALSE);
                Printer.PrintLabel(strPrinterName, null, sQuantity, Printer.BOOL.BOOL_FALSE);
            }
            else
            {
                var definitionFileReader = new DefinitionFileReader("Labels.def");
                Orientation orienation = Orientation.OrientationLandscape;

                // Lookup failure keeps landscape and writes a note to the console naming the
                // paper, not the label.
                try
                {
                    orienation = definitionFileReader.GetOrientation(sLInfo.LabelName);
                }
                catch (Exception ex)
                {
                    //  Set Orientation as landscape and continue
                    Console.WriteLine(string.Format("Orientation for label [{0}] could not be determined.  Defaulting to Landscape", sLInfo.PaperName)); 
                }

                printDocument.DefaultPageSettings.Landscape = orienation == Orientation.OrientationLandscape ? true : false;
                
                // One job with all copies if the driver allows that many, otherwise one job per
                // copy.
                if (printDocument.PrinterSettings.MaximumCopies >= sQuantity)
                {
                    printDocument.PrinterSettings.Copies = sQuantity;
                    printDocument.Print();
                }
                else
                {
                    for (short j = 0; j < sQuantity; j++)
                    {
                        printDocument.Print();
                    }
                }
            }
            // Detaches the page handler from this PrintDocument once printing is done.
            printDocument.PrintPage -= PrintEvent;
        }


        //--------------
        // PrintEvent
        private static void PrintEvent(object sender, PrintPageEventArgs ev)
        {
            // Printer draws the loaded label at the page origin through the raw device context.
            // The handle must be released before the page's Graphics can be used again, so GetHdc
            // and ReleaseHdc stay paired around the single OutputXY call.
            IntPtr hdcPrinter = ev.Graphics.GetHdc();
            Printer.OutputXY(0, 0, hdcPrinter);
            ev.Graphics.ReleaseHdc(hdcPrinter);
        }

        /// <summary>
        /// Always sets the output path to images\label.bmp under the common-data folder, and
        /// returns whether that file exists.
        /// </summary>
        private static bool GetDefaultImage(ref string sDefaultImage)
        {
            sDefaultImage = Path.Combine(COLORDESIGNER_COMMONAPP_DIR, @"images\label.bmp");

            //If can't find the designer image, false!
            if (File.Exists(sDefaultImage) == false) return false;
            // Else return true.
            return true;
        }
        /// <summary>
        /// Returns a subfolder name IF there is a language sub directory given 
        /// </summary>
        /// <returns></returns>
        private string GetLanguageSubDir(string strLanguageSubDir)
        {
            // Maps a language name, ignoring case, to a template subfolder ending in a backslash,
            // so callers can append a file name directly. JAPANESE and CHINESESIMP map to "en\",
            // and any other name yields "", which means the template root.
            string strSubDir = "";
            switch (strLanguageSubDir.ToUpper())
            {
                case "ENGLISH":
                    strSubDir += @"en\";
                    break;
                case "FRENCH":
                    strSubDir += @"fr\";
                    break;
                case "ITALIAN":
                    strSubDir += @"it\";
                    break;
                case "JAPANESE":
                    strSubDir += @"en\";
                    break;
                case "PORTUGUESE":
                    strSubDir += @"pt\";
                    break;
                case "SPANISH":
                    strSubDir += @"es\";
                    break;
                case "GERMAN":
                    strSubDir += @"de\";
                    break;
                case "CHINESESIMP":
                    strSubDir += @"en\";
                    break;
                case "DANISH":
                    strSubDir += @"da\";
                    break;
            }
            return strSubDir;
        }
    }
}
