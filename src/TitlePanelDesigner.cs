/*
 * Draws a custom title bar that paints the title text plus either a single quarter-disc close
 * piece in the corner or a row of close, minimize and maximize glyphs, and lets the mouse act on
 * an attached form. OnMouseMove hit-tests the pointer, stores the result in the shared marker
 * field and invalidates the right-hand area. OnPaint then reads marker to shade the hovered glyph
 * and draw its caption. OnMouseUp repeats the same hit rectangles to close, minimize or toggle
 * maximize the form. OnMouseDown records the press point and sets bMouseDown, so OnMouseMove drags
 * the form until OnMouseUp clears the flag.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DemoCommon.Diagram
{
    /// <summary>
    /// ToolboxItem(false) keeps the panel out of the toolbox, and the designer attribute links it
    /// to the empty TitlePanelDesigner declared below.
    /// </summary>
    [ToolboxItem(false)]
    [Designer(typeof(TitlePanelDesigner))]
    public class TitlePanel : Panel
    {
        #region PRIVATE FIELDS
        // Form control
        Form form;

        // Title bar marker
        Marker marker;

        // Gets or sets the mouse location at mouse down
        Point ptMouseDown = Point.Empty;

        // Indicates whether mouse is down in title bar
        bool bMouseDown;

        // Indicates whether control box should be drawn
        bool bControlBox = false;

        // Title text to be displayed
        string strTitle = String.Empty;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// The form stays null here, so closing, minimizing, maximizing and dragging are all
        /// skipped until the Form property is set.
        /// </summary>
        public TitlePanel()
        {
            // Styles used to prevent flickering and background painting
            this.SetStyle(ControlStyles.UserPaint |
                            ControlStyles.SupportsTransparentBackColor |
                            ControlStyles.AllPaintingInWmPaint |
                            ControlStyles.OptimizedDoubleBuffer, true);

            this.DoubleBuffered = true;

            // Drag and drop is not allowed
            this.AllowDrop = false;

            // Gets or sets the background color
            this.BackColor = ColorTranslator.FromHtml("#1ba1e2");

            // Gets or sets the dock of the control
            this.Dock = DockStyle.Top;

            // Gets or sets the height of the panel
            this.Height = 70;
        }

        /// <summary>
        /// Creates and initializes instance of TitlePanel using specific form
        /// </summary>
        /// <param name="form"> Form control</param>
        public TitlePanel(Form form)
            : this()
        {
            // This form is the target of every window action and of the drag in OnMouseMove.
            this.form = form;
        }

        /// <summary>
        /// Creates and initializes instance of TitlePanel using the source control instance
        /// </summary>
        /// <param name="src"></param>
        public TitlePanel(TitlePanel src)
            : this()
        {
            // Only the title and form are copied; ControlBox keeps its default of false, so the
            // copy paints the corner close piece.
            this.strTitle = src.strTitle;
            this.form = src.form;
        }
        #endregion

        #region PUBLIC PROPERTIES
        /// <summary>
        /// Gets or sets the title text content
        /// </summary>
        [System.ComponentModel.Description("The title text")]
        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public string TitleText
        {
            get { return strTitle; }
            set
            {
                // Comparing first avoids a repaint when the same text is assigned again.
                if (value != strTitle)
                {
                    strTitle = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Specifies whether to paint control box in title bar or not
        /// </summary>
        [System.ComponentModel.Description("Indicates whether control box should be drawn")]
        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool ControlBox
        {
            get { return bControlBox; }
            set
            {
                // Switching modes changes both what OnPaint draws and which hit rectangles the
                // mouse handlers test, so a full repaint is needed.
                if (value != bControlBox)
                {
                    bControlBox = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Parent Form control
        /// </summary>
        [System.ComponentModel.Description("The parent form control " +
            "which is used to perform form actions")]
        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public Form Form
        {
            get { return form; }
            set
            {
                // No repaint here; the form is read in OnPaint only to choose between the Maximize
                // and Restore captions.
                if (value != form)
                {
                    form = value;
                }
            }
        }
        #endregion

        #region OVERRIDES
        /// <summary>
        /// Paints in two modes chosen by ControlBox, and in each mode uses the marker set by the
        /// mouse handlers to decide which glyph is grey or highlighted and which caption to draw.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            // Painting Title Text
            Font font = new Font("Segoe UI Light", 18, FontStyle.Regular, GraphicsUnit.Point, 0);
            // The title is drawn at a fixed offset of (12, 15) in white, whatever its length or
            // the panel height.
            e.Graphics.DrawString(TitleText, font, Brushes.White, 12, 15);
            font.Dispose();

            // If control box is not required, paint the corner close piece

            if (!ControlBox)
            {
                // Save the graphics state for the original values
                GraphicsState graphicsState = e.Graphics.Save();
                // The pie's bounding square spans x Width-64 to Width, y 0 to 64, and the -180/-90
                // angles select its lower-left quarter. Translating by (32, -33) moves that
                // quarter's centre to about (Width, -1), so the piece fills the 32x32 top-right
                // corner that OnMouseMove tests.
                Matrix matrix = new Matrix();

                // Transform by moving 32 in the X plane and -33 in the Y plane
                matrix.Translate(32, -33, MatrixOrder.Append);
                GraphicsPath gpath = new GraphicsPath();

                // Drawing Corner Piece to close
                gpath.AddPie(new Rectangle(this.Width - 64, 0, 64, 64), -180, -90);
                // Transform path
                gpath.Transform(matrix);
                matrix.Dispose();

                //Fill the colored piece
                using (SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml("#94DFFF")))
                {
                    // SkyBlue marks the idle piece and the lighter #94DFFF marks it while the
                    // pointer is over it.
                    if (marker == Marker.None)
                        e.Graphics.FillPath(Brushes.SkyBlue, gpath);

                    else
                        e.Graphics.FillPath(brush, gpath);
                    gpath.Dispose();

                    // Drawing "Close" text when cursor hovers on the corner marker
                    if (marker == Marker.Close)
                    {
                        // Fill the text
                        font = new Font("Segoe UI Light", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
                        // The caption sits below the piece at y 28, inside the 60x60 area that
                        // OnMouseMove invalidates.
                        e.Graphics.DrawString("Close", font, Brushes.White, this.Width - 42, 28);
                        font.Dispose();
                    }

                    //Restore the graphics state to the original state
                    e.Graphics.Restore(graphicsState);

                    // Marker position on the corner storing the boundary
                    using (Pen pen = new Pen(Color.White, 1.6f))
                    {
                        // The X is drawn after the state is restored, so the translation does not
                        // move it; its two diagonals span the 7-pixel square from Width-17 to
                        // Width-10 and y 8 to 15.
                        e.Graphics.DrawLine(pen, new Point(this.Width - 17, 15), new Point(this.Width - 10, 8));
                        e.Graphics.DrawLine(pen, new Point(this.Width - 10, 15), new Point(this.Width - 17, 8));
                    }
                }
            }

            // Control box drawing
            else
            {
                // In control-box mode a hovered glyph is drawn grey instead of white, and its
                // caption appears below it.
                font = new Font("Segoe UI Light", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
                using (Pen pen = new Pen(Color.White, 1.6f))
                {
                    if (marker == Marker.Close)
                        pen.Color = Color.Gray;

                    // Marker position
                    e.Graphics.DrawLine(pen, new Point(this.Width - 17, 15), new Point(this.Width - 10, 8));
                    e.Graphics.DrawLine(pen, new Point(this.Width - 10, 15), new Point(this.Width - 17, 8));

                    // Minimize marker details
                    if (marker == Marker.Minimize)
                        pen.Color = Color.Gray;
                    else
                        pen.Color = Color.White;
                    // The minimize dash runs from Width-55 to Width-47 at y 11.5, inside the hit
                    // square that starts at Width-60.
                    e.Graphics.DrawLine(pen, new PointF(this.Width - 55, 11.5f), new PointF(this.Width - 47, 11.5f));

                    // Maximize and restore marker details
                    using (Pen wpen = new Pen(Color.White, 1.6f))
                    {
                        if (marker == Marker.Maximize)
                            wpen.Color = Color.Gray;
                        // The maximize box's top edge keeps the 1.6 width, and the width is then
                        // dropped to 1 for the sides and bottom.
                        e.Graphics.DrawLine(wpen, new Point(this.Width - 36, 8), new Point(this.Width - 27, 8));
                        wpen.Width = 1;
                        e.Graphics.DrawLine(wpen, new Point(this.Width - 36, 8), new Point(this.Width - 36, 15));
                        e.Graphics.DrawLine(wpen, new Point(this.Width - 27, 8), new Point(this.Width - 27, 15));
                        e.Graphics.DrawLine(wpen, new Point(this.Width - 36, 15), new Point(this.Width - 27, 15));
                    }
                }

                // Text drawing in the marker
                if (marker == Marker.Close)
                {
                    e.Graphics.DrawString("Close", font, Brushes.White, this.Width - 42, 28);
                    font.Dispose();
                    // The early return must dispose the font first, because it skips the Dispose
                    // call at the end.
                    return;
                }
                else if (marker == Marker.Maximize)
                {
                    // Any state other than Normal, including Minimized, shows Restore, which
                    // matches the toggle in OnMouseUp.
                    if (this.form == null || this.form.WindowState == FormWindowState.Normal)
                        e.Graphics.DrawString("Maximize", font, Brushes.White, this.Width - 70, 28);
                    else
                        e.Graphics.DrawString("Restore", font, Brushes.White, this.Width - 70, 28);
                }
                else if (marker == Marker.Minimize)
                    e.Graphics.DrawString("Minimize", font, Brushes.White, this.Width - 68, 28);
                font.Dispose();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // In corner mode the whole 32x32 top-right square counts as the close target.
            Rectangle markerRect = new Rectangle(this.Width - 32, 0, 32, 32);
            if (!ControlBox)
            {
                // Close marker of the corner piece
                if (markerRect.Contains(e.Location))
                {

                    marker = Marker.Close;
                    // The 60x60 repaint covers both the quarter-disc and the Close caption below
                    // it.
                    Invalidate(new Rectangle(this.Width - 60, 0, 60, 60));
                }
                else
                {
                    marker = Marker.None;
                    Invalidate(new Rectangle(this.Width - 60, 0, 60, 60));
                }
            }
            else
            {

                //X button marker
                markerRect = new Rectangle(this.Width - 21, 4, 15, 15);
                // Each 15x15 hit square surrounds one glyph; for example, close covers Width-21 to
                // Width-6 around the X at Width-17 to Width-10. They are tested in the order
                // close, minimize, maximize, and the first match wins.
                if (markerRect.Contains(e.Location))
                {
                    marker = Marker.Close;
                    // The 70-pixel width reaches back to Width-70, where the Maximize and Restore
                    // captions start.
                    Invalidate(new Rectangle(this.Width - 70, 0, 70, 60));
                }
                else
                {
                    // Minimize Marker
                    markerRect = new Rectangle(this.Width - 60, 4, 15, 15);
                    if (markerRect.Contains(e.Location))
                    {
                        marker = Marker.Minimize;
                        Invalidate(new Rectangle(this.Width - 70, 0, 70, 60));
                    }
                    else
                    {

                        // Maximize marker
                        markerRect = new Rectangle(this.Width - 40, 4, 15, 15);
                        if (markerRect.Contains(e.Location))
                        {
                            marker = Marker.Maximize;
                            Invalidate(new Rectangle(this.Width - 70, 0, 70, 60));
                        }
                        else
                        {
                            marker = Marker.None;
                            Invalidate(new Rectangle(this.Width - 70, 0, 70, 60));
                        }
                    }
                }
            }

            // Dragging the form by mouse. When mouse is down, form is moved along with its title panel
            if (bMouseDown && form != null)
            {
                // The form's top-left is placed at the screen cursor minus the press point inside
                // the panel. For example, a press at (100, 20) and a cursor at screen (600, 300)
                // moves the form to (500, 280).
                form.Left = Cursor.Position.X - ptMouseDown.X;
                form.Top = Cursor.Position.Y - ptMouseDown.Y;
                form.Invalidate();
            }
        }

        /// <summary>
        /// Without clearing the marker here, a glyph would stay highlighted after the pointer
        /// leaves the panel.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            marker = Marker.None;
            Invalidate(new Rectangle(this.Width - 70, 0, 70, 60));
        }

        // Close and minimize marker events
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The rectangles here must match those in OnMouseMove and the glyph positions in
            // OnPaint, or clicks and highlights would land in different places.
            base.OnMouseUp(e);
            if (!ControlBox)
            {
                Rectangle markerRect = new Rectangle(this.Width - 32, 0, 32, 32);
                if (markerRect.Contains(e.Location))
                {
                    if (form != null)
                    {
                        // Disposing the form closes and destroys its window, which also ends this
                        // panel's use.
                        form.Dispose();
                    }
                }
            }
            else
            {
                Rectangle markerRect = new Rectangle(this.Width - 21, 4, 15, 15);
                if (markerRect.Contains(e.Location))
                {
                    if (form != null)
                    {
                        form.Dispose();
                    }

                }
                else
                {
                    markerRect = new Rectangle(this.Width - 60, 4, 15, 15);
                    if (markerRect.Contains(e.Location))
                    {
                        if (form != null)
                        {
                            this.form.WindowState = FormWindowState.Minimized;
                            this.form.Invalidate();
                        }
                        this.Invalidate();
                    }
                    else
                    {
                        markerRect = new Rectangle(this.Width - 40, 4, 15, 15);
                        if (markerRect.Contains(e.Location))
                        {
                            if (form != null)
                            {
                                // The toggle sends every non-Normal state, including Minimized,
                                // back to Normal.
                                if (this.form.WindowState == FormWindowState.Normal)
                                    form.WindowState = FormWindowState.Maximized;
                                else
                                    form.WindowState = FormWindowState.Normal;
                                this.form.Invalidate();
                            }
                            this.Invalidate();
                        }
                    }
                }
            }
            // Clearing the flag on every release stops the drag in OnMouseMove, whether or not a
            // glyph was clicked.
            if (bMouseDown)
                bMouseDown = false;
        }

        // Maximizing the form window on mouse double click
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // The double-click toggle applies only in control-box mode; in corner mode it does
            // nothing.
            if (this.form != null && this.ControlBox)
            {
                this.Invalidate();

                if (this.form.WindowState == FormWindowState.Normal)
                    this.form.WindowState = FormWindowState.Maximized;
                else
                    this.form.WindowState = FormWindowState.Normal;
                this.form.Invalidate();
            }
        }

        // Gets the mouse down location
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press on a glyph also starts a drag, so small movements before release can move
            // the form.
            base.OnMouseDown(e);
            ptMouseDown = e.Location;
            if (this.ClientRectangle.Contains(ptMouseDown))
            {
                bMouseDown = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// No members are added, so design-time behaviour is the base ControlDesigner's.
    /// </summary>
    public class TitlePanelDesigner : ControlDesigner
    {
    }

    // Enum for the Markers
    internal enum Marker
    {
        /// <summary>
        /// None means no glyph is highlighted and no caption is drawn; the panel starts in this
        /// state as the field default.
        /// </summary>
        None,
        Close,
        Minimize,
        Maximize
    }
}
