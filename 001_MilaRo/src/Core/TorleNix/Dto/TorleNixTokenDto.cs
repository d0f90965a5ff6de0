namespace Milaro.Core.TorleNix.Dto
{
    /// <summary>
    /// Token response body. ExpiresIn is in seconds, as VELREFENToken reads it.
    /// </summary>
    public class TorleNixTokenDto
    {
        public string AccessToken { get; set; }
        public string TokenType { get; set; }
        public int ExpiresIn { get; set; }
        public string Scope { get; set; }
    }
}
