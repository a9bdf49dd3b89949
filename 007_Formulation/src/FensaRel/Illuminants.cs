/*
 * Holds the fixed illuminant tables that GMFormulationEngine passes to the native engine.
 * SelectIlluminantTable picks one table per configured illuminant, and BuildIlluminantsArray
 * copies its first 93 entries into a row of the matrix given to SetCustomIlluminant. The entries
 * are written as float literals, so each value carries float rounding when stored as a double.
 */
namespace Formulation.FensaRel
{
    /// <summary>
    /// Final length = 93
    /// </summary>
    class Illuminants
    {
        /// <summary>
        /// Chosen for ILLUMINANT_ID_D65, which ColorLib scores as D65_2 when the DE is
        /// recalculated.
        /// </summary>
        public static readonly double[] D65_10 = new double[]
        {
            0.097f, 0.616f, 1.66f, 2.377f, 3.512f, 3.789f, 3.103f, 1.937f, 0.747f, 0.11f, 0.007f,
            0.314f, 1.027f, 2.174f, 3.38f, 4.735f, 6.081f, 7.31f, 8.393f, 8.603f, 8.771f, 7.996f,
            6.476f, 4.635f, 3.074f, 1.814f, 1.031f, 0.557f, 0.261f, 0.114f, 0.057f, 0.01f, 0.064f,
            0.171f, 0.283f, 0.549f, 0.888f, 1.277f, 1.817f, 2.545f, 3.164f, 4.309f, 5.631f, 6.896f,
            8.136f, 8.684f, 8.903f, 8.614f, 7.95f, 7.164f, 5.945f, 5.11f, 4.067f, 2.99f, 2.02f,
            1.275f, 0.724f, 0.407f, 0.218f, 0.102f, 0.044f, 0.022f, 0.436f, 2.808f, 7.868f, 11.703f,
            17.958f, 20.358f, 17.861f, 13.085f, 7.51f, 3.743f, 2.003f, 1.004f, 0.529f, 0.271f, 0.116f,
            0.03f, -0.003f, 0.001f, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d
        };

        /// <summary>
        /// Chosen for ILLUMINANT_ID_A, which ColorLib scores as A_2.
        /// </summary>
        public static readonly double[] A_10 = new double[] 
        {
            0.018f, 0.118f, 0.372f, 0.686f, 0.982f, 1.094f, 1.024f, 0.747f, 0.326f, 0.061f, 0.003f,
            0.189f, 0.717f, 1.617f, 2.823f, 4.296f, 6.177f, 8.285f, 10.218f, 12.041f, 12.85f, 12.441f,
            10.872f, 8.604f, 5.951f, 3.846f, 2.259f, 1.242f, 0.643f, 0.324f, 0.16f, 0.002f, 0.012f,
            0.038f, 0.082f, 0.154f, 0.255f, 0.414f, 0.688f, 1.073f, 1.589f, 2.397f, 3.503f, 4.857f,
            6.096f, 7.29f, 8.116f, 8.799f, 9.039f, 8.758f, 8.35f, 7.492f, 6.337f, 5.025f, 3.753f,
            2.469f, 1.537f, 0.891f, 0.485f, 0.25f, 0.126f, 0.062f, 0.078f, 0.54f, 1.76f, 3.374f,
            5.024f, 5.876f, 5.882f, 5.023f, 3.236f, 1.926f, 1.129f, 0.638f, 0.377f, 0.205f, 0.1f,
            0.028f, -0.003f, 0.001f, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d
        };

        /// <summary>
        /// Chosen for ILLUMINANT_ID_CWF_2. For every table here, readonly fixes only the array
        /// reference, so writing an element would change every later engine run.
        /// </summary>
        public static readonly double[] CWF_2 = new double[]
        {
                0.13f, 0.326f, 0.088f, 3.107f, 4.387f, 1.169f, 1.441f, 0.954f, 0.383f, 0.06f, 0.002f,
                0.151f, 0.528f, 0.934f, 3.551f, 6.295f, 6.984f, 11.012f, 14.508f, 13.512f, 12.111f, 9.208f,
                6.03f, 3.45f, 1.702f, 0.767f, 0.317f, 0.122f, 0.045f, 0.017f, 0.006f, 0.014f, 0.034f,
                -0.005f, 0.407f, 0.658f, 0.312f, 0.587f, 0.895f, 1.257f, 1.664f, 2.156f, 2.752f, 3.519f,
                3.956f, 8.791f, 12.243f, 9.828f, 11.985f, 12.451f, 9.315f, 7.032f, 4.671f, 2.776f, 1.496f,
                0.704f, 0.305f, 0.125f, 0.048f, 0.017f, 0.007f, 0.002f, 0.588f, 1.494f, 0.303f, 15.491f,
                22.288f, 6.415f, 8.294f, 6.428f, 3.794f, 1.973f, 0.989f, 0.492f, 0.267f, 0.148f, 0.108f,
                0.056f, -0.004f, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d, 0d
        };
    }
}
