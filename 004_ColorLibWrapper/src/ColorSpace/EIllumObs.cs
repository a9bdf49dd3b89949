namespace ColorLibWrapper.ColorSpace
{
    /// <summary>
    /// Members pair an illuminant with a 2 or 10 degree observer; the suffix is the observer angle.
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
        D75_10
    }
}
