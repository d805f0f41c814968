using System;
using System.Net;
using SnmpSharpNet;

namespace AlviTix
{
    public class SnmpComException : Exception
    {
        public readonly SnmpErrorCode ErrorCode;

        public SnmpComException(SnmpErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    // SNMPv3 client of the UPS: runs discovery before the first request and again after a failure.
    public class SnmpCom
    {
        const int Port = 161;
        const int Timeout = 1500;
        const int Retry = 1;

        CommSettings commSettings;
        SecureAgentParameters param;

        public SnmpCom() : this(new CommSettings())
        {
        }

        public SnmpCom(CommSettings commSettings)
        {
            this.commSettings = commSettings;
        }

        public VbCollection GetCommand(VbCollection vbList)
        {
            return Request(PduType.Get, vbList);
        }

        public VbCollection GetNextCommand(VbCollection vbList)
        {
            return Request(PduType.GetNext, vbList);
        }

        public void SetInt(Oid oid, int value)
        {
            VbCollection vbList = new VbCollection();
            vbList.Add(oid, new Integer32(value));
            if (GetIntFromList(Request(PduType.Set, vbList), oid) != value)
            {
                throw new SnmpComException(SnmpErrorCode.ResponceCheckFail, "UPS answered the set of " + oid + " with another value");
            }
        }

        VbCollection Request(PduType type, VbCollection vbList)
        {
            try
            {
                using (UdpTarget target = new UdpTarget(commSettings.ip, Port, Timeout, Retry))
                {
                    if (param == null)
                    {
                        param = new SecureAgentParameters();
                        if (!target.Discovery(param))
                        {
                            throw new SnmpComException(SnmpErrorCode.DiscoveryFail, "SNMP discovery of " + commSettings.ip + " failed");
                        }
                        param.authPriv(commSettings.userName,
                            commSettings.snmpAuthentication == CommSettings.SnmpAuthentication.MD5 ? AuthenticationDigests.MD5 : AuthenticationDigests.None, commSettings.password,
                            commSettings.snmpPrivacy == CommSettings.SnmpPrivacy.DES ? PrivacyProtocols.DES : PrivacyProtocols.None, commSettings.password);
                    }
                    Pdu pdu = new Pdu(type);
                    pdu.VbList.Add(vbList);
                    Pdu result = target.Request(pdu, param).ScopedPdu;
                    if (result.Type == PduType.Report)
                    {
                        throw new SnmpComException(SnmpErrorCode.WrongUserOrPassword, "UPS refused user " + commSettings.userName + " (" + result.VbList[0].Oid + ")");
                    }
                    if (result.ErrorStatus != 0)
                    {
                        throw new SnmpComException(type == PduType.Set ? SnmpErrorCode.SetFail : SnmpErrorCode.GetFail, "UPS answered with error status " + result.ErrorStatus);
                    }
                    return result.VbList;
                }
            }
            catch (Exception e)
            {
                param = null;
                throw e as SnmpComException ?? new SnmpComException(e is TimeoutException ? SnmpErrorCode.NoResponce : SnmpErrorCode.UnexpectedError, e.Message);
            }
        }

        static T GetFromList<T>(VbCollection list, Oid oid) where T : AsnType
        {
            foreach (Vb v in list)
            {
                if (v.Oid == oid && v.Value is T)
                {
                    return (T)v.Value;
                }
            }
            throw new SnmpComException(SnmpErrorCode.GetFail, "UPS gave no value for " + oid);
        }

        public static string GetStringFromList(VbCollection list, Oid oid)
        {
            return GetFromList<OctetString>(list, oid).ToString();
        }

        public static int GetIntFromList(VbCollection list, Oid oid)
        {
            return GetFromList<Integer32>(list, oid).Value;
        }

        // TimeTicks are hundredths of a second: gives seconds
        public static uint GetTimeTicksFromList(VbCollection list, Oid oid)
        {
            return GetFromList<TimeTicks>(list, oid).Value / 100;
        }
    }
}
