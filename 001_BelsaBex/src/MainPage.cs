namespace BelsaBex
{
    /// <summary>
    /// The first page the window shows, while StartApplication opens the database; it then puts up
    /// LoginNew or Home in its place.
    /// </summary>
    public class MainPage : ContentPage
    {
    }
}
