/*
 * Holds the settings for one step of a help tour: what to point at, the text to show, and the
 * border width and colour. The target is one control, two controls, a named item in a menu strip,
 * or a named item in a context menu with an optional owner control. Each constructor fills only
 * the fields for its kind of target and leaves the rest null or empty, so a reader can tell the
 * kind from which fields are set. No argument is checked, so null controls or menus are stored as
 * given.
 */
using System.Drawing;
using System.Windows.Forms;

namespace HelpControl
{
    public class HelpStep
    {
        public Control ctrl1,
                       ctrl2,
                       ownerControl;

        public MenuStrip menuStrip;

        public ContextMenuStrip contextMenuStrip;

        public int linewidth;
        /// <summary>
        /// Both strings start empty rather than null, so steps built without an item name keep
        /// menuitemname as an empty string.
        /// </summary>
        public string csText = "",
                      menuitemname = "";
        /// <summary>
        /// Every constructor overwrites this default with its color argument.
        /// </summary>
        public Color color = Color.Red;

        // Egyvezérlős konstruktor
        public HelpStep(Control ctrl, string text, int linewidth, Color color)
        {
            ctrl1 = ctrl;
            csText = text;
            this.linewidth = linewidth;
            this.color = color;
        }

        // Kétvezérlős konstruktor
        public HelpStep(Control ctrl1, Control ctrl2, string text, int linewidth, Color color)
        {
            this.ctrl1 = ctrl1;
            this.ctrl2 = ctrl2;
            csText = text;
            this.linewidth = linewidth;
            this.color = color;
        }


        public HelpStep(MenuStrip menustrip, string itemname, string text, int linewidth, Color color)
        {
            menuStrip = menustrip;
            menuitemname=itemname;
            csText = text;
            this.linewidth = linewidth;
            this.color = color;
        }

        /// <summary>
        /// ownerControl stays null with this overload, unlike the one below that also takes the
        /// owner control.
        /// </summary>
        public HelpStep(ContextMenuStrip contextmenustrip, string itemname, string text, int linewidth, Color color)
        {
            contextMenuStrip = contextmenustrip;
            menuitemname = itemname;
            csText = text;
            this.linewidth = linewidth;
            this.color = color;
        }

        public HelpStep(ContextMenuStrip contextmenustrip, Control ownerCtrl,  string itemname, string text, int linewidth, Color color)
        {
            contextMenuStrip = contextmenustrip;
            ownerControl = ownerCtrl;
            menuitemname = itemname;
            csText = text;
            this.linewidth = linewidth;
            this.color = color;
        }
    }
}
