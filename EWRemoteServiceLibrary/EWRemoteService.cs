/*
 * Declares a WCF service class implementing IEWRemoteService, hosted per call.
 */
using System.ServiceModel;

namespace EWRemoteServiceLibrary
{
    /// <summary>
    /// PerCall creates a new instance for every request, so instance fields never persist between
    /// calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class EWRemoteService : IEWRemoteService
    {
    }
}
