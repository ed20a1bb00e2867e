// Stand-in for the native system bridge plug-in: it only tracks whether it is open.
public static class SystemBridgeCS
{
    public static bool IsOpened { get; private set; }

    public static void Open()
    {
        IsOpened = true;
    }

    public static void Close()
    {
        IsOpened = false;
    }
}
