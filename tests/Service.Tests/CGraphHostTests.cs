/*
 * Exercises CGraphHost on a shown form. Before each test, one graph gets series A, with good
 * limits 2 to 8, bad limits 0 to 10 and points 1, 5, 9 and 12, and the form is disposed
 * afterwards. The tests read the rendered background bitmap's pixels, the PictureBox dots and the
 * graph's private fields through reflection. They check colours, box reuse, a redraw from another
 * thread, click routing and removal of the bitmap file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Service.Tests
{
    public class CGraphHostTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own form and host.
        /// </summary>
        private readonly Form form = new Form();
        private readonly CGraphHost host = new CGraphHost();
        private object clickSender;

        public CGraphHostTests()
        {
            form.ClientSize = new Size(310, 170);
            form.Controls.Add(host);
            host.IntializeComponent(1, (sender, args) => clickSender = sender);
            host.AddSeries(0, "A", new double[] { 2, 8 }, new double[] { 0, 10 });
            host.AddSeriesPointY("A", new double[] { 1, 5, 9, 12 });
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private CServiceTestGraph Graph
        {
            get { return host.Controls[0].Controls.OfType<CServiceTestGraph>().Single(); }
        }

        private PictureBox[] Boxes
        {
            // Sorted by Tag, the 1-based point number, so Boxes[i] is the dot for the (i+1)th
            // value.
            get { return Graph.Controls.OfType<PictureBox>().OrderBy(box => (int)box.Tag).ToArray(); }
        }

        private static T Field<T>(object target, string name)
        {
            // A renamed field makes GetField return null, so GetValue throws and the test fails.
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        [Fact]
        public void DrawsBandsAndDotsInTheColoursOfTheirLimits()
        {
            host.UpdateAllGraphics();

            Bitmap bitmap = (Bitmap)Graph.BackgroundImage;
            // The plot spans 12 units plus 4% of 12/0.92 above and below.
            double high = 12 + (12 / 0.92 - 12) / 2;
            // The 12/0.92 ≈ 13.04 units fill the height and the top row stands for high ≈ 12.52,
            // so at() turns a value into a row; value 12 lands about 0.52 units below the top.
            double pixelsPerUnit = bitmap.Height / (12 / 0.92);
            Func<int, double, Color> at = (x, value) => bitmap.GetPixel(x, (int)(pixelsPerUnit * (high - value)));
            Color red = Color.FromArgb(255, 128, 128), yellow = Color.FromArgb(255, 255, 192), green = Color.FromArgb(128, 255, 128);

            // The bands are sampled two pixels in from the right edge: 11 above bad, 9 between the
            // upper limits, 5 inside good, 1 between the lower limits, −0.3 below bad.
            int edge = bitmap.Width - 2;
            Assert.Equal(new[] { red, yellow, green, yellow, red }.Select(c => c.ToArgb()),
                new[] { 11, 9, 5, 1, -0.3 }.Select(value => at(edge, value).ToArgb()));

            // The dots' centres: 1 and 9 lie between the limits, 5 inside the good ones, 12 outside the bad ones.
            int spacing = bitmap.Width / 4;
            // For a bitmap 300 pixels wide, spacing is 75 and the samples land at x = 42, 117, 192
            // and 267.
            Assert.Equal(new[] { yellow, green, yellow, red }.Select(c => c.ToArgb()),
                new[] { 1.0, 5, 9, 12 }.Select((value, i) => at(spacing / 2 + i * spacing + 5, value).ToArgb()));
        }

        [Fact]
        public void RedrawWithFewerPointsReusesTheBoxesAndHidesTheRest()
        {
            host.UpdateSeriesGraphic("A");
            ToolTip toolTip = Field<ToolTip>(Graph, "m_ToolTip");
            Assert.Equal(new[] { 1, 2, 3, 4 }, Boxes.Select(box => (int)box.Tag));
            Assert.All(Boxes, box => Assert.True(box.Visible));
            // The tooltip text is built with the same format so that its three decimals follow the
            // current culture.
            Assert.Equal("  TestNr: 3, Messwert: " + string.Format("{0:0.000}", 9.0), toolTip.GetToolTip(Boxes[2]));

            // Two points replace four; the redraw must keep four boxes, refill the first two and
            // hide the other two.
            host.AddSeriesPointY("A", new double[] { 3, 4 });
            host.UpdateSeriesGraphic("A");

            Assert.Equal(4, Boxes.Length);
            Assert.Equal(new[] { true, true, false, false }, Boxes.Select(box => box.Visible));
            Assert.Equal("  TestNr: 1, Messwert: " + string.Format("{0:0.000}", 3.0), toolTip.GetToolTip(Boxes[0]));
        }

        [Fact]
        public void UpdateSeriesGraphicFromAWorkerThreadRedrawsThroughInvoke()
        {
            // A call from a thread that does not own the form takes the path through
            // Control.Invoke.
            Thread worker = new Thread(() => host.UpdateSeriesGraphic("A"));
            worker.Start();

            // The worker waits for this thread to take the call from its message queue.
            Assert.False(worker.Join(300));
            // Pumping messages lets the queued call run on this thread; without it the worker
            // stays blocked and the loop never ends.
            while (worker.IsAlive)
                Application.DoEvents();

            Assert.NotNull(Graph.BackgroundImage);
            Assert.Equal(4, Boxes.Count(box => box.Visible));
        }

        [Fact]
        public void ClickOnABoxReachesTheHandlerAndHideAllHidesTheBoxes()
        {
            host.UpdateAllGraphics();
            // OnClick is protected, so it is invoked through reflection to raise Click as a real
            // click would.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Boxes[1], new object[] { EventArgs.Empty });

            Assert.Same(Boxes[1], clickSender);
            Assert.Equal(2, ((PictureBox)clickSender).Tag);

            host.HideAllToolTipControls();
            Assert.All(Boxes, box => Assert.False(box.Visible));
        }

        [Fact]
        public void DisposeDeletesTheTempBitmapAndAddSeriesPastTheLastGraphChangesNothing()
        {
            // Index 1 lies past the single graph that IntializeComponent(1, ...) created, so the
            // call must leave series A and its label unchanged.
            host.AddSeries(1, "B", new double[] { 0, 1 }, new double[] { 0, 1 });
            Assert.Equal("A", host.Controls[0].Controls[0].Text);
            Assert.Equal("A", Graph.GetSeriesName());

            host.UpdateAllGraphics();
            string bitmapName = Field<string>(Graph, "m_BitmapName");
            Assert.True(File.Exists(bitmapName));

            // Disposing the form disposes the host and its graph, which must delete the bitmap
            // file.
            form.Dispose();
            Assert.False(File.Exists(bitmapName));
        }
    }
}
