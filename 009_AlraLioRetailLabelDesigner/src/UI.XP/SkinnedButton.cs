/*
 * Paints a Button from one skin image, picked by its enabled, pressed, hover and default state,
 * and then draws the caption centred over it. The mouse overrides keep the two private flags
 * current and call Invalidate, so that OnPaint redraws with the newly picked image. When the
 * picked image is null, painting falls back to the standard Button look.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AlraLio.Retail.UI.XP
{
    /// <summary>
    /// A button drawn with one skin image per state (normal, hover, pressed, disabled, default),
    /// placed as SizeMode says, with its text on top. Without the state's image it is drawn as a plain button.
    /// </summary>
    public class SkinnedButton : Button
    {
        private bool _hover;
        private bool _pressed;

        public Image DefaultImage { get; set; }
        public Image DisabledImage { get; set; }
        public Image HoverImage { get; set; }
        public Image NormalImage { get; set; }
        public Image PressedImage { get; set; }
        public SkinSizeMode SizeMode { get; set; }

        private Image CurrentSkin
        {
            get
            {
                // Disabled beats every other state and returns DisabledImage even when it is null,
                // so a disabled button without that image is drawn as a plain button rather than
                // with NormalImage.
                if (!Enabled) return DisabledImage;
                // Priority runs pressed, hover, default, normal; a state with no image falls
                // through to the next one.
                if (_pressed && PressedImage != null) return PressedImage;
                if (_hover && HoverImage != null) return HoverImage;
                if (IsDefault && DefaultImage != null) return DefaultImage;
                return NormalImage;
            }
        }

        protected override void OnMouseEnter(System.EventArgs e) { _hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(System.EventArgs e) { _hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { _pressed = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { _pressed = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            var skin = CurrentSkin;
            if (skin == null)
            {
                base.OnPaint(e);
                return;
            }
            var g = e.Graphics;
            // Clearing to BackColor first keeps earlier paint from showing through transparent
            // parts of the image.
            g.Clear(BackColor);
            // Center offsets by half the size difference: a 100x30 button with an 80x20 image
            // draws at (10,5); an image larger than the button gets negative offsets and is
            // cropped evenly on both sides.
            if (SizeMode == SkinSizeMode.Stretch)
                g.DrawImage(skin, ClientRectangle);
            else if (SizeMode == SkinSizeMode.Center)
                g.DrawImage(skin, (Width - skin.Width) / 2, (Height - skin.Height) / 2, skin.Width, skin.Height);
            else
                g.DrawImage(skin, 0, 0, skin.Width, skin.Height);
            // The caption is drawn in GrayText while the button is disabled.
            TextRenderer.DrawText(g, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
