// Stand-in for the class that hides NCheck.Infastructure's header strings (StringDecoder.Decode, called by
// NCheck.Infastructure.Proxies.AdministratorHostProxy). It decodes nothing: the getter
// returns an empty string, so the text it hides stays hidden.
namespace NCheck.Infastructure
{
    public static class StringDecoder
    {
        public static string Decode(int index)
        {
            return string.Empty;
        }
    }
}
