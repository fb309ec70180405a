using Sydevan.UI.Expressions;
using Xunit;

namespace Sydevan.Tests._002
{
    public class ParserTests
    {
        // The expression editor saves a text that starts with "return" as JavaScript, else as criteria.
        [Theory]
        [InlineData("  return [Qty] * 2;", true)]
        [InlineData("return\n1", true)]
        [InlineData("returnValue = 1", false)]
        [InlineData("[Name] = 'return x'", false)]
        [InlineData(null, false)]
        public void IsJavaScriptWhenTheTextStartsWithReturn(string text, bool expected)
        {
            Assert.Equal(expected, Parser.IsJavaScript(text));
        }
    }
}
