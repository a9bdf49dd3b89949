/*
 * Holds one parsed CxF color object with its Lab value, reflectance spectra and recipes. Both
 * lists are created empty in the constructor, so they are never null and the Add methods can
 * append at once.
 */
using System.Collections.Generic;

namespace WombatLegacy.Cxf3
{
	public class Cxf3ColorItem
	{
		public string ColorName { get; private set; }
		public string ColorNumber { get; private set; }
		public string ColorCollection { get; private set; }
        public string ColorBarCode { get; set; }
	    public bool IsStandard { get; set; }
        public string ColorSpecification { get; set; }
        public string ObjectId { get; set; } 

		public List<Cxf3Recipe> Cxf3Recipes { get; private set; }
		public IList<Cxf3ReflectanceSpectrum> Cxf3Reflectances { get; private set; }
		
		public Cxf3ColorCIELab Cxf3ColorCIELab { get; private set; }

        /// <summary>
        /// The parser sets this while grouping trials under standards, so each item's recipes are
        /// merged into at most one standard.
        /// </summary>
        public bool AlreadyUsed { get; set; }
	
		public Cxf3ColorItem(string colorName, string colorNumber, string objectId, string colorCollection, Cxf3ColorCIELab cxf3ColorCIELab, string colorBarCode = "", bool isStandard = true)
		{
			ColorName = colorName;
			ColorNumber = colorNumber;
			ObjectId = objectId;
			ColorCollection = colorCollection;
			Cxf3ColorCIELab = cxf3ColorCIELab;
			ColorBarCode = colorBarCode;
		    IsStandard = isStandard;

		    Cxf3Recipes = new List<Cxf3Recipe>();
			Cxf3Reflectances = new List<Cxf3ReflectanceSpectrum>();
		}

		public void AddCxf3Recipe(Cxf3Recipe recipe)
		{
			Cxf3Recipes.Add(recipe);
		}

		/// <summary>
		/// A null list makes AddRange throw ArgumentNullException.
		/// </summary>
		public void AddCxf3Recipes(List<Cxf3Recipe> recipes)
		{
			Cxf3Recipes.AddRange(recipes);
		}

		public void AddCxf3ReflectanceSpectrum(Cxf3ReflectanceSpectrum refls)
		{
			Cxf3Reflectances.Add(refls);
		}
	}
}
