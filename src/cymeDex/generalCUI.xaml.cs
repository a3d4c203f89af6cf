/*
 * A movable WPF dialog: its mouse-down handler drags the window while the left button is held, and
 * its accept handler closes the window with a true result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Forms = System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Architecture;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Forms;

namespace cymeDex
{
    /// <summary>
    /// Interaction logic for generalCUI.xaml
    /// </summary>
    public partial class generalCUI : System.Windows.Window
    {
        public generalCUI()
        {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // DragMove throws unless the left button is down, so presses of other buttons are
            // ignored.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();

        }

        private void AcceptMg_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            this.DialogResult = true;
        }
    }
}
