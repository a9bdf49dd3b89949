namespace WombatLegacy.Cxf3
{
    /// <summary>
    /// Colorimeter geometry choices.
    /// </summary>
    public enum GeometryChoiceType{
        EmissiveMode,   // 0E  incandescent (e.g., flat panel displays)
        SphereGeometry, // dI, I=Include, E=Exclude, e.g., d8E (8 degree hemisphere views, excludes specular)
        SingleAngle,    // e.g., 45/0, 0/45and 60/0
        UnknownGeometry,
        MultiAngle,	// D65/A, A/E, etc
        /// <summary>
        /// Listed last so the numbers of the real geometry choices stay fixed. It marks a geometry
        /// that has not been chosen.
        /// </summary>
        choice_not_set			// invalid geometry choice
    }

    /// <summary>
    /// Specular included/excluded choices
    /// </summary>
    public enum GeometryChoice{
        /// <summary>
        /// Numbered by position, so Included is 0 and Excluded is 1.
        /// </summary>
        Specular_Included,			// I
        Specular_Excluded			// E
    }

    /// <summary>
    /// Valid values for CXF and numerically equivalent DE device illuminant choice.
    /// </summary>
    public enum IlluminantEnum {
        /// <summary>
        /// Values are numbered from zero in declaration order. The summary says they match the
        /// device illuminant choice numerically, so inserting or reordering entries changes what
        /// stored or exchanged values mean.
        /// </summary>
        A,
        B,
        C,
        D50, // colorimeter default illuminant
        D55,
        D60,
        D65,
        D75,
        E,
        F2, // fluorescent lamps
        F3,
        F7,
        F9,
        F10,
        F11,
        F12,
        TL84,
        TL83,
        UL30,
        UL35,
        UL50,
        Custom

    }
}
