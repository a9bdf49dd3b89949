/*
 * Reads a CxF 3 XML document into a Cxf3PaintLine, into fandeck color items, or into a flat
 * colorant list. Every helper reads the _ns namespace, so one of the three public entry points
 * must set it before any helper runs. The paint-line path parses the color specifications, then
 * each object's Lab values, reflectance spectrum and recipes, converting weight recipes to volume,
 * and finally folds trial objects' recipes into their standards. Failures confined to one
 * specification, one recipe or one object's formulas are logged as warnings and skipped, with
 * recordsDiscarded counting skipped recipes and dropped objects; structural problems throw.
 */
using System;
using WombatLegacy.Crf;
using ClrColorSpace = ColorLibWrapper.ColorSpace;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using SoldaTix.Utility;

namespace WombatLegacy.Cxf3
{
	public class Cxf3Parser
	{
		/// <summary>
		/// Only ParseCxf3PaintLine assigns this; the other entry points use whatever was set
		/// before.
		/// </summary>
		private IConversionLogger _conversionLogger;
		/// <summary>
		/// Prefix for every element lookup; without it Element returns null for every CxF 3
		/// element.
		/// </summary>
		private XNamespace _ns;

		/// <summary>
		/// recordsDiscarded is incremented and never reset, so the caller's starting value is kept
		/// and counts can accumulate across files.
		/// </summary>
		public Cxf3PaintLine ParseCxf3PaintLine(string cxfFileName, IConversionLogger conversionLogger, ref int recordsDiscarded)
		{
			_conversionLogger = conversionLogger;
		
			// A missing path fails with Cxf3ParseException before the document is read.
			if (!File.Exists(cxfFileName)) {
				throw new Cxf3ParseException();
			}

			var paintLine = new Cxf3PaintLine();
			var dicer = new CxfSlicerDicer(cxfFileName);
			var xDocument = dicer.XDoc;
			_ns = XNamespace.Get("http://colorexchangeformat.com/CxF3-core");

			// A missing CxF, Resources or ObjectCollection element makes this chain throw
			// NullReferenceException.
			var objectCollection = xDocument.Element(_ns + "CxF")
				.Element(_ns + "Resources")
				.Element(_ns + "ObjectCollection");

			var colorSpecifications = xDocument.Element(_ns + "CxF")
				.Element(_ns + "Resources")
				.Element(_ns + "ColorSpecificationCollection");

			// Specifications are parsed before objects, so an empty specification collection
			// aborts the import before any object work.
			var cxf3ColorSpecifications = ParseColorSpecification(colorSpecifications);

			// Get Cxf3ColorItems
			var cxf3ColorItems = ParseColorObjectCollection(objectCollection, ref recordsDiscarded);
			foreach (var colorItem in cxf3ColorItems)
			{
				paintLine.AddCxf3ColorItem(colorItem);
			}

			// The ids come from a dictionary, so the paint line's duplicate check can't fire here.
			foreach (var cs in cxf3ColorSpecifications)
				paintLine.AddCxf3ColorSpecifications(cs.Key, cs.Value);

			// A null part makes GetIFSContents throw Cxf3ParseException after the items and
			// specifications are already in paintLine.
			paintLine.AddIFSFiles(GetIFSContents(dicer.IFSParts));
			return paintLine;
		}

