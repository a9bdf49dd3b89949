/*
 * Implements IFile over System.IO by wrapping the reader from File.OpenText in a
 * TestableStreamReader.
 */
using System.IO;

namespace AlraLio.Retail.LabelDesigner
{
    public class TestableFile : IFile
    {
        #region IFile Members

        public IStreamReader OpenText(string name)
        {
            return new TestableStreamReader(File.OpenText(name));
        }

        #endregion
    }
}
