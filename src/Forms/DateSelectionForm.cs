/*
 * Shows a modal date prompt with a message label, a short-format date picker and a confirm button,
 * then themes it through UIHelper.ApplyModernStyles. Only the button click writes SelectedDate, so
 * callers should read it only after the dialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NobetTakipSistemi.Helpers;

namespace NobetTakipSistemi.Forms
{
    public class DateSelectionForm : Form
    {
        /// <summary>
        /// Stays at default(DateTime) when the dialog is closed any way other than the button.
        /// </summary>
        public DateTime SelectedDate { get; private set; }
        private DateTimePicker dtp = new DateTimePicker();

        public DateSelectionForm(string title, string message)
        {
            this.Text = title;
            this.Width = 400;
            this.Height = 200;
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            
            var lbl = new Label() { Text = message, Dock = DockStyle.Top, Height = 60, Padding = new Padding(10), TextAlign = ContentAlignment.BottomLeft };
            dtp.Dock = DockStyle.Top;
            dtp.Format = DateTimePickerFormat.Short;
            dtp.Margin = new Padding(20);
            
            var pnl = new Panel() { Dock = DockStyle.Top, Height = 40, Padding = new Padding(10, 0, 10, 0) };
            pnl.Controls.Add(dtp);

            var btn = new Button() { Text = "Onayla", Dock = DockStyle.Bottom, Height = 45, BackColor = UIHelper.SecondaryColor, ForeColor = Color.White, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
            btn.Click += (s, e) => { SelectedDate = dtp.Value; this.DialogResult = DialogResult.OK; this.Close(); };

            // Docking is laid out starting from the last-added control, so adding pnl before lbl
            // puts the label above the picker panel, and btn takes the bottom edge.
            this.Controls.Add(pnl);
            this.Controls.Add(lbl);
            this.Controls.Add(btn);

            // This runs last so the theme reaches every child. The button text upper-cases to
            // ONAYLA, which contains ONAY, so its SecondaryColor is replaced by SuccessColor.
            UIHelper.ApplyModernStyles(this);
        }
    }
}