		/// <summary>
		/// Builds one Cxf3ColorSpecification per child, keyed by its Id attribute. Any failure in
		/// one child is logged with that Id, and the child is skipped, so the result can hold fewer
		/// entries than the XML. Such failures include a missing element, an unmatched illuminant,
		/// observer or geometry, or a repeated Id rejected by Dictionary.Add.
		/// </summary>
		private IDictionary<string, Cxf3ColorSpecification> ParseColorSpecification(XElement xColorSpecs)
		{
			// An empty collection is fatal. A collection whose children all fail instead returns
			// an empty dictionary.
			if (xColorSpecs.Elements().Any() == false)
			{
				throw new InvalidOperationException(Properties.Strings.CxFFileDoesNotContainColorSpecification);
			}

			var cs = new Dictionary<string, Cxf3ColorSpecification>();
			foreach (var xColorSpec in xColorSpecs.Elements())
			{
				// Set before the try so the warning can name the Id; it stays empty if the Id
				// attribute itself is missing.
				string id = "";
				try
				{
					id = xColorSpec.Attribute("Id").Value;
					var geometry = ConvertToEGeometry(xColorSpec);
					var illumObs = ParseEIllumObs(xColorSpec);
					short startWL = xColorSpec.Element(_ns + "MeasurementSpec").Element(_ns + "WavelengthRange").Attribute("StartWL").Value.ToShort();
					short increment = xColorSpec.Element(_ns + "MeasurementSpec").Element(_ns + "WavelengthRange").Attribute("Increment").Value.ToShort();
					string model = xColorSpec.Element(_ns + "MeasurementSpec").Element(_ns + "Device").Element(_ns + "Model").Value;
					var xSerNum = xColorSpec.Element(_ns + "MeasurementSpec").Element(_ns + "Device").Element(_ns + "SerialNumber");
					// The serial number starts empty and is filled only when a SerialNumber
					// element exists, while Model is required.
					var clrColorSpecification = new Cxf3ColorSpecification(geometry, illumObs, startWL, increment, model, String.Empty);
					if (xSerNum != null)
						clrColorSpecification.SerialNumber = xSerNum.Value;
					cs.Add(id, clrColorSpecification);
				}
				catch (Exception ex)
				{
					_conversionLogger.LogWarning(String.Format("Unable to interpret color specification for Id {0}: {1}", id, ex.Message));
				}
			}
			return cs;
		}

        /// <summary>
        /// Copies each IFS part under its own name with blank lines removed. A null dictionary or
        /// null part text raises NullReferenceException, which is logged as an error and rethrown
        /// as Cxf3ParseException, so no partial result is returned.
        /// </summary>
        public Dictionary<string, string> GetIFSContents(Dictionary<string, string> ifsParts) {
		    var contents = new Dictionary<string, string>();
            try
            {
                foreach (var p in ifsParts)
                {
                    string ifsName = p.Key;
                    string ifsText = p.Value;
                    string trimmedText = RemoveBlankLines(ifsText);
                    contents.Add(ifsName, trimmedText);
                }
            }
            catch (NullReferenceException)
            {
                _conversionLogger.LogError(Properties.Strings.NoIFSData);
                throw new Cxf3ParseException(Properties.Strings.NoIFSData);
            }
		    return contents;
        }

		/// <summary>
		/// Drops lines that are empty before trimming; every kept line is trimmed and ends with
		/// Environment.NewLine, the last one included. Example: a, an empty line, then two spaces
		/// and b gives a and b, each followed by a newline. A line of only spaces survives as an
		/// empty line because emptiness is tested before trimming.
		/// </summary>
		private static string RemoveBlankLines(string input)
		{
			var contents = input.Split(new string[]{ Environment.NewLine, "\r\n", "\n\r" }, StringSplitOptions.RemoveEmptyEntries);
			var trimmedContents = new System.Text.StringBuilder();
			foreach (var line in contents) {
				trimmedContents.Append(line.Trim());
				trimmedContents.Append(Environment.NewLine);
			}
			return trimmedContents.ToString();
		}

