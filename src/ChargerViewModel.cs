/*
 * Holds the display state for one charger as bindable properties and announces changes through
 * INotifyPropertyChanged. Text properties for identity, per-port current and LED, profile
 * descriptions and visibility strings raise a notification only when their value actually changes.
 * Each port's mode is a single integer, 1, 2 or 3, exposed through three bool views named Auto,
 * Static and Custom that bindings read and write. Setting a profile description also drives that
 * port's Custom visibility and resets its mode to Auto when the description is empty. The
 * constructor fills the initial display values and puts every port on Auto.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Charger_v2_Manager
{
    public class ChargerViewModel : INotifyPropertyChanged
    {
        private string _serialNumber;
        private string _model;
        private string _fwVersion;
        private string _port1current;
        private string _port2current;
        private string _port3current;
        private string _port4current;
        private string _port1led;
        private string _port2led;
        private string _port3led;
        private string _port4led;
        private string _profile1description;
        private string _profile2description;
        private string _profile3description;
        private string _profile4description;
        /// <summary>
        /// These hold "Hidden" or "Visible", as assigned in this class, one per port. They show or
        /// hide the Custom mode choice.
        /// </summary>
        private string _port1customRadioVisible;
        private string _port2customRadioVisible;
        private string _port3customRadioVisible;
        private string _port4customRadioVisible;

        private bool _profileManagementApplyButtonActive;

        /// <summary>
        /// These start null and change only through their property setters.
        /// </summary>
        private string _port3GroupVisibile;
        private string _port4GroupVisibile;
        private string _port3ProfileGroupVisibile;
        private string _port4ProfileGroupVisibile;

        /// <summary>
        /// Mode per port: 1 is Auto, 2 is Static and 3 is Custom, matching the bool views below.
        /// Each starts at 1.
        /// </summary>
        private int _Port1RadioButton = 1;
        private int _Port2RadioButton = 1;
        private int _Port3RadioButton = 1;
        private int _Port4RadioButton = 1;


        /// <summary>
        /// Every plain property here follows the same pattern: compare, store, then notify under
        /// the property's own name via CallerMemberName. Assigning an equal value raises nothing.
        /// </summary>
        public string Port3GroupVisibile
        {
            get => _port3GroupVisibile;
            set
            {
                if (_port3GroupVisibile != value)
                {
                    _port3GroupVisibile = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port4GroupVisibile
        {
            get => _port4GroupVisibile;
            set
            {
                if (_port4GroupVisibile != value)
                {
                    _port4GroupVisibile = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port3ProfileGroupVisibile
        {
            get => _port3ProfileGroupVisibile;
            set
            {
                if (_port3ProfileGroupVisibile != value)
                {
                    _port3ProfileGroupVisibile = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port4ProfileGroupVisibile
        {
            get => _port4ProfileGroupVisibile;
            set
            {
                if (_port4ProfileGroupVisibile != value)
                {
                    _port4ProfileGroupVisibile = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The constructor assigns false, which equals the default, so no event is raised there.
        /// </summary>
        public bool ProfileManagementApplyButtonActive
        {
            get => _profileManagementApplyButtonActive;
            set
            {
                if (_profileManagementApplyButtonActive != value)
                {
                    _profileManagementApplyButtonActive = value;
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Written by the constructor and by the Profile1Description setter.
        /// </summary>
        public string Port1customRadioVisible
        {
            get => _port1customRadioVisible;
            set
            {
                if (_port1customRadioVisible != value)
                {
                    _port1customRadioVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port2customRadioVisible
        {
            get => _port2customRadioVisible;
            set
            {
                if (_port2customRadioVisible != value)
                {
                    _port2customRadioVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port3customRadioVisible
        {
            get => _port3customRadioVisible;
            set
            {
                if (_port3customRadioVisible != value)
                {
                    _port3customRadioVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port4customRadioVisible
        {
            get => _port4customRadioVisible;
            set
            {
                if (_port4customRadioVisible != value)
                {
                    _port4customRadioVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Holds display text such as "0 ma" from the constructor, shown exactly as stored.
        /// </summary>
        public string Port1Current
        {
            get => _port1current;
            set
            {
                if (_port1current != value)
                {
                    _port1current = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port2Current
        {
            get => _port2current;
            set
            {
                if (_port2current != value)
                {
                    _port2current = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port3Current
        {
            get => _port3current;
            set
            {
                if (_port3current != value)
                {
                    _port3current = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port4Current
        {
            get => _port4current;
            set
            {
                if (_port4current != value)
                {
                    _port4current = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// LED text per port, stored unmodified and notified only on change.
        /// </summary>
        public string Port1LED
        {
            get => _port1led;
            set
            {
                if (_port1led != value)
                {
                    _port1led = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port2LED
        {
            get => _port2led;
            set
            {
                if (_port2led != value)
                {
                    _port2led = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port3LED
        {
            get => _port3led;
            set
            {
                if (_port3led != value)
                {
                    _port3led = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Port4LED
        {
            get => _port4led;
            set
            {
                if (_port4led != value)
                {
                    _port4led = value;
                    OnPropertyChanged();
                }
            }
        }

        //Radio Button Controls
        public int Port1RadioButton
        {
            get => _Port1RadioButton;
            set
            {
                // The integer is the single source of the port's mode, and the three bool
                // properties derive from it. No notification is raised under the name
                // Port1RadioButton itself, only under the three bool names.
                if (_Port1RadioButton != value)
                {
                    _Port1RadioButton = value;
                }
                //Update all bools unconditionally
                OnPropertyChanged("Port1RadioButtonAsAuto");
                OnPropertyChanged("Port1RadioButtonAsStatic");
                OnPropertyChanged("Port1RadioButtonAsCustom");
            }
        }

        public bool Port1RadioButtonAsAuto
        {
            // For example, after Port1RadioButtonAsStatic = true the field is 2, so this getter
            // returns false, Static returns true and Custom returns false. A value outside 1 to 3
            // set through the int makes all three false.
            get => Port1RadioButton.Equals(1);
            set
            {
                // A false write is ignored, so clearing one flag never leaves the port without a
                // mode. Only a true write changes the integer.
                if (value) Port1RadioButton = 1;
            }
        }

        public bool Port1RadioButtonAsStatic
        {
            get => Port1RadioButton.Equals(2);
            set
            {
                if (value) Port1RadioButton = 2;
            }
        }

        public bool Port1RadioButtonAsCustom
        {
            get => Port1RadioButton.Equals(3);
            set
            {
                if (value) Port1RadioButton = 3;
            }
        }

        public int Port2RadioButton
        {
            get => _Port2RadioButton;
            set
            {
                // Port 2 mirrors port 1's mode handling.
                if (_Port2RadioButton != value)
                {
                    _Port2RadioButton = value;
                }
                //Update all bools unconditionally
                OnPropertyChanged("Port2RadioButtonAsAuto");
                OnPropertyChanged("Port2RadioButtonAsStatic");
                OnPropertyChanged("Port2RadioButtonAsCustom");
            }
        }

        public bool Port2RadioButtonAsAuto
        {
            get => Port2RadioButton.Equals(1);
            set
            {
                // Writing true when the mode is already 1 still re-raises the three notifications
                // through the int setter.
                if (value) Port2RadioButton = 1;
            }
        }

        public bool Port2RadioButtonAsStatic
        {
            get => Port2RadioButton.Equals(2);
            set
            {
                if (value) Port2RadioButton = 2;
            }
        }

        public bool Port2RadioButtonAsCustom
        {
            get => Port2RadioButton.Equals(3);
            set
            {
                if (value) Port2RadioButton = 3;
            }
        }

        public int Port3RadioButton
        {
            get => _Port3RadioButton;
            set
            {
                // Port 3 mirrors port 1's mode handling.
                if (_Port3RadioButton != value)
                {
                    _Port3RadioButton = value;
                }
                //Update all bools unconditionally
                OnPropertyChanged("Port3RadioButtonAsAuto");
                OnPropertyChanged("Port3RadioButtonAsStatic");
                OnPropertyChanged("Port3RadioButtonAsCustom");
            }
        }

        public bool Port3RadioButtonAsAuto
        {
            get => Port3RadioButton.Equals(1);
            set
            {
                if (value) Port3RadioButton = 1;
            }
        }

        public bool Port3RadioButtonAsStatic
        {
            get => Port3RadioButton.Equals(2);
            set
            {
                if (value) Port3RadioButton = 2;
            }
        }

        public bool Port3RadioButtonAsCustom
        {
            get => Port3RadioButton.Equals(3);
            set
            {
                if (value) Port3RadioButton = 3;
            }
        }

        public int Port4RadioButton
        {
            get => _Port4RadioButton;
            set
            {
                // Port 4 mirrors port 1's mode handling.
                if (_Port4RadioButton != value)
                {
                    _Port4RadioButton = value;
                }
                //Update all bools unconditionally
                OnPropertyChanged("Port4RadioButtonAsAuto");
                OnPropertyChanged("Port4RadioButtonAsStatic");
                OnPropertyChanged("Port4RadioButtonAsCustom");
            }
        }

        public bool Port4RadioButtonAsAuto
        {
            get => Port4RadioButton.Equals(1);
            set
            {
                if (value) Port4RadioButton = 1;
            }
        }

        public bool Port4RadioButtonAsStatic
        {
            get => Port4RadioButton.Equals(2);
            set
            {
                if (value) Port4RadioButton = 2;
            }
        }

        public bool Port4RadioButtonAsCustom
        {
            get => Port4RadioButton.Equals(3);
            set
            {
                if (value) Port4RadioButton = 3;
            }
        }

        public string Profile1Description
        {
            get => _profile1description;
            set
            {
                // An equal value returns early, so the visibility and mode below are recomputed
                // only on a real change. A switch from null to "" counts as a change.
                if (_profile1description != value)
                {                    
                    _profile1description = value;
                    OnPropertyChanged();
                    // When the description is null or empty, the Custom choice is hidden and the
                    // port is moved back to Auto, so it cannot stay on Custom. For example,
                    // setting "" after "Fast" hides the radio and sets the mode to 1. A non-empty
                    // value only makes the radio visible and keeps the current mode.
                    if (String.IsNullOrEmpty(_profile1description))
                    {
                        Port1customRadioVisible = "Hidden";
                        Port1RadioButtonAsAuto = true;
                    }
                    else
                        Port1customRadioVisible = "Visible";
                }
            }
        }

        public string Profile2Description
        {
            get => _profile2description;
            set
            {
                if (_profile2description != value)
                {
                    _profile2description = value;
                    OnPropertyChanged();
                    // Same rule as port 1, applied to port 2's radio visibility and mode.
                    if (String.IsNullOrEmpty(_profile2description))
                    {
                        Port2customRadioVisible = "Hidden";
                        Port2RadioButtonAsAuto = true;
                    }
                    else
                        Port2customRadioVisible = "Visible";
                }
            }
        }

        public string Profile3Description
        {
            get => _profile3description;
            set
            {
                if (_profile3description != value)
                {
                    _profile3description = value;
                    OnPropertyChanged();
                    // Same rule as port 1, applied to port 3.
                    if (String.IsNullOrEmpty(_profile3description))
                    {
                        Port3customRadioVisible = "Hidden";
                        Port3RadioButtonAsAuto = true;
                    }
                    else
                        Port3customRadioVisible = "Visible";
                }
            }
        }

        public string Profile4Description
        {
            get => _profile4description;
            set
            {
                if (_profile4description != value)
                {
                    _profile4description = value;
                    OnPropertyChanged();
                    // Same rule as port 1, applied to port 4.
                    if (String.IsNullOrEmpty(_profile4description))
                    {
                        Port4customRadioVisible = "Hidden";
                        Port4RadioButtonAsAuto = true;
                    }
                    else
                        Port4customRadioVisible = "Visible";
                }
            }
        }

        /// <summary>
        /// Any port number other than 1 to 4 is ignored.
        /// </summary>
        public void ClearPortProfile(int port)
        {
            switch(port)
            {
                case 1:
                    // If the description is already null, the setter returns early and changes
                    // nothing. The explicit Auto assignment that follows is what still resets the
                    // mode in that case.
                    Profile1Description = null;
                    Port1RadioButtonAsAuto = true;
                    break;
                case 2:
                    Profile2Description = null;
                    Port2RadioButtonAsAuto = true;
                    break;
                case 3:
                    Profile3Description = null;
                    Port3RadioButtonAsAuto = true;
                    break;
                case 4:
                    Profile4Description = null;
                    Port4RadioButtonAsAuto = true;
                    break;
            }
        }

        /// <summary>
        /// Identity text is stored as given and notified only on change.
        /// </summary>
        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ModelNumber
        {
            get => _model;
            set
            {
                if (_model != value)
                {
                    _model = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FWVersion
        {
            get => _fwVersion;
            set
            {
                if (_fwVersion != value)
                {
                    _fwVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Most backing fields start null, so the first assignment through each setter counts as a
        /// change and runs its logic. PropertyChanged has no subscribers yet, so those
        /// notifications reach no one. The radio fields already hold 1, but setting AsAuto still
        /// runs the int setter.
        /// </summary>
        public ChargerViewModel()
        {
            Port1Current = "0 ma";
            Port2Current = "0 ma";
            Port3Current = "0 ma";
            Port4Current = "0 ma";
            // Starting hidden matches descriptions that are still null. A later non-empty
            // description makes these visible.
            Port1customRadioVisible = "Hidden";
            Port2customRadioVisible = "Hidden";
            Port3customRadioVisible = "Hidden";
            Port4customRadioVisible = "Hidden";
            Port1RadioButtonAsAuto = true;
            Port2RadioButtonAsAuto = true;
            Port3RadioButtonAsAuto = true;
            Port4RadioButtonAsAuto = true;
            ProfileManagementApplyButtonActive = false;
        }

        /// <summary>
        /// Raised with the changed property's name; bound views subscribe to it to refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When no name is passed, CallerMemberName supplies the calling property's name, while the
        /// radio setters pass the bool property names explicitly. The null-conditional call makes
        /// this a no-op when nothing is subscribed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
