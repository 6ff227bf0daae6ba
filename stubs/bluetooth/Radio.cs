// Stand-in for a rescue tool's Bluetooth dongle, behind the Windows Bluetooth LE API stand-in
// (Devices.cs). It advertises its name, pairs with the PIN made from its MAC address, offers the
// five GATT services and answers what is written to them: protobuf Msg frames
// ([length][0x01][protobuf][CRC-32]) on the console and authorisation services, SMP commands with
// CBOR bodies on the dongle firmware service (a reply longer than a notification goes out in several, as
// over the air), S-record lines on the ESC firmware service. It takes an authorisation permission when it
// is what its key gives for its address, as the token service makes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Force.Crc32;
using PeterO.Cbor;

namespace BluetoothStandIn
{
    /// <summary>The dongles within reach of the stand-in radio.</summary>
    public static class SimulatedRadio
    {
        private static readonly List<SimulatedDongle> dongles = new List<SimulatedDongle>();

        public static IReadOnlyList<SimulatedDongle> Dongles { get { lock (dongles) return dongles.ToList(); } }
        public static void Add(SimulatedDongle dongle) { lock (dongles) dongles.Add(dongle); }
        public static void Remove(SimulatedDongle dongle) { lock (dongles) dongles.Remove(dongle); }
        internal static SimulatedDongle Find(ulong address) => Dongles.FirstOrDefault(x => x.Address == address);
    }

    public class SimulatedDongle
    {
        public static readonly Guid AuthorizationService = new Guid("6D6F6720-E333-11EA-9B5C-0050C28F411F");
        public static readonly Guid AuthorizationCharacteristic = new Guid("6D6F6720-E333-11EA-9B5C-0050C28F262A");
        public static readonly Guid FirmwareService = new Guid("6D6F6722-E333-11EA-9B5C-0050C28F411F");
        public static readonly Guid FirmwareCharacteristic = new Guid("6D6F6722-E333-11EA-9B5C-0050C28F431F");
        public static readonly Guid EscFirmwareService = new Guid("6D6F6724-E333-11EA-9B5C-0050C28F411F");
        public static readonly Guid EscFirmwareCharacteristic = new Guid("6D6F6724-E333-11EA-9B5C-0050C28F431F");
        public static readonly Guid ConsoleService = new Guid("6D6F671A-E333-11EA-9B5C-0050C28F411F");
        public static readonly Guid ConsoleCharacteristic = new Guid("6D6F671A-E333-11EA-9B5C-0050C28F262A");

        private readonly object sync = new object();
        private readonly List<Dictionary<string, object>> images = new List<Dictionary<string, object>>();
        private List<byte> upload;
        private int uploadLength;

        public SimulatedDongle(string name, string macAddress, string serialNumber, string firmwareVersion)
        {
            Name = name;
            Address = Convert.ToUInt64(macAddress.Replace(":", ""), 16);
            SerialNumber = serialNumber;
            FirmwareVersion = firmwareVersion;
            images.Add(NewImage(0, Encoding.UTF8.GetBytes(firmwareVersion), firmwareVersion, true));
            // From the factory: the tool's identity strings empty (Variant str) and configuration key 0 (Variant i).
            foreach (uint item in new[] { 4096u, 4097u, 4098u, 4099u, 4101u })
                Items[item] = new byte[] { 0x2A, 0x00 };
            Items[39] = new byte[] { 0x08, 0x00 };
            Services = new Dictionary<Guid, Guid[]>
            {
                [SigUuid(0x180A)] = new[] { SigUuid(0x2A25), SigUuid(0x2A26) },
                [AuthorizationService] = new[] { AuthorizationCharacteristic },
                [FirmwareService] = new[] { FirmwareCharacteristic },
                [EscFirmwareService] = new[] { EscFirmwareCharacteristic },
                [ConsoleService] = new[] { ConsoleCharacteristic },
            };
        }

