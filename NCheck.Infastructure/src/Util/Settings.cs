/*
 * Declares an empty Settings class with no members or state.
 */
namespace NCheck.Infastructure.Util
{
    public class Settings
    {
    }
}
