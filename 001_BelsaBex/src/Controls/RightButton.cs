/*
 * Subclasses Button without adding any members or behavior.
 */
namespace BelsaBex.Controls
{
    public class RightButton : Button
    {
        public RightButton()
        {
        }
    }
}
