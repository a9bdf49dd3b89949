/*
 * Holds a StreamReader behind IStreamReader, so code can depend on the interface instead of the
 * concrete reader.
 */
using System.IO;

namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// IStreamReader over a StreamReader.
    /// </summary>
    public class TestableStreamReader : IStreamReader
    {
        private readonly StreamReader _reader;

        public TestableStreamReader(StreamReader reader)
        {
            _reader = reader;
        }
    }
}
