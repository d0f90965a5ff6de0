/*
 * Calls a method by name on a service resolved from the dependency-injection container, throwing
 * at the first step that fails; the single-argument overload only prints the action name.
 */
using Milaro.PluginBase;
using System;
using System.Linq;

namespace Milaro.Functionalities.Services;

public class CoreServiceInvoker : ICoreServiceInvoker
{
    private readonly IServiceProvider _serviceProvider;

    public CoreServiceInvoker(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void Execute(string actionName)
    {
        Console.WriteLine("Executing action: " + actionName);
    }

    public object Execute(string serviceName, string methodName, params object[] args)
    {
        // Resolve the service type
        var serviceType = Type.GetType(serviceName);
        // Unless the name is assembly-qualified, Type.GetType looks only in the calling assembly
        // and the core library, so other types come back null.
        if (serviceType == null)
        {
            throw new ArgumentException($"Service {serviceName} not found.");
        }

        // Resolve the service from the service provider
        var service = _serviceProvider.GetService(serviceType);
        if (service == null)
        {
            throw new InvalidOperationException($"Service {serviceName} could not be resolved.");
        }

        // Get the method from the service type
        var method = serviceType.GetMethod(methodName);
        // Overloaded method names make GetMethod throw AmbiguousMatchException instead.
        if (method == null)
        {
            throw new ArgumentException($"Method {methodName} not found in service {serviceName}.");
        }

        // Invoke the method on the service
        return method.Invoke(service, args);
    }
    }
