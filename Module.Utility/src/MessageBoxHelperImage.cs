/*
 * Integer icon choices for a message box helper, numbered from Information 0 to Default 5.
 */
namespace Module.Utility
{
    public enum MessageBoxHelperImage : int
    {
        
        Information,
        
        Question,
        
        Error,
        
        OK,
        
        Alert,
        
        Default
    }
}
