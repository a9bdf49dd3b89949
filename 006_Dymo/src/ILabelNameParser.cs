/*
 * Maps a label name to its orientation and size.
 */
namespace Dymo
{
    public interface ILabelNameParser
    {
        LabelInfo GetLabelInfo(string labelName);
    }
}
