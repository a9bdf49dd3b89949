/*
 * Checks how Arguments parses command-line switches written with "/", "-" or "--", values given
 * after "=", ":" or as the next word, bare flags, quoted values and case-insensitive lookup.
 */
using global::SoldaTix;
using Xunit;

namespace Tests.SoldaTix
{
    public class ArgumentsTests
    {
        [Fact]
        public void SwitchesValuesAndFlagsAreParsed()
        {
            var args = new Arguments(new[] { "/path=C:\\dir", "-force", "--Name", "abc", "/title:'My Title'", "/path=other", "/last" });

            Assert.Equal("C:\\dir", args["PATH"]);
            Assert.Equal("true", args["force"]);
            Assert.Equal("abc", args["name"]);
            Assert.Equal("My Title", args["title"]);
            Assert.Equal("true", args["last"]);
            Assert.Null(args["missing"]);
            // "path" appears twice and its first value is kept, so five distinct names remain:
            // path, force, name, title and last.
            Assert.Equal(5, args.GetParameters().Count);
        }
    }
}
