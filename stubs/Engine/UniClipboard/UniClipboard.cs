// Stand-in for the UniClipboard plug-in: the clipboard holds the text set on it.
public static class UniClipboard
{
    private static string text = "";

    public static void SetText(string str)
    {
        text = str;
    }
}
