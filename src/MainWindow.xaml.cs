/*
 * Runs the main window of a manager for a charger reached through a serial port. Connect reads the
 * charger's identity, firmware level, expansion board and stored port profiles, fills the shared
 * view model TheGUI from them and starts a BackgroundWorker that polls port current and LED state
 * every half second. The four port-profile fields hold what Apply will write: they start from the
 * charger at Connect, and each port's record is then replaced by Load from a .chp JSON file or set
 * to null by Clear. Apply joins those records with the type chosen per port in the view model and
 * sends all four ports in one SetProfile call. Focus on the profiles tab cancels the polling, and
 * focus on the status tab starts it again.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.IO;
using System.Printing.IndexedProperties;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Transactions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;



namespace Charger_v2_Manager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shape of a .chp profile file as read by Load, and the per-port record Apply draws from;
        /// property names match JSON keys regardless of case because of jsonOptions.
        /// </summary>
        public class ChargerProfile
        {
            public string Description { get; set; }
            public string Profile { get; set; }
            public int Type { get; set; }
        }

        /// <summary>
        /// Polling worker, only wired in the constructor; it runs Port_status_DoWork on a pool
        /// thread until CancelAsync is called. IsBusy is checked before each start because
        /// RunWorkerAsync throws while a run is still active.
        /// </summary>
        private BackgroundWorker port_update;
        /// <summary>
        /// Firmware values below this only trigger a warning at Connect. Read with the dotted
        /// format used there, 65537 is 0x010001 and shows as 1.0.1.
        /// </summary>
        int minSupportedFirmwareLevel = 65537;
        JsonSerializerOptions jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true};
        /// <summary>
        /// One record per port holding the description and profile Apply will send; Description
        /// starts empty and Profile null until Connect reads the charger or a file is loaded.
        /// </summary>
        public ChargerProfile port1Profile = new ChargerProfile { Description = "" };
        public ChargerProfile port2Profile = new ChargerProfile { Description = "" };
        public ChargerProfile port3Profile = new ChargerProfile { Description = "" };
        public ChargerProfile port4Profile = new ChargerProfile { Description = "" };
        /// <summary>
        /// Bound as the DataContext; both the UI handlers and the polling worker write its
        /// properties.
        /// </summary>
        public ChargerViewModel TheGUI;
        /// <summary>
        /// Single connection shared by the button handlers and the polling worker.
        /// </summary>
        public ChargerInterface charger = new ChargerInterface();
        
        public MainWindow()
        {
            TheGUI = new ChargerViewModel();

            InitializeComponent();

            this.DataContext = TheGUI;
            port_update = new BackgroundWorker();
            port_update.WorkerSupportsCancellation = true;
            port_update.WorkerReportsProgress = true;
            port_update.DoWork += new DoWorkEventHandler(Port_status_DoWork);
            port_update.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Port_status_RunWorkerCompleted);
        }

        /// <summary>
        /// Nothing runs when the worker stops, whether the loop ended by cancel or by an exception
        /// thrown from GetStatus.
        /// </summary>
        private void Port_status_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the worker thread and loops until cancelled: each pass checks
        /// CancellationPending, reads status if connected, writes the four currents and LED colours
        /// to TheGUI, then sleeps 500 ms. A cancel is seen at the next pass, up to about half a
        /// second later; while disconnected the loop keeps sleeping without reading.
        /// </summary>
        private void Port_status_DoWork(object? sender, DoWorkEventArgs e)
        {
            ChargerInterface.ChargerData data;

            while (true)
            {
                if (port_update.CancellationPending == true)
                {
                    // Setting e.Cancel marks the run as cancelled in the arguments
                    // RunWorkerCompleted receives.
                    e.Cancel = true;
                    return;
                }

                if (charger.IsConnected() == true)
                {
                    data = charger.GetStatus();

                    // Each current is shown as the raw number plus a ma suffix, so 850 becomes
                    // "850 ma".
                    TheGUI.Port1Current = $"{data.Port1ma} ma";
                    TheGUI.Port2Current = $"{data.Port2ma} ma";
                    TheGUI.Port3Current = $"{data.Port3ma} ma";
                    TheGUI.Port4Current = $"{data.Port4ma} ma";

                    // Device LED names map to display colours: off to white, red to red, green to
                    // LightGreen. Any other value keeps the colour from the previous poll. The
                    // same mapping repeats for ports 2 to 4.
                    switch (data.Port1led)
                    {
                        case "off":
                            TheGUI.Port1LED = "white";
                            break;
                        case "red":
                            TheGUI.Port1LED = "red";
                            break;
                        case "green":
                            TheGUI.Port1LED = "LightGreen";
                            break;
                        default: break;
                    }
                    switch (data.Port2led)
                    {
                        case "off":
                            TheGUI.Port2LED = "white";
                            break;
                        case "red":
                            TheGUI.Port2LED = "red";
                            break;
                        case "green":
                            TheGUI.Port2LED = "LightGreen";
                            break;
                        default: break;
                    }
                    switch (data.Port3led)
                    {
                        case "off":
                            TheGUI.Port3LED = "white";
                            break;
                        case "red":
                            TheGUI.Port3LED = "red";
                            break;
                        case "green":
                            TheGUI.Port3LED = "LightGreen";
                            break;
                        default: break;
                    }
                    switch (data.Port4led)
                    {
                        case "off":
                            TheGUI.Port4LED = "white";
                            break;
                        case "red":
                            TheGUI.Port4LED = "red";
                            break;
                        case "green":
                            TheGUI.Port4LED = "LightGreen";
                            break;
                        default: break;
                    }
                }

                // The sleep sets the poll period and keeps the loop from spinning while no charger
                // is connected.
                Thread.Sleep(500);
            }
        }

        private void SerialPortComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // The list is rebuilt on every open so ports added or removed since the last look
            // appear; clearing first stops names being listed twice.
            this.SerialPortComboBox.Items.Clear();

            string[] ports = SerialPort.GetPortNames();

            foreach (string port in ports)
            {
                SerialPortComboBox.Items.Add(port);
            }
        }

        /// <summary>
        /// Connects on the port name typed or picked in the combo box and, on success, loads
        /// identity, firmware, model text and profiles into the view model before polling starts. A
        /// failed Connect only shows a message and changes nothing else.
        /// </summary>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            String charger_model="";


            if (charger.Connect($"{SerialPortComboBox.Text}") == true)
            {
                ChargerInterface.ChergerInfo charger_info = charger.GetInfo();
                
                TheGUI.SerialNumber = charger_info.SerialNumber;
                // Each of the low three bytes becomes one dotted part: 65538, which is 0x010002,
                // gives 1.0.2. The top byte is not shown.
                TheGUI.FWVersion = $"{(charger_info.FWVersion >> 16) & 0xFF}.{(charger_info.FWVersion >> 8) & 0xFF}.{(charger_info.FWVersion & 0xFF)}";
                
                // Older firmware only produces a warning; connection and the setup below continue.
                if (charger_info.FWVersion < minSupportedFirmwareLevel)
                {
                    MessageBox.Show("Please update the charger manager software.");
                }
                
                //Profile Management Tab Setup
                TheGUI.ProfileManagementApplyButtonActive = true;
                
                // A core number with no matching case leaves charger_model empty, so only an
                // expansion line, if any, is shown.
                switch ((ChargerInterface.core_models)charger_info.CoreModelNum)
                {
                    case ChargerInterface.core_models.CHARGER_CORE_2_TYPE_A:
                        charger_model = "Charger v2 Core HW1.1 (2 x 12.5w Smart Type A)"; break;
                    case ChargerInterface.core_models.CHARGER_CORE_UNKNOWN1:
                        charger_model = "Core unknown, please update manager software"; break;
                    case ChargerInterface.core_models.CHARGER_CORE_UNKNOWN2:
                        charger_model = "Core unknown, please update manager software"; break;
                    case ChargerInterface.core_models.CHARGER_CORE_UNKNOWN3:
                        charger_model = "Core unknown, please update manager software"; break;
                    default: break;
                }

                // Only daughter model 0 hides ports 3 and 4 on both tabs. Model 2 hides only their
                // profile groups, so their status still shows. They are made visible first, so a
                // group hidden for an earlier unit shows again for a four-port one.
                TheGUI.Port3GroupVisibile = "visible";
                TheGUI.Port4GroupVisibile = "visible";
                TheGUI.Port3ProfileGroupVisibile = "visible";
                TheGUI.Port4ProfileGroupVisibile = "visible";
                // Expansion text is appended after a newline to the core text; EXP_NOT_INSTALLED
                // adds no line, and an unmatched number adds nothing and keeps all four groups
                // visible.
                switch ((ChargerInterface.exp_models)charger_info.DaughterModelNum)
                {
                    case ChargerInterface.exp_models.EXP_NOT_INSTALLED:
                        TheGUI.Port3GroupVisibile = "hidden";
                        TheGUI.Port4GroupVisibile = "hidden";
                        TheGUI.Port3ProfileGroupVisibile = "hidden";
                        TheGUI.Port4ProfileGroupVisibile = "hidden";
                        break;
                    case ChargerInterface.exp_models.EXP_TWO_TYPE_A_15W:
                        charger_model += "\nCharger Type A expansion HW1.1 (2 x 12.5w Smart Type A)"; break;
                    case ChargerInterface.exp_models.EXP_TWO_TYPE_C_15W:
                        TheGUI.Port3ProfileGroupVisibile = "hidden";
                        TheGUI.Port4ProfileGroupVisibile = "hidden";
                        charger_model += "\nCharger Type C expansion HW1.3 (2 x 15w Type C)";
                        break;
                    case ChargerInterface.exp_models.EXP_UNKNOWN2:
                        charger_model += "\nCore unknown, please update manager software"; break;
                    default: break;
                }

                TheGUI.ModelNumber = charger_model;

                // Descriptions, profiles and types come from the device, so Apply sends back what
                // the charger holds for any port not loaded from a file since this Connect.
                ChargerInterface.ChargerProfiles charger_profile = charger.GetProfiles();

                TheGUI.Profile1Description = charger_profile.Description1;
                TheGUI.Profile2Description = charger_profile.Description2;
                TheGUI.Profile3Description = charger_profile.Description3;
                TheGUI.Profile4Description = charger_profile.Description4;

                port1Profile.Profile = charger_profile.Profile1;
                port1Profile.Description = charger_profile.Description1;
                port2Profile.Profile = charger_profile.Profile2;
                port2Profile.Description = charger_profile.Description2;
                port3Profile.Profile = charger_profile.Profile3;
                port3Profile.Description = charger_profile.Description3;
                port4Profile.Profile = charger_profile.Profile4;
                port4Profile.Description = charger_profile.Description4;

                // Per-port type goes from the device into the view model; Apply later reads it
                // back from there, not from the port records.
                TheGUI.Port1RadioButton = charger_profile.Type1;
                TheGUI.Port2RadioButton = charger_profile.Type2;
                TheGUI.Port3RadioButton = charger_profile.Type3;
                TheGUI.Port4RadioButton = charger_profile.Type4;

                //Start status polling
                if (port_update.IsBusy == false)
                {
                    // Reconnecting while polling already runs keeps the existing worker, since
                    // RunWorkerAsync throws when IsBusy is true.
                    port_update.RunWorkerAsync();
                }

            }
            else
            {
                MessageBox.Show("Select port is not connected to a Charger.");
            }
        }

        /// <summary>
        /// Restarts polling when the status tab gains focus, only if a charger is connected and no
        /// run is active. Shortly after the profiles tab cancels polling, the old run may still be
        /// in its sleep with IsBusy true, and then nothing starts.
        /// </summary>
        private void PortStatusTab_GotFocus(object sender, RoutedEventArgs e)
        {
            if (charger.IsConnected() == true)
            {
                if (port_update.IsBusy == false)
                {
                    port_update.RunWorkerAsync();
                }
            }
        }

        private void PortStatusTab_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ProfilesAssignmentTab_GotFocus(object sender, RoutedEventArgs e)
        {
            // CancelAsync only sets the flag; the loop stops at its next pass, so polling can
            // write once more after this.
            port_update.CancelAsync();
        }

        /// <summary>
        /// Reads one profile from a .chp JSON file and stores it for the port named by the button's
        /// Tag, P1Load to P4Load. Only Description and Profile are copied; the file's Type is not
        /// used and the port's type stays with its radio button. Nothing reaches the charger until
        /// Apply.
        /// </summary>
        public void ProfileLoadButton_Click(object sender, RoutedEventArgs e)
        {
            ChargerProfile profile;
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "Charger Profiles (*.chp)|*.chp";
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // An unreadable file or a bad JSON body is caught below, shown, and leaves the
                    // port unchanged.
                    string jsonString = File.ReadAllText(openFileDialog.FileName);

                    profile = JsonSerializer.Deserialize<ChargerProfile>(jsonString, jsonOptions);

                    // A sender that is not a Button with a string Tag, or an unknown Tag, still
                    // reads the file but changes no port.
                    if (sender is Button pressed && pressed.Tag is string str)
                    {
                        switch (str)
                        {
                            case "P1Load":
                                port1Profile.Description = profile.Description;
                                port1Profile.Profile = profile.Profile;
                                TheGUI.Profile1Description = port1Profile.Description;
                                break;
                            case "P2Load":
                                port2Profile.Description = profile.Description;
                                port2Profile.Profile = profile.Profile;
                                TheGUI.Profile2Description = port2Profile.Description;
                                break;
                            case "P3Load":
                                port3Profile.Description = profile.Description;
                                port3Profile.Profile = profile.Profile;
                                TheGUI.Profile3Description = port3Profile.Description;
                                break;                            
                            case "P4Load":
                                port4Profile.Description = profile.Description;
                                port4Profile.Profile = profile.Profile;
                                TheGUI.Profile4Description = port4Profile.Description;
                                break;
                            default: break;
                        }

                    }
                }
                catch
                { 
                    MessageBox.Show("The profile file could not be loaded.");
                }
            }            
        }

        /// <summary>
        /// Sets the tagged port's description and profile to null, so the next Apply sends nulls
        /// for that port, and passes the port number 1 to 4 to TheGUI.ClearPortProfile. An unknown
        /// Tag does nothing.
        /// </summary>
        private void ProfileClearButton_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button pressed && pressed.Tag is String str)
            {
                switch(str)
                {
                    case "P1Clear":
                        port1Profile.Description = null;
                        port1Profile.Profile = null;
                        TheGUI.ClearPortProfile(1);
                        break;
                    case "P2Clear":
                        port2Profile.Description = null;
                        port2Profile.Profile = null;
                        TheGUI.ClearPortProfile(2);
                        break;
                    case "P3Clear":
                        port3Profile.Description = null;
                        port3Profile.Profile = null;
                        TheGUI.ClearPortProfile(3);
                        break;
                    case "P4Clear":
                        port4Profile.Description = null;
                        port4Profile.Profile = null;
                        TheGUI.ClearPortProfile(4);
                        break;
                    default:
                        break;
                }
            }           
        }

        /// <summary>
        /// Builds one ChargerProfiles value for all four ports and writes it in a single SetProfile
        /// call, so untouched ports resend what Connect read or what was last loaded or cleared.
        /// Types come from the view model's radio button properties, and ports 3 and 4 are sent
        /// even when their groups are hidden.
        /// </summary>
        private void ApplyProfileChangesButton_Click(object sender, RoutedEventArgs e)
        {
            ChargerInterface.ChargerProfiles profiles = new ChargerInterface.ChargerProfiles();

            profiles.Profile1 = port1Profile.Profile;
            profiles.Description1 = port1Profile.Description;
            profiles.Type1 = TheGUI.Port1RadioButton;

            profiles.Profile2 = port2Profile.Profile;
            profiles.Description2 = port2Profile.Description;
            profiles.Type2 = TheGUI.Port2RadioButton;

            profiles.Profile3 = port3Profile.Profile;
            profiles.Description3 = port3Profile.Description;
            profiles.Type3 = TheGUI.Port3RadioButton;

            profiles.Profile4 = port4Profile.Profile;
            profiles.Description4 = port4Profile.Description;
            profiles.Type4 = TheGUI.Port4RadioButton;

            // A charger that is unplugged or does not answer throws here; that is shown instead
            // of closing the program.
            try
            {
                charger.SetProfile(profiles);
            }
            catch
            {
                MessageBox.Show("The profiles could not be written to the charger.");
            }

        }
    }
}
