/*
 * Declares an empty Resource class with no members or behavior.
 */
namespace GarroZa
{
    public class Resource
    {
    }
}
