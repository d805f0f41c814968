using System.ServiceModel;
using AlviTix;

namespace AlviTix
{
    public enum ShdnReason
    {
        Non,
        BattCritical,
        CommLost,
        FromOtherStation,
        OverTemp
    }

    public enum UpsState
    {
        NotDetected,
        OK,
        OK_BattCritical,
        OnBatt,
        LowBatt,
        BattCritical
    }

 
    [ServiceContract]
    [ServiceKnownType(typeof(UpsState))]
    public interface IAlviTix
    {
        [OperationContract]
        ServiceStatus GetServiceStatus();

        [OperationContract]
        UpsMib GetUpsMib();

        [OperationContract]
        bool SetShutdownSettings(ShutdownSettings settings);

        [OperationContract]
        ShutdownSettings GetShutdownSettings();

        [OperationContract]
        bool SetCommunicationSettings(CommSettings settings);

        [OperationContract]
        CommSettings GetCommunicationSettings();

        [OperationContract]
        bool CheckConfigPassword(string configPassword);

        [OperationContract]
        bool ChangeConfigPassword(string configPassword, string NewConfigPassword);

        [OperationContract]
        void ResetShdn();

        [OperationContract]
        string GetVersion();
    }
}
