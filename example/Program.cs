using System;
using System.Windows.Forms;
using CamBam;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;

namespace Zoom.Example
{
    /// <summary>
    ///     Does the host's part: makes the main window, puts a small drawing into its view, loads the
    ///     plugin and runs the window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var cambamInterface = new CamBamUI();
            var entities = cambamInterface.ActiveView.Entities;
            entities.Add(new Polyline(new Point3F(0, 0, 0), new Point3F(40, 0, 0), new Point3F(40, 30, 0),
                                      new Point3F(0, 30, 0), new Point3F(0, 0, 0)));
            entities.Add(new Polyline(new Point3F(60, 10, 0), new Point3F(70, 25, 0), new Point3F(80, 10, 0)));
            entities.Add(new Polyline(new Point3F(-30, -20, 0), new Point3F(-26, -16, 0)));
            entities.Add(new PointList(new Point3F(0, 0, 0), new Point3F(6, 4, 0), new Point3F(12, 0, 0))
                         {
                             Transform = Matrix4x4F.Translation(20, -30, 0)
                         });

            Zoom.InitPlugin(cambamInterface);
            Application.Run(ThisApplication.TopWindow);
        }
    }
}
