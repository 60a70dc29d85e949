using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CamBam;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;

namespace Zoom
{
    /// <summary>
    ///     Class for the zoom plugin.
    /// </summary>
    public class Zoom
    {
        #region MenuPositions enum

        /// <summary>
        ///     Values to indicate the menu to add items to.
        /// </summary>
        public enum MenuPositions
        {
            /// <summary>
            ///     Nothing selected use the draw menu.
            /// </summary>
            None,

            /// <summary>
            ///     The Draw menu
            /// </summary>
            Draw,

            /// <summary>
            ///     The Edit menu
            /// </summary>
            Edit,

            /// <summary>
            ///     The File menu
            /// </summary>
            File,

            /// <summary>
            ///     The Help menu
            /// </summary>
            Help,

            /// <summary>
            ///     The Machining menu
            /// </summary>
            Machining,

            /// <summary>
            ///     The Plugins menu
            /// </summary>
            Plugins,

            /// <summary>
            ///     The Script menu
            /// </summary>
            Script,

            /// <summary>
            ///     The Tools menu
            /// </summary>
            Tools,

            /// <summary>
            ///     The View menu
            /// </summary>
            View
        }

        #endregion

        internal const string ReleaseVersion = "1.4";

        /// <summary>
        /// Alt+Z starts the rectangle zoom. Both menu items are static, so they are created once
        /// for the life of the process.
        /// </summary>
        private static readonly ToolStripMenuItem ZoomMenuItem = new ToolStripMenuItem
                                                                 {
                                                                     Text = Resources.Zoom,
                                                                     ShortcutKeys = Keys.Alt | Keys.Z,
                                                                     ShowShortcutKeys = true,
                                                                     Image = Resources.ZoomFitIcon
                                                                 };

        /// <summary>
        /// Ctrl+Alt+Z fits the view to the selection, or to the whole drawing when nothing is
        /// selected.
        /// </summary>
        private static readonly ToolStripMenuItem ZoomFitMenuItem = new ToolStripMenuItem
                                                                    {
                                                                        Text = Resources.ZoomFit,
                                                                        ShortcutKeys = Keys.Alt | Keys.Control | Keys.Z,
                                                                        ShowShortcutKeys = true,
                                                                        Image = Resources.ZoomIcon
                                                                    };

        private static CamBamUI cambamInterface;

        /// <summary>
        ///     This is the method that is called when the CamBam is loaded.
        /// </summary>
        /// <param name="theInterface">CamBam UI object pointer.</param>
        public static void InitPlugin(CamBamUI theInterface)
        {
            cambamInterface = theInterface;

            // Both handlers are shared by the menu items and the toolbar buttons added in
            // TopWindowLoad. Calling InitPlugin again would add them a second time.
            ZoomMenuItem.Click += ZoomMenuItemClick;
            ZoomFitMenuItem.Click += ZoomFitMenuItemClick;

            // Find the menu option
            var menu = FindMenu(MenuPositions.View);

            // Opens the View menu and add at the end
            menu.DropDownItems.Insert(menu.DropDownItems.Count, ZoomMenuItem);
            menu.DropDownItems.Insert(menu.DropDownItems.Count, ZoomFitMenuItem);
            // Toolbar buttons are added only when the main window loads, presumably because its
            // tool strips do not exist yet while the plugin initializes.
            ThisApplication.TopWindow.Load += TopWindowLoad;
        }

