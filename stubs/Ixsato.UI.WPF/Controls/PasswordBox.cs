// Stand-in for the maker's Ixsato.UI.WPF library (not available here): its password box control.
// WPF's own PasswordBox is sealed, so this one holds a WPF PasswordBox and hands on its Password.
using System.Windows.Controls;

namespace Ixsato.UI.WPF.Controls
{
    /// <summary>
    /// Password box of the licence control's template.
    /// </summary>
    public class PasswordBox : Decorator
    {
        private readonly System.Windows.Controls.PasswordBox _passwordBox = new System.Windows.Controls.PasswordBox();

        public PasswordBox()
        {
            Child = _passwordBox;
        }

        /// <summary>
        /// The password typed in the box.
        /// </summary>
        public string Password => _passwordBox.Password;
    }
}
