// Stand-in for MahApps.Metro: maps the XAML namespace the project's views use to the controls namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
