// Stand-in for the scrambled getter that hides the include path TaskRepositorySqlServer passes to EF
// (EventLogObfuscator.ei5tfdJ). It decodes nothing: the getter returns an empty
// string, so the text it hides stays hidden.
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public static class EventLogObfuscator
    {
        public static string ei5tfdJ()
        {
            return string.Empty;
        }
    }
}
