// Stand-in for the class that hides part 005's header strings (StringDecoder.Decode, called by
// NCheck.Infastructure.Proxies.AdministratorHostProxy). It decodes nothing, by the owner's rule: the getter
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