		/// <summary>
		/// Maps the TristimulusSpec Illuminant and Observer strings to an EIllumObs by exact,
		/// case-sensitive match, with the observer being 2_Degree or 10_Degree. Example: D65 with
		/// 10_Degree gives D65_10. Any other pair throws, and ParseColorSpecification catches that
		/// so this specification is skipped.
		/// </summary>
		private ClrColorSpace.EIllumObs ParseEIllumObs(XElement colorSpecification)
		{
			string tristimulusIlluminant = colorSpecification.Element(_ns + "TristimulusSpec").Element(_ns + "Illuminant").Value;
			string observer = colorSpecification.Element(_ns + "TristimulusSpec").Element(_ns + "Observer").Value;

			if (tristimulusIlluminant == IlluminantEnum.A.ToString() && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.A_2;
			}
			if (tristimulusIlluminant == "A" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.A_10;
			}
			if (tristimulusIlluminant == "C" && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.C_2;
			}
			if (tristimulusIlluminant == "C" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.C_10;
			}
			if (tristimulusIlluminant == "D50" && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.D50_2;
			}
			if (tristimulusIlluminant == "D50" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.D50_10;
			}
			if (tristimulusIlluminant == "D65" && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.D65_2;
			}
			if (tristimulusIlluminant == "D65" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.D65_10;
			}
			if (tristimulusIlluminant == "F2" && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.F2_2;
			}
			if (tristimulusIlluminant == "F2" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.F2_10;
			}
			if (tristimulusIlluminant == "F7" && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.F7_2;
			}
			if (tristimulusIlluminant == "F7" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.F7_10;
			}
			if (tristimulusIlluminant == "F11" && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.F11_2;
			}
			if (tristimulusIlluminant == "F11" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.F11_10;
			}
			if (tristimulusIlluminant == "F12" && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.F12_2;
			}
			if (tristimulusIlluminant == "F12" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.F12_10;
			}
			if (tristimulusIlluminant == "D75" && observer == "2_Degree")
			{
				return ClrColorSpace.EIllumObs.D75_2;
			}
			if (tristimulusIlluminant == "D75" && observer == "10_Degree")
			{
				return ClrColorSpace.EIllumObs.D75_10;
			}
			throw new InvalidOperationException("Invalid illuminant or observer: " + tristimulusIlluminant + ", " + observer);
		}

		private ClrColorSpace.EGeometry ConvertToEGeometry(XElement xColorSpec)
		{
			// Only the first descendant of GeometryChoice decides the geometry; First throws if
			// GeometryChoice has no child.
			XElement xGeometryChoice = xColorSpec.Element(_ns + "MeasurementSpec").Element(_ns + "GeometryChoice");
			XElement xGeometryChoiceChosen = xGeometryChoice.Descendants().First();

			if (xGeometryChoiceChosen.Name.LocalName == GeometryChoiceType.SphereGeometry.ToString())
			{
				if (xGeometryChoiceChosen.Value == GeometryChoice.Specular_Included.ToString())
				{
					return ClrColorSpace.EGeometry.d8;
				}
				if (xGeometryChoice.Value == GeometryChoice.Specular_Excluded.ToString())
				{
					return ClrColorSpace.EGeometry.d8_spin;
				}
			}
			// For SingleAngle, 45/0 and 0/45 both map to _45x. The doubles are compared exactly,
			// and they match because 45 and 0 parse to exact values.
			if (xGeometryChoiceChosen.Name.LocalName == GeometryChoiceType.SingleAngle.ToString())
			{
				double illuminationAngle = (xGeometryChoiceChosen.Element(_ns + "IlluminationAngle").Value).ToDouble();
				double measurementAngle = (xGeometryChoiceChosen.Element(_ns + "MeasurementAngle").Value).ToDouble();
				if (illuminationAngle == 45.0 && measurementAngle == 0.0)
				{
					return ClrColorSpace.EGeometry._45x;
				}
				if (illuminationAngle == 0.0 && measurementAngle == 45.0)
				{
					return ClrColorSpace.EGeometry._45x;
				}
			}
			// Any geometry not matched above throws, which skips the specification in
			// ParseColorSpecification.
			throw new InvalidOperationException(String.Format("Unrecognized geometry choice. Type: {0} Choice: {1}", xGeometryChoiceChosen.Name.LocalName, xGeometryChoice.Value));
		}

