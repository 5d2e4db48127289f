// Stand-in for the scrambled class that hides the resource keys of the Module.Utility Resources
// getters that call it (jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(int)). It decodes
// nothing: every key is an empty string, so those getters find no text.
namespace jI1cakWxtxXubreTOUN
{
    public static class NsCaRkW2cUhRWWkeqsV
    {
        public static string TOlC7fKkHF(int id)
        {
            return string.Empty;
        }
    }
}
