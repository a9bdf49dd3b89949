/*
 * Identifies illuminants, from standard CIE sources to named lamp types, numbered consecutively in
 * declaration order.
 */
namespace Formulation.FensaRel
{
    public enum EIlluminantID
    {
        /// <summary>
        /// Numbering starts at one, so zero names no illuminant.
        /// </summary>
        ILLUMINANT_ID_A = 1,
        ILLUMINANT_ID_C,
        ILLUMINANT_ID_D50,
        ILLUMINANT_ID_D55,
        ILLUMINANT_ID_D65,
        ILLUMINANT_ID_D75,
        ILLUMINANT_ID_CWF_2,
        ILLUMINANT_ID_DLF_7,
        ILLUMINANT_ID_NBF_11,
        ILLUMINANT_ID_SPL_Hor,
        ILLUMINANT_ID_SPL_D65,
        ILLUMINANT_ID_SPL_D75,
        ILLUMINANT_ID_TL83,
        ILLUMINANT_ID_TL84,
        ILLUMINANT_ID_TL85,
        ILLUMINANT_ID_U30,
    }
}
