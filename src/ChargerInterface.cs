/*
 * Talks to a charger over a serial line using short text commands and one-line JSON replies.
 * Connect probes a named port with an ident command and sets the connected flag that every other
 * method checks. Until that flag is true, the Get methods return null and SetProfile does nothing.
 * Each call opens the shared SerialPort, clears pending input, writes a command ending in a
 * carriage return, reads one reply line and closes the port again, so the port stays closed
 * between calls. Replies are parsed into the nested data classes using the shared jsonOptions.
 */
using System;
using System.IO.Ports;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Charger_v2_Manager
{
    public class ChargerInterface
    {
        /// <summary>
        /// Members take the values 0 to 3 in declaration order.
        /// </summary>
        public enum core_models
        {
            CHARGER_CORE_2_TYPE_A,
            CHARGER_CORE_UNKNOWN1,
            CHARGER_CORE_UNKNOWN2,
            CHARGER_CORE_UNKNOWN3
        }

        public enum exp_models
        {
            EXP_NOT_INSTALLED,
            EXP_TWO_TYPE_A_15W,
            EXP_TWO_TYPE_C_15W,
            EXP_UNKNOWN2
        }

        /// <summary>
        /// Only Connect sets this flag. Every other method reads it as the gate for talking to the
        /// device.
        /// </summary>
        private bool _isConnected;

        private string _comPort = "";
        /// <summary>
        /// One SerialPort object is reused for every call, and Connect sets its name before
        /// opening. The 1000 ms ReadTimeout makes ReadLine throw a TimeoutException when no
        /// complete line arrives within one second.
        /// </summary>
        private SerialPort Port = new SerialPort("COM1", 115200, Parity.None, 8, StopBits.One)
        {
            ReadTimeout = 1000
        };
        /// <summary>
        /// Case-insensitive matching lets lowercase or mixed-case JSON keys from the device fill
        /// the PascalCase properties. The encoder escapes only what JSON strings require (quote,
        /// backslash, control characters) in the values SetProfile sends.
        /// </summary>
        private JsonSerializerOptions jsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// Reply keys are matched to these names case-insensitively. A key missing from the reply
        /// leaves 0 for the ints and null for the strings.
        /// </summary>
        public class ChargerData
        {
            public int Port1ma { get; set; }

            public string Port1led { get; set; }

            public int Port2ma { get; set; }

            public string Port2led { get; set; }

            public int Port3ma { get; set; }

            public string Port3led { get; set; }

            public int Port4ma { get; set; }

            public string Port4led { get; set; }
        }

        public class ChargerIdent
        {
            public string Ident { get; set; }
        }

        public class ChergerInfo
        {
            public string SerialNumber { get; set; }

            public uint FWVersion { get; set; }

            public uint CoreModelNum { get; set; }

            public uint DaughterModelNum { get; set; }
        }

        public class ChargerProfiles
        {
            public string Profile1 { get; set; }

            public string Profile2 { get; set; }

            public string Profile3 { get; set; }

            public string Profile4 { get; set; }

            public string Description1 { get; set; }

            public string Description2 { get; set; }

            public string Description3 { get; set; }

            public string Description4 { get; set; }

            public int Type1 { get; set; }

            public int Type2 { get; set; }

            public int Type3 { get; set; }

            public int Type4 { get; set; }
        }

        public bool IsConnected()
        {
            return _isConnected;
        }

        /// <summary>
        /// Returns false at once for an empty name. Any failure inside the try is caught and clears
        /// the flag. That covers a port that cannot open, a read timeout, bad JSON, or a JSON null
        /// reply that leaves ident null. Because the catch swallows everything, the Close below
        /// runs in every case.
        /// </summary>
        public bool Connect(string ComPort)
        {
            if (ComPort != "")
            {
                if (!_isConnected)
                {
                    // While already connected, the name is left as it is, so the probe runs on the
                    // port name already set.
                    Port.PortName = ComPort;
                }

                try
                {
                    Port.Open();
                    // Dropping stale input first makes the next ReadLine return the answer to this
                    // command rather than older bytes.
                    Port.DiscardInBuffer();
                    Port.Write("ident\r");
                    ChargerIdent ident = JsonSerializer.Deserialize<ChargerIdent>(Port.ReadLine(), jsonOptions);
                    // A reply with any other Ident leaves _isConnected and _comPort as they were.
                    if (ident.Ident == "42")
                    {
                        _isConnected = true;
                        _comPort = ComPort;
                    }
                    

                }
                catch 
                {
                    _isConnected = false;                
                }

                Port.Close();
            }
            else
            {
                _isConnected = false;
            }

            return _isConnected;
        }

        /// <summary>
        /// Returns null when not connected. Exceptions from Open, the read timeout or
        /// deserialization reach the caller, and the finally closes the port after a failed read.
        /// </summary>
        public ChargerData GetStatus()
        {
            ChargerData status = null;
            string s;
            if (_isConnected)
            {
                Port.Open();
                try
                {
                    Port.DiscardInBuffer();
                    Port.Write("status\r");
                    s = Port.ReadLine();
                }
                finally
                {
                    // Closing before parsing frees the port even if deserialization throws; the
                    // finally also frees it when the read times out.
                    Port.Close();
                }
                status = JsonSerializer.Deserialize<ChargerData>(s, jsonOptions);
            }

            return status;
        }

        /// <summary>
        /// Same exchange as GetStatus, using the info command.
        /// </summary>
        public ChergerInfo GetInfo()
        {
            ChergerInfo info = null;
            string s;
            if (_isConnected)
            {
                Port.Open();
                try
                {
                    Port.DiscardInBuffer();
                    Port.Write("info\r");
                    s = Port.ReadLine();
                }
                finally
                {
                    Port.Close();
                }
                info = JsonSerializer.Deserialize<ChergerInfo>(s, jsonOptions);
            }

            return info;
        }

        public ChargerProfiles GetProfiles()
        {
            ChargerProfiles profiles = null;
            string s;
            if (_isConnected)
            {
                Port.Open();
                try
                {
                    Port.DiscardInBuffer();
                    Port.Write("getprofiles\r");
                    s = Port.ReadLine();
                }
                finally
                {
                    Port.Close();
                }
                profiles = JsonSerializer.Deserialize<ChargerProfiles>(s, jsonOptions);
            }

            return profiles;
        }

        /// <summary>
        /// Sends one setprofile command per slot, 1 to 4, then save. Each ReadLine waits for the
        /// device's reply line before the next command is sent, and the reply content is discarded.
        /// A timeout on any of them throws and skips the remaining commands, including save; the
        /// finally still closes the port.
        /// </summary>
        public void SetProfile(ChargerProfiles Profiles)
        {
            if (_isConnected)
            {
                Port.Open();
                try
                {
                    Port.DiscardInBuffer();
                    // Values are written as JSON strings, with a missing one sent as "".
                    Port.Write($"setprofile1 {{\"Profile\":{JsonSerializer.Serialize(Profiles.Profile1 ?? "", jsonOptions)},\"Desc\":{JsonSerializer.Serialize(Profiles.Description1 ?? "", jsonOptions)},\"Type\":{Profiles.Type1}}}\r");
                    Port.ReadLine();
                    Port.Write($"setprofile2 {{\"Profile\":{JsonSerializer.Serialize(Profiles.Profile2 ?? "", jsonOptions)},\"Desc\":{JsonSerializer.Serialize(Profiles.Description2 ?? "", jsonOptions)},\"Type\":{Profiles.Type2}}}\r");
                    Port.ReadLine();
                    Port.Write($"setprofile3 {{\"Profile\":{JsonSerializer.Serialize(Profiles.Profile3 ?? "", jsonOptions)},\"Desc\":{JsonSerializer.Serialize(Profiles.Description3 ?? "", jsonOptions)},\"Type\":{Profiles.Type3}}}\r");
                    Port.ReadLine();
                    Port.Write($"setprofile4 {{\"Profile\":{JsonSerializer.Serialize(Profiles.Profile4 ?? "", jsonOptions)},\"Desc\":{JsonSerializer.Serialize(Profiles.Description4 ?? "", jsonOptions)},\"Type\":{Profiles.Type4}}}\r");
                    Port.ReadLine();
                    // No reply is read after save, so the port closes right after the write.
                    Port.Write("save\r");                
                }
                finally
                {
                    Port.Close();
                }
            }
        }
    }
}
