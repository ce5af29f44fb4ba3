using Ixsato.Licence.Database.Enums;
using Ixsato.UI.WPF;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Web;

namespace Ixsato.Licence.UI.WPF.Controls
{
    public partial class LicenceControl : Control
    {
        /// <summary>
        /// The static constructor runs once, before the first instance is made and after the
        /// field initialisers of LicenceControl.cs, which register every property once, ahead of
        /// any template or binding that refers to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LicenceControl()
        {
            // Without this override the control has no default style, so it gets no template from
            // the theme dictionary and renders nothing. The key must be this exact type so a
            // derived class can still set its own key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LicenceControl), new FrameworkPropertyMetadata(typeof(LicenceControl)));
        }
    }
}
