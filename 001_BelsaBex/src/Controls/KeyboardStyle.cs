/*
 * Plain class holding only an empty constructor and no members.
 */
namespace BelsaBex.Controls
{
    public class KeyboardStyle
    {
        public KeyboardStyle()
        {
        }
    }
}
