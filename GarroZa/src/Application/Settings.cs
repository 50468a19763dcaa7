/*
 * Declares an empty Settings class that has no fields or methods.
 */
namespace GarroZa
{
    public class Settings
    {
    }
}
