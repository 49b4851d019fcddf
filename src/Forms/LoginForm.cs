/*
 * Gates entry with a one-field password dialog. The expected value is rebuilt from the local clock
 * on every click. After ShowDialog returns, the caller checks IsAuthenticated or the OK result,
 * and a wrong entry keeps the dialog open for another try.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace NobetTakipSistemi.Forms
{
    public class LoginForm : Form
    {
        private TextBox txtPassword;
        /// <summary>
        /// Only the success branch of BtnLogin_Click sets this to true, and nothing resets it.
        /// </summary>
        public bool IsAuthenticated { get; private set; } = false;

        public LoginForm()
        {
            this.Text = "Sisteme Giriş    #CALDATIA";
            this.Width = 350;
            this.Height = 200;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            var lblInfo = new Label() { Text = "Lütfen Giriş Şifresini Yazınız:", Location = new Point(20, 30), Width = 300, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
            
            txtPassword = new TextBox() { Location = new Point(20, 60), Width = 290, PasswordChar = '*', Font = new Font("Segoe UI", 12) };
            
            var btnLogin = new Button() { Text = "GİRİŞ YAP", Location = new Point(20, 100), Width = 290, Height = 40, BackColor = Color.FromArgb(52, 152, 219), ForeColor = Color.White, Font = new Font("Segoe UI", 10, FontStyle.Bold), FlatStyle = FlatStyle.Flat };
            btnLogin.Click += BtnLogin_Click;
            
            // Pressing Enter in the password box runs BtnLogin_Click.
            this.AcceptButton = btnLogin;

            this.Controls.Add(lblInfo);
            this.Controls.Add(txtPassword);
            this.Controls.Add(btnLogin);
        }

        private void BtnLogin_Click(object sender, EventArgs e)
        {
            // The password is the previous day's date written as ddMMyyyy
            string validPass = DateTime.Now.AddDays(-1).ToString("ddMMyyyy"); 

            // This is an exact ordinal match against eight digits, day first. Because the value
            // follows DateTime.Now, the accepted password changes at local midnight.
            if (txtPassword.Text == validPass)
            {
                IsAuthenticated = true;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show("Hatalı Şifre! Lütfen tekrar deneyiniz.", "Giriş Başarısız", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Clearing and refocusing the box leaves it ready for the next attempt without
                // closing the form.
                txtPassword.Clear();
                txtPassword.Focus();
            }
        }
    }
}
