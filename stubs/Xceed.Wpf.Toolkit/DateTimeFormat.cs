// Stand-in for the Extended WPF Toolkit's DateTimeFormat: how a DateTimeUpDown shows its value.
namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        /// <summary>The culture's short date pattern.</summary>
        ShortDate,
        /// <summary>The culture's short time pattern.</summary>
        ShortTime,
        /// <summary>The culture's long time pattern.</summary>
        LongTime,
        /// <summary>The pattern in FormatString.</summary>
        Custom
    }
}
