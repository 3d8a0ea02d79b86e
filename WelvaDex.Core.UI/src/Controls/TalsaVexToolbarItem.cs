using WelvaDex.Core.UI.Controls.Fonts;
using WelvaDex.Core.UI.Theme;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    /// <summary>
    /// Clase para el tipo de toolbaritem que se usarą en la aplicaciņn
    /// </summary>
    public class TalsaVexToolbarItem : ToolbarItem
    {
        public TalsaVexToolbarItem() : base()
        {
        }

        public TalsaVexToolbarItem(string name, IcoFont icon, System.Action action) : this(name, icon, action, false)
        {
        }

        /// <summary>
        /// Passes null as the icon file, so the icon is expected to come from IcoFont and the
        /// item's own rendering.
        /// </summary>
        public TalsaVexToolbarItem(string name, IcoFont icon, System.Action action, bool isLeft = false) : base(name, null, action)
        {
            // IsLeft decides which side of the toolbar the item is placed on.
            this.IsLeft = isLeft;
            this.IcoFont = icon;
        }

        /// <summary>
        /// Gets or sets the color that will be applied to the text that the toolbar has
        /// </summary>
        public Color Color { get; set; } = Colors.BarTextColor;

        /// <summary>
        /// Gets or sets ico font icon
        /// </summary>
        public IcoFont IcoFont { get; set; }

        /// <summary>
        /// Icon is on left
        /// </summary>
        public bool IsLeft { get; set; }
    }
}
