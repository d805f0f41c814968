// Stand-in for the NuGet package SnmpSharpNet (not served here): the members that AlviTix calls, written
// for this project. BER, SNMPv3 with USM (key localisation, HMAC-MD5-96, DES-CBC), discovery, UDP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace SnmpSharpNet
{
    public enum PduType { Get = 0xA0, GetNext = 0xA1, Set = 0xA3, Report = 0xA8 }
    /// <summary>
    /// Only MD5 and DES exist here, and authPriv leaves any other value without a key. The library
    /// also offers SHA1 digests and AES privacy.
    /// </summary>
    public enum AuthenticationDigests { None, MD5 }
    public enum PrivacyProtocols { None, DES }

    static class Ber
    {
        public static byte[] Tlv(int tag, params byte[][] parts)
        {
            byte[] data = parts.SelectMany(p => p).ToArray();
            int n = data.Length;
            byte[] length = n < 0x80 ? new[] { (byte)n } : n < 0x100 ? new byte[] { 0x81, (byte)n } : new byte[] { 0x82, (byte)(n >> 8), (byte)n };
            return new[] { (byte)tag }.Concat(length).Concat(data).ToArray();
        }

        public static AsnType Read(byte[] buffer, ref int pos)
        {
            byte tag = buffer[pos++];
            int length = buffer[pos++];
            if (length > 0x80)
            {
                int n = length & 0x7f;
                for (length = 0; n > 0; n--) length = length << 8 | buffer[pos++];
            }
            AsnType value = tag == 0x02 ? new Integer32() : tag == 0x04 ? new OctetString() : tag == 0x06 ? new Oid() : tag == 0x43 ? new TimeTicks() : new AsnType();
            value.Tag = tag;
            value.Data = buffer.Skip(pos).Take(length).ToArray();
            pos += length;
            return value;
        }

        public static List<AsnType> Items(AsnType sequence)
        {
            List<AsnType> items = new List<AsnType>();
            for (int pos = 0; pos < sequence.Data.Length;) items.Add(Read(sequence.Data, ref pos));
            return items;
        }

        public static byte[] Int(long value)
        {
            byte[] bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            int skip = 0;
            while (skip < 7 && (bytes[skip] == 0 && bytes[skip + 1] < 0x80 || bytes[skip] == 0xff && bytes[skip + 1] >= 0x80)) skip++;
            return Tlv(0x02, bytes.Skip(skip).ToArray());
        }

        public static long ToLong(AsnType value, bool signed)
        {
            long result = signed && value.Data.Length > 0 && value.Data[0] >= 0x80 ? -1 : 0;
            foreach (byte b in value.Data) result = result << 8 | b;
            return result;
        }
    }

    // Any BER value: its tag and content
    public class AsnType
    {
        internal byte Tag = 0x05;
        internal byte[] Data = new byte[0];

        internal byte[] Encode() { return Ber.Tlv(Tag, Data); }
    }

    public class Integer32 : AsnType
    {
        public Integer32() { Tag = 0x02; }
        public Integer32(int value) : this() { Data = Ber.Int(value).Skip(2).ToArray(); }
        public int Value { get { return (int)Ber.ToLong(this, true); } }
    }

    public class TimeTicks : AsnType
    {
        public TimeTicks() { Tag = 0x43; }
        public uint Value { get { return (uint)Ber.ToLong(this, false); } }
    }

    public class OctetString : AsnType
    {
        public OctetString() { Tag = 0x04; }
        /// <summary>
        /// Content is always decoded as UTF-8 here, while the library's ToString gives a hex string
        /// for content that is not printable.
        /// </summary>
        public override string ToString() { return Encoding.UTF8.GetString(Data); }
    }

    public class Oid : AsnType
    {
        public Oid() { Tag = 0x06; }
        public Oid(string oid) : this()
        {
            uint[] parts = oid.Split('.').Select(uint.Parse).ToArray();
            List<byte> data = new List<byte> { (byte)(parts[0] * 40 + parts[1]) };
            foreach (uint part in parts.Skip(2))
            {
                for (int shift = 28; shift > 0; shift -= 7)
                {
                    if (part >> shift != 0) data.Add((byte)(0x80 | part >> shift & 0x7f));
                }
                data.Add((byte)(part & 0x7f));
            }
            Data = data.ToArray();
        }

        uint[] Parts
        {
            get
            {
                List<uint> parts = new List<uint> { Data[0] / 40u, Data[0] % 40u };
                uint part = 0;
                foreach (byte b in Data.Skip(1))
                {
                    part = part << 7 | (uint)(b & 0x7f);
                    if (b < 0x80) { parts.Add(part); part = 0; }
                }
                return parts.ToArray();
            }
        }

        public bool IsRootOf(Oid leaf)
        {
            return leaf.Parts.Length > Parts.Length && Parts.SequenceEqual(leaf.Parts.Take(Parts.Length));
        }

        int CompareTo(Oid other)
        {
            uint[] a = Parts, b = other.Parts;
            for (int i = 0; i < a.Length && i < b.Length; i++)
            {
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            }
            return a.Length.CompareTo(b.Length);
        }

        public static bool operator ==(Oid a, Oid b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(Oid a, Oid b) { return !(a == b); }
        public static bool operator <(Oid a, Oid b) { return a.CompareTo(b) < 0; }
        public static bool operator >(Oid a, Oid b) { return a.CompareTo(b) > 0; }
        public override bool Equals(object obj) { return obj is Oid && Data.SequenceEqual(((Oid)obj).Data); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public override string ToString() { return string.Join(".", Parts); }
    }

    public class Vb { public Oid Oid; public AsnType Value; }

    public class VbCollection : List<Vb>
    {
        public void Add(Oid oid, AsnType value) { Add(new Vb { Oid = oid, Value = value }); }
        public void Add(Oid oid) { Add(oid, new AsnType()); }
        public void Add(VbCollection list) { AddRange(list); }
        public bool ContainsOid(Oid oid) { return this.Any(v => v.Oid == oid); }
    }

    public class Pdu
    {
        public PduType Type;
        public int ErrorStatus;
        public VbCollection VbList = new VbCollection();

        public Pdu(PduType type) { Type = type; }

        internal Pdu(AsnType pdu)
        {
            List<AsnType> items = Ber.Items(pdu);
            Type = (PduType)pdu.Tag;
            ErrorStatus = (int)Ber.ToLong(items[1], true);
            foreach (AsnType vb in Ber.Items(items[3]))
            {
                List<AsnType> pair = Ber.Items(vb);
                VbList.Add((Oid)pair[0], pair[1]);
            }
        }

        // A request carries values only when it sets them.
        internal byte[] Encode(int requestId)
        {
            byte[][] vbs = VbList.Select(v => Ber.Tlv(0x30, v.Oid.Encode(), Type == PduType.Set ? v.Value.Encode() : new AsnType().Encode())).ToArray();
            return Ber.Tlv((int)Type, Ber.Int(requestId), Ber.Int(0), Ber.Int(0), Ber.Tlv(0x30, vbs));
        }
    }

    // The user and the engine it talks to, as discovery finds it; without a user, messages go noAuthNoPriv.
    public class SecureAgentParameters
    {
        internal byte[] EngineId = new byte[0];
        internal int EngineBoots, EngineTime, DiscoveredAt;
        string securityName = "";
        byte[] authKey, privKey;
        int saltCount = new Random().Next();

        public void authPriv(string securityName, AuthenticationDigests authDigest, string authSecret, PrivacyProtocols privProtocol, string privSecret)
        {
            this.securityName = securityName;
            authKey = authDigest == AuthenticationDigests.MD5 ? LocalizedKey(authSecret) : null;
            privKey = privProtocol == PrivacyProtocols.DES ? LocalizedKey(privSecret) : null;
        }

        byte[] LocalizedKey(string secret)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] password = Encoding.UTF8.GetBytes(secret);
                byte[] buffer = new byte[1048576];
                for (int i = 0; i < buffer.Length; i++) buffer[i] = password[i % password.Length];
                byte[] key = md5.ComputeHash(buffer);
                return md5.ComputeHash(key.Concat(EngineId).Concat(key).ToArray());
            }
        }

        internal byte[] Des(byte[] data, byte[] salt, bool encrypt)
        {
            using (DES des = DES.Create())
            {
                des.Padding = PaddingMode.None;
                des.Key = privKey.Take(8).ToArray();
                des.IV = privKey.Skip(8).Select((b, i) => (byte)(b ^ salt[i])).ToArray();
                data = data.Concat(new byte[(8 - data.Length % 8) % 8]).ToArray();
                using (ICryptoTransform transform = encrypt ? des.CreateEncryptor() : des.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        internal byte[] Encode(Pdu pdu, int msgId)
        {
            bool auth = authKey != null, priv = auth && privKey != null;
            byte[] scopedPdu = Ber.Tlv(0x30, Ber.Tlv(0x04, EngineId), Ber.Tlv(0x04), pdu.Encode(msgId));
            byte[] salt = new byte[0];
            if (priv)
            {
                salt = BitConverter.GetBytes((long)EngineBoots << 32 | (uint)++saltCount).Reverse().ToArray();
                scopedPdu = Ber.Tlv(0x04, Des(scopedPdu, salt, true));
            }
            int time = EngineTime + (Environment.TickCount - DiscoveredAt) / 1000;
            Func<byte[], byte[]> message = digest => Ber.Tlv(0x30, Ber.Int(3),
                Ber.Tlv(0x30, Ber.Int(msgId), Ber.Int(65507), Ber.Tlv(0x04, new[] { (byte)(priv ? 7 : auth ? 5 : 4) }), Ber.Int(3)),
                Ber.Tlv(0x04, Ber.Tlv(0x30, Ber.Tlv(0x04, EngineId), Ber.Int(EngineBoots), Ber.Int(time),
                    Ber.Tlv(0x04, Encoding.UTF8.GetBytes(securityName)), Ber.Tlv(0x04, digest), Ber.Tlv(0x04, salt))),
                scopedPdu);
            if (!auth) return message(new byte[0]);
            using (HMACMD5 hmac = new HMACMD5(authKey))
            {
                return message(hmac.ComputeHash(message(new byte[12])).Take(12).ToArray());
            }
        }
    }

    public class SnmpV3Packet
    {
        public Pdu ScopedPdu;
        internal int MsgId, EngineBoots, EngineTime;
        internal byte[] EngineId;

        internal SnmpV3Packet(byte[] buffer, SecureAgentParameters param)
        {
            int pos = 0;
            List<AsnType> message = Ber.Items(Ber.Read(buffer, ref pos));
            MsgId = (int)Ber.ToLong(Ber.Items(message[1])[0], true);
            List<AsnType> security = Ber.Items(Ber.Items(message[2])[0]);
            EngineId = security[0].Data;
            EngineBoots = (int)Ber.ToLong(security[1], true);
            EngineTime = (int)Ber.ToLong(security[2], true);
            AsnType scopedPdu = message[3];
            if (scopedPdu.Tag == 0x04)
            {
                pos = 0;
                scopedPdu = Ber.Read(param.Des(scopedPdu.Data, security[5].Data, false), ref pos);
            }
            ScopedPdu = new Pdu(Ber.Items(scopedPdu)[2]);
        }
    }

    public class UdpTarget : IDisposable
    {
        readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        readonly int retry;
        int msgId = new Random().Next(0xffff);

        public UdpTarget(IPAddress peer, int port, int timeout, int retry)
        {
            this.retry = retry;
            socket.ReceiveTimeout = timeout;
            socket.Connect(peer, port);
        }

        // An empty request, answered with a Report that tells the engine ID, boots and time
        public bool Discovery(SecureAgentParameters param)
        {
            SnmpV3Packet report = Request(new Pdu(PduType.Get), new SecureAgentParameters());
            param.EngineId = report.EngineId;
            param.EngineBoots = report.EngineBoots;
            param.EngineTime = report.EngineTime;
            param.DiscoveredAt = Environment.TickCount;
            return report.EngineId.Length > 0;
        }

        public SnmpV3Packet Request(Pdu pdu, SecureAgentParameters param)
        {
            byte[] request = param.Encode(pdu, ++msgId);
            byte[] buffer = new byte[65535];
            for (int i = 0; i <= retry; i++)
            {
                socket.Send(request);
                try
                {
                    while (true)
                    {
                        int length = socket.Receive(buffer);
                        SnmpV3Packet response = new SnmpV3Packet(buffer.Take(length).ToArray(), param);
                        if (response.MsgId == msgId) return response;
                    }
                }
                catch (SocketException)
                {
                }
            }
            throw new TimeoutException("No response from " + socket.RemoteEndPoint);
        }

        public void Dispose() { socket.Close(); }
    }
}