        public string Name { get; }
        public ulong Address { get; }
        public string SerialNumber { get; }
        public string FirmwareVersion { get; private set; }
        public bool IsPaired { get; internal set; }

        /// <summary>What the dongle holds per item code: the protobuf Variant last sent for it.</summary>
        public Dictionary<uint, byte[]> Items { get; } = new Dictionary<uint, byte[]>();

        /// <summary>The lines handed on to the ESC, in order.</summary>
        public List<string> EscLines { get; } = new List<string>();

        /// <summary>The bytes of each write to the ESC firmware characteristic, in order.</summary>
        public List<byte[]> EscWrites { get; } = new List<byte[]>();

        /// <summary>How many of the next lines the ESC refuses: it answers them "Error" instead of "Ready".</summary>
        public int EscRefusals { get; set; }

        internal Dictionary<Guid, Guid[]> Services { get; }

        /// <summary>The token service's key, with which the dongle checks the permissions it is sent.</summary>
        public string AuthorisationKey { get; set; }

        /// <summary>The most bytes one notification of the firmware service carries (the link's MTU less 3); longer SMP replies are split.</summary>
        public int NotificationSize { get; set; } = int.MaxValue;

        public static Guid SigUuid(ushort shortId) => new Guid(string.Format("0000{0:x4}-0000-1000-8000-00805f9b34fb", shortId));

        /// <summary>The PIN is the decimal value of the MAC address's last three bytes.</summary>
        internal bool Pair(string pin)
        {
            IsPaired = pin == (Address & 0xFFFFFF).ToString();
            return IsPaired;
        }

        internal byte[] Read(Guid characteristic)
        {
            if (characteristic == SigUuid(0x2A25)) return Encoding.UTF8.GetBytes(SerialNumber);
            if (characteristic == SigUuid(0x2A26)) return Encoding.UTF8.GetBytes(FirmwareVersion);
            return null;
        }

        /// <summary>Takes a write and gives the notifications it answers with.</summary>
        internal IList<byte[]> Write(Guid characteristic, byte[] value)
        {
            lock (sync)
            {
                if (characteristic == ConsoleCharacteristic || characteristic == AuthorizationCharacteristic)
                    return AnswerMessage(value);
                if (characteristic == FirmwareCharacteristic)
                {
                    // Only requests (read 0, write 2) are answered.
                    if (value[0] != 0 && value[0] != 2)
                        return new byte[0][];
                    var reply = AnswerSmp(value);
                    var notifications = new List<byte[]>();
                    for (int x = 0; x < reply.Length; x += NotificationSize)
                        notifications.Add(reply.Skip(x).Take(NotificationSize).ToArray());
                    return notifications;
                }
                if (characteristic == EscFirmwareCharacteristic)
                {
                    var lines = Encoding.ASCII.GetString(value).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    EscWrites.Add(value);
                    EscLines.AddRange(lines);
                    return lines.Select(x => Encoding.ASCII.GetBytes(EscRefusals > 0 && EscRefusals-- > 0 ? "Error\r\n" : "Ready\r\n")).ToList();
                }
                return new byte[0][];
            }
        }

