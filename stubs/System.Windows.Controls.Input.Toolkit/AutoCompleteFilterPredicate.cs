// Stand-in for the WPF Toolkit's AutoCompleteFilterPredicate<T>: decides whether an item matches the text
// typed into an auto-complete box.
namespace System.Windows.Controls
{
    /// <summary>True when <paramref name="item"/> matches <paramref name="search"/>.</summary>
    public delegate bool AutoCompleteFilterPredicate<T>(string search, T item);
}
