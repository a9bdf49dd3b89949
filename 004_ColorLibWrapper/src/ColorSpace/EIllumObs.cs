namespace ColorLibWrapper.ColorSpace
{
    /// <summary>
    /// Members pair an illuminant with a 2 or 10 degree observer; the suffix is the observer angle.
    /// The first eighteen follow the order of ColorMath.ColorLibIlluminants. The other parts spell
    /// the same pairs in several ways; each spelling below the list is an alias with the same value.
    /// </summary>
    public enum EIllumObs
    {
        A_2,    // Tungsten lamp/2 degree observer (Matches Status-A)
        A_10,   // Tungsten lamp/10 degree observer.
        C_2,    // 6774K lamp/2 degree observer
        C_10,   // 6774K/10 degree observer.
        D50_2,  // 5003K/2 degree observer
        D50_10, // 5003K/10 degree observer.
        D65_2,  // 6500K/2 deg. (matches Status-E)
        D65_10, // 6500K/10 deg. (matches Status-I)
        F2_2,   // Cool White/2 deg.
        F2_10,  // Cool White/10 deg.
        F7_2,   // D65 Simulator/2 deg. (matches Status-T)
        F7_10,  // D65 Simulator/10 deg.
        F11_2,  // Philips TL84/2 deg.
        F11_10, // Philips TL84/10 deg.
        F12_2,  // Philips TL83/2 deg.
        F12_10, // Philips TL83/10 deg.
        D75_2,	// 7500K (UDT)
        D75_10,
        D55_2,  // 5503K/2 deg.
        D55_10, // 5503K/10 deg.

        A02 = A_2, A10 = A_10, e_A2 = A_2, e_A10 = A_10,
        C02 = C_2, C10 = C_10, e_C2 = C_2, e_C10 = C_10,
        // Hunter's instruments and tables are referred to illuminant C and the 2 degree observer.
        Hunter2dg = C_2,
        D50 = D50_2, Illum_D50_2 = D50_2, D5002 = D50_2, D5010 = D50_10,
        // The CxF3 code maps its D47 codes to and from the D50 illuminant.
        e_D47 = D50_2, e_D4710 = D50_10,
        D65_2deg = D65_2, D6502 = D65_2, D6510 = D65_10, e_D65 = D65_2, e_D6510 = D65_10,
        CWF_2 = F2_2, F202 = F2_2, F210 = F2_10, e_F2 = F2_2, e_F210 = F2_10,
        F702 = F7_2, F710 = F7_10, e_F7 = F7_2, e_F710 = F7_10,
        F1102 = F11_2, F1110 = F11_10, e_F111 = F11_2, e_F1110 = F11_10,
        F1202 = F12_2, F1210 = F12_10, e_F121 = F12_2, e_F1210 = F12_10,
        D7502 = D75_2, D7510 = D75_10,
        e_D55 = D55_2, e_D5510 = D55_10
    }
}
