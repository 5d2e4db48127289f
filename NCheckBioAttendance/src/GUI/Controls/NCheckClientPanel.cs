/*
 * Lays out capture-device controls in rows that fill the panel. MeasureOverride only estimates a
 * wrapped size from the children's own measurements. ArrangeOverride ignores those measurements
 * and gives each visible child a fixed unit size by its type. It scales all units by one factor so
 * their total area matches the panel's area, then packs them into rows. Finally it stretches each
 * row to the full width and the rows to the full height. Face devices come first, then finger,
 * then iris, then all other children, whatever their order in Children.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace NCheckBioAttendance.GUI.Controls
{
    public class NCheckClientPanel : Panel
    {
        /// <summary>
        /// Wraps the visible children left to right and starts a new row when the next child would
        /// pass the available width; the height is the sum of each row's tallest child.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Size MeasureOverride(Size availableSize)
        {
            double summWidth = 0;
            double summHeight = 0;
            double maxHeight = 0;
            foreach (UIElement item in Children)
            {
                if (item.Visibility == Visibility.Collapsed) continue;

                // Measure the child.
                item.Measure(new Size(64, 48));
                // A child wider than the whole width still takes a row of its own; on the first
                // child this only adds a zero height.
                if (summWidth + item.DesiredSize.Width > availableSize.Width)
                {
                    summHeight += maxHeight;
                    summWidth = 0;
                    maxHeight = 0;
                }
                summWidth += item.DesiredSize.Width;
                if (item.DesiredSize.Height > maxHeight)
                {
                    maxHeight = item.DesiredSize.Height;
                }
            }
            // Adds the height of the last, still open row.
            summHeight += maxHeight;

            // The panel claims all of the space it is offered and falls back to the computed
            // totals only along an unbounded axis.
            Size resultSize = new Size
            {
                Width = double.IsPositiveInfinity(availableSize.Width) ? summWidth : availableSize.Width,
                Height = double.IsPositiveInfinity(availableSize.Height) ? summHeight : availableSize.Height,
            };

            return resultSize;
        }

        /// <summary>
        /// Places the children by type-based proportions rather than their DesiredSize, so every
        /// row ends up exactly finalSize wide.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Size ArrangeOverride(Size finalSize)
        {
            // With no children or no area there is nothing to divide, and no child is arranged.
            if (Children == null || Children.Count == 0 || finalSize.Width <= 0 ||
                finalSize.Height <= 0) return finalSize;
            double screenSquare = finalSize.Width * finalSize.Height;
            double summSize = 0;
            // Relative unit sizes: a face takes 24 area units, a finger or iris 16, and any other
            // child 8.
            Size face = new Size(6, 4);
            Size finger = new Size(4, 4);
            Size iris = new Size(4, 4);
            Size password = new Size(4, 2);

            var faces = new List<CaptureDevices.FaceCaptureDevice>();
            var fingers = new List<CaptureDevices.FingerCaptureDevice>();
            var irises = new List<CaptureDevices.IrisCaptureDevice>();
            var passes = new List<UIElement>();

            foreach (UIElement child in Children)
            {
                if (child.Visibility == Visibility.Collapsed)
                    continue;
                // A child is tested as a face device first, so a type matching several casts is
                // counted only once.
                var test1 = child as CaptureDevices.FaceCaptureDevice;
                var test2 = child as CaptureDevices.FingerCaptureDevice;
                var test3 = child as CaptureDevices.IrisCaptureDevice;
                if (test1 != null)
                {
                    summSize += face.Width*face.Height;
                    faces.Add(test1);
                }
                else if (test2 != null)
                {
                    summSize += finger.Width * finger.Height;
                    fingers.Add(test2);
                }
                else if (test3 != null)
                {
                    summSize += iris.Width*iris.Height;
                    irises.Add(test3);
                }
                else
                {
                    summSize += password.Width*password.Height;
                    passes.Add(child);
                }
            }

            // Builds parallel lists, where index k of childElems is placed with the unit size at
            // index k of childSizes.
            List<UIElement> childElems = new List<UIElement>();
            List<Size> childSizes = new List<Size>();
            foreach (var unused in faces) { childElems.Add(unused); childSizes.Add(face); }
            foreach (var unused in fingers) { childElems.Add(unused); childSizes.Add(finger); }
            foreach (var unused in irises) { childElems.Add(unused); childSizes.Add(iris); }
            foreach (var unused in passes) { childElems.Add(unused); childSizes.Add(password); }


            // Factor that makes the scaled unit areas add up to the panel area: for 800x600 with
            // one face and one finger, sqrt(480000/40) ≈ 109.5, so the face becomes about 657x438
            // and the finger about 438x438.
            double squareCoef = Math.Sqrt(screenSquare / summSize);
            List<int> elemsInLine = new List<int>();
            List<double> lineHeight = new List<double>();

            double lineWidth = 0;
            double realHeight = 0;
            int countElements = 0;
            foreach (Size childSize in childSizes)
            {
                // A child joins the current row only if the row stays strictly narrower than the
                // panel; otherwise it opens a new row.
                if (lineWidth + childSize.Width * squareCoef < finalSize.Width)
                {
                    lineWidth += childSize.Width * squareCoef;
                    realHeight = Math.Max(childSize.Height * squareCoef, realHeight);
                }
                else
                {
                    // The guard keeps an empty row from being recorded when the very first child
                    // already does not fit.
                    if (countElements > 0)
                    {
                        elemsInLine.Add(countElements);
                        lineHeight.Add(realHeight);
                        countElements = 0;
                    }

                    lineWidth = childSize.Width * squareCoef;
                    realHeight = childSize.Height * squareCoef;
                }
                countElements += 1;
            }
            // Closes the last row, which the loop never records itself.
            elemsInLine.Add(countElements);
            lineHeight.Add(realHeight);
            double summHeight = 0;
            foreach (double item in lineHeight)
            {
                summHeight += item;
            }
            // If the rows are too tall, all row heights and the width factor shrink by the same
            // ratio: in the example the rows are 438+438=876, and scaling by 600/876 gives 300
            // each and a factor of about 75.
            if (summHeight > finalSize.Height)
            {
                for (int i = 0; i < lineHeight.Count; i++)
                {
                    lineHeight[i] = lineHeight[i] * finalSize.Height / summHeight;
                }
                squareCoef = squareCoef * finalSize.Height / summHeight;
                summHeight = finalSize.Height;
            }

            double curPosition = 0;
            int y = 0;

            for (int i = 0; i < lineHeight.Count; i++)
            {
                double summWidth = 0;
                double paddingHeight = 0;
                for (int j = 0; j < elemsInLine[i]; j++) 
                {
                    // Row width is summed in unscaled units, so the padding below is shared in
                    // proportion to each child's unit width.
                    summWidth += childSizes[y + j].Width;
                }

                // Spreads the leftover height over the rows in proportion to their height; it is
                // zero after the shrink above.
                paddingHeight = lineHeight[i] * (finalSize.Height - summHeight) / summHeight;

                double offsetWidth = 0;
                for (int j = 0; j < elemsInLine[i]; j++)
                {
                    double paddingWidth = 0;
                    // Gives this child its share of the row's unused width: for a face alone in
                    // the 800-wide row, (800-6*75)*6/6 = 350 is added to its 450, so it spans 800.
                    paddingWidth = (finalSize.Width - summWidth * squareCoef) * childSizes[y].Width / summWidth;

                    double lengthX = childSizes[y].Width * squareCoef;
                    childElems[y].Arrange(new Rect(offsetWidth, curPosition, lengthX + paddingWidth, lineHeight[i] + paddingHeight));

                    offsetWidth += lengthX + paddingWidth;
                    // y runs across all rows, so it indexes childElems and childSizes directly.
                    y++;
                }
                curPosition += lineHeight[i] + paddingHeight;
            }
            return finalSize;
        }
    }
}