		/// <summary>
		/// Turns each object into a Cxf3ColorItem, keeps trial objects in the list alongside
		/// standards, and then merges trial recipes into their standards. A recipe-parsing failure
		/// drops only that object; missing attributes, tags, Lab or spectrum data throw out of the
		/// whole parse.
		/// </summary>
		private IEnumerable<Cxf3ColorItem> ParseColorObjectCollection(XElement objectCollection, ref int recordsDiscarded)
	    {
		    var colorItems = new List<Cxf3ColorItem>();
	        foreach (var xObject in objectCollection.Elements())
	        {
	            var objectName = xObject.Attribute("Name").Value;
	            var objectType = xObject.Attribute("ObjectType").Value;
	            var objectId = xObject.Attribute("Id").Value;

	            // Exact, case-sensitive match; every other ObjectType is treated as a trial.
	            var isStandard = objectType.Equals("Standard");

                var tagCollections = xObject.Element(_ns+"TagCollection").Descendants();
                string colorNumber = GetValueFromTagCollectionTag(tagCollections, "COLOR NUMBER");
	            string colorCollection = GetValueFromTagCollectionTag(tagCollections, "COLOR COLLECTION");
	            string colorBarCode = GetValueFromTagCollectionTag(tagCollections, "COLOR BAR CODE");
	            
	            // An absent or empty COLOR NUMBER falls back to the first 20 characters of the
	            // name, so Very Long Color Name Here becomes Very Long Color Name.
	            if (String.IsNullOrEmpty(colorNumber))
	                colorNumber = objectName.Substring(0, Math.Min(objectName.Length, 20));
	            
	            // A standard must carry COLOR COLLECTION; without it the whole parse fails, not
	            // just this object.
	            if (isStandard && colorCollection == null)
                    throw new InvalidOperationException(String.Format(Properties.Strings.COLORCOLLECTIONTagMissingFromCXF, objectName));

	            // For a trial, colorCollection is replaced by the StandardRef of its DeltaCIELab,
	            // so it holds the ObjectId of its standard, and GetAllColorItemsForColorName
	            // matches on that.
	            if(isStandard == false)
	            {
	                var wrappedColorValues = xObject.Element(_ns + "ColorDifferenceValues");
	                var deltaCieLab = wrappedColorValues.Element(_ns + "DeltaCIELab");
	                colorCollection = deltaCieLab.Attribute("StandardRef").Value;
	            }
	            
                var colorCIELab = ParseCxf3ColorCIELab(xObject);
                var reflectanceSpectrum = ParseCxf3Reflectances(xObject);

			    // Any exception from recipe parsing, such as a missing DeviceColorValues element
			    // or a colorant without PartNumber, drops the whole object and counts one discard.
			    List<Cxf3Recipe> recipes;
			    try
			    {
				    recipes = ParseCxf3Recipe(xObject, ref recordsDiscarded);
			    }
			    catch (Exception ex)
			    {
				    _conversionLogger.LogWarning(String.Format("Discarded invalid formula for color {0}: {1}", objectName, ex.Message));
				    ++recordsDiscarded;
				    continue;
			    }

                // The bar code is passed empty and overwritten only when the tag exists, so an
                // item without the tag has an empty string, not null.
                var cxf3ColorItem = new Cxf3ColorItem(objectName, colorNumber, objectId, colorCollection, colorCIELab, String.Empty, isStandard);
                if(colorBarCode != null)
                    cxf3ColorItem.ColorBarCode = colorBarCode;
			    cxf3ColorItem.AddCxf3ReflectanceSpectrum(reflectanceSpectrum);
                if (recipes.Any())
                    cxf3ColorItem.AddCxf3Recipes(recipes);

                colorItems.Add(cxf3ColorItem);
		    }
		    // Runs only after all objects are read, since a trial may come before or after its
		    // standard.
		    AddTrialRecipes(colorItems);
		    return colorItems;
	    }

