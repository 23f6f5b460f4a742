/*
 * Tests a TitlePanel through TestPanel, a subclass that raises its protected mouse handlers
 * directly. They check its look by painting it into bitmaps and counting white or grey pixels in
 * areas. OnForm builds the usual setup: a panel on a new form with the title "Title" and the
 * chosen layout. Positions are measured from the panel's right edge, where the hovered, clicked
 * and captioned areas lie. The last test uses the parameterless constructor to check that, with no
 * form, nothing throws.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DemoCommon.Diagram;
using Xunit;

namespace DemoCommon.Diagram.Tests
{
    // A title panel whose protected mouse handlers the tests can raise
    class TestPanel : TitlePanel
    {
        public TestPanel() { }

        public TestPanel(Form form) : base(form) { }

        public void MoveTo(int x, int y) { this.OnMouseMove(Args(x, y)); }

        public void PressAt(int x, int y) { this.OnMouseDown(Args(x, y)); }

        public void ReleaseAt(int x, int y) { this.OnMouseUp(Args(x, y)); }

        /// <summary>
        /// A click here is only a press followed by a release at the same point; no Click event is
        /// raised, so the close and window-state assertions depend on the panel acting on these two
        /// handlers.
        /// </summary>
        public void ClickAt(int x, int y) { this.PressAt(x, y); this.ReleaseAt(x, y); }

        public void LeavePanel() { this.OnMouseLeave(EventArgs.Empty); }

        public void DoubleClickPanel() { this.OnDoubleClick(EventArgs.Empty); }

        // Paints the panel into a bitmap, as it shows on screen
        public Bitmap Render()
        {
            // The bitmap matches the panel's size and is owned by the caller, which is why every
            // test wraps Render in using or disposes it.
            Bitmap bitmap = new Bitmap(this.Width, this.Height);
            this.DrawToBitmap(bitmap, this.ClientRectangle);
            return bitmap;
        }

        static MouseEventArgs Args(int x, int y)
        {
            // Every simulated event is a single left-button click with a zero wheel delta, so
            // press, release and move all carry the left button.
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }
    }

    public class TitlePanelTests
    {
        /// <summary>
        /// Colours are compared through ToArgb because Color equality also compares whether a
        /// colour is named, so a named colour and an equal pixel read back would differ.
        /// </summary>
        static readonly Color Blue = ColorTranslator.FromHtml("#1ba1e2");

        // A form with its title bar, as a caller sets it up
        static TestPanel OnForm(bool controlBox)
        {
            Form form = new Form();
            TestPanel panel = new TestPanel(form);
            panel.TitleText = "Title";
            panel.ControlBox = controlBox;
            form.Controls.Add(panel);
            return panel;
        }

        /// <summary>
        /// The thresholds leave room for anti-aliasing: (200,200,200) counts as white. IsGrey
        /// checks only red, and green against red, so (128,128,128) is grey while SkyBlue
        /// (135,206,235) is not, since its green is 71 away from its red.
        /// </summary>
        static bool IsWhite(Color c) { return c.R > 190 && c.G > 190 && c.B > 190; }

        static bool IsGrey(Color c) { return c.R > 60 && c.R < 170 && Math.Abs(c.R - c.G) < 30; }

        // How many white pixels lie in the area
        static int WhiteCount(Bitmap bitmap, Rectangle area)
        {
            int count = 0;
            // Clipping to the bitmap keeps GetPixel in range when an area runs past the edge; an
            // area wholly outside yields a count of zero.
            area.Intersect(new Rectangle(Point.Empty, bitmap.Size));
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (IsWhite(bitmap.GetPixel(x, y)))
                        count++;
            return count;
        }

        static void AssertLook(TitlePanel panel)
        {
            // Shared by the form-built panel and the copy, so both constructors must give the same
            // blue, top-docked, 70-pixel-high bar.
            Assert.Equal(Blue.ToArgb(), panel.BackColor.ToArgb());
            Assert.Equal(DockStyle.Top, panel.Dock);
            Assert.Equal(70, panel.Height);
        }

        [Fact]
        public void TitleBarIsBlueAtTheTopWithItsTitleInWhite()
        {
            TestPanel panel = OnForm(false);
            AssertLook(panel);
            using (Bitmap bitmap = panel.Render())
                Assert.NotEqual(0, WhiteCount(bitmap, new Rectangle(12, 15, 100, 35)));

            bool invalidated = false;
            // Invalidate reports only once the handle exists
            IntPtr handle = panel.Handle;
            panel.Invalidated += (s, e) => invalidated = true;
            // Changing the title alone must trigger a repaint request.
            panel.TitleText = "Other";
            Assert.True(invalidated);
        }

        [Fact]
        public void CornerLayoutLightensOnHoverAndClosesOnlyFromTheCorner()
        {
            TestPanel panel = OnForm(false);
            int w = panel.Width;
            using (Bitmap bitmap = panel.Render())
                Assert.Equal(Color.SkyBlue.ToArgb(), bitmap.GetPixel(w - 25, 3).ToArgb());

            panel.MoveTo(w - 10, 10);
            using (Bitmap bitmap = panel.Render())
            {
                Assert.Equal(ColorTranslator.FromHtml("#94DFFF").ToArgb(), bitmap.GetPixel(w - 25, 3).ToArgb());
                Assert.NotEqual(0, WhiteCount(bitmap, new Rectangle(w - 42, 30, 42, 20)));
            }

            panel.MoveTo(10, 40);
            using (Bitmap bitmap = panel.Render())
                Assert.Equal(0, WhiteCount(bitmap, new Rectangle(w - 42, 30, 42, 20)));

            // w-40 lies outside the closing corner and w-10 inside it, so only the second click
            // disposes the form.
            panel.ClickAt(w - 40, 10);
            Assert.False(panel.Form.IsDisposed);
            panel.ClickAt(w - 10, 10);
            Assert.True(panel.Form.IsDisposed);
        }

        [Fact]
        public void ControlBoxGreysTheHoveredGlyphAndShowsItsCaption()
        {
            TestPanel panel = OnForm(true);
            int w = panel.Width;
            // A pixel on each glyph: close, minimize, maximize
            Point[] glyphs = { new Point(w - 14, 11), new Point(w - 51, 11), new Point(w - 31, 8) };
            Point[] hovers = { new Point(w - 14, 10), new Point(w - 53, 10), new Point(w - 33, 10) };
            Rectangle captions = new Rectangle(w - 70, 30, 70, 20);
            for (int i = 0; i < hovers.Length; i++)
            {
                panel.MoveTo(hovers[i].X, hovers[i].Y);
                using (Bitmap bitmap = panel.Render())
                {
                    for (int j = 0; j < glyphs.Length; j++)
                    {
                        Color c = bitmap.GetPixel(glyphs[j].X, glyphs[j].Y);
                        Assert.True(i == j ? IsGrey(c) : IsWhite(c), "hover " + i + ", glyph " + j + ": " + c);
                    }
                    Assert.NotEqual(0, WhiteCount(bitmap, captions));
                }
            }

            // "Restore" replaces "Maximize" while the form is not Normal
            using (Bitmap maximize = panel.Render())
            {
                // The loop ended hovering maximize, so both renders show the same hover and only
                // the caption text can change with the window state.
                panel.Form.WindowState = FormWindowState.Maximized;
                using (Bitmap restore = panel.Render())
                    Assert.NotEqual(WhiteCount(maximize, captions), WhiteCount(restore, captions));
            }

            panel.MoveTo(10, 40);
            using (Bitmap bitmap = panel.Render())
                Assert.Equal(0, WhiteCount(bitmap, captions));
        }

        [Fact]
        public void LeavingThePanelRepaintsTheWholeCaption()
        {
            TestPanel panel = OnForm(true);
            int w = panel.Width;
            // Invalidate reports only once the handle exists
            IntPtr handle = panel.Handle;
            panel.MoveTo(w - 33, 10);
            Rectangle repainted = Rectangle.Empty;
            // Only the last invalidation is kept; leaving must invalidate an area reaching the
            // caption's left end at (w-70, 30), not just the hovered glyph.
            panel.Invalidated += (s, e) => repainted = e.InvalidRect;
            panel.LeavePanel();
            Assert.True(repainted.Contains(w - 70, 30), repainted.ToString());
        }

        [Fact]
        public void ControlBoxClicksMinimizeMaximizeRestoreAndClose()
        {
            TestPanel panel = OnForm(true);
            Form form = panel.Form;
            int w = panel.Width;
            // w-33 toggles between Normal and Maximized, and from Minimized it returns to Normal.
            // w-80 lies left of the buttons, so that click does nothing, while w-14 closes.
            panel.ClickAt(w - 53, 10);
            Assert.Equal(FormWindowState.Minimized, form.WindowState);
            panel.ClickAt(w - 33, 10);
            Assert.Equal(FormWindowState.Normal, form.WindowState);
            panel.ClickAt(w - 33, 10);
            Assert.Equal(FormWindowState.Maximized, form.WindowState);
            panel.ClickAt(w - 33, 10);
            Assert.Equal(FormWindowState.Normal, form.WindowState);
            panel.ClickAt(w - 80, 10);
            Assert.False(form.IsDisposed);
            panel.ClickAt(w - 14, 10);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void DoubleClickTogglesMaximizeOnlyInTheControlBoxLayout()
        {
            TestPanel panel = OnForm(true);
            panel.DoubleClickPanel();
            Assert.Equal(FormWindowState.Maximized, panel.Form.WindowState);
            panel.DoubleClickPanel();
            Assert.Equal(FormWindowState.Normal, panel.Form.WindowState);

            // In the corner layout a double-click leaves the window state alone.
            TestPanel corner = OnForm(false);
            corner.DoubleClickPanel();
            Assert.Equal(FormWindowState.Normal, corner.Form.WindowState);
        }

        [Fact]
        public void DraggingKeepsThePressedPointUnderTheCursorUntilRelease()
        {
            TestPanel panel = OnForm(false);
            panel.PressAt(100, 20);
            // The form moves to the cursor minus the pressed point: (500,300) - (100,20) =
            // (400,280). After release, moving the cursor leaves the form where it was.
            Cursor.Position = new Point(500, 300);
            panel.MoveTo(100, 20);
            Assert.Equal(new Point(400, 280), panel.Form.Location);

            panel.ReleaseAt(100, 20);
            Cursor.Position = new Point(200, 100);
            panel.MoveTo(100, 20);
            Assert.Equal(new Point(400, 280), panel.Form.Location);
        }

        [Fact]
        public void CopyIsATitleBarWithTheSourcesTitleAndForm()
        {
            TestPanel source = OnForm(false);
            // The copy takes its title and its form reference from the source panel and must look
            // the same.
            TitlePanel copy = new TitlePanel(source);
            Assert.Equal("Title", copy.TitleText);
            Assert.Same(source.Form, copy.Form);
            AssertLook(copy);
        }

        [Fact]
        public void DesignerGivesThePanelAPlainControlDesigner()
        {
            using (DesignSurface surface = new DesignSurface())
            {
                // A design surface rooted on a Form hosts the panel, so the designer host returns
                // whichever designer TitlePanel declares.
                surface.BeginLoad(typeof(Form));
                IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
                IComponent panel = host.CreateComponent(typeof(TitlePanel));
                IDesigner designer = host.GetDesigner(panel);
                Assert.IsType<TitlePanelDesigner>(designer);
                Assert.False(designer is ParentControlDesigner);
            }
        }

        [Fact]
        public void WithNoFormTheButtonsDoubleClickAndDragDoNothing()
        {
            foreach (bool controlBox in new[] { false, true })
            {
                // With no form, Width is the control's default, so the w-based positions can fall
                // anywhere. Record.Exception returns the exception thrown by hovering, rendering
                // and clicking each button position, then double-clicking and dragging; a null
                // result means none was thrown.
                TestPanel panel = new TestPanel();
                panel.ControlBox = controlBox;
                int w = panel.Width;
                Exception error = Record.Exception(() =>
                {
                    foreach (int x in new[] { w - 14, w - 33, w - 53 })
                    {
                        panel.MoveTo(x, 10);
                        panel.Render().Dispose();
                        panel.ClickAt(x, 10);
                    }
                    panel.DoubleClickPanel();
                    panel.PressAt(10, 10);
                    panel.MoveTo(20, 20);
                });
                Assert.Null(error);
            }
        }
    }
}
