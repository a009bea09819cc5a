// Stands in for the ApplicationChrome helper (Android status and navigation bars): keeps the states set, shows nothing.
public class ApplicationChrome
{
    public enum States
    {
        Visible,
        VisibleOverContent,
        Hidden
    }

    public static States statusBarState { get; set; }
    public static States navigationBarState { get; set; }
}
