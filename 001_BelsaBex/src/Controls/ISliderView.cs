/*
 * Contract with two parameterless calls, Load and Save, neither returning a value.
 */
namespace BelsaBex.Controls
{
    public interface ISliderView
    {
        void Load();

        void Save();
    }
}
