/*
 * Draws one filled rectangle of a given size and brush in the adorner layer over a WPF element and
 * moves it by a stored X/Y offset added on top of the adorner's normal placement.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace App.Ui
{
    public sealed partial class HighlightAdorner : Adorner
    {
        private Rectangle highlight;
        private double offsetX;
        private double offsetY;

        /// <summary>
        /// Hit-test visibility comes from the resource table and decides whether mouse input lands
        /// on the highlight or passes through to the element under it.
        /// </summary>
        public HighlightAdorner(UIElement adornedElement, Size size, Brush brush)
            : base(adornedElement)
        {
            Rectangle rectangle = new Rectangle();
            rectangle.Fill = brush;
            rectangle.Width = size.Width;
            rectangle.Height = size.Height;
            rectangle.IsHitTestVisible = ResourceTable2.ReadInt(27084) != 0;
            highlight = rectangle;
            AddVisualChild(highlight);
        }

        /// <summary>
        /// Applies the base transform first and the translation after it, so the offset shifts the
        /// rectangle from where the adorner would otherwise sit; an offset of (10, 5) moves it 10
        /// units right and 5 down.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var generalTransformGroup = new GeneralTransformGroup();
            generalTransformGroup.Children.Add(base.GetDesiredTransform(transform));
            generalTransformGroup.Children.Add(new TranslateTransform(offsetX, offsetY));
            return generalTransformGroup;
        }

        public double GetOffsetX()
        {
            return offsetX;
        }

        /// <summary>
        /// Stores the value before calling UpdatePosition so that method sees the new offset.
        /// </summary>
        public void SetOffsetX(double value)
        {
            offsetX = value;
            UpdatePosition();
        }

        /// <summary>
        /// Has the adorner layer that holds this adorner place it again, which asks
        /// GetDesiredTransform for the new offset.
        /// </summary>
        private void UpdatePosition()
        {
            AdornerLayer layer = VisualTreeHelper.GetParent(this) as AdornerLayer;
            if (layer != null)
                layer.Update(AdornedElement);
        }

        public double GetOffsetY()
        {
            return offsetY;
        }

        public void SetOffsetY(double value)
        {
            offsetY = value;
            UpdatePosition();
        }

        /// <summary>
        /// GetVisualChild ignores its index and always returns the rectangle, so this count must
        /// match the single child actually provided.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return ResourceTable2.ReadInt(27080); }
        }

        /// <summary>
        /// Measures the rectangle against the constraint and reports its desired size, which is the
        /// fixed width and height set in the constructor.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            highlight.Measure(constraint);
            return highlight.DesiredSize;
        }

        /// <summary>
        /// Stretches the rectangle over the whole final size given to the adorner.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            highlight.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return highlight;
        }
    }
}
