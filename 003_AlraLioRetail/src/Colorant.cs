/*
 * Holds one pigment's amounts exactly as read from formula XML, all kept as strings. The
 * constructor changes only the amount string, rewriting it to use the current culture's decimal
 * separator and giving it a leading zero. The properties then hand back the stored values
 * unchanged.
 */
using System;
using System.Globalization;

namespace AlraLio.Retail
{
	internal class Colorant
	{
		private String sPigment;
		private String sMajorAmount;
		private String sMinorAmount;
		private String sSubMinorAmount;
		private String sSubSubMinorAmount;
		private String sAmountString;
		private String sVolumeString;
		private String sAmount;

		public Colorant(String sPigment, String sMajorAmount, String sMinorAmount, String sSubMinorAmount, String sSubSubMinorAmount, String sAmountString, String sVolumeString, String sAmount)
		{
			// Passing true for useUserOverride means a decimal separator customized in the user's
			// regional settings is the one used.
			CultureInfo info = new CultureInfo(CultureInfo.CurrentCulture.ToString(), true);
			String sDecSeparator = "";

			this.sPigment = sPigment;
			this.sMajorAmount = sMajorAmount;
			this.sMinorAmount = sMinorAmount;
			this.sSubMinorAmount = sSubMinorAmount;
			this.sSubSubMinorAmount = sSubSubMinorAmount;

			this.sVolumeString = sVolumeString;
			this.sAmount = sAmount;

			sDecSeparator = info.NumberFormat.NumberDecimalSeparator;

			// Dots are swapped only when the culture's separator has no dot, so under a ","
			// culture "1.5" becomes "1,5".
			if ((sAmountString.IndexOf(".") != -1) && (sDecSeparator.IndexOf(".") == -1))
			{
				sAmountString = sAmountString.Replace(".", sDecSeparator);
			}

			// An amount that starts with the separator gets a zero prefix, so ",25" becomes
			// "0,25". An empty amount string skips this check.
			if((sAmountString.Length > 0) && (sAmountString[0] == sDecSeparator[0]))
			{
				sAmountString = "0" + sAmountString;
			}

			this.sAmountString = sAmountString;
		}

		public String Pigment
		{
			get { return sPigment; }
		}
		public String MajorAmount
		{
			get { return sMajorAmount; }
		}
		public String MinorAmount
		{
			get { return sMinorAmount; }
		}
		public String SubMinorAmount
		{
			get { return sSubMinorAmount; }
		}
		public String SubSubMinorAmount
		{
			get { return sSubSubMinorAmount; }
		}

		public String AmountString
		{
			get { return sAmountString; }
		}
		public String VolumeString
		{
			get { return sVolumeString; }
		}
		public String Amount
		{
			get { return sAmount; }
		}
	}
}
