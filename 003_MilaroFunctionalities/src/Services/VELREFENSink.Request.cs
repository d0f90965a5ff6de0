using LanguageExt;
using Milaro.Core.TorleNix.Dto;
using RestSharp;
using static LanguageExt.Prelude;

namespace Milaro.Functionalities.Services
{
    public partial class VELREFENSink
    {
        /// <summary>
        /// Moves the collected entries into the request body, so they are sent once; None when
        /// there is nothing to send.
        /// </summary>
        private Option<RestRequest> AddLogDataToTheRequest(RestRequest request)
        {
            LogDataDto[] data;
            lock (_listLogData)
            {
                data = _listLogData.ToArray();
                _listLogData.Clear();
            }
            if (data.Length == 0) return None;

            request.AddJsonBody(new LogDataArrayDto { data = data });
            return request;
        }
    }
}
