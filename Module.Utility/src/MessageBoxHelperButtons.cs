/*
 * Integer button sets for a message box helper, numbered from YesNo 0 to Close 5.
 */
namespace Module.Utility
{
    public enum MessageBoxHelperButtons : int
    {
        
        YesNo,
        
        YesNoCancel,
        
        OKCancel,
        
        OKClose,
        
        OK,
        
        Close
    }
}
