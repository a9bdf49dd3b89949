using Formulation.FensaRel;
using WombatLegacy.Formulation;

namespace Formulation
{
    /// <summary>
    /// The default settings of the formulation engine.
    /// </summary>
    class FormulationSettings : IGMFormulationSettings, IBaseSelectionMethod
    {
        public FormulationSettings()
        {
            OpacityControl = EOpacityControl.OpacityControlNone;
            ContrastRatio = 0;          
            UseIFSDefaults = false;
            ColorEquation = EColorEquation.CMC;
            // These weights are 1,1,1, so lightness, chroma and hue all count equally in the CMC
            // colour difference.
            LchWeights = new double[] { 1, 1, 1 };

            //attempt to match with both D65, CWF, and A
            Illuminants = new[] { EIlluminantID.ILLUMINANT_ID_D65, EIlluminantID.ILLUMINANT_ID_CWF_2, EIlluminantID.ILLUMINANT_ID_A };
            Observer = EObserver.TenDegree;

            //NOTE: the input mode doesn't actually affect anything in the Engine itself.  It is only used by the Windows
           //application to decide how to display the reflectance
           InputMode = EInputMode.InputModeVolume;
           // This property is in mils, per its own summary.
           Thickness = new double[] { 100, 0 };

            FullCombinatorial = false;
            MaxNumberOfComponents = 3;

            //Traditional Base Selection Targets
            TraditionalDETarget = 1.0;          //Delta E around which to judge a possible traditional base selection
            TraditionalM2Target = 100.0;           //Metamerism #2 around which to judge a possible traditional base selection
        }


        public EOpacityControl OpacityControl { get; set; }

        public double ContrastRatio { get; set; }

        public bool UseIFSDefaults { get; set; }
        public EInputMode InputMode { get; set; }

        /// <summary>
        /// Thickness, in mils
        /// </summary>
        public double[] Thickness { get; set; }
        public bool FullCombinatorial { get; set; }
        public int MaxNumberOfComponents { get; set; }

        public EColorEquation ColorEquation { get; set; }

        public double[] LchWeights { get; set; }

        public EIlluminantID[] Illuminants { get; set; }
        public EObserver Observer { get; set; }

        /// <summary>
        /// If a formulation is found with this tolerance using a traditional base, it will short circuit the rest of the base selections, which can dramatically lower the time of formulation.
       /// However, this might sacrifice the best formulations. It is not known to be perfectly safe.
        /// </summary>
        public double TraditionalDETarget { get; set; }

        /// <summary>
        /// If a formulation is found with this tolerance using a traditional base, it will short circuit the rest of the base selections, which can dramatically lower the time of formulation.
      /// However, this might sacrifice the best formulations. It is not known to be perfectly safe.
        /// </summary>
        public double TraditionalM2Target { get; set; } 
        /// <summary>
        /// This is not set in the constructor, so it defaults to the enum's zero value.
        /// </summary>
        public EBaseSelectionMethod BaseSelectionMethod { get; set; }
    }
}
