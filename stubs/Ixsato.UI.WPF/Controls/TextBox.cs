// Stand-in for the maker's Ixsato.UI.WPF library (not available here): its text box control.
// Only what the licence control (Ixsato.Licence.UI.WPF) uses: a WPF TextBox under this name, styled as the plain one.
namespace Ixsato.UI.WPF.Controls
{
    /// <summary>
    /// Text box of the licence control's templates (login, trial e-mail).
    /// </summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
    }
}