	    /// <summary>
	    /// Appends to each standard the recipes of its matching items. Matches are marked
	    /// AlreadyUsed, so each item's recipes go to at most one standard: the first in list order
	    /// that matches it. Example: a standard S1 named Red and a trial whose StandardRef is S1
	    /// leave S1 with its own recipes followed by the trial's, and the trial keeps its recipes
	    /// too.
	    /// </summary>
	    private void AddTrialRecipes(IList<Cxf3ColorItem> colorItems)
	    {
	        foreach (var colorItem in colorItems)
	        {
	            if (colorItem.IsStandard)
	            {
	                var trialColorItems = GetAllColorItemsForColorName(colorItems, colorItem);
	                foreach (var trialColorItem in trialColorItems)
	                {
	                    colorItem.Cxf3Recipes.AddRange(trialColorItem.Cxf3Recipes);
	                }
	            }
	        }
	    }

	    /// <summary>
	    /// Matches every unused item other than colorItem itself that either has the same
	    /// ColorName, standards included, or is a trial whose ColorCollection equals colorItem's
	    /// ObjectId. Each match is marked AlreadyUsed as a side effect, which hides it from later
	    /// standards.
	    /// </summary>
	    private IEnumerable<Cxf3ColorItem> GetAllColorItemsForColorName(IEnumerable<Cxf3ColorItem> colorItems, Cxf3ColorItem colorItem)
	    {
	        var itemsWithSameColor = new List<Cxf3ColorItem>();
	        foreach (var item in colorItems)
	        {
                // ReSharper disable PossibleNullReferenceException
	            if (item.AlreadyUsed == false && colorItem.ObjectId != item.ObjectId)
	            {
	                if (colorItem.ColorName == item.ColorName || 
                        (item.IsStandard == false && colorItem.ObjectId == item.ColorCollection))
	                {
	                    itemsWithSameColor.Add(item);
	                    item.AlreadyUsed = true;
	                }
                }
                // ReSharper restore PossibleNullReferenceException
	        }
	        return itemsWithSameColor;
	    }

	    /// <summary>
	    /// Returns the Value of the first descendant whose Name equals name, or null when none
	    /// does; callers test for null to tell a missing tag from an empty one. Every descendant
	    /// must have a Name attribute, and a matched tag needs Value, or this throws
	    /// NullReferenceException.
	    /// </summary>
	    private static string GetValueFromTagCollectionTag(IEnumerable<XElement> tagCollection, string name)
	    {
		    var tag = tagCollection.FirstOrDefault(t => t.Attribute("Name").Value == name);
		    if(tag != null)
			    return tag.Attribute("Value").Value;
		    return null;
	    }

        /// <summary>
        /// Values are split on single spaces and multiplied by 100, so 0.0512 and 0.5 become about
        /// 5.12 and 50. Only the start wavelength is stored with the spectrum; the increment is
        /// held in the color specification.
        /// </summary>
        private Cxf3ReflectanceSpectrum ParseCxf3Reflectances(XElement colorObject)
        {
			var reflSpectrum = colorObject.Element(_ns+"ColorValues").
                Element(_ns + "ReflectanceSpectrum");
        	short startWL = reflSpectrum.Attribute("StartWL").Value.ToShort();
			string colorSpecification = reflSpectrum.Attribute("ColorSpecification").Value;
        	var reflectances = reflSpectrum.Value.Split(new[]{' '});
			//Convert to double[] and scale from 0.0-1.0 to 0.00-100.00
        	var scaledReflectances = (from refl in reflectances select refl.ToDouble() * 100).ToArray();
			return new Cxf3ReflectanceSpectrum(startWL, scaledReflectances, colorSpecification);
        }

        /// <summary>
        /// Takes the first L, A and B children; a missing ColorCIELab element, component or
        /// ColorSpecification attribute throws out of the whole parse.
        /// </summary>
        private Cxf3ColorCIELab ParseCxf3ColorCIELab(XElement colorObject)
		{
		    var cieLab = colorObject.Element(_ns + "ColorValues").
                Element(_ns + "ColorCIELab");

		    double correctedLValue = (cieLab.Elements(_ns + "L")).First().Value.ToDouble();
		    double correctedAValue = (cieLab.Elements(_ns + "A")).First().Value.ToDouble();
		    double correctedBValue = (cieLab.Elements(_ns + "B")).First().Value.ToDouble();

			string colorSpecification = cieLab.Attribute("ColorSpecification").Value;
			return new Cxf3ColorCIELab(correctedLValue, correctedAValue, correctedBValue, colorSpecification);
		}

