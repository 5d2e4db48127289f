// Stand-in for the class that hides NCheckWindowsService's strings (StringDecoder.YJeXPu2Idf(int), namespace
// ay7O9inG7IlcTm0CLJ, called by NCheckWindowsService.NCheckService). It decodes nothing:
// every string is empty, so the log texts, names and command lines it hides stay hidden.
namespace ay7O9inG7IlcTm0CLJ
{
    public static class StringDecoder
    {
        public static string YJeXPu2Idf(int id)
        {
            return string.Empty;
        }
    }
}
