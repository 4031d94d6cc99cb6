/*
 * Lets the user pick a catalog service URL from a combo box prefilled with a fixed list, or type a
 * new one. On OK, a URL not already in the list is added to it, and the window is hidden rather
 * than closed so that ServiceURL can still be read.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Interaction logic for ServiceUrlWindow.xaml
    /// </summary>
    public partial class ServiceUrlWindow : Window
    {
        private List<string> _registeredURLS = new List<string>();
        public ServiceUrlWindow()
        {
            InitializeComponent();
            _registeredURLS.Add("http://localhost:8080/geonetwork/srv/en/csw");
            _registeredURLS.Add("http://geonetwork-test.example:8080/geonetwork/srv/en/csw");
            _registeredURLS.Add("http://nationaalgeoregister.nl/geonetwork/srv/en/csw");
            _registeredURLS.Add("http://www.geodata.alterra.nl/excat/csw");
            _registeredURLS.Add("http://geomatics.nlr.nl/excat/csw");
            _registeredURLS.Add("http://workstation.example:8080/geonetwork/srv/en/csw");
        }
        internal string ServiceURL
        {
            // Returns the combo box text, which may be typed text that is not among the listed
            // items.
            get { return comboBox1.Text; }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The plain list is bound once at load, so URLs added later by the OK button appear
            // only after ItemsSource is assigned again.
            comboBox1.ItemsSource = _registeredURLS;
            comboBox1.SelectedIndex = 0;
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string regURL = comboBox1.Text;
            if (!_registeredURLS.Contains(regURL))
                _registeredURLS.Add(regURL);

            // Hiding keeps this instance and its list alive, so the dialog can be shown again with
            // added URLs kept.
            Hide();
        }
    }
}