		/// <summary>
		/// Parses each ColorRecipe under DeviceColorValues. Only MissingCxF_DensityException skips
		/// a single recipe, logging it and adding one to recordsDiscarded. Any other exception
		/// leaves this method, and the caller drops the whole object. An object with no ColorRecipe
		/// elements gets an empty list.
		/// </summary>
		private List<Cxf3Recipe> ParseCxf3Recipe(XElement colorObject, ref int recordsDiscarded)
		{
			var recipes = new List<Cxf3Recipe>();
					
			var colorRecipes = colorObject.Element(_ns + "DeviceColorValues").Elements(_ns + "ColorRecipe");
			foreach (var colorRecipe in colorRecipes)
			{
				try
				{
					ParseRecipeFields(recipes, colorRecipe);
				}
				catch (MissingCxF_DensityException ex)
				{
					// There isn't enough information to use this recipe, so just skip it.
					string colorName;
					try {
						// The name lookup is guarded so that a missing Name attribute can't
						// replace the density error with a new exception.
						colorName = colorObject.Attribute("Name").Value;
					} catch {
						colorName = "Unknown";
					}
					_conversionLogger.LogWarning(String.Format("Skipped recipe for Color[{0}]:  {1}", colorName, ex.Message));
					++recordsDiscarded;
				}
			}
			return recipes;
		}

		/// <summary>
		/// Builds one recipe and appends it to recipes only after every step succeeds, so a failing
		/// recipe leaves the list unchanged. The Name, Units and ColorSpecification attributes are
		/// required; the product name, approval and comments default to empty strings.
		/// </summary>
		private void ParseRecipeFields(List<Cxf3Recipe> recipes, XElement xRecipe)
		{
			string recipeName = xRecipe.Attribute("Name").Value;
			string units = xRecipe.Attribute("Units").Value;
			string colorSpecification = xRecipe.Attribute("ColorSpecification").Value;

            var xTags = xRecipe.Elements(_ns + "Tag").ToList();

			string productCode = GetTagWithName(xTags, "Product_Name");
			string approved = GetTagWithName(xTags, "Approved");
			string description = "";
			if (xRecipe.Attribute("Comments") != null)
				description = xRecipe.Attribute("Comments").Value;

			var recipe = new Cxf3Recipe(recipeName, units, colorSpecification, description, productCode, approved);
			// requireRGB is true here, so a colorant without PartNumber throws
			// ApplicationException and the whole object is dropped in ParseColorObjectCollection.
			var colorants = ParseCxf3Colorants(xRecipe, true);

			// Convert Percent Weight to Percent Volume
			if (units == "Percent Weight")
				colorants = ConvertPercentWeightToPercentVolume(colorants);
				
			recipe.AddColorants(colorants);
			recipes.Add(recipe);
		}

