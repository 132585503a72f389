/*
 * Checks that the toast handler factory resolves the du.centennial scheme and rejects https with
 * an ArgumentException whose message quotes the scheme.
 */
using System;
using Torritix.DU.Toast;
using Xunit;

namespace Torritix.DU.Tests
{
    public class ToastPathHandlerFactoryTests
    {
        [Fact]
        public void OnlyTheDuCentennialSchemeHasAHandler()
        {
            var factory = new ToastPathHandlerFactory();

            Assert.NotNull(factory.GetUriPathHandler("du.centennial"));
            var refused = Assert.Throws<ArgumentException>(() => factory.GetUriPathHandler("https"));
            Assert.Contains("'https'", refused.Message);
        }
    }
}