        /// <summary>
        ///     Find the menu to insert the item into.
        /// </summary>
        /// <param name="menuPosition">One of the menu positions values.</param>
        /// <returns>The requested menu or null is the position menu is not found.</returns>
        private static ToolStripMenuItem FindMenu(MenuPositions menuPosition)
        {
            ToolStripMenuItem returnObject;
            switch (menuPosition)
            {
                case MenuPositions.Draw:
                    returnObject = cambamInterface.Menus.mnuDraw;
                    break;
                case MenuPositions.Edit:
                    returnObject = cambamInterface.Menus.mnuEdit;
                    break;
                case MenuPositions.File:
                    returnObject = cambamInterface.Menus.mnuFile;
                    break;
                case MenuPositions.Help:
                    returnObject = cambamInterface.Menus.mnuHelp;
                    break;
                case MenuPositions.Machining:
                    returnObject = cambamInterface.Menus.mnuMachining;
                    break;
                case MenuPositions.Plugins:
                    returnObject = cambamInterface.Menus.mnuPlugins;
                    break;
                case MenuPositions.Script:
                    returnObject = cambamInterface.Menus.mnuScript;
                    break;
                case MenuPositions.Tools:
                    returnObject = cambamInterface.Menus.mnuTools;
                    break;
                case MenuPositions.View:
                    returnObject = cambamInterface.Menus.mnuView;
                    break;
                // Any value not listed, including None, falls back to the Draw menu.
                default:
                    returnObject = cambamInterface.Menus.mnuDraw;
                    break;
            }
            return returnObject;
        }

