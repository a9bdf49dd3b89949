/*
 * Bundles a name, number, color, two database handles, product lines, a can size and a list of
 * bases, and defines value equality over them. The two constructors differ only in whether a
 * palette search delta E is stored and marked visible. Equals and GetHashCode use the same fields.
 * Both leave out ColorCollectionDatabaseType, ColorCollectionName and the two palette search
 * properties. The static EqualsIgnoreDisplayedProductLine compares designators without
 * DisplayedProductLine but with ColorCollectionDatabaseType. In every comparison, bases are
 * matched by position and by reference.
 */
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Paint;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PriviDor.Dao {
	public class FormulaDesignator {
		public string Name { get; private set; }
		public string Number { get; private set; }
		/// <summary>
		/// Publicly settable, and part of Equals and GetHashCode, so changing it changes how the
		/// instance compares and hashes.
		/// </summary>
		public Color Color { get; set; }
		public IDatabase ColorCollection { get; private set; }
		public EDatabaseType ColorCollectionDatabaseType { get; private set; }
		public IDatabase PaintLine { get; private set; }
		public string ProductLine { get; private set; }
		public string DisplayedProductLine { get; private set; }
		public ICanSize CanSize { get; private set; }
		/// <summary>
		/// Stays 0 when the constructor without a delta E is used; IsPaletteSearchDeltaEVisible
		/// tells the two cases apart.
		/// </summary>
		public double PaletteSearchDeltaE { get; private set; }
		public bool IsPaletteSearchDeltaEVisible { get; private set; }
		public IList<IBase> AvailableBases { get; private set; }
		/// <summary>
		/// Publicly settable but ignored by every equality check and by the hash.
		/// </summary>
		public string ColorCollectionName { get; set; }

		/// <summary>
		/// Leaves PaletteSearchDeltaE at its default 0 and marks it not visible; no argument is
		/// checked for null.
		/// </summary>
		public FormulaDesignator(String name, String number, Color color, IDatabase colorCollection,
			String productLine, ICanSize canSize, EDatabaseType colorCollectionDatabaseType, IDatabase paintLine,
			String displayedProductLine, IList<IBase> availableBases, string colorCollectionName) {

			Name = name;
			Number = number;
			Color = color;
			ColorCollection = colorCollection;
			ProductLine = productLine;
			CanSize = canSize;
			ColorCollectionDatabaseType = colorCollectionDatabaseType;
			PaintLine = paintLine;
			IsPaletteSearchDeltaEVisible = false;
			DisplayedProductLine = displayedProductLine;
			AvailableBases = availableBases;
			ColorCollectionName = colorCollectionName;
		}

		/// <summary>
		/// Same as the other constructor but stores the delta E and marks it visible.
		/// </summary>
		public FormulaDesignator(String name, String number, Color color, IDatabase colorCollection,
			String productLine, ICanSize canSize, EDatabaseType colorCollectionDatabaseType, IDatabase paintLine,
			double paletteSearchDeltaE, String displayedProductLine, IList<IBase> availableBases, string colorCollectionName) {
			Name = name;
			Number = number;
			Color = color;
			ColorCollection = colorCollection;
			ProductLine = productLine;
			CanSize = canSize;
			ColorCollectionDatabaseType = colorCollectionDatabaseType;
			PaintLine = paintLine;
			PaletteSearchDeltaE = paletteSearchDeltaE;
			IsPaletteSearchDeltaEVisible = true;
			DisplayedProductLine = displayedProductLine;
			AvailableBases = availableBases;
			ColorCollectionName = colorCollectionName;
		}

		/// <summary>
		/// ColorCollection and CanSize appear through their own ToString; color, paint line and
		/// bases are not printed.
		/// </summary>
		public override String ToString() {
			return String.Format("Name: {0}, Number: {1}, Color Collection: {2}, Product Line: {3}, CanSize: {4}",
				Name, Number, ColorCollection, ProductLine, CanSize);
		}

		public bool Equals(FormulaDesignator other) {
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return Equals(other.Name, Name)
				&& Equals(other.Number, Number)
				&& Equals(other.Color, Color)
				&& Equals(other.ColorCollection, ColorCollection)
				&& Equals(other.ProductLine, ProductLine)
				&& Equals(other.DisplayedProductLine, DisplayedProductLine)
				&& Equals(other.CanSize, CanSize)
				&& Equals(other.PaintLine, PaintLine)
				&& ListEquals(other.AvailableBases, AvailableBases);
		}

		/// <summary>
		/// Both arguments must be non-null, since their properties are read without a check.
		/// </summary>
		public static bool EqualsIgnoreDisplayedProductLine(FormulaDesignator designator1, FormulaDesignator designator2) {
			return Equals(designator1.Name, designator2.Name)
				&& Equals(designator1.Number, designator2.Number)
				&& Equals(designator1.Color, designator2.Color)
				&& Equals(designator1.ColorCollectionDatabaseType, designator2.ColorCollectionDatabaseType)
				&& Equals(designator1.ColorCollection, designator2.ColorCollection)
				&& Equals(designator1.ProductLine, designator2.ProductLine)
				&& Equals(designator1.CanSize, designator2.CanSize)
				&& Equals(designator1.PaintLine, designator2.PaintLine)
				&& ListEquals(designator1.AvailableBases, designator2.AvailableBases);
		}

		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The exact type match means an instance of a derived type never equals a
			// FormulaDesignator, which keeps the comparison symmetric.
			return obj.GetType() == typeof(FormulaDesignator) && Equals((FormulaDesignator)obj);
		}

		/// <summary>
		/// Hashes the bases element by element, so designators equal by element-wise bases hash
		/// alike.
		/// </summary>
		public override int GetHashCode() {
			// A null field contributes 0. Each step multiplies the running value by 397 and XORs
			// in the next hash, with overflow wrapping under C#'s default unchecked arithmetic.
			int result = Name != null ? Name.GetHashCode() : 0;
			result = (result * 397) ^ (Number != null ? Number.GetHashCode() : 0);
			result = (result * 397) ^ (ColorCollection != null ? ColorCollection.GetHashCode() : 0);
			result = (result * 397) ^ (ProductLine != null ? ProductLine.GetHashCode() : 0);
			result = (result * 397) ^ (DisplayedProductLine != null ? DisplayedProductLine.GetHashCode() : 0);
			result = (result * 397) ^ (CanSize != null ? CanSize.GetHashCode() : 0);
			result = (result * 397) ^ (PaintLine != null ? PaintLine.GetHashCode() : 0);
			// For bases [a, b] the list hash is ((0*397)^hash(a))*397 ^ hash(b), so order matters
			// and a null element counts as 0.
			result = (result * 397) ^ (AvailableBases != null ? AvailableBases.Aggregate(0, (h, b) => (h * 397) ^ (b != null ? b.GetHashCode() : 0)) : 0);
			result = (result * 397) ^ Color.GetHashCode();
			return result;
		}

		/// <summary>
		/// Two null lists are equal, and a null list never equals a non-null one. Lists of
		/// different length differ.
		/// </summary>
		static bool ListEquals(IList<IBase> availableBases, IList<IBase> otherBases) {
			if (availableBases == null) return otherBases == null;
			if (otherBases == null) return false;
			if (availableBases.Count != otherBases.Count) return false;
            
			// Looks for any position holding a different instance; [a, b] against [b, a] fails at
			// index 0, even if a and b compare equal by value.
			return !availableBases.Where((t, i) => !ReferenceEquals(t, otherBases[i])).Any();
		}
	}
}
