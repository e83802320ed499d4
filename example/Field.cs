// Part of the player: the battle field as text (the turrets and enemies on it), shown after the UI.
using System.Text;

namespace Example
{
    static class Field
    {
        public static string Describe()
        {
            return new StringBuilder().ToString();
        }
    }
}
