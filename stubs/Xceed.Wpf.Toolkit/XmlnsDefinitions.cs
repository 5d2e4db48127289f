// Stand-in for the Extended WPF Toolkit: maps the XAML namespace the project's views use to the controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
