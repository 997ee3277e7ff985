using System;
using System.Drawing;
using System.Windows.Forms;

namespace Service
{
    // Shows two measured series against their good and bad limits. Clicking a dot prints its
    // point number.
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Form form = new Form();
            form.Text = "Service example";
            form.Size = new Size(420, 420);

            CGraphHost host = new CGraphHost();
            form.Controls.Add(host);
            host.IntializeComponent(2, delegate (object sender, EventArgs args)
            {
                Console.WriteLine("Point " + ((Control)sender).Tag);
            });

            // Values inside the good limits, between good and bad, and outside bad.
            host.AddSeries(0, "Pressure", new double[] { 2, 8 }, new double[] { 0, 10 });
            host.AddSeries(1, "Temperature", new double[] { 20, 30 }, new double[] { 15, 35 });
            host.AddSeriesPointY("Pressure", new double[] { 1, 5, 9, 12 });
            host.AddSeriesPointY("Temperature", new double[] { 25, 17, 40, 33, 10 });

            form.Shown += delegate { host.UpdateAllGraphics(); };
            Application.Run(form);
        }
    }
}
