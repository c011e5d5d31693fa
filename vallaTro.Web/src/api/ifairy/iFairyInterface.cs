/*
 * Declares a WCF service contract of six operations, each taking a user name, password and key
 * string. One backs up a task by ID and another deletes a backup by file path.
 */
using System;
using System.ServiceModel;

namespace vallaTro.Web.api.ifairy
{
    [ServiceContract]
    public interface iFairyInterface
    {
        [OperationContract]
        int Interface_Test(string byUserName, string byUserPass, string bySafetyKey);

        [OperationContract]
        string Interface_Analysis(string byUserName, string byUserPass, string bySafetyKey);

        [OperationContract]
        string Interface_FileCheck(string byUserName, string byUserPass, string bySafetyKey);

        [OperationContract]
        string Interface_Backup(int byTaskID, string byUserName, string byUserPass, string bySafetyKey);

        [OperationContract]
        string Interface_Backup_Del(string byFilePath, string byUserName, string byUserPass, string bySafetyKey);

        [OperationContract]
        string Interface_Tool_FastLogin(string byUserName, string byUserPass, string bySafetyKey);
    }
}
