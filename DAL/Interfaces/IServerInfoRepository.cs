/*
 * Declares reading the server's details and updating them, which returns a string.
 */
using Models;

namespace DAL.Interfaces
{
    public interface IServerInfoRepository
    {
        //Read
        ServerInfo GetServerInfo();
        //Update
        string UpdateServerInfo(ServerInfo serverInfo);
    }
}
