using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace HelpControl
{
    /// <summary>
    /// Drives a step-by-step tour over helpSteps, framing each target with four borrowed panels (pu
    /// top, pd bottom, pl left, pr right) and showing a modal CommentsForm per step. The caller
    /// owns the panels; this class moves, recolours, reparents and hides them.
    /// </summary>
    public class HCtrl
    {
        private Panel pu, pd, pl, pr;
        private Form parentForm;
        private MenuStrip menustrip;
        public List<HelpStep> helpSteps = new List<HelpStep>();

        public HCtrl(Form parentForm, MenuStrip menustrip, Panel pu, Panel pd, Panel pl, Panel pr)
        {
            this.parentForm = parentForm;
            this.menustrip = menustrip;
            this.pu = pu;
            this.pd = pd;
            this.pl = pl;
            this.pr = pr;
        }


        /// <summary>
        /// Iterates over a collection of predefined help steps and displays them to the user for guidance.
        /// Each step is processed in sequence until there are no remaining steps to display or until a termination condition is met.
        /// </summary>
        /// <remarks>This method begins by checking if the help steps array is empty. If it is empty, a message box is displayed,
        /// and processing stops. Otherwise, the method proceeds to iterate over the steps, displaying each one in turn. The method
        /// ensures that it does not exceed the bounds of the array when moving forward or backward through the steps. If the step
        /// returns a code of 0, indicating the end of the help sequence, processing halts.</remarks>
        public void startHelp()
        {
            int i;
            int n = helpSteps.Count;

            if (n == 0)
            {
                MessageBox.Show("Help steps array is empty");
                return;
            }

            // No exit condition in the loop header: a 0 result ends the tour. A step that cannot be
            // shown (-2) is skipped, and skipping past the last step also ends the tour.
            for (i = 0; ; )
            {
                int erg = processStep(helpSteps[i], i, n);
                if (erg == -2 && ++i == n)
                    return;

                // Forward on the last step stays on the last step instead of ending, so with n = 3
                // pressing next on step index 2 re-shows index 2.
                if (erg == 1 && i < (n - 1))
                    i++;
                if (erg == -1 && i > 0)
                    i--;
                if (erg == 0)
                    return;
            }
        }


        public void addHelpStep(Control ctrl, string cstext, int linewidth, Color color)
        {
            HelpStep hs = new HelpStep(ctrl, cstext, linewidth, color);
            helpSteps.Add(hs);
        }

        public void addHelpStep(Control ctrl1, Control ctrl2, string cstext, int linewidth, Color color)
        {
            HelpStep hs = new HelpStep(ctrl1, ctrl2, cstext, linewidth, color);
            helpSteps.Add(hs);
        }

        public void addHelpStep (MenuStrip menustrip, string itemname, string cstext, int linewidth, Color color)
        {
            HelpStep hs = new HelpStep(menustrip, itemname, cstext, linewidth, color);
            helpSteps.Add(hs);
        }

        public void addHelpStep(ContextMenuStrip contextmenustrip,  string itemname, string cstext, int linewidth, Color color)
        {
            HelpStep hs = new HelpStep(contextmenustrip, itemname, cstext, linewidth, color);
            helpSteps.Add(hs);
        }

        public void addHelpStep(ContextMenuStrip contextmenustrip, Control ownerControl, string itemname, string cstext, int linewidth, Color color)
        {
            HelpStep hs = new HelpStep(contextmenustrip, ownerControl, itemname, cstext, linewidth, color);
            helpSteps.Add(hs);
        }

        /// <summary>
        /// Frames a single control. rect receives the control's screen bounds for positioning the
        /// dialog, while the panels are placed in parent-client coordinates.
        /// </summary>
        private void highlightControl(Control ctrl, int linewidth, Color col, out Rectangle rect)
        {
            if (ctrl == null)
            {
                rect = Rectangle.Empty;
                return;
            }
            // The frame panels must share the control's parent, because ctrl.Location is relative
            // to that parent; reparenting moves all four together.
            if (pu.Parent != ctrl.Parent)
            {
                pl.Parent =
                pr.Parent =
                pd.Parent =
                pu.Parent = ctrl.Parent;
            }

            // Calculate border position and size relative to the element    
            Point loc = ctrl.Location;
            Size siz = ctrl.Size;
            // A control with no parent has Bounds already relative to nothing, so they are used
            // unchanged.
            rect = (ctrl.Parent != null) ? ctrl.Parent.RectangleToScreen(ctrl.Bounds) : ctrl.Bounds;

            ApplyBounds(loc, siz, linewidth, col);

        }


        /// <summary>
        /// Frames the smallest rectangle covering both controls. Both bounds are converted to
        /// screen coordinates first so controls in different containers can be combined.
        /// </summary>
        private void highlightControl(Control ctrl1, Control ctrl2, int linewidth, Color col, out Rectangle rect)
        {
            if (ctrl1 == null || ctrl2 == null)
            {
                rect = Rectangle.Empty;
                return;
            }

            Control p1 = ctrl1.Parent;
            Rectangle r1 = (p1 == null) ? ctrl1.Bounds : p1.RectangleToScreen(ctrl1.Bounds);

            Rectangle r2 = ctrl2.Parent?.RectangleToScreen(ctrl2.Bounds) ?? ctrl2.Bounds;

            Rectangle unionRect = Rectangle.Union(r1, r2);
            rect = unionRect;

            // The panels can sit in the shared parent only when both controls have the same one;
            // otherwise the form is used so the frame can span both containers.
            Control target = (ctrl1.Parent != null && ctrl1.Parent == ctrl2.Parent) ? ctrl1.Parent : parentForm;

            if (pu.Parent != target)
            {
                pl.Parent =
                pr.Parent =
                pd.Parent =
                pu.Parent = target;
            }

            // unionRect is in screen coordinates; converting to the target's client space is what
            // makes the panel positions line up.
            Point loc = target.PointToClient(unionRect.Location);
            Size siz = unionRect.Size;

            ApplyBounds(loc, siz, linewidth, col);
        }


        /// <summary>
        /// Lays the four panels along the inner edges of the rectangle, each linewidth thick.
        /// Example: loc (10,20), size 100x40, linewidth 3 gives top (10,20,100,3), bottom
        /// (10,57,100,3), left (10,20,3,40), right (107,20,3,40).
        /// </summary>
        private void ApplyBounds(Point loc, Size siz, int linewidth, Color col)
        {
            pu.Bounds = new Rectangle(loc.X, loc.Y, siz.Width, linewidth);
            pd.Bounds = new Rectangle(loc.X, loc.Y + siz.Height - linewidth, siz.Width, linewidth);
            pl.Bounds = new Rectangle(loc.X, loc.Y, linewidth, siz.Height);
            pr.Bounds = new Rectangle(loc.X + siz.Width - linewidth, loc.Y, linewidth, siz.Height);

            foreach (var panel in new Control[] { pu, pd, pl, pr })
            {
                panel.BackColor = col;
                panel.Visible = true;
                // BringToFront keeps the frame above sibling controls that may overlap the target.
                panel.BringToFront();
            }
        }

        /// <summary>
        /// Processes a single help step and determines the next action based on the user's response.
        /// </summary>
        /// <remarks>This method determines how to display help information based on the presence of two controls
        /// (ctrl1 and ctrl2). If both ctrl1 and ctrl2 are available, it calls the overload of processStep that accepts both
        /// controls. If only ctrl1 is available, it calls the corresponding single-control overload. The returned integer
        /// value indicates the user's choice during the help step's display: -1 represents a backward navigation request,
        /// 0 represents the end of the help session, and 1 represents a forward navigation request. Use this value to
        /// control the progression of a multi-step help guide.</remarks>
        /// <param name="hstep">The help step to be processed.</param>
        /// <param name="stepNumber">The ordinal number of the current step in the help sequence.</param>
        /// <param name="numberOfSteps">The total number of steps in the help sequence.</param>
        /// <returns>An integer indicating the outcome of the help step display. Returns -1 if the user requests to go backward,
        /// 0 if the sequence ends, 1 if the user chooses to continue forward, and -2 if the step cannot be processed.</returns>
        public int processStep(HelpStep hstep, int stepNumber, int numberOfSteps)
        {
            // Dispatch order matters: a step with ctrl1 set is always treated as a control step
            // even if menu fields are also set.
            if (hstep is null)
                return -2;

            if (hstep.ctrl1 != null && hstep.ctrl2 != null)
                return processStep(hstep.ctrl1, hstep.ctrl2, hstep.linewidth, hstep.color, hstep.csText, stepNumber, numberOfSteps);

            if (hstep.ctrl1 != null && hstep.ctrl2 == null)
                return processStep(hstep.ctrl1,  hstep.linewidth, hstep.color, hstep.csText, stepNumber, numberOfSteps);

            // Empty item name means no menu target; the default for menuitemname is "" in
            // HelpStep.
            if (hstep.menuStrip != null && hstep.menuitemname != "")
                return processStep(hstep.menuStrip, hstep.menuitemname, hstep.linewidth, hstep.color, hstep.csText, stepNumber, numberOfSteps);

            // A context-menu step needs an owner control to anchor the menu, so steps built
            // without one fall through to -2.
            if (hstep.contextMenuStrip != null && hstep.menuitemname != "" && hstep.ownerControl != null)
                return processStep(hstep.contextMenuStrip, hstep.ownerControl, hstep.menuitemname, hstep.linewidth, hstep.color, hstep.csText, stepNumber, numberOfSteps);

            return -2;
        }


        /// <summary>
        /// Processes a specified step that highlights a control and displays an associated comment form to the user.
        /// </summary>
        /// <remarks>This method highlights the specified control, shows a comment form with guidance relating to
        /// the step, and ensures that any bound panels are hidden upon completion. The method is typically used in scenarios
        /// such as interactive tutorials or onboarding flows.</remarks>
        /// <param name="ctrl">The control to highlight during the step.</param>
        /// <param name="linewidth">The width, in pixels, of the highlight border to apply around the control.</param>
        /// <param name="col">The color to use for the highlight border around the control.</param>
        /// <param name="comment">The message to display in the comment form describing the current step.</param>
        /// <param name="stepNumber">The current step number in a sequence of steps. Used to provide context in the comment form.</param>
        /// <param name="numberOfSteps">The total number of steps in the sequence. Used to provide context in the comment form.</param>
        /// <returns>An integer value returned from the comment form, indicating the user's response or the outcome of the step,
        /// e.g. -1 means: back to the previus step, 0 means: end of help, +1 means: next (normal end).</returns>
        public int processStep(Control ctrl, int linewidth, Color col, string comment, int stepNumber, int numberOfSteps)
        {
            highlightControl(ctrl, linewidth, col, out Rectangle rect);

            using CommentsForm form = new CommentsForm(comment, rect, stepNumber, numberOfSteps);
            form.ShowDialog();

            // The panels are hidden only after the modal dialog closes, so the frame stays visible
            // while the user reads.
            hideBoundPanels();

            return form.whattodo;
        }

        /// <summary>
        /// Processes the specified step by highlighting the given controls and displaying a comment dialog to the user.
        /// </summary>
        /// <remarks>This method is typically used in workflows where each step requires user guidance or
        /// confirmation. The comment form is shown modally, and the method returns only after the user closes the form. The
        /// bound panels are automatically hidden after the comment dialog is closed.</remarks>
        /// <param name="ctrl1">The first control to be highlighted during the step.</param>
        /// <param name="ctrl2">The second control; the highlight frames the area covering both controls.</param>
        /// <param name="linewidth">The width, in pixels, of the highlight border to apply around the controls.</param>
        /// <param name="col">The color to use for the highlight border around the controls.</param>
        /// <param name="comment">The message to display in the comment form describing the current step.</param>
        /// <param name="stepNumber">The zero-based index of the current step within the overall process.</param>
        /// <param name="numberOfSteps">The total number of steps in the process.</param>
        /// <returns>An integer value returned from the comment form indicating the action taken by the user for this step.</returns>
        public int processStep(Control ctrl1, Control ctrl2, int linewidth, Color col, string comment, int stepNumber, int numberOfSteps)
        {
            highlightControl(ctrl1, ctrl2, linewidth, col, out Rectangle rect);

            using CommentsForm form = new CommentsForm(comment, rect, stepNumber, numberOfSteps);
            form.ShowDialog();
            hideBoundPanels();
            return form.whattodo;
        }

        /// <summary>
        /// Hides all boundary panels by setting their visibility to false.
        /// </summary>
        /// <remarks>Call this method to conceal the four bound panels, typically used to reset the visual
        /// state of a form or screen before showing new content. This method does not affect other controls on the
        /// parent form.</remarks>
        public void hideBoundPanels()
        {
            pu.Visible = false;
            pd.Visible = false;
            pl.Visible = false;
            pr.Visible = false;
        }

        /// <summary>
        /// Menu-strip step: the item is revealed by opening its parent drop-downs and marked by
        /// text colour rather than by the frame panels.
        /// </summary>
        private int processStep(MenuStrip menustrip, string itemname, int linewidth, Color col, string comment, int stepNumber, int numberOfSteps)
        {
            highlightMenuItem(menustrip, itemname, linewidth, col, out Rectangle rect);
            SetColorToItem(menustrip, itemname, col);

            using CommentsForm form = new CommentsForm(comment, rect, stepNumber, numberOfSteps);
            form.ShowDialog();

            // Restores the colour to black, not to the item's previous colour.
            SetColorToItem(menustrip, itemname, Color.Black);

            ToolStripMenuItem item = FindItemByName(menustrip.Items, itemname);
            if (item != null)
            {
                // Drop-downs were pinned open with AutoClose = false, so they have to be closed
                // explicitly or they stay on screen.
                CloseAllParents(item);
            }

            hideBoundPanels();
            return form.whattodo;
        }


        private Bitmap CaptureScreen()
        {
            // Get the bounds of the screen that contains the origin point
            Rectangle bounds = Screen.GetBounds(Point.Empty);
            Bitmap screenshot = new Bitmap(bounds.Width, bounds.Height);

            using (Graphics g = Graphics.FromImage(screenshot))
            {
                g.CopyFromScreen(Point.Empty, Point.Empty, bounds.Size);
                return screenshot;
            }
        }

        private void highlightMenuItem(MenuStrip menuStrip, string itemname, int linewidth, Color col, out Rectangle rect)
        {
            // Only the out rectangle is used; it stays empty when the item is not found, and the
            // dialog then gets an empty rect.
            if (getMenuItemLocAndSize(menuStrip, itemname, out rect).Item1 == Point.Empty)
            {
                return;
            }
        }


        public void SetColorToItem(MenuStrip menuStrip, string itemName, Color color)
        {
            // Separators, text boxes and combo boxes on the top level hold no menu item to colour.
            foreach (ToolStripMenuItem item in menuStrip.Items.OfType<ToolStripMenuItem>())
            {
                if (item.Name == itemName)
                {
                    item.ForeColor = color;
                    return;
                }
                // Searching continues under each top-level item; within a branch the search stops
                // at the first match.
                SearchAndColorRecursive(item, itemName, color);
            }
        }

        private ToolStripMenuItem FindItemByName(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripItem menuitem in items)
            {
                if (menuitem.Name == name && menuitem is ToolStripMenuItem match)
                    return match;

                if (menuitem is ToolStripMenuItem item)
                {
                    var found = FindItemByName(item.DropDownItems, name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the item's position in parentForm client coordinates and its size, and through
        /// rec its screen rectangle. Not found yields Point.Empty and Size.Empty.
        /// </summary>
        public (Point, Size) getMenuItemLocAndSize(MenuStrip menuPrincipal, string name, out Rectangle rec)
        {
            var targetItem = FindItemByName(menuPrincipal.Items, name);
            if (targetItem == null)
            {
                rec = Rectangle.Empty;
                return (Point.Empty, Size.Empty);
            }

            // Parents must be open before reading Bounds and converting with the owner, otherwise
            // the owning drop-down has no screen position.
            ExpandParents(targetItem);

            // Prevent the menu from being closed while the step is shown
            if (targetItem.Owner is ToolStripDropDown dropDown)
                dropDown.AutoClose = false;

            Rectangle local = targetItem.Bounds;
            Point screenPoint = targetItem.Owner.PointToScreen(local.Location);
            rec = new Rectangle(screenPoint, local.Size);

            Point formPoint = parentForm.PointToClient(screenPoint);
            return (formPoint, local.Size);
        }


        /// <summary>
        /// Opens outermost first: recursion reaches the top level before showing each drop-down on
        /// the way back down.
        /// </summary>
        private void ExpandParents(ToolStripMenuItem item)
        {
            if (item.OwnerItem is ToolStripMenuItem parentItem)
            {
                ExpandParents(parentItem);
                if (!parentItem.DropDown.Visible)
                    parentItem.ShowDropDown();
                // Preventing the menu from closing
                parentItem.DropDown.AutoClose = false;
            }
        }

        private void SearchAndColorRecursive(ToolStripMenuItem parentItem, string itemName, Color color)
        {
            foreach (ToolStripItem item in parentItem.DropDownItems)
            {
                if (item is ToolStripMenuItem menuItem)
                {
                    if (menuItem.Name == itemName)
                    {
                        menuItem.ForeColor = color;
                        return;
                    }

                    SearchAndColorRecursive(menuItem, itemName, color);
                }
            }
        }

        /// <summary>
        /// Closes the item's own drop-down, then climbs to each parent. AutoClose is set back to
        /// true first, undoing the pinning from ExpandParents.
        /// </summary>
        private void CloseAllParents(ToolStripMenuItem item)
        {
            if (item.Owner is ToolStripDropDown dropDown)
            {
                dropDown.AutoClose = true;
                dropDown.Close();
            }

            if (item.OwnerItem is ToolStripMenuItem parent)
            {
                CloseAllParents(parent);
            }
        }

        /// <summary>
        /// Context-menu step. The menu is shown at (10,10) on the owner control if not already
        /// open, and pinned with AutoClose = false while the dialog is up.
        /// </summary>
        private int processStep(ContextMenuStrip contextMenu, Control ownerControl, string itemname, int linewidth, Color col, string comment, int stepNumber, int numberOfSteps)
        {
            ResetMenuColors(contextMenu.Items);

            if (!contextMenu.Visible)
                contextMenu.Show(ownerControl, new Point(10, 10));

            contextMenu.AutoClose = false;
            // Lets the menu finish showing and laying out so item bounds and screen positions are
            // valid before they are read.
            Application.DoEvents();
            Rectangle rect;

            var targetItem = FindAndOpenTargetItem(contextMenu.Items, itemname, out rect);

            // A missing item is reported as -2, so the tour skips the step.
            if (targetItem == null || rect.IsEmpty)
            {
                contextMenu.AutoClose = true;
                return -2;
            }

            targetItem.ForeColor = col;

            using CommentsForm form = new CommentsForm(comment, rect, stepNumber, numberOfSteps);
            form.ShowDialog();


            // Returning to the original state

            ResetMenuColors(contextMenu.Items);

            // Closes submenus before their parents and re-enables AutoClose so the menu behaves
            // normally after the tour.
            RestoreAutoCloseAndClose(contextMenu);

            hideBoundPanels();

            return form.whattodo;
        }


        /// <summary>
        /// Resets every item at every depth to black, so any custom item colours are lost.
        /// </summary>
        private void ResetMenuColors(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                item.ForeColor = Color.Black;

                if (item is ToolStripMenuItem menu && menu.HasDropDownItems)
                {
                    ResetMenuColors(menu.DropDownItems);

                    // Do not close yet, Close() again during RestoreAutoClose
                }
            }
        }

        /// <summary>
        /// Depth-first search that opens each submenu it descends into, since item bounds are only
        /// meaningful while its drop-down is shown. Branches without the target are closed again.
        /// </summary>
        private ToolStripMenuItem FindAndOpenTargetItem(ToolStripItemCollection items, string name, out Rectangle rect)
        {
            rect = Rectangle.Empty;

            foreach (ToolStripItem menuitem in items)
            {
                if (menuitem.Name == name && menuitem is ToolStripMenuItem item && item.Owner != null)
                {
                    // Target item found
                    item.Owner.Update(); // aktuális pozíciók biztosítása
                    
                    var ownerLoc = item.Owner.PointToScreen(Point.Empty);
                    // Item bounds are relative to the owning strip; adding the owner's screen
                    // origin gives screen coordinates for the dialog.
                    rect = new Rectangle(
                        ownerLoc.X + item.Bounds.X,
                        ownerLoc.Y + item.Bounds.Y,
                        item.Bounds.Width,
                        item.Bounds.Height);
                    return item;
                }

                if (menuitem is ToolStripMenuItem sub && sub.HasDropDownItems)
                {
                    sub.ShowDropDown(); // Expand the submenu

                    if (sub.DropDown != null)
                    {
                        sub.DropDown.AutoClose = false;
                    }

                    var found = FindAndOpenTargetItem(sub.DropDownItems, name, out rect);
                    if (found != null)
                        return found;
                    // in case of Not found we close it
                    sub.DropDown?.Close();
                }
            }
            return null;
        }

        private void RestoreAutoCloseAndClose(ToolStripDropDown menu)
        {
            if (menu == null)
                return;

            menu.AutoClose = true;

            foreach (var item in menu.Items)
            {
                if (item is ToolStripMenuItem tsmi && tsmi.HasDropDownItems)
                {
                    RestoreAutoCloseAndClose(tsmi.DropDown);
                }
            }

            // Close this level after its submenus
            menu.Close();
        }


        private void highlightContextMenuItem(ContextMenuStrip contextMenu, string itemname, int linewidth, Color col, out Rectangle rect)
        {
            rect = Rectangle.Empty;
            var targetItem = FindItemInContextMenu(contextMenu.Items, itemname);
            if (targetItem != null)
            {
                if (targetItem.Owner is ToolStripDropDown dropDown)
                    dropDown.AutoClose = false;

                var ownerLoc = targetItem.Owner.PointToScreen(Point.Empty);
                rect = new Rectangle(
                    ownerLoc.X + targetItem.Bounds.X,
                    ownerLoc.Y + targetItem.Bounds.Y,
                    targetItem.Bounds.Width,
                    targetItem.Bounds.Height);
            }       
        }

        private ToolStripMenuItem FindItemInContextMenu(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripItem menuitem in items)
            {
                if (menuitem.Name == name)
                    return menuitem as ToolStripMenuItem;

                if (menuitem is ToolStripMenuItem sub && sub.DropDownItems.Count > 0)
                {
                    var found = FindItemInContextMenu(sub.DropDownItems, name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private void SetColorToContextItem(ContextMenuStrip contextMenu, string itemname, Color col)
        {
            var item = FindItemInContextMenu(contextMenu.Items, itemname);
            if (item != null)
            {
                item.ForeColor = col;
            }
        }
    }
}
