/*
 * Shows one month of Gorev records as a Monday-first calendar grid, with buttons to step back or
 * forward a month. CalendarControl builds the header, the weekday strip and the scrollable day
 * grid once. LoadMonth then refills the grid when the control is constructed and on each
 * navigation. It fetches every Gorev from GorevService once per call and gives each day the
 * records whose start-to-end date range covers it. DayBox turns that list into stacked coloured
 * labels, highlights today and paints its own thin border.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using NobetTakipSistemi.Models;
using NobetTakipSistemi.Services;

namespace NobetTakipSistemi.Controls
{
    public class CalendarControl : UserControl
    {
        /// <summary>
        /// Only Year and Month are read. The day part may drift (January 31 plus one month becomes
        /// February 28 or 29), which does not change which month is shown.
        /// </summary>
        private DateTime currentMonth = DateTime.Now;
        private FlowLayoutPanel daysPanel = new FlowLayoutPanel();
        private Label lblMonthName = new Label();
        private TableLayoutPanel daysPanelGrid = new TableLayoutPanel();

        public CalendarControl()
        {
            this.Dock = DockStyle.Fill;
            this.BackColor = Color.FromArgb(240, 243, 246);
            // InitializeLayout must run first because it replaces lblMonthName and daysPanelGrid
            // with the instances placed on screen, and LoadMonth writes into those.
            InitializeLayout();
            LoadMonth(DateTime.Now);
        }

        private void InitializeLayout()
        {
            // Üst Kısım: Ay İsmi ve Geçiş Butonları
            Panel headerPanel = new Panel { Dock = DockStyle.Top, Height = 60, BackColor = Color.White };
            
            lblMonthName = new Label { 
                Dock = DockStyle.Fill, 
                TextAlign = ContentAlignment.MiddleCenter, 
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Color.FromArgb(44, 62, 80)
            };

            Button btnPrev = new Button { Text = "◀", Dock = DockStyle.Left, Width = 60, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 12) };
            Button btnNext = new Button { Text = "▶", Dock = DockStyle.Right, Width = 60, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 12) };
            
            btnPrev.FlatAppearance.BorderSize = 0;
            btnNext.FlatAppearance.BorderSize = 0;

            // AddMonths rolls the year over, so December plus one month gives January of the next
            // year.
            btnPrev.Click += (s, e) => LoadMonth(currentMonth.AddMonths(-1));
            btnNext.Click += (s, e) => LoadMonth(currentMonth.AddMonths(1));

            // The Fill label is added before the two docked buttons. WinForms docks later-added
            // controls first, so the buttons take their 60-pixel edges and the label centres in
            // the space that remains.
            headerPanel.Controls.Add(lblMonthName);
            headerPanel.Controls.Add(btnPrev);
            headerPanel.Controls.Add(btnNext);

            // Haftanın Günleri Başlığı
            TableLayoutPanel weekDaysPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 40,
                ColumnCount = 7,
                BackColor = Color.FromArgb(52, 152, 219)
            };

            weekDaysPanel.ColumnStyles.Clear();
            string[] dayNames = { "Pazartesi", "Salı", "Çarşamba", "Perşembe", "Cuma", "Cumartesi", "Pazar" };
            for (int i = 0; i < 7; i++)
            {
                // Seven columns at 14.28 percent each total 99.96, so the columns share the width
                // equally.
                weekDaysPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.28f));
                Label lblDay = new Label { Text = dayNames[i], Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
                weekDaysPanel.Controls.Add(lblDay, i, 0);
            }

            // Günler Paneli
            daysPanelGrid = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                ColumnCount = 7,
                RowCount = 6,
                BackColor = Color.FromArgb(240, 243, 246),
                Padding = new Padding(5),
                AutoSize = true
            };
            // The grid is AutoSize and docked to the top of an AutoScroll panel, so six rows of
            // 170-pixel boxes extend past the visible area and scroll instead of being squeezed.
            daysPanelGrid.ColumnStyles.Clear();
            for (int i = 0; i < 7; i++)
            {
                daysPanelGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.28f));
            }

            // Kaydırma paneli içinde takvim
            Panel scrollPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            scrollPanel.Controls.Add(daysPanelGrid);

            // This order makes the header (added last) dock at the very top and the weekday strip
            // below it, while the scroll panel fills the rest.
            this.Controls.Add(scrollPanel);
            this.Controls.Add(weekDaysPanel);
            this.Controls.Add(headerPanel);
        }

        public void LoadMonth(DateTime month)
        {
            currentMonth = month;
            lblMonthName.Text = month.ToString("MMMM yyyy").ToUpper();
            // Disposing a day box removes it and releases its handles and its labels'.
            while (daysPanelGrid.Controls.Count > 0) daysPanelGrid.Controls[0].Dispose();

            DateTime firstDayOfMonth = new DateTime(month.Year, month.Month, 1);
            int dayOfWeek = (int)firstDayOfMonth.DayOfWeek;
            // DayOfWeek counts Sunday as 0. Mapping it to 7 and then subtracting one gives a
            // Monday-first column. For a month starting on Sunday, 0 becomes 7 and then 6, so day
            // 1 lands in the last column.
            if (dayOfWeek == 0) dayOfWeek = 7;
            dayOfWeek--; // Monday: 0, Tuesday: 1 ... Sunday: 6

            int daysInMonth = DateTime.DaysInMonth(month.Year, month.Month);

            // The data is fetched once per month load, and each day then filters this list in
            // memory.
            var allGorevler = GorevService.GetGorevler();

            int rowIndex = 0;
            int colIndex = dayOfWeek;

            for (int day = 1; day <= daysInMonth; day++)
            {
                DateTime date = new DateTime(month.Year, month.Month, day);
                // Both sides are compared by .Date and both ends are inclusive. A Gorev running
                // from the 3rd to the 5th therefore appears in three boxes whatever its times of
                // day.
                var dayGorevler = allGorevler.Where(g => date.Date >= g.BaslangicTarihi.Date && date.Date <= g.BitisTarihi.Date).ToList();

                DayBox box = new DayBox(date, dayGorevler);
                box.Dock = DockStyle.Fill;
                box.Height = 170;
                
                // For a 31-day month starting on Sunday, day 1 goes to column 6 row 0, day 2 to
                // column 0 row 1, and day 31 to column 1 row 5. Six rows are therefore always
                // enough.
                daysPanelGrid.Controls.Add(box, colIndex, rowIndex);

                colIndex++;
                if (colIndex > 6)
                {
                    colIndex = 0;
                    rowIndex++;
                }
            }
        }
    }

    public class DayBox : Panel
    {
        /// <summary>
        /// Builds the box from its date and the records already filtered for it; it queries nothing
        /// itself.
        /// </summary>
        public DayBox(DateTime date, List<Gorev> gorevler)
        {
            this.BorderStyle = BorderStyle.None;
            this.BackColor = Color.White;
            this.Margin = new Padding(4);

            Label lblDate = new Label
            {
                Text = date.Day.ToString(),
                Dock = DockStyle.Top,
                Height = 30,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                BackColor = Color.FromArgb(248, 249, 250),
                ForeColor = Color.FromArgb(127, 140, 141)
            };

            // Bugünse vurgula
            if (date.Date == DateTime.Today)
            {
                lblDate.BackColor = Color.FromArgb(44, 62, 80);
                lblDate.ForeColor = Color.White;
            }

            // Events stack top-down without wrapping, and AutoScroll lets a day with many records
            // scroll inside its box.
            FlowLayoutPanel eventsPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(5, 5, 5, 5)
            };

            foreach (var item in gorevler)
            {
                // A Sicil suffix in parentheses is added only when the value is non-empty. A null
                // Personel yields "Bilinmiyor" with no suffix.
                string personelSicil = !string.IsNullOrEmpty(item.Personel?.Sicil) ? $" ({item.Personel.Sicil})" : "";
                string vekilSicil = (item.Vekil != null && !string.IsNullOrEmpty(item.Vekil.Sicil)) ? $" ({item.Vekil.Sicil})" : "";
                
                string eventText = $"Asıl: {item.Personel?.AdSoyad ?? "Bilinmiyor"}{personelSicil}\n";
                // The Vekil line appears only when a Vekil is set.
                if (item.Vekil != null)
                {
                    eventText += $"Vekil: {item.Vekil.AdSoyad}{vekilSicil}\n";
                }
                eventText += $"Görev: {item.Tur?.GorevAdi ?? "Belirsiz"}";

                // The background is RenkKodu parsed as an HTML colour string, with a fixed default
                // when Tur or RenkKodu is null.
                Label lblEvent = new Label
                {
                    Text = eventText,
                    AutoSize = true, // Metin sığmazsa aşağı doğru uzasın, gizlenmesin
                    BackColor = ColorTranslator.FromHtml(item.Tur?.RenkKodu ?? "#3498db"),
                    ForeColor = Color.White,
                    Font = new Font("Segoe UI", 8, FontStyle.Bold),
                    Width = 155,
                    Margin = new Padding(0, 0, 0, 6),
                    Padding = new Padding(6)
                };
                eventsPanel.Controls.Add(lblEvent);
            }

            // eventsPanel (Fill) is added before lblDate (Top), so the date strip docks first and
            // the events take the space beneath it.
            this.Controls.Add(eventsPanel);
            this.Controls.Add(lblDate);

            // With BorderStyle set to None, a one-pixel light border is drawn around the client
            // area on every repaint instead.
            this.Paint += (s, e) =>
            {
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.FromArgb(224, 224, 224), ButtonBorderStyle.Solid);
            };
        }
    }
}
