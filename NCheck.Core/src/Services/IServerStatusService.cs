/*
 * Declares a plain WCF contract, with no web attributes, for reading and setting server status and
 * network configuration and for opening, creating or connecting databases, each database call
 * answering with a DatabaseConnectionStatus.
 */
using System.ServiceModel;
using NCheck.Core.Model;

namespace NCheck.Core.Services
{
    [ServiceContract(Namespace="NCheck.Core.Services")]
    public interface IServerStatusService
    {
        [OperationContract]
        ServerStatus GetServerStatus();

        [OperationContract]
        void SetServerStatus(ServerStatus value);

        [OperationContract]
        ServerConfigInfo GetServerConfig();

        /// <summary>
        /// Returns only a bool, so a caller learns nothing about why a network change failed.
        /// </summary>
        [OperationContract]
        bool SetServerNetworkConfig(ServerConfigInfo info);

        [OperationContract]
        DatabaseConnectionStatus CanOpenDatabase(string fileName, string password);

        [OperationContract]
        DatabaseConnectionStatus CreateNewDatabase(string dbLocation, string password, string dbType);

        [OperationContract]
        DatabaseConnectionStatus ConnectDb(string dbLocation, string password, bool validateAdminPassword, string adminPassword, string dbType);

        [OperationContract]
        DatabaseConnectionStatus ConnectAccessdDb(string mdbLocation, string newDbLocation, string password, string adminPassword);
    }
}
