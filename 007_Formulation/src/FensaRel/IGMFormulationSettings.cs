/*
 * Collects formulation options built on the FensaRel enums: opacity control with contrast ratio,
 * input mode, thicknesses, component limits, colour equation with LCH weights, illuminants and
 * observer, and the traditional targets, on top of the inherited base-selection members.
 */
using WombatLegacy.Formulation;

namespace Formulation.FensaRel
{
    public interface IGMFormulationSettings : IBaseSelectionMethod
    {
        EOpacityControl OpacityControl { get; set; }

        double ContrastRatio { get; set; }

        bool UseIFSDefaults { get; set; }

        EInputMode InputMode { get; set; }


        double[] Thickness { get; set; }

        bool FullCombinatorial { get; set; }

        int MaxNumberOfComponents { get; set; }

        EColorEquation ColorEquation { get; set; }

        double[] LchWeights { get; set; }

        EIlluminantID[] Illuminants { get; set; }

        EObserver Observer { get; set; }

        double TraditionalDETarget { get; set; }
        
        double TraditionalM2Target { get; set; }
    }
}
