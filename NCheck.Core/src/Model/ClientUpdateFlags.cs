/*
 * An empty model class with no members or serialization attributes.
 */
namespace NCheck.Core.Model
{
    public class ClientUpdateFlags
    {
    }
}
