/*
 * Builds a DhRouteKey from domain, type and name. The DTO overload takes those three fields from a
 * DhFunctionDto and passes them to the string overload.
 */
using System;
using MilaRo.Core.Communication.Dto.Forward;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication
{
    public static class PayloadHead
    {
        public static DhRouteKey ComposeFunctionName(DhFunctionDto domainData)
        {
            return ComposeFunctionName(domainData.Domain, domainData.Type, domainData.Name);
        }

        public static DhRouteKey ComposeFunctionName(string domain, string type, string name)
        {
            return new DhRouteKey(domain, type, name);
        }
    }
}
