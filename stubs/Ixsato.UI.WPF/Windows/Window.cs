// Stand-in for the maker's Ixsato.UI.WPF library (not available here): its themed window base class.
// Only what the licence dialog (Ixsato.Licence.UI.WPF) uses: a plain WPF Window it can derive from and name in XAML.
namespace Ixsato.UI.WPF.Windows
{
    /// <summary>
    /// Base window of the licence windows; it behaves as a plain System.Windows.Window.
    /// </summary>
    public class Window : System.Windows.Window
    {
    }
}
