/*
 * Holds the shared palette and restyles a control tree in place. ApplyModernStyles visits each
 * child and picks a style by the child's type, handing grids to StyleGrid and buttons to
 * StyleButton. It then recurses into any control that has children. A styled button is left with a
 * zero border, which later passes use to recognise and skip it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NobetTakipSistemi.Helpers
{
    public static class UIHelper
    {
        // MODERN THEME COLORS
        public static readonly Color PrimaryColor = Color.FromArgb(52, 152, 219);   // Blue
        public static readonly Color SecondaryColor = Color.FromArgb(41, 128, 185); // Dark Blue
        public static readonly Color SuccessColor = Color.FromArgb(39, 174, 96);    // Green
        public static readonly Color DangerColor = Color.FromArgb(231, 76, 60);     // Red
        public static readonly Color WarningColor = Color.FromArgb(241, 196, 15);   // Yellow
        public static readonly Color SidebarColor = Color.FromArgb(44, 62, 80);     // Dark Slate
        public static readonly Color SidebarHoverColor = Color.FromArgb(52, 73, 94);
        public static readonly Color BackgroundColor = Color.FromArgb(244, 246, 249); // Light Gray
        public static readonly Color SurfaceColor = Color.White;
        public static readonly Color TextColor = Color.FromArgb(51, 51, 51);

        public static void ApplyModernStyles(Control parent)
        {
            // The name test applies to the container being walked, so the children of a calendar
            // or plot control are left untouched. The control itself still passes through the type
            // checks in its parent's loop.
            if (parent.GetType().Name.Contains("CalendarControl") || parent.GetType().Name.Contains("FormsPlot")) return;

            foreach (Control c in parent.Controls)
            {
                // The branch order matters: TabPage derives from Panel, so the TabPage branch must
                // stay ahead of the Panel branch to be reached.
                if (c is DataGridView dgv) StyleGrid(dgv);
                else if (c is Button btn) 
                {
                    // A zero border marks a button already handled by StyleButton, or one the form
                    // styled itself, so it keeps its look.
                    if (btn.FlatAppearance.BorderSize != 0)
                    {
                        // A button still on the system default colour starts from PrimaryColor.
                        // Any colour the form set is kept unless a text rule below replaces it.
                        Color backColor = (btn.BackColor != SystemColors.Control && btn.BackColor.Name != "Control") 
                                          ? btn.BackColor 
                                          : PrimaryColor;

                        // Check for special semantic colors based on text
                        string txt = btn.Text.ToUpper();
                        // The rules run in priority order on the text upper-cased in the current
                        // culture, and the first match wins. The dotted İ in SİL matches what a
                        // Turkish culture produces. For example, a SecondaryColor button labelled
                        // Onayla becomes ONAYLA, fails the danger test, matches ONAY and turns
                        // SuccessColor.
                        if (btn.BackColor == Color.LightCoral || txt.Contains("SİL") || txt.Contains("KALDIR")) 
                            backColor = DangerColor;
                        else if (btn.BackColor == Color.LightGreen || btn.BackColor.ToArgb() == SuccessColor.ToArgb() || txt.Contains("EKLE") || txt.Contains("EXCEL") || txt.Contains("KAYDET") || txt.Contains("ONAY"))
                            backColor = SuccessColor;
                        else if (txt.Contains("GÜNCELLE") || txt.Contains("YÜKLE") || txt.Contains("YEDEK"))
                            backColor = SecondaryColor;
                        else if (btn.BackColor == Color.LightBlue || txt.Contains("SORGULA") || txt.Contains("VEKİL") || txt.Contains("SEÇ") || txt.Contains("ARA"))
                            backColor = PrimaryColor;

                        StyleButton(btn, backColor, Color.White);
                    }
                }
                else if (c is TabPage tp) tp.BackColor = BackgroundColor;
                else if (c is Panel p) 
                {
                    // Don't change sidebar color
                    if (p.BackColor != SidebarColor && (p.BackColor == SystemColors.Control || p.BackColor.Name == "Control")) 
                        p.BackColor = BackgroundColor;
                }
                else if (c is Label lbl) 
                {
                    // Only labels still on the default text colour are recoloured, so a colour set
                    // on purpose survives.
                    if (lbl.ForeColor == SystemColors.ControlText || lbl.ForeColor.Name == "ControlText") 
                        lbl.ForeColor = TextColor;
                    // Keep size and style but switch to a modern font
                    lbl.Font = new Font("Segoe UI", lbl.Font.Size, lbl.Font.Style); 
                }
                else if (c is TextBox txt) 
                {
                    // Text boxes and combo boxes get a fixed 10-point font, whatever size they had
                    // before.
                    txt.Font = new Font("Segoe UI", 10F);
                    txt.BorderStyle = BorderStyle.FixedSingle;
                }
                else if (c is ComboBox cb) 
                {
                    cb.Font = new Font("Segoe UI", 10F);
                }

                // Recursion runs after the child's own styling, so nested panels and tab pages are
                // reached at any depth.
                if (c.Controls.Count > 0) ApplyModernStyles(c);
            }
        }

        public static void StyleGrid(DataGridView grid)
        {
            grid.BackgroundColor = SurfaceColor;
            grid.BorderStyle = BorderStyle.None;
            grid.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            grid.DefaultCellStyle.SelectionBackColor = PrimaryColor;
            grid.DefaultCellStyle.SelectionForeColor = Color.White;
            grid.DefaultCellStyle.BackColor = SurfaceColor;
            grid.DefaultCellStyle.ForeColor = TextColor;
            grid.DefaultCellStyle.Font = new Font("Segoe UI", 10F);
            grid.DefaultCellStyle.Padding = new Padding(5, 2, 5, 2);
            
            grid.RowHeadersVisible = false;
            grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            grid.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(236, 240, 241);
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.FromArgb(44, 62, 80);
            grid.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            grid.ColumnHeadersDefaultCellStyle.Padding = new Padding(5);
            grid.ColumnHeadersHeight = 45;
            grid.RowTemplate.Height = 40;
            // Turning off header visual styles is what lets the header back colour and font set
            // above show.
            grid.EnableHeadersVisualStyles = false;
            grid.GridColor = Color.FromArgb(236, 240, 241);
            
            if (grid.SelectionMode != DataGridViewSelectionMode.FullRowSelect)
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public static void StyleButton(Button btn, Color backColor, Color foreColor)
        {
            btn.FlatStyle = FlatStyle.Flat;
            // The zero border is also the marker ApplyModernStyles checks to skip this button on
            // later passes.
            btn.FlatAppearance.BorderSize = 0;
            btn.BackColor = backColor;
            btn.ForeColor = foreColor;
            btn.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            btn.Cursor = Cursors.Hand;
        }
    }
}
