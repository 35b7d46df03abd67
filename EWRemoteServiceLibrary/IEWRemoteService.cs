/*
 * Declares a WCF service contract interface that defines no operations.
 */
using System.ServiceModel;

namespace EWRemoteServiceLibrary
{
    [ServiceContract]
    public interface IEWRemoteService
    {
    }
}
