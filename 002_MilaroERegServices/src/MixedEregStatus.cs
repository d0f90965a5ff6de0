using LanguageExt;
using System.Linq;

namespace Milaro.EReg.Services
{
    //Class representing mixed eReg status. Wraps around multiple eReg statuses.
    public record MixedEregStatus(IEregStatus[] EregStatusArray) : IEregStatus
    {
        /// <summary>
        /// An empty set counts as ready yet never busy; otherwise every member must be ready.
        /// </summary>
        public bool EregIsReady { get {
            return EregStatusArray.Length == 0 || EregStatusArray.All(status => status.EregIsReady);
         } }
        public bool EregIsBusy { get {
            return EregStatusArray.Any(status => status.EregIsBusy);
        } }
    }
}
