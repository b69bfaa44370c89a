/*
 * About dialog that fills its text box with a license notice and shows the running assembly's
 * version in the title label. Two clickable labels open web pages through the shell and switch the
 * window cursor to a hand on enter and back to an arrow on leave. The update button queues a
 * manual version check on the dialog's dispatcher, and OK returns focus to the owner window before
 * closing.
 */
#region using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Reflection;

#endregion

namespace TitloviDownloader
{
    /// <summary>
    /// Interaction logic for winAbout.xaml
    /// </summary>
    public partial class winAbout : Window
    {
        delegate void ProvjeriUpdate();
        private Version verzija = new Version();

        public winAbout()
        {
            InitializeComponent();
         
            txtAbout.AppendText("This program is free software; you can redistribute it and/or modify it under the terms of the GNU General Public License as published by the Free Software Foundation; either version 2 of the License, or (at your option) any later version.");
            txtAbout.AppendText(Environment.NewLine);
            txtAbout.AppendText(Environment.NewLine);
            txtAbout.AppendText("This program is distributed in the hope that it will be useful, but WITHOUT ANY WARRANTY; without even the implied warranty of MERCHANTABILITY or FITNESS FOR A PARTICULAR PURPOSE.  See the GNU General Public License for more details. ");
            lblTitle.Content = "TitloviDownloader v" + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A dialog opened without an owner has a null Owner; the exception from Focus is
            // swallowed so the dialog still closes.
            try
            {
                Owner.Focus();
            }
            catch (Exception)
            { }

            this.Close();
        }

        private void lblAutorData_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string url = "http://forum.example/member_profile.asp?PF=1";
            // Process.Start with a URL hands it to the shell, which opens it in the default
            // browser.
            Process.Start(url);
        }

        private void lblAutorData_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void lblAutorData_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void lblHomePageLink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string url = "http://forum.titlovi.com";
            Process.Start(url);
        }

        private void lblHomePageLink_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void lblHomePageLink_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void btnChkUpdate_Click(object sender, RoutedEventArgs e)
        {
            // BeginInvoke queues the check and returns at once, so the click handler finishes
            // before the check starts; the check itself still runs on the UI thread.
            this.Dispatcher.BeginInvoke(new ProvjeriUpdate(Check_for_updates));
        }

        private void Check_for_updates()
        {
            clsUpdateCheck upCheck = new clsUpdateCheck();
            upCheck.rucnaProvjeraVerzije();
        }
    }
}
