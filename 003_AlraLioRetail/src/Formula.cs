/*
 * Holds one can size's name, volume, base and barcode, plus an ordered list of Colorant objects.
 * PrintInfoXmlParser.GetFormula builds it and adds each pigment through AddColorant.
 */
using System;
using System.Collections;

namespace AlraLio.Retail
{
	internal class Formula
	{
		private String sName;
		private String sVolume;
		private String sBase;
		private String sBarcode;
		private ArrayList alColorants = new ArrayList();

		public Formula(String sName, String sVolume, String sBase, String sBarcode)
		{
			this.sName = sName;
			this.sVolume = sVolume;
			this.sBase = sBase;
			this.sBarcode = sBarcode;
		}

		public void AddColorant(Colorant oColorant)
		{
			this.alColorants.Add(oColorant);
		}

		/// <summary>
		/// Builds a new typed array in the order the colorants were added, so changing the array
		/// leaves the stored list unchanged.
		/// </summary>
		public Colorant[] GetColorants()
		{
			return (Colorant[]) alColorants.ToArray(typeof(Colorant));
		}

		public String Name
		{
			get { return sName; }
		}
		public String Volume
		{
			get { return sVolume; }
		}
		public String Base
		{
			get { return sBase; }
		}
		public String Barcode
		{
			get { return sBarcode; }
		}
	}
}
