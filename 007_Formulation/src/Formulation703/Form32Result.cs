/*
 * Holds the outcome of one Form32 formulation run. The constructor fixes the run's settings: type,
 * colorant file, base, top-off flags, sort method, shot size, illuminant, time and desired Lab.
 * Formula results are appended afterwards through AddFormulaResult. Every property has a private
 * setter, so only the contents of Formulas change after construction.
 */
using System;
using System.Collections.Generic;
using ColorLibWrapper.ColorSpace;
using SoldaTix.Formulation;

namespace Formulation.Formulation703
{
    public class Form32Result : IForm32Result
    {
        public Form32Result(
            EFormulationType type,
            string colorantFileName,
            string baseName,
            int baseNumber,
            EFormulationBaseType baseType,
            bool whiteTopOff,
            bool coloredTopOff,
            EFormulationSortMethod sortMethod,
            double effectiveShotSize,
            EMatchriteIlluminant illuminant,
            DateTime datetime,
            Lab desiredLab
            )
        {
            Type = type;
            // The colorant file name is exposed as XCFileName.
            XCFileName = colorantFileName;
            BaseName = baseName;
            BaseNumber = baseNumber;
            BaseType = baseType;
            WhiteTopOff = whiteTopOff;
            ColoredTopOff = coloredTopOff;
            SortationMethod = sortMethod;
            EffectiveShotSize = effectiveShotSize;
            PrimaryIlluminant = illuminant;
            DateTime = datetime;
            DesiredLab = desiredLab;
            // Created empty; AddFormulaResult appends to it, and the exposed IList also lets
            // callers modify it.
            Formulas = new List<IForm32FormulaResult>();
        }

        public EFormulationType Type
        {
            get;
            private set;
        }

        public string XCFileName
        {
            get;
            private set;
        }

        public string BaseName
        {
            get;
            private set;
        }

        public int BaseNumber
        {
            get;
            private set;
        }

        public EFormulationBaseType BaseType
        {
            get;
            private set;
        }

        public bool WhiteTopOff
        {
            get;
            private set;
        }

        public bool ColoredTopOff
        {
            get;
            private set;
        }

        public EFormulationSortMethod SortationMethod
        {
            get;
            private set;
        }

        public double EffectiveShotSize
        {
            get;
            private set;
        }

        public EMatchriteIlluminant PrimaryIlluminant
        {
            get;
            private set;
        }

        public DateTime DateTime
        {
            get;
            private set;
        }

        public Lab DesiredLab
        {
            get;
            private set;
        }

        public System.Collections.Generic.IList<IForm32FormulaResult> Formulas
        {
            get;
            private set;
        }

        /// <summary>
        /// Appends in call order and checks for neither duplicates nor null.
        /// </summary>
        public void AddFormulaResult(IForm32FormulaResult result)
        {
            Formulas.Add(result);
        }
    }
}
