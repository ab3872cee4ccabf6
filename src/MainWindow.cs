using System.IO.Ports;
using System.Printing.IndexedProperties;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Charger_v2_Manager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {

    }
}