        #region Msg frames
        /// <summary>
        /// A frame whose CRC fails is dropped. Set, Ble and Boot keep the variants sent per item;
        /// every message is answered with its command and sequence number and, per item, what the
        /// dongle now holds for it. An authorisation permission (Ble, item 8243) is answered with
        /// Variant U 1 (authenticated) or 2 (refused).
        /// </summary>
        private IList<byte[]> AnswerMessage(byte[] frame)
        {
            var body = frame.Skip(2).Take(frame.Length - 6).ToArray();
            if (frame.Length < 6 || frame[0] != frame.Length - 2 || frame[1] != 0x01 || Crc32Algorithm.Compute(body) != BitConverter.ToUInt32(frame, frame.Length - 4))
                return new byte[0][];
            var fields = ReadFields(body);
            ulong command = fields.Where(x => x.Key == 2).Select(x => (ulong)x.Value).FirstOrDefault();
            var answer = new MemoryStream();
            foreach (var field in fields.Where(x => x.Key != 7))
                WriteVarintField(answer, field.Key, (ulong)field.Value);
            foreach (var data in fields.Where(x => x.Key == 7).Select(x => ReadFields((byte[])x.Value)))
            {
                uint item = (uint)data.Where(x => x.Key == 1).Select(x => (ulong)x.Value).FirstOrDefault();
                var variant = data.Where(x => x.Key == 2).Select(x => (byte[])x.Value).FirstOrDefault();
                if (variant != null && command == 0x88 && item == AuthPermissionItem)
                    variant = new byte[] { 0x10, (byte)(Authorises(variant) ? 1 : 2) };
                if (variant != null && (command == 0x02 || command == 0x88 || command == 0x21))
                    Items[item] = variant;
                var held = new MemoryStream();
                WriteVarintField(held, 1, item);
                if (Items.TryGetValue(item, out var value))
                    WriteBytesField(held, 2, value);
                WriteBytesField(answer, 7, held.ToArray());
            }
            body = answer.ToArray();
            return new[] { new byte[] { (byte)(body.Length + 4), 0x01 }.Concat(body).Concat(BitConverter.GetBytes(Crc32Algorithm.Compute(body))).ToArray() };
        }

        private const uint AuthPermissionItem = 8243;

