using System.Windows.Input;

namespace Milabex.WPF.XAML
{
    /// <summary>
    /// A key and whether it is pressed (true) or released (false).
    /// </summary>
    public class Keystate
    {
        public Keystate()
        {
        }

        public Keystate(Key key, bool state)
        {
            Key = key;
            State = state;
        }

        public Key Key { get; set; }
        public bool State { get; set; }
    }
}
