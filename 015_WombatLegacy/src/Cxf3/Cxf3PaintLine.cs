/*
 * Gathers a parsed paint line: color items in order, IFS file text keyed by name, and color
 * specifications keyed by id. The specifications are private and reached only through Has, Add and
 * Get. These keep ids unique and turn a duplicate add or an unknown lookup into
 * ApplicationException rather than a dictionary exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ClrCspace = ColorLibWrapper.ColorSpace;


namespace WombatLegacy.Cxf3
{
	public class Cxf3PaintLine
	{
		public IList<Cxf3ColorItem> Cxf3ColorItems { get; private set; }
		public Dictionary<string, string> IFSFiles { get; private set; }
		private readonly IDictionary<string, Cxf3ColorSpecification> Cxf3ColorSpecifications;

		public Cxf3PaintLine()
		{
			Cxf3ColorItems = new List<Cxf3ColorItem>();
			Cxf3ColorSpecifications = new Dictionary<string, Cxf3ColorSpecification>();
			IFSFiles = new Dictionary<string, string>();
		}

		public void AddCxf3ColorItem(Cxf3ColorItem colorItem)
		{
			Cxf3ColorItems.Add(colorItem);
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException on a name already present, and entries added
		/// earlier in the same call stay.
		/// </summary>
		public void AddIFSFiles(Dictionary<string, string> ifsFiles)
		{
			foreach (var ifsFile in ifsFiles)
				IFSFiles.Add(ifsFile.Key, ifsFile.Value);
		}

		public bool HasCxf3ColorSpecification(string colorSpecification)
		{
			return Cxf3ColorSpecifications.ContainsKey(colorSpecification);
		}

		/// <summary>
		/// Checking first lets the error name the id instead of Dictionary.Add's generic
		/// ArgumentException.
		/// </summary>
		public void AddCxf3ColorSpecifications(string specificationId, Cxf3ColorSpecification colorSpecification)
		{
			if (HasCxf3ColorSpecification(specificationId))
			{
				throw new ApplicationException(String.Format("The Cxf3 Color Specification '{0}' has already been added to this Cxf3PaintLine object", specificationId));
			}
			Cxf3ColorSpecifications.Add(specificationId, colorSpecification);
		}

		public Cxf3ColorSpecification GetCxf3ColorSpecification(string colorSpecificationId)
		{
			if (!HasCxf3ColorSpecification(colorSpecificationId))
			{
				throw new ApplicationException(String.Format("The Cxf3 Color Specification '{0}' does not exist", colorSpecificationId));
			}

			return Cxf3ColorSpecifications[colorSpecificationId];
		}

		/// <summary>
		/// Returns a copied list, so changing it doesn't change the stored specifications.
		/// </summary>
		public IList<string> GetCxf3ColorSpecificationIds()
		{
			return Cxf3ColorSpecifications.Keys.ToList();
		}

		public void AddCxf3ColorItems(IEnumerable<Cxf3ColorItem> colorItems)
		{
			foreach (var colorItem in colorItems)
			{
				Cxf3ColorItems.Add(colorItem);
			}
		}
	}
}
