/*
 * Integer results a message box helper can report, from Yes 0 to Close 4.
 */
namespace Module.Utility
{
    public enum MessageBoxHelperResult : int
    {
        
        Yes,
        
        No,
        
        Ok,

        Cancel,
        
        Close
    }
}
