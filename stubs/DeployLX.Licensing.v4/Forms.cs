// Stand-in for the Windows Forms part of the DeployLX.Licensing.v4 licensing library: the form
// that hosts a limit's panel (SuperForm), the panel bases (SuperFormPanel, SplitPanel) and the
// skinned controls, as plain Windows Forms controls.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DeployLX.Licensing.v4
{
    /// <summary>How a form ended.</summary>
    public enum FormResult
    {
        Success,
        Failure
    }

    /// <summary>Images the forms use; blank placeholders.</summary>
    public static class Images
    {
        public static readonly Image Notice_png = new Bitmap(16, 16);
        public static readonly Image Required_png = new Bitmap(8, 8);
        public static readonly Image Go_png = new Bitmap(16, 16);
        public static readonly Image Error_png = new Bitmap(16, 16);
    }

    /// <summary>Helpers for the forms.</summary>
    public static class Toolbox
    {
        /// <summary>Image from a file, or from a manifest resource of a loaded assembly; null when not found.</summary>
        public static Image GetImage(string resource, SecureLicenseContext context)
        {
            if (File.Exists(resource))
                return Image.FromFile(resource);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Stream stream = assembly.GetManifestResourceStream(resource);
                if (stream != null)
                    return Image.FromStream(stream);
            }
            return null;
        }
    }

    /// <summary>The licensing form; it shows one limit panel at a time.</summary>
    public class SuperForm : Form
    {
        private readonly SecureLicenseContext _context;
        private SuperFormPanel _panel;

        public SuperForm(SecureLicenseContext context)
        {
            _context = context;
            Text = context.SupportInfo.Product;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.FromArgb(40, 56, 74);
            FieldFont = new Font(FontFamily.GenericSansSerif, 9.75F);
            MediumFont = new Font(FontFamily.GenericSansSerif, 9.75F);
            HeaderFont = new Font(FontFamily.GenericSansSerif, 11.25F, FontStyle.Bold);
            FixedFont = new Font(FontFamily.GenericMonospace, 9.75F);
        }

        public SecureLicenseContext Context
        {
            get { return _context; }
        }

        public Font FieldFont { get; set; }
        public Font MediumFont { get; set; }
        public Font HeaderFont { get; set; }
        public Font FixedFont { get; set; }

        /// <summary>Shadow colour of labels on the light parts of the form.</summary>
        public Color LightShadow
        {
            get { return Color.FromArgb(64, 0, 0, 0); }
        }

        /// <summary>How the form ended (set by the panel).</summary>
        public FormResult Result { get; private set; } = FormResult.Failure;

        public SuperFormPanel Panel
        {
            get { return _panel; }
        }

        /// <summary>Shows the panel: it is loaded with the context, then initialized.</summary>
        public void ShowPanel(SuperFormPanel panel)
        {
            if (_panel != null)
                Controls.Remove(_panel);
            _panel = panel;
            panel.SuperForm = this;
            ClientSize = panel.Size;
            panel.Location = Point.Empty;
            Controls.Add(panel);
            panel.Load(_context);
        }

        /// <summary>Shows a message; text that is a string key is shown as its string.</summary>
        public virtual DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(this, StaticResources.Library.GetString(text, true),
                caption ?? Text, buttons, icon);
        }

        internal void Return(FormResult result)
        {
            Result = result;
            DialogResult = result == FormResult.Success ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }
    }

    /// <summary>A page of the licensing form for a limit, with a row of buttons at its bottom.</summary>
    public class SuperFormPanel : UserControl
    {
        private readonly Limit _limit;
        private readonly FlowLayoutPanel _bottomPanel;

        public SuperFormPanel()
            : this(null)
        {
        }

        public SuperFormPanel(Limit limit)
        {
            _limit = limit;
            _bottomPanel = new FlowLayoutPanel();
            _bottomPanel.Name = "BottomPanel";
            _bottomPanel.Dock = DockStyle.Bottom;
            _bottomPanel.Height = 44;
            _bottomPanel.FlowDirection = FlowDirection.RightToLeft;
            _bottomPanel.Padding = new Padding(8);
            _bottomPanel.BackColor = Color.FromArgb(226, 230, 236);
            Controls.Add(_bottomPanel);
            Size = new Size(684, 465);
        }

        public Limit Limit
        {
            get { return _limit; }
        }

        public SuperForm SuperForm { get; internal set; }

        internal void Load(SecureLicenseContext context)
        {
            LoadPanel(context);
            InitializePanel();
        }

        protected virtual void LoadPanel(SecureLicenseContext context)
        {
        }

        protected virtual void InitializePanel()
        {
        }

        protected void ClearBottomControls()
        {
            while (_bottomPanel.Controls.Count > 0)
                _bottomPanel.Controls[0].Dispose();
        }

        /// <summary>Adds a button whose text is the string of the key; the first one added is rightmost.</summary>
        protected Button AddBottomButton(string textKey)
        {
            SkinnedButton button = new SkinnedButton();
            button.Name = textKey;
            button.Text = StaticResources.Library.GetString(textKey, true);
            button.AutoSize = true;
            button.MinimumSize = new Size(90, 28);
            _bottomPanel.Controls.Add(button);
            return button;
        }

        protected DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return SuperForm.ShowMessageBox(text, caption, buttons, icon);
        }

        /// <summary>Ends the form with the result.</summary>
        protected void Return(FormResult result)
        {
            SuperForm.Return(result);
        }
    }

    /// <summary>Panel with a side panel (logo) on the left and the body on the right.</summary>
    public class SplitPanel : SuperFormPanel
    {
        private readonly Panel _sidePanel;
        private readonly Panel _bodyPanel;
        private readonly PictureBox _logo;

        public SplitPanel()
            : this(null)
        {
        }

        public SplitPanel(Limit limit)
            : base(limit)
        {
            _sidePanel = new BufferedPanel();
            _sidePanel.Name = "SidePanel";
            _sidePanel.BackColor = Color.FromArgb(28, 40, 54);
            _logo = new PictureBox();
            _logo.Dock = DockStyle.Top;
            _logo.Height = 170;
            _logo.SizeMode = PictureBoxSizeMode.Zoom;
            _sidePanel.Controls.Add(_logo);
            _bodyPanel = new BufferedPanel();
            _bodyPanel.Name = "BodyPanel";
            _bodyPanel.BackColor = Color.FromArgb(48, 68, 90);
            Controls.Add(_sidePanel);
            Controls.Add(_bodyPanel);
        }

        public Panel SidePanel
        {
            get { return _sidePanel; }
        }

        public Panel BodyPanel
        {
            get { return _bodyPanel; }
        }

        public Image Logo
        {
            get { return _logo.Image; }
            set { _logo.Image = value; }
        }
    }

    /// <summary>Double-buffered panel.</summary>
    public class BufferedPanel : Panel
    {
        public BufferedPanel()
        {
            DoubleBuffered = true;
        }
    }

    /// <summary>Double-buffered picture box.</summary>
    public class BufferedPictureBox : PictureBox
    {
        public BufferedPictureBox()
        {
            DoubleBuffered = true;
        }
    }

    /// <summary>Panel drawn as a light box over its parent.</summary>
    public class SkinnedPanel : BufferedPanel
    {
        /// <summary>When true the panel paints its box even with a transparent back colour.</summary>
        public bool PaintFakeBackground { get; set; } = true;

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (!PaintFakeBackground)
                return;
            using (Brush brush = new SolidBrush(Color.FromArgb(48, 255, 255, 255)))
                e.Graphics.FillRectangle(brush, ClientRectangle);
            using (Pen pen = new Pen(Color.FromArgb(96, 255, 255, 255)))
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }
    }

    /// <summary>Button of the licensing forms.</summary>
    public class SkinnedButton : Button
    {
        public SkinnedButton()
        {
            BackColor = SystemColors.Control;
            ImageAlign = ContentAlignment.MiddleRight;
        }

        public bool UseVisualStyle { get; set; }
    }

    /// <summary>Label whose text can carry a drop shadow; white by default.</summary>
    public class ShadowLabel : Label
    {
        public ShadowLabel()
        {
            ForeColor = Color.White;
            BackColor = Color.Transparent;
        }

        /// <summary>Colour of the shadow drawn one pixel below right of the text; Empty for none.</summary>
        public Color DropShadow { get; set; }

        /// <summary>Address the label links to; null for none.</summary>
        public string Url { get; set; }

        public bool UseMediumFont { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (DropShadow.A != 0 && !string.IsNullOrEmpty(Text))
            {
                Rectangle bounds = ClientRectangle;
                bounds.Offset(1, 1);
                TextRenderer.DrawText(e.Graphics, Text, Font, bounds, DropShadow,
                    TextFormatFlags.WordBreak | TextFormatFlags.Left);
            }
            base.OnPaint(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (!string.IsNullOrEmpty(Url))
                System.Diagnostics.Process.Start(Url);
        }
    }

    /// <summary>Text box for licence codes: only characters of the character set (and the mask's separators) are typed, in upper case.</summary>
    public class LicenseCodeTextBox : TextBox
    {
        public LicenseCodeTextBox()
        {
            CharacterCasing = CharacterCasing.Upper;
        }

        /// <summary>Layout of the code, e.g. "#####-#####"; its non-# characters are separators.</summary>
        public string Mask { get; set; }
        public string CharacterSet { get; set; }
        public bool HideMaskOnLeave { get; set; }
        public Color BackFadeColor { get; set; }
        public Color MaskColor { get; set; }
        public string Prompt { get; set; }
        public Color PromptColor { get; set; }
        public Font PromptFont { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char c = char.ToUpperInvariant(e.KeyChar);
            if (!char.IsControl(c) && CharacterSet != null && CharacterSet.IndexOf(c) < 0
                && (Mask == null || c == '#' || Mask.IndexOf(c) < 0))
                e.Handled = true;
            base.OnKeyPress(e);
        }
    }
}
