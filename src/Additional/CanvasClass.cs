/*
 * Draws a device as a block diagram on a WPF canvas: a white rectangle with the sysname,
 * manufacturer and model at the top, the power near the bottom, short stub lines for inputs on the
 * left and outputs on the right, and a type and a description label per row. Both drawing methods
 * clear the canvas and parse INs and OUTs through BlockCalculations.GetConnectors with the same
 * signal-type filter. They then size the canvas from the row count and place every label through
 * Text. They differ in horizontal offsets and in how rows are counted. A connector whose info and
 * description are both "SPACE" takes a row but draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TelneBex.Additional
{
    public static class CanvasClass
    {
        /// <summary>
        /// Vertical pitch in pixels between connector rows; each row's Y is a base offset plus
        /// row·15.
        /// </summary>
        private static int _betweenLines = 15;

        /// <summary>
        /// Places the rectangle at x=30, with input type labels right-aligned in a box starting at
        /// x=-95 and output type labels left-aligned from x=165.
        /// </summary>
        public static void CanvasDrawAddSpace(Device dv, Canvas BlockCanvas, List<string> typesOfSignal)
        {
            // Clearing first makes every call a full redraw instead of stacking new shapes on the
            // old ones.
            BlockCanvas.Children.Clear();

            int rectangleWidth = 130;

            var INs = BlockCalculations.GetConnectors(dv.INs, typesOfSignal);
            var OUTs = BlockCalculations.GetConnectors(dv.OUTs, typesOfSignal);
            // The row count is the larger of the summed input and output quantities, SPACE
            // connectors included.
            var blockHeight = BlockCalculations.BlockHeight(INs, OUTs, true);

            BlockCanvas.Height = blockHeight * _betweenLines + 3 * _betweenLines;

            Rectangle rectangle = new Rectangle();
            rectangle.Stroke = Brushes.Black;
            rectangle.Fill = Brushes.White;
            rectangle.Width = rectangleWidth;
            // Example: 4 rows give a rectangle 90 pixels tall starting at y=20, and a canvas
            // height of 105.
            rectangle.Height = blockHeight * _betweenLines + 2 * _betweenLines;
            BlockCanvas.Children.Add(rectangle);
            Canvas.SetLeft(rectangle, 30);
            Canvas.SetTop(rectangle, 20);

            Text(40, 5, dv.Sysname, BlockCanvas, "Center");

            // Here num advances once per connector, not once per quantity unit, so every stub of a
            // connector with quantity 3 is drawn at the same Y.
            var num = 0;
            for (int i = 0; i < INs.Count; i++)
            {
                if (INs.ElementAt(i).ConnectorInfo == "SPACE" && INs.ElementAt(i).Description == "SPACE")
                {
                }
                else
                {
                    for (int j = 0; j < Convert.ToInt32(INs.ElementAt(i).Quantity); j++)
                    {
                        Line line = new Line();
                        line.Stroke = Brushes.Black;
                        line.X1 = 15;
                        line.X2 = 30;
                        line.Y1 = 41 + num * _betweenLines;
                        line.Y2 = 41 + num * _betweenLines;
                        line.StrokeThickness = 1;
                        BlockCanvas.Children.Add(line);
                    }
                }

                num++;
            }

            var num1 = 0;
            for (int i = 0; i < OUTs.Count; i++)
            {
                if (OUTs.ElementAt(i).ConnectorInfo == "SPACE" && OUTs.ElementAt(i).Description == "SPACE")
                {
                }
                else
                {
                    for (int j = 0; j < Convert.ToInt32(OUTs.ElementAt(i).Quantity); j++)
                    {
                        Line line = new Line();
                        line.Stroke = Brushes.Black;
                        line.X1 = 160;
                        line.X2 = 175;
                        line.Y1 = 41 + num1 * _betweenLines;
                        line.Y2 = 41 + num1 * _betweenLines;
                        line.StrokeThickness = 1;
                        BlockCanvas.Children.Add(line);
                    }
                }

                num1++;
            }

            Text(40, 17, dv.Manufacturer, BlockCanvas, "Center");
            Text(40, 25, dv.Model, BlockCanvas, "Center");
            Text(40, blockHeight * _betweenLines + 2 * _betweenLines + 5, dv.Power.ToString() + " W", BlockCanvas, "Center");

            // The label loops advance num once per quantity unit, and SPACE units count too.
            num = 0;
            for (int i = 0; i < INs.Count; i++)
            {
                var quantCon = Convert.ToInt32(INs.ElementAt(i).Quantity);
                for (int k = 0; k < quantCon; k++)
                {
                    if (INs.ElementAt(i).ConnectorInfo == "SPACE" && INs.ElementAt(i).Description == "SPACE")
                    {
                    }
                    else
                    {
                        // The type label's top sits 14 pixels above the stub's Y (27 against 41),
                        // and the description label inside the rectangle sits 6 pixels lower than
                        // the type label.
                        Text(-95, 27 + num * _betweenLines, INs.ElementAt(i).ConnectorInfo, BlockCanvas, "Right");
                        // With a quantity above 1, each unit gets a two-digit suffix, e.g. "Video
                        // 01" and "Video 02"; a quantity of 1 keeps the bare description.
                        Text(35, 33 + num * _betweenLines, quantCon > 1 ? INs.ElementAt(i).Description + " " + (k + 1).ToString("D2") : INs.ElementAt(i).Description, BlockCanvas, "Left");
                    }

                    num++;
                }
            }

            num1 = 0;
            for (int i = 0; i < OUTs.Count; i++)
            {
                var quantCon = Convert.ToInt32(OUTs.ElementAt(i).Quantity);
                for (int k = 0; k < quantCon; k++)
                {
                    if (OUTs.ElementAt(i).ConnectorInfo == "SPACE" && OUTs.ElementAt(i).Description == "SPACE")
                    {
                    }
                    else
                    {
                        Text(165, 27 + num1 * _betweenLines, OUTs.ElementAt(i).ConnectorInfo, BlockCanvas, "Left");
                        // Output descriptions are right-aligned in the 120-pixel box starting at
                        // x=35, so they end at x=155, near the rectangle's right edge at x=160.
                        Text(35, 33 + num1 * _betweenLines, quantCon > 1 ? OUTs.ElementAt(i).Description + " " + (k + 1).ToString("D2") : OUTs.ElementAt(i).Description, BlockCanvas, "Right");
                    }

                    num1++;
                }
            }
        }


        /// <summary>
        /// Places the rectangle at x=100, so every element sits 70 pixels further right than in
        /// CanvasDrawAddSpace. Both stubs and labels advance one row per quantity unit here.
        /// </summary>
        public static void CanvasDraw(Device dv, Canvas BlockCanvas, List<string> typesOfSignal)
        {
            BlockCanvas.Children.Clear();

            int rectangleWidth = 130;

            var INs = BlockCalculations.GetConnectors(dv.INs, typesOfSignal);
            var OUTs = BlockCalculations.GetConnectors(dv.OUTs, typesOfSignal);
            var blockHeight = BlockCalculations.BlockHeight(INs, OUTs, true);

            BlockCanvas.Height = blockHeight * _betweenLines + 3 * _betweenLines;

            Rectangle rectangle = new Rectangle();
            rectangle.Stroke = Brushes.Black;
            rectangle.Fill = Brushes.White;
            rectangle.Width = rectangleWidth;
            rectangle.Height = blockHeight * _betweenLines + 2 * _betweenLines;
            BlockCanvas.Children.Add(rectangle);
            Canvas.SetLeft(rectangle, 100);
            Canvas.SetTop(rectangle, 20);

            Text(105, 5, dv.Sysname, BlockCanvas, "Center");

            // A SPACE connector takes one blank row whatever its quantity, and other connectors
            // take one row per unit. The label loops below count the same way, so stubs and labels
            // line up. Example: A×2, then SPACE, then B×1 puts stubs at y 41 and 56, leaves 71
            // empty, and puts the next one at 86.
            var num = 0;
            for (int i = 0; i < INs.Count; i++)
            {
                if (INs.ElementAt(i).ConnectorInfo == "SPACE" && INs.ElementAt(i).Description == "SPACE")
                {
                    num++;
                }
                else
                {
                    for (int j = 0; j < Convert.ToInt32(INs.ElementAt(i).Quantity); j++)
                    {
                        Line line = new Line();
                        line.Stroke = Brushes.Black;
                        line.X1 = 85;
                        line.X2 = 100;
                        line.Y1 = 41 + num * _betweenLines;
                        line.Y2 = 41 + num * _betweenLines;
                        line.StrokeThickness = 1;
                        BlockCanvas.Children.Add(line);
                        num++;
                    }
                }
            }

            var num1 = 0;
            for (int i = 0; i < OUTs.Count; i++)
            {
                if (OUTs.ElementAt(i).ConnectorInfo == "SPACE" && OUTs.ElementAt(i).Description == "SPACE")
                {
                    num1++;
                }
                else
                {
                    for (int j = 0; j < Convert.ToInt32(OUTs.ElementAt(i).Quantity); j++)
                    {
                        Line line = new Line();
                        line.Stroke = Brushes.Black;
                        line.X1 = 230;
                        line.X2 = 245;
                        line.Y1 = 41 + num1 * _betweenLines;
                        line.Y2 = 41 + num1 * _betweenLines;
                        line.StrokeThickness = 1;
                        BlockCanvas.Children.Add(line);
                        num1++;
                    }
                }
            }

            Text(105, 17, dv.Manufacturer, BlockCanvas, "Center");
            Text(105, 25, dv.Model, BlockCanvas, "Center");
            // The power text's top is blockHeight·15+35, which is 15 pixels above the rectangle's
            // bottom edge at blockHeight·15+50.
            Text(105, blockHeight * _betweenLines + 2 * _betweenLines + 5, dv.Power.ToString() + " W", BlockCanvas, "Center");

            num = 0;
            for (int i = 0; i < INs.Count; i++)
            {
                if (INs.ElementAt(i).ConnectorInfo == "SPACE" && INs.ElementAt(i).Description == "SPACE")
                {
                    num++;
                }
                else
                {
                    var quantCon = Convert.ToInt32(INs.ElementAt(i).Quantity);

                    for (int k = 0; k < quantCon; k++)
                    {
                        if (INs.ElementAt(i).ConnectorInfo == "SPACE" && INs.ElementAt(i).Description == "SPACE")
                        {
                            num++;
                        }
                        else
                        {
                            // The right-aligned box spans x −25 to 95, so input type labels end
                            // beside the stub that runs from 85 to 100.
                            Text(-25, 27 + num * _betweenLines, INs.ElementAt(i).ConnectorInfo, BlockCanvas, "Right");
                            Text(105, 33 + num * _betweenLines, quantCon > 1 ? INs.ElementAt(i).Description + " " + (k + 1).ToString("D2") : INs.ElementAt(i).Description, BlockCanvas, "Left");
                        }

                        num++;
                    }
                }
            }

            num1 = 0;
            for (int i = 0; i < OUTs.Count; i++)
            {
                if (OUTs.ElementAt(i).ConnectorInfo == "SPACE" && OUTs.ElementAt(i).Description == "SPACE")
                {
                    num1++;
                }
                else
                {
                    var quantCon = Convert.ToInt32(OUTs.ElementAt(i).Quantity);
                    for (int k = 0; k < quantCon; k++)
                    {
                        if (OUTs.ElementAt(i).ConnectorInfo == "SPACE" && OUTs.ElementAt(i).Description == "SPACE")
                        {
                            num1++;
                        }
                        else
                        {
                            // Output type labels start at x=235, beside the output stub that spans
                            // 230 to 245.
                            Text(235, 27 + num1 * _betweenLines, OUTs.ElementAt(i).ConnectorInfo, BlockCanvas, "Left");
                            Text(105, 33 + num1 * _betweenLines, quantCon > 1 ? OUTs.ElementAt(i).Description + " " + (k + 1).ToString("D2") : OUTs.ElementAt(i).Description, BlockCanvas, "Right");
                        }

                        num1++;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a black 10-point TextBlock, 120 pixels wide, with its top-left corner at (x, y).
        /// Alignment only moves the text within that width, so "Right" puts the text's end at
        /// x+120. Any string other than "Right", "Left" or "Center" leaves the default alignment.
        /// </summary>
        private static void Text(double x, double y, string text, Canvas BlockCanvas, string Alignment)
        {
            TextBlock signalText = new TextBlock(new Run());
            signalText.Width = 120;
            signalText.FontSize = 10;
            signalText.Text = text;

            if (Alignment.Equals("Right"))
            {
                signalText.TextAlignment = TextAlignment.Right;
            }

            if (Alignment.Equals("Left"))
            {
                signalText.TextAlignment = TextAlignment.Left;
            }

            if (Alignment.Equals("Center"))
            {
                signalText.HorizontalAlignment = HorizontalAlignment.Center;
                signalText.TextAlignment = TextAlignment.Center;
            }

            signalText.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
            Canvas.SetLeft(signalText, x);
            Canvas.SetTop(signalText, y);
            BlockCanvas.Children.Add(signalText);
        }
    }
}
