/*
 * Configures Windows Forms and shows the login dialog. The main window runs only when that dialog
 * returns OK and also reports authentication. Any exception that escapes either form is shown in a
 * message box with its stack trace, and then the process ends.
 */
using NobetTakipSistemi.Forms;
using NobetTakipSistemi.Services;
using System;
using System.Windows.Forms;

namespace NobetTakipSistemi;

static class Program
{
    [STAThread]
    static void Main()
    {
        try
        {
            ApplicationConfiguration.Initialize();

            using var login = new LoginForm();
            if (login.ShowDialog() == DialogResult.OK && login.IsAuthenticated)
            {
                Application.Run(new MainForm());
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Uygulama Hatası:\n\n{ex.Message}\n\nDetay:\n{ex.StackTrace}", "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
