/*
 * Declares two delegate types for creating objects on demand. One builds an
 * IFormulaBookToFandeckRGB from a linker, a formula book database, its color items and a Garrovia
 * DAO and fandeck DAO. The other returns an IFileUtils and takes no arguments.
 */
using System.Collections.Generic;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.Linking;
using SoldaTix.Utility;

namespace WombatDao
{
    public delegate IFormulaBookToFandeckRGB CreateFormulaBookToFandeckRGBDelegate(ILinker linker, IDatabase formulaBook,
                                                                                 IList<IColorItem> colorItems, IGarroviaDao garroviaDao,
                                                                                 IFandeckDao fandeckDao);

    public delegate IFileUtils GetFileUtilsDelegate();
}