        /// <summary>Whether the Variant's bytes (field 6) are the HMAC-SHA256 of the address under the key.</summary>
        private bool Authorises(byte[] variant)
        {
            var permission = ReadFields(variant).Where(x => x.Key == 6).Select(x => (byte[])x.Value).FirstOrDefault();
            if (permission == null || AuthorisationKey == null)
                return false;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(AuthorisationKey)))
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(Address.ToString())).SequenceEqual(permission);
        }

        private static List<KeyValuePair<int, object>> ReadFields(byte[] bytes)
        {
            var fields = new List<KeyValuePair<int, object>>();
            int position = 0;
            while (position < bytes.Length)
            {
                ulong key = ReadVarint(bytes, ref position);
                object value;
                switch (key & 7)
                {
                    case 0: value = ReadVarint(bytes, ref position); break;
                    case 1: value = BitConverter.ToUInt64(bytes, position); position += 8; break;
                    case 2:
                        int length = (int)ReadVarint(bytes, ref position);
                        value = bytes.Skip(position).Take(length).ToArray();
                        position += length;
                        break;
                    case 5: value = (ulong)BitConverter.ToUInt32(bytes, position); position += 4; break;
                    default: throw new InvalidDataException("Unknown protobuf wire type");
                }
                fields.Add(new KeyValuePair<int, object>((int)(key >> 3), value));
            }
            return fields;
        }

        private static ulong ReadVarint(byte[] bytes, ref int position)
        {
            ulong value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = bytes[position++];
                value |= (ulong)(b & 0x7F) << shift;
                if (b < 0x80) return value;
            }
        }

        private static void WriteVarint(Stream stream, ulong value)
        {
            for (; value >= 0x80; value >>= 7)
                stream.WriteByte((byte)(value | 0x80));
            stream.WriteByte((byte)value);
        }

        private static void WriteVarintField(Stream stream, int field, ulong value)
        {
            WriteVarint(stream, (ulong)field << 3);
            WriteVarint(stream, value);
        }

        private static void WriteBytesField(Stream stream, int field, byte[] value)
        {
            WriteVarint(stream, (ulong)field << 3 | 2);
            WriteVarint(stream, (ulong)value.Length);
            stream.Write(value, 0, value.Length);
        }
        #endregion

        #region SMP (image management)
        /// <summary>
        /// Header [op, flags, length (2, big-endian), group (2), sequence, command] and a CBOR map.
        /// Image group 1: 0 lists images (read) or marks one pending / confirms slot 0 (write),
        /// 1 uploads to slot 1, 5 erases slot 1. Default group 0, command 5: reset, which swaps a
        /// pending slot 1 image into slot 0.
        /// </summary>
        private byte[] AnswerSmp(byte[] request)
        {
            int group = request[4] << 8 | request[5];
            byte command = request[7];
            var body = CBORObject.DecodeFromBytes(request.Skip(8).Take(request[2] << 8 | request[3]).ToArray());
            CBORObject answer;
            if (group == 1 && command == 0)
            {
                if (request[0] == 2 && body["confirm"]?.AsBoolean() == true)
                    images[0]["confirmed"] = true;
                else if (request[0] == 2)
                    images.Where(x => ((byte[])x["hash"]).SequenceEqual(body["hash"].GetByteString())).ToList().ForEach(x => x["pending"] = true);
                answer = CBORObject.NewMap().Add("images", CBORObject.FromObject(images)).Add("splitStatus", 0);
            }
            else if (group == 1 && command == 1)
                answer = Upload(body);
            else if (group == 1 && command == 5)
            {
                images.RemoveAll(x => (int)x["slot"] == 1);
                answer = CBORObject.NewMap().Add("rc", 0);
            }
            else if (group == 0 && command == 5)
            {
                var pending = images.FirstOrDefault(x => (int)x["slot"] == 1 && (bool)x["pending"]);
                if (pending != null)
                {
                    images[0]["slot"] = 1;
                    images[0]["active"] = false;
                    pending["slot"] = 0;
                    pending["active"] = true;
                    pending["pending"] = false;
                    images.Reverse();
                    FirmwareVersion = (string)pending["version"];
                }
                answer = CBORObject.NewMap();
            }
            else
                answer = CBORObject.NewMap().Add("rc", 8);
            var bytes = answer.EncodeToBytes();
            return new byte[] { (byte)(request[0] + 1), request[1], (byte)(bytes.Length >> 8), (byte)bytes.Length, request[4], request[5], request[6], command }.Concat(bytes).ToArray();
        }

        /// <summary>Chunks must follow on at the offset answered last; the first one carries the length.</summary>
        private CBORObject Upload(CBORObject body)
        {
            int offset = body["off"].AsInt32();
            if (offset == 0)
            {
                upload = new List<byte>();
                uploadLength = body["len"].AsInt32();
                images.RemoveAll(x => (int)x["slot"] == 1);
            }
            else if (upload == null || offset != upload.Count)
                return CBORObject.NewMap().Add("rc", 3);
            upload.AddRange(body["data"].GetByteString());
            if (upload.Count >= uploadLength)
            {
                var image = upload.ToArray();
                images.Add(NewImage(1, image, ImageVersion(image), false));
                upload = null;
                return CBORObject.NewMap().Add("rc", 0).Add("off", image.Length);
            }
            return CBORObject.NewMap().Add("rc", 0).Add("off", upload.Count);
        }

        private static Dictionary<string, object> NewImage(int slot, byte[] image, string version, bool running)
        {
            using (var sha = SHA256.Create())
                return new Dictionary<string, object>
                {
                    ["slot"] = slot, ["version"] = version, ["hash"] = sha.ComputeHash(image), ["bootable"] = true,
                    ["pending"] = false, ["confirmed"] = running, ["active"] = running, ["permanent"] = false,
                };
        }

        /// <summary>The version in an MCUboot image header (magic 0x96f3b83d), else 0.0.0.</summary>
        private static string ImageVersion(byte[] image)
        {
            if (image.Length < 28 || BitConverter.ToUInt32(image, 0) != 0x96f3b83d)
                return "0.0.0";
            return $"{image[20]}.{image[21]}.{BitConverter.ToUInt16(image, 22)}";
        }
        #endregion
    }
}
