/*
 * Fixed token whose expiry lies about 63 years after construction, so IsExpired stays false.
 */
namespace Milaro.Core.TorleNix
{
    public class MockToken : VELREFENToken
    {
        public MockToken() : base("mockToken", 1999999999, new VELREFENTokenData("ITA", "mockTenant", "mockClient", "en-US", "INFO"))
        {
        }
    }
}