        /// <summary>
        ///     Method to initialize the ToolsStrip.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private static void TopWindowLoad(object sender, EventArgs e)
        {
            var topWindow = ThisApplication.TopWindow;
            // Only the first ToolStripContainer is searched, and only the first ViewToolStrip in
            // its top panel gets the buttons. Both loops stop after one match.
            foreach (Control topControl in topWindow.Controls)
            {
                if (topControl is ToolStripContainer)
                {
                    var toolStripContainer = topControl as ToolStripContainer;
                    if (toolStripContainer != null)
                    {
                        foreach (Control viewToolStrip in toolStripContainer.TopToolStripPanel.Controls)
                        {
                            if (viewToolStrip is ViewToolStrip)
                            {
                                var toolStrip = viewToolStrip as ViewToolStrip;

                                // Each button uses the other item's icon, matching the menu items:
                                // Zoom shows ZoomFitIcon and Zoom Fit shows ZoomIcon.
                                ToolStripItem zoomButton = toolStrip.Items.Add(Resources.ZoomFitIcon);
                                zoomButton.Click += ZoomMenuItemClick;
                                zoomButton.ToolTipText = Resources.ZoomTip;

                                ToolStripItem zoomFitButton = toolStrip.Items.Add(Resources.ZoomIcon);
                                zoomFitButton.Click += ZoomFitMenuItemClick;
                                zoomFitButton.ToolTipText = Resources.ZoomFitTip;
                                break;
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        ///     Zoom menu click event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments</param>
        private static void ZoomMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // The zoom happens later, in the mouse handlers of the new edit mode. This call
                // only switches into that mode.
                cambamInterface.ActiveView.SetEditMode(new ZoomEditMode(cambamInterface));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Resources.GenericError);
            }
        }

        /// <summary>
        ///     Zoom Fit menu click event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments</param>
        private static void ZoomFitMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // The limits start at the opposite extremes, so the first entity read replaces
                // both.
                var minimum = new Point3F(double.MaxValue, double.MaxValue, double.MaxValue);
                var maximum = new Point3F(double.MinValue, double.MinValue, double.MinValue);
                var selectedObjects = TransformedObjects(true);

                // Null means nothing is selected, and in that case the whole drawing is fitted.
                if (selectedObjects == null)
                {
                    cambamInterface.ActiveView.ZoomToFit();
                }
                else
                {
                    // If no selected item is an Entity, minimum and maximum keep their starting
                    // extremes, and the view is left as it was.
                    FindExtents(selectedObjects, ref minimum, ref maximum);

                    // Only X and Y are used for the zoom. The Z range is gathered but ignored.
                    var point1 = new PointF((float) minimum.X, (float) minimum.Y);
                    var point2 = new PointF((float) maximum.X, (float) maximum.Y);

                    if (minimum.X <= maximum.X)
                    {
                        cambamInterface.ActiveView.ViewProjection.ZoomToFitScreenPoints(point1, point2);
                    }
                }
                cambamInterface.ActiveView.RefreshView(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Resources.GenericError);
            }
        }

        /// <summary>
        ///     Method to calculate the minimum and maximum range.
        /// </summary>
        /// <param name="selectedObjects">Objects to calculate on.</param>
        /// <param name="minimum">Minimum object for range.</param>
        /// <param name="maximum">Maximum object for range.</param>
        private static void FindExtents(IEnumerable<object> selectedObjects, ref Point3F minimum, ref Point3F maximum)
        {
            foreach (object selectObject in selectedObjects)
            {
                // Items that are not an Entity are skipped. This includes the null that
                // TransformEntity returns when a transform fails.
                var entity = selectObject as Entity;
                if (entity != null)
                {
                    // Each entity gets its own fresh limits, so GetExtrema reports that entity
                    // alone. The running totals are then widened from those limits.
                    var min = new Point3F(double.MaxValue, double.MaxValue, double.MaxValue);
                    var max = new Point3F(double.MinValue, double.MinValue, double.MinValue);
                    entity.GetExtrema(ref min, ref max);
                    if (min.X < minimum.X) minimum.X = min.X;
                    if (min.Y < minimum.Y) minimum.Y = min.Y;
                    if (min.Z < minimum.Z) minimum.Z = min.Z;
                    if (max.X > maximum.X) maximum.X = max.X;
                    if (max.Y > maximum.Y) maximum.Y = max.Y;
                    if (max.Z > maximum.Z) maximum.Z = max.Z;
                }
            }
        }

        /// <summary>
        ///     Return Transformed objects, selected or all
        /// </summary>
        /// <param name="includeAllObjects">
        ///     Indicates if to include all objects even if they have no visible polylines, mainly for
        ///     points
        /// </param>
        /// <returns>Array of transformed position objects; Null is ther is no selected objects</returns>
        private static IEnumerable<object> TransformedObjects(bool includeAllObjects)
        {
            var transformedObjects = new List<object>();

            // With no selection this returns null rather than an empty array, and the caller
            // relies on that to mean "fit everything".
            if (cambamInterface.ActiveView.SelectedEntities.Length == 0)
            {
                return null;
            }

            foreach (object selectedEntity in cambamInterface.ActiveView.SelectedEntities)
            {
                // Objects that can become polylines are measured through their converted
                // polylines. Other objects are kept only when includeAllObjects is set.
                if (selectedEntity is IToPolylines)
                {
                    foreach (Polyline polyline in (selectedEntity as IToPolylines).ConvertToPolylines(true))
                    {
                        transformedObjects.Add(polyline);
                    }
                }
                else if (includeAllObjects)
                {
                    // This cast throws if a selected item that cannot become a polyline is not an
                    // Entity.
                    transformedObjects.Add(TransformEntity((Entity) selectedEntity));
                }
            }

            return transformedObjects.ToArray();
        }

        /// <summary>
        ///     Transform a entity object.
        /// </summary>
        /// <param name="entity">Entity to transform.</param>
        /// <returns>Transformed entity or same if no transformation required.</returns>
        private static Entity TransformEntity(Entity entity)
        {
            // An entity with an identity transform is returned as is. Otherwise a clone has its
            // transform applied, so the entity in the drawing is left unchanged.
            if (!entity.Transform.IsIdentity())
            {
                Entity transformedEntity = entity.Clone();

                if (transformedEntity.ApplyTransformation())
                {
                    // The transform is reset after being applied, so it is not counted twice.
                    transformedEntity.Transform = Matrix4x4F.Identity;
                }
                else
                {
                    // Null is returned when the transform could not be applied. FindExtents then
                    // skips that item.
                    return null;
                }

                return transformedEntity;
            }

            return entity;
        }
    }
}