		/// <summary>
		/// Returns the Value of the first Tag with the given Name that also has a Value attribute,
		/// skipping matching tags without one. The fallback is an empty string, not null as in
		/// GetValueFromTagCollectionTag.
		/// </summary>
		private string GetTagWithName(IEnumerable<XElement> tags, string name)
		{
			foreach (var tag in tags)
			{
				var nameAttribute = tag.Attribute("Name");
				if (nameAttribute != null && nameAttribute.Value.Equals(name))
				{
					var valueAttribute = tag.Attribute("Value");
					if (valueAttribute != null)
					{
						return valueAttribute.Value;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Divides each weight share by its density to get a volume share, then normalises the
		/// shares so they total 100. Example: weights 60 and 40 with densities 2 and 1 give 30 and
		/// 40, total 70, so about 42.86 and 57.14 percent. Returns new colorants with Name, Id, RGB
		/// and Density kept, and the input list is left unchanged.
		/// </summary>
		private static List<Cxf3Colorant> ConvertPercentWeightToPercentVolume(List<Cxf3Colorant> colorants)
		{
			var cxf3Colorants = new List<Cxf3Colorant>();
			// At this point PercentVolume still holds the weight percentage read from the file.
			double density_total = colorants.Sum(color => color.PercentVolume / color.Density);
			
			// The first zero-density colorant in list order throws, and ParseCxf3Recipe catches
			// that to skip only this recipe.
			foreach (Cxf3Colorant colorant in colorants) {
				// Density of 0 should never happen so throw an exception.
				if(colorant.Density == 0.0)
					throw new MissingCxF_DensityException("Colorant: " + colorant.Name + " has an invalid or missing density.");

				double volumeValue = colorant.PercentVolume / colorant.Density / density_total * 100.0;

				var newColorant = new Cxf3Colorant(colorant.Name, volumeValue, colorant.Id, colorant.RGB) { Density = colorant.Density };
				cxf3Colorants.Add(newColorant);
			}
			return cxf3Colorants;
		}


		/// <summary>
		/// Collects the colorants of every ColorRecipe anywhere in the file without requiring
		/// PartNumber. Repeats are removed with Distinct, which relies on Cxf3Colorant's own Equals
		/// and GetHashCode. Weight recipes aren't converted here, so values are as written in the
		/// file.
		/// </summary>
		public List<Cxf3Colorant> GetCxf3colorants(string cxf3Filename)
		{
			if (!File.Exists(cxf3Filename))
			{
				throw new Cxf3ParseException("CxF file not found");
			}

			var dicer = new CxfSlicerDicer(cxf3Filename);
			var xDocument = dicer.XDoc;
			_ns = XNamespace.Get("http://colorexchangeformat.com/CxF3-core");

			var cxf3Colorants =
				(from recipe in xDocument.Descendants(_ns + "ColorRecipe")
					from colorant in ParseCxf3Colorants(recipe, false)
					select colorant).Distinct().ToList();
			return cxf3Colorants;
		}


		/// <summary>
		/// Reads each Colorant's Name, Value and ID. The ID is upper-cased with the current
		/// culture, so ids differing only in case become equal. PartNumber fills RGB and is
		/// mandatory only when requireRGB is true.
		/// </summary>
		private List<Cxf3Colorant> ParseCxf3Colorants(XElement recipe, bool requireRGB)
		{
			var colorants = new List<Cxf3Colorant>();
			var xColorants = recipe.Elements(_ns + "Colorant");
			foreach (var xColorant in xColorants)
			{
				var name = xColorant.Attribute("Name").Value;
				var volumeValue = (xColorant.Element(_ns + "Value").Value).ToDouble();
				string id = xColorant.Attribute("ID").Value.ToUpper();
				var colorant = new Cxf3Colorant(name, volumeValue, id, "");
				
				var xRGBValuePart = xColorant.Element(_ns + "PartNumber");
				if(xRGBValuePart != null)
				{
					colorant.RGB = xRGBValuePart.Value;
				} else if(requireRGB)
				{
					string message = String.Format("RGB values missing from colorant {0}", name);
					throw new ApplicationException(message);
				}
				
				var xDensity = xColorant.Element(_ns + "Density");
				if(xDensity != null && !xDensity.IsEmpty)
				{
					colorant.Density = (xDensity.Value).ToDouble();
				}

				colorants.Add(colorant);
			}
			return colorants;
		}

		/// <summary>
		/// Reads fandeck colors without recipes or IFS data: items come out through colorList, and
		/// the parsed specifications are returned. It checks the root namespace first, and items
		/// are parsed before specifications, so a malformed object throws before an empty
		/// specification collection is reported.
		/// </summary>
		public IDictionary<string, Cxf3ColorSpecification> GetFandeckColorsForSource(string cxf3FileName, out List<Cxf3ColorItem> colorList)
		{
			if (!File.Exists(cxf3FileName))
			{
				throw new Cxf3ParseException("CxF file not found.");
			}

			var dicer = new CxfSlicerDicer(cxf3FileName);
			var xDocument = dicer.XDoc;
			_ns = XNamespace.Get("http://colorexchangeformat.com/CxF3-core");

			CheckCxFVersion(xDocument, _ns);

			var objectCollection = xDocument.Element(_ns + "CxF")
			                                .Element(_ns + "Resources")
			                                .Element(_ns + "ObjectCollection");

			var colorSpecifications = xDocument.Element(_ns + "CxF")
			                                   .Element(_ns + "Resources")
			                                   .Element(_ns + "ColorSpecificationCollection");

			colorList = ParseColorObjectCollectionForFandeck(objectCollection).ToList();

			return ParseColorSpecification(colorSpecifications);
		}

		/// <summary>
		/// Accepts only a root in the given namespace; a CxF 2 root gets its own message, and any
		/// other namespace gets a generic one.
		/// </summary>
		private static void CheckCxFVersion(XDocument xDoc, XNamespace ns)
		{
			if (xDoc.Root.Name.Namespace != ns)
			{
				if (xDoc.Root.Name.NamespaceName == "http://colorexchangeformat.com/v2")
				{
					throw new Cxf3ParseException("CxF 2.0 files are not supported. Please provide a CxF 3.0 file.");
				}
				throw new Cxf3ParseException("Invalid CxF file namespace: " + xDoc.Root.Name.Namespace);
			}
		}

		/// <summary>
		/// Builds every item as a standard, since isStandard keeps its default and ObjectType is
		/// ignored. A missing COLOR NUMBER falls back to the full, untruncated name, and only when
		/// the tag is absent, so an empty tag value is kept. COLOR COLLECTION isn't required, so
		/// ColorCollection can be null, and any malformed object throws out of the whole read.
		/// </summary>
		private IEnumerable<Cxf3ColorItem> ParseColorObjectCollectionForFandeck(XElement objectCollection)
		{
			var colorItems = new List<Cxf3ColorItem>();
			foreach (var xObject in objectCollection.Elements())
			{
				var objectName = xObject.Attribute("Name").Value;
				var objectId = xObject.Attribute("Id").Value;

                var tagCollections = xObject.Element(_ns + "TagCollection").Descendants();
				string colorNumber = GetValueFromTagCollectionTag(tagCollections, "COLOR NUMBER");
				string colorCollection = GetValueFromTagCollectionTag(tagCollections, "COLOR COLLECTION");
                string colorBarCode = GetValueFromTagCollectionTag(tagCollections, "COLOR BAR CODE");

				if (colorNumber == null)
					colorNumber = objectName;

				var colorCIELab = ParseCxf3ColorCIELab(xObject);
				var reflectanceSpectrum = ParseCxf3Reflectances(xObject);

				// Get the color specification for the reflectance spectrum.
				string colorSpec = xObject.Element(_ns + "ColorValues").
					Element(_ns + "ReflectanceSpectrum").
					Attribute("ColorSpecification").Value;

				// ColorSpecification is the id the spectrum carries and a key into the returned
				// dictionary, though that key is missing if its specification was skipped.
				var cxf3ColorItem = new Cxf3ColorItem(objectName, colorNumber, objectId, colorCollection, colorCIELab, String.Empty) 
				                    { ColorBarCode = colorBarCode, ColorSpecification = colorSpec };
				cxf3ColorItem.AddCxf3ReflectanceSpectrum(reflectanceSpectrum);
				colorItems.Add(cxf3ColorItem);
			}
			return colorItems;
		}

	}

	/// <summary>
	/// Raised by the weight-to-volume conversion when a colorant's density is zero; ParseCxf3Recipe
	/// catches it to skip one recipe rather than the whole object.
	/// </summary>
	internal class MissingCxF_DensityException : Exception
	{
		public MissingCxF_DensityException(string message) : base(message)
		{
		}
	}
}
