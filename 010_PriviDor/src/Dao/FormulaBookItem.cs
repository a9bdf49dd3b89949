/*
 * Holds one formula-book entry: a color's name, number and swatch together with its list of
 * formula data. All four values are set once by the constructor and have private setters, so the
 * item cannot be changed through these properties afterwards.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PriviDor.Dao
{
    internal class FormulaBookItem
    {
        //--------------------------------------------------
        #region ..... Properties .....

        internal string                         ColorName           { get; private set; }
        internal string                         ColorNumber         { get; private set; }
        internal Color                          ColorSwatch         { get; private set; }
        internal IList<FormulaBookFormulaData>  FormulaDatas        { get; private set; }

        #endregion


        //--------------------------------------------------
        #region ..... Constructors .....

        internal FormulaBookItem(string name, string number, Color color, IList<FormulaBookFormulaData> formulaDatas)
        {
            // The list reference is stored as passed, so later changes the caller makes to that
            // list show through here.
            FormulaDatas    = formulaDatas;

            ColorName       = name;
            ColorNumber     = number;
            ColorSwatch     = color;
        }

        #endregion
    }
}
