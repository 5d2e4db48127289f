// Stand-in for the class that hides ServiceUtil's SQL text, version numbers and connection-string formats
// (SqlResources.SqlText). It decodes nothing: every getter returns an empty string, so
// the text it hides stays hidden.
namespace SqlResources
{
    public static class SqlText
    {
        public static string QpWA1VkYjW(int index)
        {
            return string.Empty;
        }
    }
}
