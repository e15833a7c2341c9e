/*
 * Empty model class that has only a parameterless constructor.
 */
namespace WelroTor.Model
{
    public class AdminItems
    {
        public AdminItems() { }
    }
}
