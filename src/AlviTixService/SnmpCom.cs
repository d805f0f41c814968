/*
 * Wraps SnmpSharpNet for the UPS. Every Get, GetNext and Set goes through Request, which opens a
 * UDP target on port 161, sends one SNMPv3 PDU with the cached security parameters and turns every
 * failure into SnmpComException. Static helpers pick typed values out of a response by OID.
 * AlviTixService catches SnmpComException in Poll and Shutdown.
 */
using System;
using SnmpSharpNet;

namespace AlviTix
{
    public class SnmpComException : Exception
    {
        /// <summary>
        /// Poll shows this code's name as the short error description.
        /// </summary>
        public readonly SnmpErrorCode ErrorCode;

        public SnmpComException(SnmpErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    // SNMPv3 client of the UPS: runs discovery before the first request and again after a failure.
    public class SnmpCom
    {
        CommSettings commSettings;
        /// <summary>
        /// Null means the next Request runs discovery first; any failure sets it back to null.
        /// </summary>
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

        /// <summary>
        /// The reply must echo the value: setting 30 and getting 30 passes, while any other value
        /// throws ResponceCheckFail. A reply without the OID throws GetFail.
        /// </summary>
        public void SetInt(Oid oid, int value)
        {
            VbCollection vbList = new VbCollection();
            vbList.Add(oid, new Integer32(value));
            if (GetIntFromList(Request(PduType.Set, vbList), oid) != value)
            {
                throw new SnmpComException(SnmpErrorCode.ResponceCheckFail, "Set of " + oid + " answered with another value");
            }
        }

        VbCollection Request(PduType type, VbCollection vbList)
        {
            try
            {
                // A new target for each request, with a 1500 ms timeout and 1 retry.
                using (UdpTarget target = new UdpTarget(commSettings.ip, 161, 1500, 1))
                {
                    if (param == null)
                    {
                        param = new SecureAgentParameters();
                        // USM keys are localized to the engine ID, so authPriv must follow
                        // discovery. The same password serves for authentication and privacy.
                        if (!target.Discovery(param))
                        {
                            throw new SnmpComException(SnmpErrorCode.DiscoveryFail, "Discovery failed");
                        }
                        param.authPriv(commSettings.userName, (AuthenticationDigests)commSettings.snmpAuthentication, commSettings.password,
                            (PrivacyProtocols)commSettings.snmpPrivacy, commSettings.password);
                    }
                    Pdu pdu = new Pdu(type);
                    pdu.VbList.Add(vbList);
                    Pdu result = target.Request(pdu, param).ScopedPdu;
                    // A Report instead of a response means the agent rejected the security
                    // parameters; its first OID names the counter that was hit.
                    if (result.Type == PduType.Report)
                    {
                        throw new SnmpComException(SnmpErrorCode.WrongUserOrPassword, "Wrong user or password (" + result.VbList[0].Oid + ")");
                    }
                    if (result.ErrorStatus != 0)
                    {
                        throw new SnmpComException(type == PduType.Set ? SnmpErrorCode.SetFail : SnmpErrorCode.GetFail, "Error status " + result.ErrorStatus);
                    }
                    return result.VbList;
                }
            }
            catch (Exception e)
            {
                // Dropping the parameters forces a fresh discovery, which picks up new engine
                // boots and time after a UPS restart.
                param = null;
                // Own exceptions pass unchanged. A TimeoutException becomes NoResponce, and
                // anything else becomes UnexpectedError.
                throw e as SnmpComException ?? new SnmpComException(e is TimeoutException ? SnmpErrorCode.NoResponce : SnmpErrorCode.UnexpectedError, e.Message);
            }
        }

        static T GetFromList<T>(VbCollection list, Oid oid) where T : AsnType
        {
            // The first binding with an equal OID and a value of the asked type is used. A value
            // of another type counts as missing and throws GetFail.
            foreach (Vb v in list)
            {
                if (v.Oid == oid && v.Value is T)
                {
                    return (T)v.Value;
                }
            }
            throw new SnmpComException(SnmpErrorCode.GetFail, "No value for " + oid);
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
            // Integer division: 12345 ticks give 123 s.
            return GetFromList<TimeTicks>(list, oid).Value / 100;
        }
    }
}
