using System;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
    /// <summary>
    /// Represents a renderer capable of displaying image objects and combining them to image layers.
    /// </summary>
    public sealed class ObjectRenderer
    {
        #region Constants

        /// <summary>
        /// Upper bound for ContourWidth; SetContourWidth checks new values against the range 1 to
        /// this constant.
        /// </summary>
        private const int MAX_CONTOUR_WIDTH = 9;

        #endregion Constants

        #region Fields

        private Color defaultColor;
        private bool renderFilled;
        private int contourWidth;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectRenderer"/> class.
        /// </summary>
        public ObjectRenderer()
        {
            defaultColor = Color.Black;
            renderFilled = false;
            // A width of 1 gives a half width of 0, so each contour point paints exactly one
            // pixel.
            contourWidth = 1;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the width of an object's contour in pixels (affects the visual rendering of the object).
        /// </summary>
        /// <value>The width of an object's contour in pixels.</value>
        public int ContourWidth 
        {
            get { return contourWidth; } 
            set { SetContourWidth(value); }
        }

        /// <summary>
        /// Gets a <see cref="Boolean"/> value indicating whether the objects shall be rendered filled or just their outlines (contour).
        /// </summary>
        /// <value><c>true</c> if the objects shall be rendered filled; otherwise, <c>false</c>.</value>
        public bool RenderFilled 
        {
            get { return renderFilled; }
            set { renderFilled = value; }
        }

        /// <summary>
        /// Gets or sets the default color of image objects that have no assigned <see cref="Classification.Class"/>.
        /// </summary>
        /// <value>The default color of image objects that have no assigned <see cref="Classification.Class"/>.</value>
        public Color DefaultColor 
        {
            get { return defaultColor; } 
            set { defaultColor = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Renders the objects contained by the specified layer to the specified graphics.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="g">The graphics.</param>
        public void RenderLayer(ObjectLayer layer, Graphics g)
        {
            Accessory.EnsureNotNull("layer", layer);
            Accessory.EnsureNotNull("g", g);

            if (renderFilled)
                RenderLayerFilled(layer, g);
            else
                RenderLayerContours(layer, g);
        }

        /// <summary>
        /// Renders the specific image object to the specified graphics.
        /// </summary>
        /// <param name="imageObject">The image object.</param>
        /// <param name="g">The graphics.</param>
        public void RenderObject(ImageObject imageObject, Graphics g)
        {
            Accessory.EnsureNotNull("imageObject", imageObject);

            // Objects without a class fall back to DefaultColor, the same rule the layer loops
            // use.
            Color c;
            if (imageObject.Class != null)
                c = imageObject.Class.Color;
            else
                c = defaultColor;

            RenderObject(imageObject, g, c);
        }

        /// <summary>
        /// Renders the specific image object to the specified graphics in the specified color.
        /// </summary>
        /// <param name="imageObject">The image object.</param>
        /// <param name="g">The graphics.</param>
        /// <param name="c">The color in which the object shall be rendered.</param>
        public void RenderObject(ImageObject imageObject, Graphics g, Color c)
        {
            Accessory.EnsureNotNull("imageObject", imageObject);
            Accessory.EnsureNotNull("g", g);
            // Checked in both modes because filled rendering reads imageObject.Layer.Map.
            imageObject.EnsureAssignedToLayer();

            if (renderFilled)
                RenderObjectFilled(imageObject, g, c);
            else
                RenderObjectContour(imageObject, g, c);
        }

        private void RenderLayerContours(ObjectLayer layer, Graphics g)
        {
            for (int i = 0; i < layer.Objects.Count; i++)
            {
                ImageObject obj = layer.Objects[i];

                Color c;
                if (obj.Class != null)
                    c = obj.Class.Color;
                else
                    c = defaultColor;


                RenderObjectContour(layer.Objects[i], g, c);
            }
        }

        private void RenderLayerFilled(ObjectLayer layer, Graphics g)
        {
            for (int i = 0; i < layer.Objects.Count; i++)
            {
                ImageObject obj = layer.Objects[i];

                Color c;
                if (obj.Class != null)
                    c = obj.Class.Color;
                else
                    c = defaultColor;

                // When the layer's RenderContourInClassColor is set, no black outline is drawn
                // over the fill.
                RenderObjectFilled(obj, g, c, layer.RenderContourInClassColor);
            }
        }

        private void RenderObjectContour(ImageObject imageObject, Graphics g, Color c)
        {
            // The half width centres the square on each contour point. Width 3 gives cw2 = 1,
            // covering p-1 to p+1. Even widths lean one pixel toward the top-left: width 4 covers
            // p-2 to p+1.
            int cw2 = contourWidth / 2;

            Brush b = new SolidBrush(c);
            for (int i = 0; i < imageObject.Contour.Length; i++)
            {
                Point p = imageObject.Contour[i];
                g.FillRectangle(b, p.X - cw2, p.Y - cw2, contourWidth, contourWidth);
            }
            b.Dispose();
        }

        private void RenderObjectFilled(ImageObject imageObject, Graphics g, Color c, bool inClassColor=false)
        {
            Brush b = new SolidBrush(c);
            // Only pixels inside the bounding box whose map entry equals this object's id are
            // painted, so holes and other objects in the box are left untouched.
            Rectangle bounds = imageObject.Contour.FindBoundingBox();

            int left = bounds.Left;
            int right = bounds.Right;
            int bottom = bounds.Bottom;

            IMap map = imageObject.Layer.Map;
            uint id = imageObject.Id;
            // Bottom and Right are exclusive, as for any Rectangle.
            for (int y = bounds.Top; y < bottom; y++)
                for (int x = left; x < right; x++)
                    if (map[x, y] == id)
                        g.FillRectangle(b, x, y, 1, 1);

            b.Dispose();

            // The public RenderObject never passes inClassColor, so a single object always gets a
            // black outline, drawn after the fill and on top of it.
            if (!inClassColor)
                RenderObjectContour(imageObject, g, Color.Black);
        }

        private void SetContourWidth(int contourWidth)
        {
            Accessory.CheckArgument("ContourWidth", contourWidth, 1, MAX_CONTOUR_WIDTH);
            this.contourWidth = contourWidth;
        }

        #endregion Methods
    }
}
