// A stand-in for the SIMATIC RF670R reader device (not the device's software). It serves the reader's
// XML-over-TCP interface on 127.0.0.1 from its own state: the tags in its field, antennas, configuration,
// protocol config, IO, IP config and clock. Commands change that state; typed lines (Type) change what is
// in the field and send the reports. The tests run it in-process on port 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace RF670R_Reader
{
    public class ReaderDevice
    {
        public const string Usage = "typed lines: antenna NAME POWER CABLELOSS GAIN RSSITHRESHOLD | "
            + "tag TAGID [source=S] [antenna=A] [rssi=R] [password=P] [event=E] [FIELDNAME=HEX]... | "
            + "lose TAGID | rssi TAGID VALUE | input PORT High|Low | alarm NUMBER [NAME=VALUE]... TEXT... | quit";

        class Tag
        {
            public string m_tagID;
            public string m_source;
            public string m_antennaName;
            public string m_rSSI = "0";
            /// <summary>
            /// A tag keeps one password, held apart from its banks, for writes to a locked tag and
            /// for the kill, lock and read-protect actions. In an EPC Gen2 tag the access password
            /// lives in the Reserved bank and kill checks a separate kill password. Here, writing
            /// bank 0 changes neither check, and kill accepts the same password as lock.
            /// </summary>
            public string m_password = "00000000";
            public Dictionary<string, string> m_fields = new Dictionary<string, string>();
            /// <summary>
            /// A single lock flag covers the whole tag, whereas Gen2 locks each memory bank and
            /// each password separately.
            /// </summary>
            public bool m_locked;
            public bool m_readProtected;
            /// <summary>
            /// Every bank here has the same fixed size, whereas a Gen2 chip sizes each bank itself.
            /// Gen2 also stores the EPC in bank 1, but here m_tagID is held apart from it: writing
            /// bank 1 leaves the reported ID unchanged, and writeTagID leaves bank 1 unchanged.
            /// </summary>
            public byte[][] m_banks = { new byte[BankSize], new byte[BankSize], new byte[BankSize], new byte[BankSize] };
        }

        // the bytes of each memory bank of a tag: Reserved, EPC, TID and USER_MEMORY
        const int BankSize = 64;

        class Antenna
        {
            public string m_name;
            public int m_power;
            public float m_cableLoss;
            public float m_gain;
            public int m_rSSIThreshold;
        }

        private readonly object m_lock = new object();
        private TcpListener m_listener;
        private readonly List<TcpClient> m_connections = new List<TcpClient>();
        private readonly TextWriter m_log;
        private int m_reportId = 0;

        // the device's identity
        private readonly string m_readerType = "SIMATIC_RF670R";
        /// <summary>
        /// These identity strings are fixed, and getReaderStatus returns them as they are, whereas
        /// a real reader reports its own order number and hardware and firmware versions.
        /// </summary>
        private readonly string m_mLFB = "6GT2811-6AA10";
        private readonly string m_hWVersion = "1.0";
        private readonly string m_fWVersion = "2.0";
        private readonly string[] m_subVersions = { "V2.0", "V1.1" };
        private readonly string[] m_versions = { "V1.0" };

        // its state
        private readonly List<Tag> m_tags = new List<Tag>();
        private readonly List<string> m_sources = new List<string> { "Readpoint_1" };
        private readonly List<Antenna> m_antennas = new List<Antenna>();
        private string m_configData = "";
        private string m_configType = "USER";
        private int m_configID = 0;
        private Dictionary<string, string> m_protocolConfig = new Dictionary<string, string>
        {
            { "initialQ", "4" }, { "profile", "0" }, { "channels", "4,7,10,13" },
            { "retry", "3" }, { "idLength", "12" }, { "writeBoost", "0.00" }
        };
        private readonly Dictionary<string, string> m_ipConfig = new Dictionary<string, string>();
        private char[] m_inValue = "0000".ToCharArray();
        private char[] m_outValue = "0000".ToCharArray();
        private DateTimeOffset m_clockSetTo = DateTimeOffset.Now;
        private DateTime m_clockSetAt = DateTime.UtcNow;
        private bool m_reading = false;

        public ReaderDevice(int port, TextWriter log)
        {
            // The device listens only on the loopback address, so only clients on the same machine
            // can connect, whereas a real reader is reached over its network interface.
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_log = log;
        }

        public int Port
        {
            get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            m_listener.Start();
            Thread thread = new Thread(AcceptThread);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (m_lock)
            {
                foreach (TcpClient client in m_connections)
                {
                    client.Close();
                }
                m_connections.Clear();
            }
        }

        string Now()
        {
            return (m_clockSetTo + (DateTime.UtcNow - m_clockSetAt)).ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        }

        #region connections

        void AcceptThread()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    lock (m_lock)
                    {
                        m_connections.Add(client);
                    }
                    Thread thread = new Thread(ReceiveThread);
                    thread.IsBackground = true;
                    thread.Start(client);
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        void ReceiveThread(object data)
        {
            TcpClient client = (TcpClient)data;
            StringBuilder received = new StringBuilder();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    received.Append(Encoding.UTF8.GetString(buffer, 0, count));
                    string text = received.ToString();
                    int end;
                    while ((end = text.IndexOf("</frame>")) >= 0)
                    {
                        end += "</frame>".Length;
                        string frame = text.Substring(0, end);
                        text = text.Substring(end);
                        int start = frame.IndexOf("<frame");
                        if (start >= 0)
                        {
                            HandleFrame(client, frame.Substring(start));
                        }
                    }
                    received.Clear();
                    received.Append(text);
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException || e is InvalidOperationException))
                {
                    m_log.WriteLine("error: " + e.Message);
                }
            }
            Close(client);
        }

        void Close(TcpClient client)
        {
            lock (m_lock)
            {
                m_connections.Remove(client);
            }
            client.Close();
        }

        void Send(TcpClient client, XElement frame)
        {
            string text = frame.ToString(SaveOptions.DisableFormatting);
            m_log.WriteLine("send " + text);
            byte[] bytes = Encoding.UTF8.GetBytes(text + "\r\n");
            try
            {
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                // the connection went away; its receive thread closes it
            }
        }

        void SendReport(string kind, XElement content)
        {
            lock (m_lock)
            {
                m_reportId++;
                XElement frame = new XElement("frame", new XElement(kind, new XElement("id", m_reportId), content));
                foreach (TcpClient client in m_connections.ToArray())
                {
                    Send(client, frame);
                }
            }
        }

        #endregion

        #region commands

        class CommandError : Exception
        {
            public int m_resultCode;
            public string m_name;

            public CommandError(int resultCode, string name, string cause)
                : base(cause)
            {
                m_resultCode = resultCode;
                m_name = name;
            }
        }

        void HandleFrame(TcpClient client, string text)
        {
            m_log.WriteLine("recv " + Regex.Replace(text, @"\s*[\r\n]+\s*", ""));
            XElement frame;
            try
            {
                frame = XElement.Parse(text);
            }
            catch (System.Xml.XmlException e)
            {
                m_log.WriteLine("error: " + e.Message);
                return;
            }
            XElement cmd = frame.Element("cmd");
            if (cmd == null)
            {
                return;
            }
            string id = (string)cmd.Element("id");
            XElement command = cmd.Elements().FirstOrDefault(e => e.Name != "id");
            string name = command == null ? "cmd" : command.Name.LocalName;

            lock (m_lock)
            {
                try
                {
                    object[] returnValue = Execute(name, command);
                    Send(client, new XElement("frame", new XElement("reply", new XElement("id", id), new XElement("resultCode", 0),
                        new XElement(name, returnValue.Length > 0 ? new XElement("returnValue", returnValue) : null))));
                }
                catch (CommandError e)
                {
                    Send(client, new XElement("frame", new XElement("reply", new XElement("id", id), new XElement("resultCode", e.m_resultCode),
                        new XElement("error", new XElement("name", e.m_name), new XElement("cause", e.Message)))));
                    return;
                }

                if (name == "hostGoodbye" || name == "resetReader")
                {
                    Close(client);
                }
                else if (name == "startReader" || (name == "triggerSource" && (string)command.Element("triggerMode") == "Single"))
                {
                    string source = (string)command.Element("sourceName");
                    SendTagEventReport(m_tags.Where(t => source == null || t.m_source == source), "Observed");
                }
            }
        }

        object[] Execute(string name, XElement command)
        {
            switch (name)
            {
                case "hostGreetings":
                    SetReaderMode(command);
                    string version = command.Descendants("version").Select(v => v.Value).FirstOrDefault(v => m_versions.Contains(v));
                    if (version == null)
                    {
                        throw new CommandError(4, "VersionNotSupported", "the reader supports " + string.Join(",", m_versions));
                    }
                    return new object[] { new XElement("version", version), new XElement("configID", m_configID), new XElement("configType", m_configType) };
                case "hostGoodbye":
                    SetReaderMode(command);
                    return new object[0];
                case "heartBeat":
                case "resetReader":
                    return new object[0];
                case "getReaderStatus":
                    return new object[] { new XElement("readerType", m_readerType), new XElement("readerMode", m_reading ? "Run" : "Stop"),
                        new XElement("mLFB", m_mLFB), new XElement("hWVersion", m_hWVersion), new XElement("fWVersion", m_fWVersion),
                        new XElement("subVersions", m_subVersions.Select(v => new XElement("version", v))) };
                case "startReader":
                    m_reading = true;
                    return new object[0];
                case "stopReader":
                    m_reading = false;
                    return new object[0];
                case "triggerSource":
                    Source(command);
                    string mode = (string)command.Element("triggerMode");
                    if (mode == "Start" || mode == "Stop")
                    {
                        m_reading = mode == "Start";
                    }
                    return new object[0];
                case "getConfigVersion":
                    return new object[] { new XElement("configID", m_configID), new XElement("configType", m_configType) };
                case "getConfiguration":
                    return new object[] { new XElement("configID", m_configID), new XElement("configData", new XCData(m_configData)) };
                case "setConfiguration":
                    m_configData = ((string)command.Element("configData") ?? "").Trim();
                    m_configID++;
                    return new object[] { new XElement("configID", m_configID) };
                case "getAntennaConfig":
                    return m_antennas.Select(a => new XElement("antenna", new XElement("antennaName", a.m_name), new XElement("power", a.m_power),
                        new XElement("cableLoss", a.m_cableLoss), new XElement("gain", a.m_gain), new XElement("rSSIThreshold", a.m_rSSIThreshold))).ToArray();
                case "getProtocolConfig":
                    return m_protocolConfig.Select(p => new XElement(p.Key, p.Value)).ToArray();
                case "setProtocolConfig":
                    foreach (XElement e in command.Elements())
                    {
                        m_protocolConfig[e.Name.LocalName] = e.Value;
                    }
                    return new object[0];
                case "getIO":
                    return new object[] { new XElement("inValue", new string(m_inValue)), new XElement("outValue", new string(m_outValue)) };
                case "setIO":
                    string outValue = ((string)command.Element("outValue") ?? "").PadLeft(m_outValue.Length, 'X');
                    for (int i = 0; i < m_outValue.Length; i++)
                    {
                        char c = outValue[outValue.Length - m_outValue.Length + i];
                        if (c != 'X')
                        {
                            m_outValue[i] = c;
                        }
                    }
                    return new object[0];
                case "setIPConfig":
                    foreach (XElement e in command.Elements())
                    {
                        m_ipConfig[e.Name.LocalName] = e.Value;
                    }
                    return new object[0];
                case "setTime":
                    m_clockSetTo = DateTimeOffset.Parse((string)command.Element("utcTime"), CultureInfo.InvariantCulture);
                    m_clockSetAt = DateTime.UtcNow;
                    return new object[0];
                case "getTime":
                    return new object[] { new XElement("utcTime", Now()) };
                case "setAntennaConfig":
                    foreach (XElement e in command.Elements("antenna"))
                    {
                        string antennaName = (string)e.Element("antennaName");
                        Antenna a = m_antennas.FirstOrDefault(x => x.m_name == antennaName);
                        if (a == null)
                        {
                            a = new Antenna { m_name = antennaName };
                            m_antennas.Add(a);
                        }
                        a.m_power = (int?)e.Element("power") ?? a.m_power;
                        a.m_cableLoss = (float?)e.Element("cableLoss") ?? a.m_cableLoss;
                        a.m_gain = (float?)e.Element("gain") ?? a.m_gain;
                        a.m_rSSIThreshold = (int?)e.Element("rSSIThreshold") ?? a.m_rSSIThreshold;
                    }
                    return new object[0];
                case "readTagIDs":
                    return Targets(command).Select(t => TagElement(t, null)).ToArray();
                case "readTagField":
                    List<string> fieldNames = command.Descendants("fieldName").Select(f => f.Value).ToList();
                    return Targets(command).Select(t => TagElement(t, !t.m_readProtected,
                        t.m_readProtected ? null : t.m_fields.Where(f => fieldNames.Contains(f.Key)).Select(f => FieldElement(f)))).ToArray();
                case "readTagMemory":
                    return Targets(command).Select(t => TagElement(t, !t.m_readProtected, t.m_readProtected ? null
                        : command.Elements("tagField").Select(f => new XElement("tagField", f.Element("bank"), f.Element("startAddress"),
                            f.Element("dataLength"), new XElement("data", Convert.ToHexString(Memory(t, f, (int)f.Element("dataLength")))))))).ToArray();
                case "writeTagMemory":
                case "writeTagField":
                    return Writable(command).Select(t =>
                    {
                        foreach (XElement f in command.Elements("tagField"))
                        {
                            if (name == "writeTagField")
                            {
                                t.m_fields[(string)f.Element("fieldName")] = (string)f.Element("data");
                                continue;
                            }
                            byte[] data = Convert.FromHexString((string)f.Element("data"));
                            data.CopyTo(Memory(t, f, data.Length));
                        }
                        return TagElement(t, true);
                    }).ToArray();
                case "writeTagID":
                    foreach (Tag t in Writable(command))
                    {
                        t.m_tagID = (string)command.Element("newID");
                    }
                    return new object[0];
                case "killTag":
                    // Removing the tag from m_tags stands for a Gen2 kill, after which a real tag
                    // no longer answers. Here the check uses the tag's single password rather than
                    // a separate kill password.
                    return TagAction(command, t => m_tags.Remove(t));
                case "lockTagBank":
                    // Any '1' anywhere in lockAction locks the whole tag, and anything else
                    // unlocks it. No bank or lock action is told apart, whereas Gen2 applies the
                    // lock only to the banks and passwords it names.
                    return TagAction(command, t => t.m_locked = ((string)command.Element("lockAction") ?? "").Contains('1'));
                case "nXP_SetReadProtect":
                    return TagAction(command, t => t.m_readProtected = true);
                case "nXP_ResetReadProtect":
                    return TagAction(command, t => t.m_readProtected = false);
                default:
                    throw new CommandError(1, "UnknownCommand", "the reader has no command '" + name + "'");
            }
        }

        void SetReaderMode(XElement command)
        {
            string mode = (string)command.Element("readerMode");
            if (mode == "Run" || mode == "Stop")
            {
                m_reading = mode == "Run";
            }
        }

        string Source(XElement command)
        {
            string source = (string)command.Element("sourceName");
            if (!m_sources.Contains(source))
            {
                throw new CommandError(2, "SourceNotFound", "the reader has no source '" + source + "'");
            }
            return source;
        }

        List<Tag> Targets(XElement command)
        {
            string source = Source(command);
            string tagID = (string)command.Element("tagID");
            List<Tag> tags = m_tags.Where(t => t.m_source == source && (tagID == null || t.m_tagID == tagID)).ToList();
            if (tagID != null && tags.Count == 0)
            {
                throw new CommandError(3, "TagNotFound", "no tag '" + tagID + "' at source '" + source + "'");
            }
            return tags;
        }

        /// <summary>
        /// The targets of a write; a locked tag needs its password
        /// </summary>
        List<Tag> Writable(XElement command)
        {
            List<Tag> tags = Targets(command);
            foreach (Tag t in tags)
            {
                if (t.m_locked && (string)command.Element("password") != t.m_password)
                {
                    throw new CommandError(6, "TagLocked", "tag " + t.m_tagID + " is locked");
                }
            }
            return tags;
        }

        /// <summary>
        /// length bytes of the field's bank from its startAddress
        /// </summary>
        Span<byte> Memory(Tag t, XElement field, int length)
        {
            int bank = (int)field.Element("bank");
            int start = (int)field.Element("startAddress");
            if (bank < 0 || bank >= t.m_banks.Length || start < 0 || length < 0 || start + length > BankSize)
            {
                throw new CommandError(5, "MemoryOverrun", "bank " + bank + " of tag " + t.m_tagID + " has " + BankSize + " bytes");
            }
            return t.m_banks[bank].AsSpan(start, length);
        }

        object[] TagAction(XElement command, Action<Tag> action)
        {
            string password = (string)command.Element("password");
            List<XElement> result = new List<XElement>();
            foreach (Tag t in Targets(command))
            {
                bool success = password == t.m_password;
                result.Add(TagElement(t, success, null));
                if (success)
                {
                    action(t);
                }
            }
            return result.ToArray();
        }

        XElement TagElement(Tag t, bool? success, IEnumerable<XElement> fields = null)
        {
            return new XElement("tag", new XElement("tagID", t.m_tagID),
                success.HasValue ? new XElement("success", success.Value ? "True" : "False") : null,
                new XElement("utcTime", Now()), new XElement("antennaName", t.m_antennaName), new XElement("rSSI", t.m_rSSI), fields);
        }

        XElement FieldElement(KeyValuePair<string, string> field)
        {
            return new XElement("tagField", new XElement("fieldName", field.Key), new XElement("bank", 3),
                new XElement("startAddress", 0), new XElement("dataLength", field.Value.Length / 2), new XElement("data", field.Value));
        }

        #endregion

        #region reports and typed lines

        void SendTagEventReport(IEnumerable<Tag> tags, string tagEvent)
        {
            List<XElement> sources = tags.GroupBy(t => t.m_source).Select(g => new XElement("source", new XElement("sourceName", g.Key),
                g.Select(t => new XElement("tag", new XElement("tagID", t.m_tagID), new XElement("event", tagEvent),
                    new XElement("utcTime", Now()), new XElement("antennaName", t.m_antennaName), new XElement("rSSI", t.m_rSSI),
                    t.m_fields.Select(f => FieldElement(f)))))).ToList();
            if (sources.Count > 0)
            {
                SendReport("report", new XElement("ter", sources));
            }
        }

        /// <summary>
        /// Takes one typed line; false once the line is quit
        /// </summary>
        public bool Type(string line)
        {
            string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            lock (m_lock)
            {
                Tag tag = words.Length > 1 ? m_tags.FirstOrDefault(t => t.m_tagID == words[1]) : null;
                switch (words[0])
                {
                    case "quit":
                        Stop();
                        return false;
                    case "antenna":
                        if (words.Length < 6)
                        {
                            break;
                        }
                        m_antennas.RemoveAll(a => a.m_name == words[1]);
                        m_antennas.Add(new Antenna { m_name = words[1], m_power = int.Parse(words[2]),
                            m_cableLoss = float.Parse(words[3], CultureInfo.InvariantCulture),
                            m_gain = float.Parse(words[4], CultureInfo.InvariantCulture), m_rSSIThreshold = int.Parse(words[5]) });
                        return true;
                    case "tag":
                        if (words.Length < 2)
                        {
                            break;
                        }
                        if (tag == null)
                        {
                            tag = new Tag { m_tagID = words[1], m_source = m_sources[0],
                                m_antennaName = m_antennas.Count > 0 ? m_antennas[0].m_name : "Antenna01" };
                            m_tags.Add(tag);
                        }
                        string tagEvent = "Observed";
                        foreach (string word in words.Skip(2))
                        {
                            string[] pair = word.Split(new char[] { '=' }, 2);
                            string value = pair.Length > 1 ? pair[1] : "";
                            switch (pair[0])
                            {
                                case "source":
                                    tag.m_source = value;
                                    if (!m_sources.Contains(value))
                                    {
                                        m_sources.Add(value);
                                    }
                                    break;
                                case "antenna": tag.m_antennaName = value; break;
                                case "rssi": tag.m_rSSI = value; break;
                                case "password": tag.m_password = value; break;
                                case "event": tagEvent = value; break;
                                default: tag.m_fields[pair[0]] = value; break;
                            }
                        }
                        if (m_reading)
                        {
                            SendTagEventReport(new Tag[] { tag }, tagEvent);
                        }
                        return true;
                    case "lose":
                        if (tag == null)
                        {
                            break;
                        }
                        m_tags.Remove(tag);
                        if (m_reading)
                        {
                            SendTagEventReport(new Tag[] { tag }, "Lost");
                        }
                        return true;
                    case "rssi":
                        if (tag == null || words.Length < 3)
                        {
                            break;
                        }
                        tag.m_rSSI = words[2];
                        if (m_reading)
                        {
                            SendReport("report", new XElement("rssier", new XElement("tag", new XElement("sourceName", tag.m_source),
                                new XElement("tagID", tag.m_tagID), new XElement("utcTime", Now()),
                                new XElement("antennaName", tag.m_antennaName), new XElement("rSSI", tag.m_rSSI))));
                        }
                        return true;
                    case "input":
                        int port;
                        if (words.Length < 3 || !int.TryParse(words[1], out port) || port < 0 || port >= m_inValue.Length)
                        {
                            break;
                        }
                        bool high = string.Compare(words[2], "High", true) == 0;
                        m_inValue[m_inValue.Length - 1 - port] = high ? '1' : '0';
                        SendReport("report", new XElement("ioer", new XElement("io", new XElement("ioName", "Inport" + port.ToString("00")),
                            new XElement("ioEvent", high ? "High" : "Low"), new XElement("utcTime", Now()))));
                        return true;
                    case "alarm":
                        if (words.Length < 3)
                        {
                            break;
                        }
                        SendReport("alarm", new XElement("error", new XElement("errorNumber", words[1]),
                            new XElement("errorText", string.Join(" ", words.Skip(2).Where(w => !w.Contains('=')))),
                            words.Skip(2).Where(w => w.Contains('=')).Select(w => new XElement(w.Split('=')[0], w.Split('=')[1])),
                            new XElement("utcTime", Now())));
                        return true;
                }
            }
            m_log.WriteLine("not understood: " + line);
            m_log.WriteLine(Usage);
            return true;
        }

        #endregion
    }
}
