/*
 * Builds a LabelInfo for a named label by asking the injected definition-file reader whether the
 * label exists, then copying its orientation, height and width into a new object.
 */
using System;

namespace Dymo
{
    public class LabelNameParser : ILabelNameParser
    {
        private readonly IDefinitionFileReader _defFileReader;

        public LabelNameParser(IDefinitionFileReader defFileReader)
        {
            _defFileReader = defFileReader;
        }

        public LabelInfo GetLabelInfo(string labelName)
        {
            if (_defFileReader.LabelExists(labelName))
            {
                var li = new LabelInfo();
                li.Orientation = _defFileReader.GetOrientation(labelName);
                li.Height = _defFileReader.GetHeight(labelName);
                li.Width = _defFileReader.GetWidth(labelName);
                return li;                
            }
            else
            {
                // Unknown names throw instead of returning null, so callers get either a filled
                // LabelInfo or an exception.
                throw new ApplicationException(
                     "Label name does not exist in the definition file: " + labelName);
            }
        }
    }
}
