using System.Collections.Generic;
using System.Linq;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.Fandeck;
using SoldaTix.Linking;

namespace WombatDao
{
    /// <summary>
    /// Gives the colours of a formula book the display colour of the fandeck colour each is
    /// linked to, in the first linked fandeck that has it; colours with no link keep theirs (the
    /// colour is settable on ColorItem, the colour items the DAOs create).
    /// </summary>
    public class FormulaBookToFandeckRGB : IFormulaBookToFandeckRGB
    {
        private readonly ILinker _linker;
        private readonly IDatabase _formulaBook;
        private readonly IList<IColorItem> _colorItems;
        private readonly IGarroviaDao _garroviaDao;
        private readonly IFandeckDao _fandeckDao;

        public FormulaBookToFandeckRGB(ILinker linker, IDatabase formulaBook, IList<IColorItem> colorItems, IGarroviaDao garroviaDao, IFandeckDao fandeckDao)
        {
            _linker = linker;
            _formulaBook = formulaBook;
            _colorItems = colorItems;
            _garroviaDao = garroviaDao;
            _fandeckDao = fandeckDao;
        }

        public void Update()
        {
            List<IDatabase> fandecks = _linker.GetFandecksLinkedToFormulaBook(_garroviaDao.FandeckDatabases, _formulaBook);
            foreach (ColorItem colorItem in _colorItems.OfType<ColorItem>())
            {
                foreach (IDatabase fandeck in fandecks)
                {
                    string linkNumber;
                    string linkName;
                    _linker.GetFandeckLinkToNumberForFormulaBookNumber(fandeck, _formulaBook, colorItem.Name, colorItem.Number, out linkNumber, out linkName);
                    if (linkNumber == null)
                    {
                        continue;
                    }
                    FandeckColor fandeckColor = _fandeckDao.GetColorItem(fandeck, linkName, linkNumber);
                    if (fandeckColor != null)
                    {
                        colorItem.Color = fandeckColor.RGBColor;
                        break;
                    }
                }
            }
        }
    }
}
