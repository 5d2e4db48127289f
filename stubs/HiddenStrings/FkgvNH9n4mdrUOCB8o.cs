// Stand-in for the scrambled class that hides NCheck.Infastructure's strings and resource keys
// (PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef). It decodes nothing: the getter
// returns an empty string, so the text it hides stays hidden.
namespace PEcZlC823RSBllf3NM
{
    public static class FkgvNH9n4mdrUOCB8o
    {
        public static string CN9VOhXqef(int index)
        {
            return string.Empty;
        }
    }
}
