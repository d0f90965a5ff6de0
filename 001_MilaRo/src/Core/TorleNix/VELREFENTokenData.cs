/*
 * Extracts tenant and locale claims from a JWT-shaped token: it decodes the second dot-separated
 * segment, parses it as JSON and maps the CustomInfo object onto this class. Each step returns an
 * Either and the next step runs only on a Right, so the first failure ends the chain with an Error
 * of type BadToken. Only the payload segment is decoded; the other segments are counted but not
 * read.
 */
using System;
using System.Text;
using Milaro.Core.Models;
using LanguageExt;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Milaro.Core.TorleNix
{
    public class VELREFENTokenData
    {
        /// <summary>
        /// A property marked JsonRequired must be present in CustomInfo, or ToObject throws and the
        /// conversion reports an Error.
        /// </summary>
        [JsonRequired]
        public string LocalizationCode { get; set; }
        public string RootTenantId { get; set; }
        public string ParentTenantId { get; set; }
        [JsonRequired]
        public string TenantId { get; set; }
        [JsonRequired]
        public string ClientId { get; set; }
        [JsonRequired]
        public string I18NCode { get; set; }
        public string LogLevel { get; set; }

        private VELREFENTokenData()
        {
        }

        public VELREFENTokenData(string localizationCode, string tenantId, string clientId, string i18NCode, string logLevel)
        {
            LocalizationCode = localizationCode;
            TenantId = tenantId;
            ClientId = clientId;
            I18NCode = i18NCode;
            LogLevel = logLevel;
        }

        public static Either<Error, VELREFENTokenData> From(string token)
        {
            var jwtEncodedValues = SplitAndNormalizeTheToken(token);
            var customInfoJson = jwtEncodedValues.Bind(ReadCustomInfo);
            return customInfoJson.Bind(ToVELREFENTokenData);
        }

        private static Either<Error, string> SplitAndNormalizeTheToken(string token)
        {
            var split = token.Split('.');
            // Fewer than three segments are rejected; a value like "a.b" gives 2 parts.
            if (split.Length < 3)
            {
                return Error($"Token should be composed by at least by 3 parts separated by \".\". There was only {split.Length} parts");
            }

            // Base64url uses - and _ where standard Base64 uses + and /, and it drops the padding.
            var jwtFromBase64 = split[1].Replace('_', '/').Replace('-', '+');
            // Padding restores a multiple of four characters. A 10-character segment gets "==" and
            // becomes 12, and an 11-character one gets "=". A remainder of 1 cannot be valid
            // Base64 and fails later in DecodeBase64.
            switch (jwtFromBase64.Length % 4)
            {
                case 2:
                    jwtFromBase64 += "==";
                    break;
                case 3:
                    jwtFromBase64 += "=";
                    break;
            }

            return jwtFromBase64;
        }

        private static Either<Error, VELREFENTokenData> ToVELREFENTokenData(JToken customInfoJson)
        {
            try
            {
                return customInfoJson.ToObject<VELREFENTokenData>();
            }
            catch (Exception e)
            {
                return Error("\"CustomInfo\" section does not fit the expected structure: " + e.Message);
            }
        }

        private static Either<Error, JToken> ReadCustomInfo(string jwtEncodedValues)
        {
            var jwtJson = DecodeBase64(jwtEncodedValues);
            var jwtObject = jwtJson.Bind(ParseJson);
            return jwtObject.Bind(ReadCustomInfo);
        }

        private static Either<Error, JToken> ReadCustomInfo(JObject jwtObject)
        {
            // The property lookup is case-sensitive, so a claim named customInfo counts as
            // missing.
            var customInfo = jwtObject["CustomInfo"];
            if (customInfo == null)
            {
                return Error("\"CustomInfo\" section is missing from the token");
            }

            return customInfo;
        }

        private static Either<Error, JObject> ParseJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<JObject>(json);
            }
            catch (Exception e)
            {
                return Error("The token does not contain a Json: " + e.Message);
            }
        }

        private static Either<Error, string> DecodeBase64(string jwtValues)
        {
            // Invalid UTF-8 bytes decode to replacement characters rather than throwing, so such
            // input can only fail later, in ParseJson.
            try
            {
                // The claims are UTF-8 JSON.
                return Encoding.UTF8.GetString(
                    Convert.FromBase64String(jwtValues)
                );
            }
            catch (Exception e)
            {
                return Error("The token is not well encoded in base64: " + e.Message);
            }
        }

        /// <summary>
        /// Every error raised while reading a token carries ErrorEnum.BadToken.
        /// </summary>
        private static Error Error(string description)
        {
            return new Error
            {
                Type = ErrorEnum.BadToken,
                Description = description
            };
        }
    }
}
